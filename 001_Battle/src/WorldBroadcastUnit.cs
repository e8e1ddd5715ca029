using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// One world-map broadcast: its id, time and the comma-separated arguments of its text.
/// </summary>
public class WorldBroadcastUnit : BaseParams
{
    public const string ID = "id";
    public const string CONTEXT = "context";
    public const string UPDATETIME = "updatetime";

    public WorldBroadcastUnit() : base() { }
    public WorldBroadcastUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint uID { get { return getUInt(ID); } }
    public string pContext { get { return getString(CONTEXT); } }
    public DateTime lastUpdateTime { get { return getTime(UPDATETIME); } }
}
