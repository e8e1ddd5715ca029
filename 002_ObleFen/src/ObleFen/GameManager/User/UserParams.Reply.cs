using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLLieutenantTalk;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameManager.GameRecord;
using ObleFen.InterfaceManager;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.User
{
    /// <summary>
    /// The player's user part (login reply, profile replies); keys are the USERPARAMS names.
    /// Labels bind to its keys through ParamsCallBackInterface.
    /// </summary>
    public class UserParams : BaseParams, ParamsCallBackInterface
    {
        public UserParams() : base() { }
        public UserParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        private static string K(USERPARAMS key) { return key.ToString(); }

        public int nId { get { return getInt(K(USERPARAMS.id)); } }
        public string pName { get { return getString(K(USERPARAMS.name)); } }
        public RACETYPE race { get { return (RACETYPE)getInt(K(USERPARAMS.race)); } }
        public uint uLevel { get { return getUInt(K(USERPARAMS.level)); } }
        public int nExp { get { return getInt(K(USERPARAMS.exp)); } }
        public int nPrestige { get { return getInt(K(USERPARAMS.prestige)); } }
        public int nReward { get { return getInt(K(USERPARAMS.reward)); } }
        public int nCrystal { get { return getInt(K(USERPARAMS.crystal)); } }
        public int nGold { get { return getInt(K(USERPARAMS.gold)); } }
        public int nCrusade { get { return getInt(K(USERPARAMS.crusade)); } }
        public Lieutenants lieutenant { get { return (Lieutenants)getInt(K(USERPARAMS.lieutenant)); } }
        public string pIntroduction { get { return getString(K(USERPARAMS.introduction)); } set { setValue(K(USERPARAMS.introduction), value); } }
        public DateTime finallogintime { get { return getTime(K(USERPARAMS.finallogintime)); } }

        /// <summary>
        /// Stores a text value under a key (e.g. the account balances the menu labels show).
        /// </summary>
        public void Add(string key, string value) { setValue(key, value); }

        /// <summary>
        /// What the user holds of a currency; the gold kinds are all paid in gold.
        /// </summary>
        public int getPointWithType(CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Gold:
                case CurrencyType.Goldex:
                case CurrencyType.GoldA:
                case CurrencyType.GoldB: return nGold;
                case CurrencyType.Crystal: return nCrystal;
                case CurrencyType.Reward: return nReward;
                case CurrencyType.VipPoint: return getInt(K(USERPARAMS.vippoints));
                default: return 0;
            }
        }

        public bool isBirthDay(DateTime serverTime)
        {
            return getInt(K(USERPARAMS.birthdayMon)) == serverTime.Month && getInt(K(USERPARAMS.birthdayDay)) == serverTime.Day;
        }

        /// <summary>
        /// One randomly chosen lead line among the talk groups whose conditions hold, with its group.
        /// </summary>
        public Queue<_LIEUTENANTTALKDATA_> lieutenantTriggerGroupTalks(LieutenantTalkType talkType, GameRecordParams record, DateTime nowServerTime)
        {
            return _LIEUTENANTTALKDATA_.getGroupTalks(_LIEUTENANTTALKDATA_.randomSelect(_LIEUTENANTTALKDATA_.getAllTriggerTalksWithType(lieutenant, talkType, this, record, nowServerTime)));
        }

        /// <summary>
        /// One randomly chosen line among all lines whose conditions hold, with its group.
        /// </summary>
        public Queue<_LIEUTENANTTALKDATA_> lieutenantAllTalks(LieutenantTalkType talkType, GameRecordParams record, DateTime nowServerTime)
        {
            return _LIEUTENANTTALKDATA_.getGroupTalks(_LIEUTENANTTALKDATA_.randomSelect(_LIEUTENANTTALKDATA_.getTalksWithType(lieutenant, talkType, this, record, nowServerTime)));
        }
    }
}
