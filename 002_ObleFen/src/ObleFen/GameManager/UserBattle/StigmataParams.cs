using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// The stigmatas on the world map.
    /// </summary>
    public class StigmataParams : ArrayParams<StigmataUnit>
    {
        public StigmataParams() : base() { }
        public StigmataParams(JArray receivedJSONArray) : base(receivedJSONArray) { }
    }
}
