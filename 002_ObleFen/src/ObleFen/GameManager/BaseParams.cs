/*
 * Wraps one JSON object and reads keys from it. An absent key and a null value both count as
 * missing, and each typed reader then returns its default: empty string, 0, false,
 * DateTime.MinValue or null. Subclasses add properties over these readers. Delegates can be bound
 * per key: they are called at once when bound, again when that key is set through setValue, and
 * all of them on every JSONReload.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.LOGIN_DEFINE;
using ObleFen.GameManager.Client;

namespace ObleFen.GameManager
{
    /// <summary>
    /// One JSON object of a server reply (the envelope keys are LoginPostKey's) and the base of
    /// every typed reply part that GData stores.
    /// </summary>
    public class BaseParams
    {
        /// <summary>
        /// Never null: each constructor and JSONReload puts an empty object here when given
        /// nothing.
        /// </summary>
        protected JObject m_JsonObject;
        public JObject jsonObject { get { return m_JsonObject; } }

        public BaseParams() { m_JsonObject = new JObject(); }
        public BaseParams(string receivedJSONCode) { JSONReload(JObject.Parse(receivedJSONCode)); }
        public BaseParams(JObject receivedJSONObject) { JSONReload(receivedJSONObject); }

        /// <summary>
        /// Takes a new object as the data; null leaves an empty one.
        /// </summary>
        public virtual void JSONReload(JObject receivedJSONObject)
        {
            // Subclasses that override JSONReload run this first. A null object becomes an empty
            // one, so readers never see a null object.
            m_JsonObject = receivedJSONObject ?? new JObject();
            if (m_CallBacks != null)
                foreach (string key in new List<string>(m_CallBacks.Keys)) CallDelegate(key);
        }

        public void JSONReload(string receivedJSONCode) { JSONReload(JObject.Parse(receivedJSONCode)); }

        #region Readers
        /// <summary>
        /// True when the key is present with a non-null value.
        /// </summary>
        public bool CheckIsExist(string key, out JToken token)
        {
            // A key present with a JSON null is treated as absent, and the token comes back null.
            if (m_JsonObject.TryGetValue(key, out token) && token.Type != JTokenType.Null)
                return true;
            token = null;
            return false;
        }

        public bool tryGetValue(string key, out JToken token) { return CheckIsExist(key, out token); }

        public bool tryGetValue<T>(string key, ref T token) where T : JToken
        {
            JToken pToken;
            if (!CheckIsExist(key, out pToken)) return false;
            token = pToken as T;
            return true;
        }

        protected string getString(string key) { JToken t; return CheckIsExist(key, out t) ? t.ToString() : string.Empty; }
        /// <summary>
        /// The text is converted with Convert, so a present value such as "12" reads as 12, and a
        /// missing key reads as 0.
        /// </summary>
        protected uint getUInt(string key) { JToken t; return CheckIsExist(key, out t) ? Convert.ToUInt32(t.ToString()) : 0; }
        protected int getInt(string key) { JToken t; return CheckIsExist(key, out t) ? Convert.ToInt32(t.ToString()) : 0; }
        protected float getFloat(string key) { JToken t; return CheckIsExist(key, out t) ? Convert.ToSingle(t.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0f; }
        protected bool getBool(string key)
        {
            JToken t;
            if (!CheckIsExist(key, out t)) return false;
            // A JSON boolean is used as is. Otherwise only "0" and any casing of "false" read as
            // false, so "1", "2" and "yes" all read true.
            return t.Type == JTokenType.Boolean ? (bool)t : t.ToString() != "0" && t.ToString().ToLower() != "false";
        }
        /// <summary>
        /// Unix seconds in the region's time zone (Localize.ConvertToDateTime); MinValue when absent.
        /// </summary>
        protected DateTime getTime(string key) { JToken t; return CheckIsExist(key, out t) ? Utilities.Common.Localize.ConvertToDateTime(t.ToString()) : DateTime.MinValue; }
        protected JObject getObject(string key) { JToken t; return CheckIsExist(key, out t) ? t as JObject : null; }
        protected JArray getArray(string key) { JToken t; return CheckIsExist(key, out t) ? t as JArray : null; }
        /// <summary>
        /// Stores the value and tells the delegates bound to that key.
        /// </summary>
        protected void setValue(string key, JToken value) { m_JsonObject[key] = value; CallDelegate(key); }
        /// <summary>
        /// Stores a unix timestamp. Unlike setValue, it calls no delegates.
        /// </summary>
        protected void setTime(string key, DateTime value) { m_JsonObject[key] = Utilities.Common.Localize.GenerateTimeStamp(value); }
        #endregion

        #region Envelope
        /// <summary>
        /// Success is result true (or 0, as LoginPostKey.RESULT describes it).
        /// </summary>
        public bool Result
        {
            get
            {
                JToken t;
                if (!CheckIsExist(LoginPostKey.RESULT, out t)) return false;
                // A boolean result is taken directly. Any other value succeeds only as the text
                // "0", so 0 gives true, and 1 or a missing key gives false.
                return t.Type == JTokenType.Boolean ? (bool)t : t.ToString() == "0";
            }
        }
        public string Error { get { return getString(LoginPostKey.ERROR); } }
        /// <summary>
        /// A missing code reads as 0 and is cast to ServerResultCode.
        /// </summary>
        public ServerResultCode ResultCode { get { return (ServerResultCode)getInt(LoginPostKey.RESULTCODE); } }
        public string ResultMessage { get { return getString(LoginPostKey.RESULTMESSAGE); } }
        public bool bAllowedOpenWorldMap { get { return getBool(LoginPostKey.ALLOWWORLDMAP); } }
        public DateTime worldMapStartTime { get { return getTime(LoginPostKey.WORLDMAPSTARTTIME); } }
        public DateTime worldMapCloseTime { get { return getTime(LoginPostKey.WORLDMAPCLOSETIME); } }
        #endregion

        #region ParamsCallBackInterface (for the parts whose fields labels show)
        /// <summary>
        /// Created on the first PushDelegate, so objects with no bindings pay nothing for it.
        /// </summary>
        private Dictionary<string, GLoader.voidListenerByString> m_CallBacks;

        /// <summary>
        /// Binds a delegate to a key and calls it at once with the key's current text.
        /// </summary>
        public void PushDelegate(string stringID, GLoader.voidListenerByString receivedDelegate)
        {
            if (stringID == null || receivedDelegate == null) return;
            if (m_CallBacks == null) m_CallBacks = new Dictionary<string, GLoader.voidListenerByString>();
            GLoader.voidListenerByString pCurrent;
            m_CallBacks.TryGetValue(stringID, out pCurrent);
            // Adding to a null current value gives just the new delegate; otherwise the new one is
            // appended to the multicast chain.
            m_CallBacks[stringID] = pCurrent + receivedDelegate;
            // The new delegate is called once right away with the key's current text, so a bound
            // label shows a value without waiting for the next change.
            receivedDelegate(getString(stringID));
        }

        public void RemoveDelegate(string stringID, GLoader.voidListenerByString removeCallBack)
        {
            GLoader.voidListenerByString pCurrent;
            if (stringID == null || m_CallBacks == null || !m_CallBacks.TryGetValue(stringID, out pCurrent)) return;
            pCurrent -= removeCallBack;
            // The entry is dropped once its last delegate is removed, so CallDelegate and
            // JSONReload skip that key.
            if (pCurrent == null) m_CallBacks.Remove(stringID); else m_CallBacks[stringID] = pCurrent;
        }

        public void CallDelegate(string stringID)
        {
            GLoader.voidListenerByString pCurrent;
            // Delegates get the key's text through getString, "" when absent, never the raw token.
            if (stringID != null && m_CallBacks != null && m_CallBacks.TryGetValue(stringID, out pCurrent)) pCurrent(getString(stringID));
        }
        #endregion

        /// <summary>
        /// Prints compact JSON on a single line.
        /// </summary>
        public override string ToString() { return m_JsonObject.ToString(Newtonsoft.Json.Formatting.None); }
    }
}
