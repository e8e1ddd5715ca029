using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameManager.LoginGift
{
    /// <summary>
    /// Reply of the login-gift record: the login streak and gift state, under the
    /// GAMERECORDPARAMS names (as GameRecordParams keeps them).
    /// </summary>
    public class LoginGiftParams : BaseParams
    {
        /// <summary>
        /// The seven gift slots of the streak, by index; a streak of SEVEN + 1 completes it.
        /// </summary>
        public enum LOGIN_MODE
        {
            ONE,
            TWO,
            THREE,
            FOUR,
            FIVE,
            SIX,
            SEVEN,
        }

        public LoginGiftParams() : base() { }
        public LoginGiftParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        private static string K(GAMERECORDPARAMS key) { return key.ToString(); }

        public uint KeepLoginCount { get { return getUInt(K(GAMERECORDPARAMS.keepLoginCount)); } }
        public uint IsGetLoginGift { get { return getUInt(K(GAMERECORDPARAMS.isGetLoginGift)); } }
        public bool IsFirstLogin { get { return getBool(K(GAMERECORDPARAMS.isFirstLoginGift)); } }
        public uint LoginRange { get { return getUInt(K(GAMERECORDPARAMS.dailyLoginGiftRange)); } }
    }
}
