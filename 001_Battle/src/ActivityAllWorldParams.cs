using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// The world-map units that have battles going on, as the last world refresh gave them.
/// </summary>
public class ActivityAllWorldParams : ArrayParams<ActivityAllWorldUnit>
{
    public ActivityAllWorldParams() : base() { }
    public ActivityAllWorldParams(JArray receivedJSONArray) : base(receivedJSONArray) { }
}
