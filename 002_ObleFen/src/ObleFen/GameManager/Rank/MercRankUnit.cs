/*
 * Reads one row of the mercenary ranking from its reply JSON; the rank place uses the key shared
 * by all rank units in RankParams, and the mercenary fields reuse the keys of MercenaryUnit, so
 * the same reply names serve both.
 */
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLUnit;

namespace ObleFen.GameManager.Rank
{
    /// <summary>
    /// A mercenary's place in the mercenary ranking: the mercenary, its unit, level, troops,
    /// attack and defence, and the user it is contracted to.
    /// </summary>
    public class MercRankUnit : BaseParams
    {
        public const string CONTRACT = "contract";
                        public const string ATTACK = "attack";
        public const string DEFENSE = "defense";

        public MercRankUnit() : base() { }
        public MercRankUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uRankID { get { return getUInt(RankParams.RANKID); } }
        /// <summary>
        /// The mercenary and unit rows are looked up in their data tables on each read, by the ids
        /// in the reply.
        /// </summary>
        public _MERCENARYDATA_ mercData { get { return _MERCENARYDATA_.GetData(getUInt(Mercenary.MercenaryUnit.DATAIDPARAMS)); } }
        public _UNITDATA_ unitData { get { return _UNITDATA_.GetData(getUInt(Mercenary.MercenaryUnit.UNITNUMBERPARAMS)); } }
        public string pContract { get { return getString(CONTRACT); } }
        public uint uMercLv { get { return getUInt(Mercenary.MercenaryUnit.LEVELPARAMS); } }
        public uint uMilitaryCount { get { return getUInt(Mercenary.MercenaryUnit.MILITARYPARAMS); } }
        /// <summary>
        /// Attack and defence are read as signed ints, unlike the unsigned level and troops.
        /// </summary>
        public int nAttack { get { return getInt(ATTACK); } }
        public int nDefense { get { return getInt(DEFENSE); } }
    }
}
