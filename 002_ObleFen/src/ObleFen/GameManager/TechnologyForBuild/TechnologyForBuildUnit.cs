/*
 * Reads one research line from JSON and links it to the technology tables. The level reached and
 * the end time can also be written back locally. An end time later than the server clock means
 * research is running, and the three table getters then look up the next level. fReachedEffect
 * always uses the level already reached and chooses the unit or mercenary table by technologytype.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.TECHNOLOGY_DEFINE;
using ObleFen.GameData.SQLTechnology_Merc;
using ObleFen.GameData.SQLTechnology_Occupied;
using ObleFen.GameData.SQLTechnology_Unit;
using ObleFen.GameManager.Client;

namespace ObleFen.GameManager.TechnologyForBuild
{
    /// <summary>
    /// One research line of the player: its kind (TECHNOLOGYTYPE), sub type and unit type, the
    /// level reached and when the running research ends.
    /// </summary>
    public class TechnologyForBuildUnit : BaseParams
    {
        public const string IDPARAMS = "id";
        public const string TECHNOLOGYTYPEPARAMS = TechnologyPostKey.TECHNOLOGYTYPE;
        public const string TYPEPARAMS = TechnologyPostKey.TYPE;
        public const string UNITTYPEPARAMS = TechnologyPostKey.UNITTYPE;
        public const string ENDTIMEPARAMS = TechnologyPostKey.ENDTIME;
        public const string LEVELPARAMS = "level";

        public TechnologyForBuildUnit() : base() { }
        public TechnologyForBuildUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uId { get { return getUInt(IDPARAMS); } }
        public TECHNOLOGYTYPE technologytype { get { return (TECHNOLOGYTYPE)getInt(TECHNOLOGYTYPEPARAMS); } }
        public int type { get { return getInt(TYPEPARAMS); } }
        /// <summary>
        /// A missing unit type gives UNITTYPE.None instead of whatever getInt returns for an absent
        /// key.
        /// </summary>
        public UNITTYPE unitType { get { JToken t; return CheckIsExist(UNITTYPEPARAMS, out t) ? (UNITTYPE)getInt(UNITTYPEPARAMS) : UNITTYPE.None; } }
        public uint uTechnologyLV { get { return getUInt(LEVELPARAMS); } set { setValue(LEVELPARAMS, value); } }
        public DateTime EndTime
        {
            get { return getTime(ENDTIMEPARAMS); }
            // DateTime.MinValue is stored as 0 instead of as a time, so clearing the end time
            // writes 0 into the JSON.
            set { if (value == DateTime.MinValue) setValue(ENDTIMEPARAMS, 0); else setTime(ENDTIMEPARAMS, value); }
        }

        /// <summary>
        /// The level the table rows below describe: the one being researched while research runs.
        /// </summary>
        private int shownLevel { get { return (int)uTechnologyLV + (ClientParams.NOWSERVERUTCTIME < EndTime ? 1 : 0); } }

        /// <summary>
        /// All three getters cast the same type number to their own enum, so only the one that
        /// matches technologytype gives a meaningful row; for example, level 2 with research
        /// running looks up level 3.
        /// </summary>
        public _TECHNOLOGYUNITDATA_ technoligyUnitXml { get { return _TECHNOLOGYUNITDATA_.GetDataForTypeAndLvAndUnitType((TECHNOLOGYUNITTYPE)type, shownLevel, unitType); } }
        public _TECHNOLOGYMERCDATA_ technologyMercXml { get { return _TECHNOLOGYMERCDATA_.GetDataForTypeAndLv((TECHNOLOGYMERCTYPE)type, shownLevel); } }
        public _TECHNOLOGYOCCUPIEDDATA_ technologyOccupyXml { get { return _TECHNOLOGYOCCUPIEDDATA_.GetDataForTypeAndLv((TECHNOLOGYOCCUPIEDTYPE)type, shownLevel); } }

        /// <summary>
        /// The effect (percent) of the level reached; 0 before the first level.
        /// </summary>
        public float fReachedEffect
        {
            get
            {
                // Uses the reached level and not shownLevel, so a running research does not count
                // yet; level 0 returns 0 before any table lookup.
                int nLevel = (int)uTechnologyLV;
                if (nLevel <= 0) return 0f;
                if (technologytype == TECHNOLOGYTYPE.Unit)
                {
                    _TECHNOLOGYUNITDATA_ data = _TECHNOLOGYUNITDATA_.GetDataForTypeAndLvAndUnitType((TECHNOLOGYUNITTYPE)type, nLevel, unitType);
                    return data == null ? 0f : data.uEffect;
                }
                // Any other technologytype, including occupied technologies, falls through to 0.
                if (technologytype == TECHNOLOGYTYPE.Merc)
                {
                    _TECHNOLOGYMERCDATA_ data = _TECHNOLOGYMERCDATA_.GetDataForTypeAndLv((TECHNOLOGYMERCTYPE)type, nLevel);
                    // A missing table row gives 0 instead of throwing.
                    return data == null ? 0f : data.uEffect;
                }
                return 0f;
            }
        }
    }
}
