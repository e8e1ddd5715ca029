using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Mercenary
{
    /// <summary>
    /// Reply of the recruitable-mercenaries service: the mercenary data ids that can be recruited.
    /// </summary>
    public class RecruitComplexAbleMercenary : BaseParams
    {
        public const string RECRUITABLEMERCS = "recruitablemercs";

        public RecruitComplexAbleMercenary() : base() { }
        public RecruitComplexAbleMercenary(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Empty when the reply has none.</summary>
        public List<uint> allrecruitablemerc
        {
            get
            {
                JToken t;
                List<uint> ids = new List<uint>();
                if (CheckIsExist(RECRUITABLEMERCS, out t) && t is JArray)
                    foreach (JToken each in (JArray)t) ids.Add(Convert.ToUInt32(each.ToString()));
                return ids;
            }
        }
    }
}
