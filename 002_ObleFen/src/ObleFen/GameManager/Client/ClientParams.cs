/*
 * Holds the login reply. Its constructor stores the session id and the server time in static
 * fields, which pushSID and NOWSERVERUTCTIME use for every later request. The JSONReload override
 * splits the reply into typed parts: single objects through part<T>, arrays through each list
 * type's constructor, and the friend, new-request and post parts from the whole object. The base
 * constructor calls JSONReload, so the parts exist before the constructor body updates the
 * statics.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Friend;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Quest;
using ObleFen.GameManager.TechnologyForBuild;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.GameManager.UserBattle;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Client
{
    /// <summary>
    /// The login (and create-user) reply: the session, the server's time and every starting
    /// state part. Building one takes its session and time as the current ones.
    /// </summary>
    public class ClientParams : BaseParams
    {
        /// <summary>
        /// The reply's keys (the friend, post and new-request parts keep their own keys).
        /// </summary>
        public enum CLIENT_PARAM
        {
            /// <summary>
            /// Each member's ToString is the JSON key, so renaming a member changes the key that is
            /// read.
            /// </summary>
            sid,
            servertime,
            worldupdatetime,
            dataaccount,
            datauser,
            datagamerecord,
            datagamerecords,
            datatowns,
            databuildings,
            datamercenaries,
            datamercskills,
            dataconvenience,
            datamercactivities,
            dataitems,
            dataquests,
            datafriendgift,
            dataworlds,
            datatechnologies,
            dataguild,
            dataguildmember,
            datacampaignevents,
        }

        #region Session and server time
        /// <summary>
        /// Empty until a login reply that carries sid has been built, so earlier requests send an
        /// empty session.
        /// </summary>
        private static string g_SID = string.Empty;
        private static DateTime g_ServerTime = DateTime.MinValue;
        /// <summary>
        /// The Unity Time.time value at the moment servertime was read, the base for
        /// NOWSERVERUTCTIME.
        /// </summary>
        private static float g_ReceivedAt;

        public static bool IsGM;
        public static bool IsInputSerial;

        /// <summary>
        /// The server's time as the last login reply gave it.
        /// </summary>
        public static DateTime receivedSystemBase { get { return g_ServerTime; } }

        /// <summary>
        /// The server's time now: the received time advanced by the game clock since; MinValue
        /// before any login reply.
        /// </summary>
        public static DateTime NOWSERVERUTCTIME
        {
            // Uses Time.time, which follows Time.timeScale. With servertime received at Time.time
            // 12.5 and now at 20.0, the result is the received time plus 7.5 seconds.
            get { return g_ServerTime == DateTime.MinValue ? DateTime.MinValue : g_ServerTime.AddSeconds(UnityEngine.Time.time - g_ReceivedAt); }
        }

        /// <summary>
        /// Before any login this stamps DateTime.MinValue, because NOWSERVERUTCTIME returns it
        /// then.
        /// </summary>
        public static string NOWTIMESTAMP { get { return Localize.GenerateTimeStamp(NOWSERVERUTCTIME); } }

        public static Dictionary<string, string> pushSID() { return pushSID(new Dictionary<string, string>()); }

        /// <summary>
        /// Adds the session the server gave at login to a request's fields.
        /// </summary>
        public static Dictionary<string, string> pushSID(Dictionary<string, string> target)
        {
            if (target == null) target = new Dictionary<string, string>();
            // Overwrites any sid already in the fields, and returns the same dictionary so calls
            // can be chained.
            target[CLIENT_PARAM.sid.ToString()] = g_SID;
            return target;
        }
        #endregion

        public ClientParams() : base() { }
        /// <summary>
        /// Only this constructor updates the statics. The default constructor and JSONReload calls
        /// leave the session and time as they were, and a reply without sid keeps the old session.
        /// </summary>
        public ClientParams(JObject receivedJSONObject) : base(receivedJSONObject)
        {
            JToken t;
            if (CheckIsExist(CLIENT_PARAM.sid.ToString(), out t)) g_SID = t.ToString();
            if (CheckIsExist(CLIENT_PARAM.servertime.ToString(), out t))
            {
                // The receive moment is recorded together with the time, so the two always belong
                // to the same reply.
                g_ServerTime = Localize.ConvertToDateTime(t.ToString());
                g_ReceivedAt = UnityEngine.Time.time;
            }
        }

        private static string K(CLIENT_PARAM key) { return key.ToString(); }
        private T part<T>(CLIENT_PARAM key) where T : BaseParams, new()
        {
            JObject o = getObject(K(key));
            // An absent key or a value that isn't an object gives null, not an empty part.
            if (o == null) return null;
            T unit = new T();
            unit.JSONReload(o);
            return unit;
        }

        public bool SUCCESS { get { return Result; } }
        public int WORLDUPDATETIME { get { return getInt(K(CLIENT_PARAM.worldupdatetime)); } }

        private AccountParams m_Account;
        private UserParams m_User;
        private GameRecordParams m_GameRecord;
        private GameRecordsParams m_UserGameRecord;
        private TownParams m_Towns;
        private BuildParams m_Builds;
        private MercenariesParams m_Mercenaries;
        private MercenarySkillsParams m_Skills;
        private ConvenienceParams m_Convenience;
        private MercenariesActivitiesParams m_Activities;
        private AllItemsParams m_Items;
        private QuestsParams m_Quests;
        private FriendGiftUnit m_FriendGift;
        private WorldParams m_Worlds;
        private TechnologyForBuildParams m_Technologies;
        private GuildUnit m_Guild;
        private GuildMemberUnit m_GuildMember;
        private CampaignEventUnitsParams m_CampaignEvents;
        private FriendDataSetParams m_NewFriend;
        private NewRequestesParams m_NewRequest;
        private PostsSetParams m_NewPosts;

        public override void JSONReload(JObject receivedJSONObject)
        {
            base.JSONReload(receivedJSONObject);
            m_Account = part<AccountParams>(CLIENT_PARAM.dataaccount);
            m_User = part<UserParams>(CLIENT_PARAM.datauser);
            m_GameRecord = part<GameRecordParams>(CLIENT_PARAM.datagamerecord);
            m_Convenience = part<ConvenienceParams>(CLIENT_PARAM.dataconvenience);
            m_FriendGift = part<FriendGiftUnit>(CLIENT_PARAM.datafriendgift);
            m_Guild = part<GuildUnit>(CLIENT_PARAM.dataguild);
            m_GuildMember = part<GuildMemberUnit>(CLIENT_PARAM.dataguildmember);
            // The array parts always get a new list object, even when getArray returns null for a
            // missing array.
            m_UserGameRecord = new GameRecordsParams(getArray(K(CLIENT_PARAM.datagamerecords)));
            m_Towns = new TownParams(getArray(K(CLIENT_PARAM.datatowns)));
            m_Builds = new BuildParams(getArray(K(CLIENT_PARAM.databuildings)));
            m_Mercenaries = new MercenariesParams(getArray(K(CLIENT_PARAM.datamercenaries)));
            m_Skills = new MercenarySkillsParams(getArray(K(CLIENT_PARAM.datamercskills)));
            m_Activities = new MercenariesActivitiesParams(getArray(K(CLIENT_PARAM.datamercactivities)));
            m_Items = new AllItemsParams(getArray(K(CLIENT_PARAM.dataitems)));
            m_Quests = new QuestsParams(getArray(K(CLIENT_PARAM.dataquests)));
            m_Worlds = new WorldParams(getArray(K(CLIENT_PARAM.dataworlds)));
            m_Technologies = new TechnologyForBuildParams(getArray(K(CLIENT_PARAM.datatechnologies)));
            m_CampaignEvents = new CampaignEventUnitsParams(getArray(K(CLIENT_PARAM.datacampaignevents)));
            // These three parts read their own keys from the whole reply, not from a nested
            // object.
            m_NewFriend = new FriendDataSetParams(m_JsonObject);
            m_NewRequest = new NewRequestesParams(m_JsonObject);
            m_NewPosts = new PostsSetParams(m_JsonObject);
        }

        /// <summary>
        /// Like the other single-object parts, this is null when its key was absent from the reply.
        /// </summary>
        public AccountParams account { get { return m_Account; } }
        /// <summary>
        /// Null when the account has no character yet.
        /// </summary>
        public UserParams user { get { return m_User; } }
        public GameRecordParams gameRecord { get { return m_GameRecord; } }
        public GameRecordsParams userGameRecord { get { return m_UserGameRecord; } }
        public TownParams townUnits { get { return m_Towns; } }
        public BuildParams buildUnits { get { return m_Builds; } }
        public MercenariesParams mercenaries { get { return m_Mercenaries; } }
        public MercenarySkillsParams mercenariesSkills { get { return m_Skills; } }
        public ConvenienceParams convenienceParams { get { return m_Convenience; } }
        public MercenariesActivitiesParams mercenariesActivities { get { return m_Activities; } }
        public AllItemsParams allItemUnits { get { return m_Items; } }
        public QuestsParams questUnits { get { return m_Quests; } }
        public FriendDataSetParams newFriend { get { return m_NewFriend; } }
        public FriendGiftUnit currentFriendGiftUnit { get { return m_FriendGift; } }
        public WorldParams worldUnits { get { return m_Worlds; } }
        public TechnologyForBuildParams technologyForBuilds { get { return m_Technologies; } }
        public NewRequestesParams newRequest { get { return m_NewRequest; } }
        public PostsSetParams newPosts { get { return m_NewPosts; } }
        public GuildUnit guildUnit { get { return m_Guild; } }
        public GuildMemberUnit selfMemberDetail { get { return m_GuildMember; } }
        public CampaignEventUnitsParams campaignEvents { get { return m_CampaignEvents; } }
    }
}
