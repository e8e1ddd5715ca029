using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Convenience
{
    /// <summary>
    /// The server's prices of the conveniences (speed-ups, cancels): one key per ConvenienceType
    /// number, valued by its price in points.
    /// </summary>
    public class ConvenienceParams : BaseParams
    {
        public ConvenienceParams() : base() { }
        public ConvenienceParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public Dictionary<ConvenienceType, int> currentConvenienceParams
        {
            get
            {
                Dictionary<ConvenienceType, int> prices = new Dictionary<ConvenienceType, int>();
                foreach (KeyValuePair<string, JToken> each in m_JsonObject)
                {
                    int nType;
                    if (int.TryParse(each.Key, out nType)) prices[(ConvenienceType)nType] = Convert.ToInt32(each.Value.ToString());
                }
                return prices;
            }
        }

        /// <summary>
        /// The price of one convenience; 0 when the server gave none.
        /// </summary>
        public static int GetPrice(ConvenienceType type, Dictionary<ConvenienceType, int> prices)
        {
            int nPrice;
            return (prices != null && prices.TryGetValue(type, out nPrice)) ? nPrice : 0;
        }
    }
}
