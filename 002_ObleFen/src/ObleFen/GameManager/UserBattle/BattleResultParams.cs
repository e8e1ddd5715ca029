using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// Reply of finishing a battle: who won, the mercenaries, town, user and records after it,
    /// the world unit fought over and the activities that follow.
    /// </summary>
    public class BattleResultParams : ComplexTownResponseParams
    {
        public const string BATTLERESULT = "battleresult";
        public const string STIGMATAPROTECT = "stigmataprotect";
        public const string GETITEM = "getitem";

        public BattleResultParams() : base() { }
        public BattleResultParams(string receivedJSONCode) : base(receivedJSONCode) { }
        public BattleResultParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>True when the player won.</summary>
        public bool battleresult { get { return getBool(BATTLERESULT); } }
        /// <summary>True when the target was kept by a stigmata's protection.</summary>
        public bool bStigMataBeProtect { get { return getBool(STIGMATAPROTECT); } }
        /// <summary>True when the battle gave items (the reply then has the item-use parts).</summary>
        public bool bGetItem { get { return getBool(GETITEM); } }
        public MercenariesParams allMercenaries { get { JArray a = getArray(DATAMERCENARIES); return a == null ? null : new MercenariesParams(a); } }
        public WorldUnit processWorldUnit { get { return getUnit<WorldUnit>(DATAWORLDUNIT); } }
        public NewRequestesParams newRequest { get { return new NewRequestesParams(jsonObject); } }
        /// <summary>Empty when the reply has no activities.</summary>
        public MercenariesActivitiesParams allActivities { get { return new MercenariesActivitiesParams(getArray(DATAMERCACTIVITIES)); } }
    }
}
