using System;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.NewRequest
{
    /// <summary>
    /// News for one menu (type is the MenuButton name): when its content last changed.
    /// </summary>
    public class NewRequestUnit : BaseParams
    {
        public const string TYPEPARAMS = "type";
        public const string UPDATETIMEPARAMS = "updatetime";

        public NewRequestUnit() : base() { }
        public NewRequestUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public string type { get { return getString(TYPEPARAMS); } }
        public DateTime updateTime { get { return getTime(UPDATETIMEPARAMS); } }
    }
}
