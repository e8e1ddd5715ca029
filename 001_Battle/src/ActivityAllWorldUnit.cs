using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// A world-map unit that has a battle going on.
/// </summary>
public class ActivityAllWorldUnit : BaseParams
{
    public const string WORLDID = "wid";

    public ActivityAllWorldUnit() : base() { }
    public ActivityAllWorldUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint uWID { get { return getUInt(WORLDID); } }
}
