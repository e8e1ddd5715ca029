using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

namespace Utilities.GUI.Common
{
    /// <summary>
    /// The world-map broadcasts of the last half hour, newest as the server orders them.
    /// </summary>
    public class WorldBroadcastParams : ArrayParams<WorldBroadcastUnit>
    {
        public WorldBroadcastParams() : base() { }
        public WorldBroadcastParams(JArray receivedJSONArray) : base(receivedJSONArray) { }
    }
}
