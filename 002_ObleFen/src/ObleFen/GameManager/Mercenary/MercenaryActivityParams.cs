using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.MercenariesActivities;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// One running activity of a mercenary (adventure, conscription, battle, moving, ...): its
    /// state (MERCENARYSTATE, as its number), target, start and finish time and one parameter
    /// (e.g. the soldiers it takes along).
    /// </summary>
    public class MercenaryActivityParams : BaseParams
    {
        public const string MIDPARAMS = "mid";
        public const string TYPEPARAMS = "type";
        public const string TARGETPARAMS = "target";
        public const string STARTTIMEPARAMS = "starttime";
        public const string FINISHTIMEPARAMS = "finishtime";
        public const string PARAM1PARAMS = "param1";

        public MercenaryActivityParams() : base() { }
        public MercenaryActivityParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uMid { get { return getUInt(MIDPARAMS); } }
        public MERCENARYSTATE type { get { return (MERCENARYSTATE)getInt(TYPEPARAMS); } }
        public string pTargetID { get { return getString(TARGETPARAMS); } }
        public DateTime startTime { get { return getTime(STARTTIMEPARAMS); } }
        public DateTime finishTime { get { return getTime(FINISHTIMEPARAMS); } }
        public uint uParam1 { get { return getUInt(PARAM1PARAMS); } }
    }
}
