using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.GameRecord
{
    /// <summary>
    /// One game record of the player: a counter, limit or timed effect of one type
    /// (GAMERECORDTYPEPARAMS, as its number), with two parameters, a group and a time.
    /// </summary>
    public class GameRecordUnit : BaseParams
    {
        public const string IDPARAMS = "id";
        public const string OWNERPARAMS = "uid";
        public const string TYPEPARAMS = "type";
        public const string PARAM1PARAMS = "param1";
        public const string PARAM2PARAMS = "param2";
        public const string GROUPPARAMS = "group";
        public const string TIMEPARAMS = "time";

        public GameRecordUnit() : base() { }
        public GameRecordUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uOwnerID { get { return getUInt(OWNERPARAMS); } }
        public GAMERECORDTYPEPARAMS type { get { return (GAMERECORDTYPEPARAMS)getInt(TYPEPARAMS); } }
        public uint uParam1 { get { return getUInt(PARAM1PARAMS); } }
        public uint uParam2 { get { return getUInt(PARAM2PARAMS); } }
        public uint uGroup { get { return getUInt(GROUPPARAMS); } }
        public DateTime time { get { return getTime(TIMEPARAMS); } }

        /// <summary>
        /// A daily record counts as used when its time falls on the same day as now.
        /// </summary>
        public static bool isDailyUsed(DateTime now, GameRecordUnit record)
        {
            return record != null && record.time.Date == now.Date;
        }

        #region Resource labels waiting for the update-resource button's refresh
        private static bool g_bUpdateFood, g_bUpdateWater, g_bUpdateWood, g_bUpdateMaterial;
        public static void SetUpdateFoodByBtn(bool bSet) { g_bUpdateFood = bSet; }
        public static void SetUpdateWaterByBtn(bool bSet) { g_bUpdateWater = bSet; }
        public static void SetUpdateWoodByBtn(bool bSet) { g_bUpdateWood = bSet; }
        public static void SetUpdateMaterialByBtn(bool bSet) { g_bUpdateMaterial = bSet; }
        /// <summary>
        /// True while a resource label set by the button has not shown its new value yet.
        /// </summary>
        public static bool UpdateResourceByUpdateResourceBtn { get { return g_bUpdateFood || g_bUpdateWater || g_bUpdateWood || g_bUpdateMaterial; } }
        #endregion
    }
}
