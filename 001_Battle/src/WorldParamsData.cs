using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.UserBattle;
using Utilities.GUI.Common;

/// <summary>
/// The world-map parts of a reply: the stigmatas and the broadcasts.
/// </summary>
public class WorldParamsData : BaseParams
{
    public const string DATASTIGMATA_KEY = "datastigmata";
    public const string DATAWORLDBROADCAST_KEY = "dataworldbroadcast";

    public WorldParamsData() : base() { }
    public WorldParamsData(string receivedJSONCode) : base(receivedJSONCode) { }
    public WorldParamsData(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Null when the reply has no stigmata list.</summary>
    public StigmataParams DATASTIGMATA { get { JArray a = getArray(DATASTIGMATA_KEY); return a == null ? null : new StigmataParams(a); } }
    /// <summary>Empty when the reply has no broadcasts.</summary>
    public WorldBroadcastParams DATAWORLDBROADCAST { get { return new WorldBroadcastParams(getArray(DATAWORLDBROADCAST_KEY)); } }
}
