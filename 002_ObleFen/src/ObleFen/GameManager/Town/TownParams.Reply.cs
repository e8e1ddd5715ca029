using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Town
{
    /// <summary>
    /// The player's towns (an array of TownUnit).
    /// </summary>
    public class TownParams : ArrayParams<TownUnit>
    {
        public TownParams() : base() { }
        public TownParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        /// <summary>
        /// The town marked default, else the first one.
        /// </summary>
        public TownUnit GetDefaultTown()
        {
            TownUnit pTown = Find(x => x.isDefault);
            return (pTown != null || Count == 0) ? pTown : m_Units[0];
        }

        public TownUnit GetArrayTown(int index) { return (index >= 0 && index < Count) ? m_Units[index] : null; }

        /// <summary>
        /// The town of that id; a negative id asks for the default town.
        /// </summary>
        public TownUnit GetTown(int townId) { return townId < 0 ? GetDefaultTown() : Find(x => x.uId == townId); }
    }
}
