using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Town;

/// <summary>
/// Reply of a market exchange: the town's resources and the changed records.
/// </summary>
public class MarketExchangeResponseParams : ComplexTownResponseParams
{
    public MarketExchangeResponseParams() : base() { }
    public MarketExchangeResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }
}
