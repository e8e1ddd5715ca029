using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.IabHalper;

/// <summary>
/// Reply of the point-purchase log: the point purchases and the monthly-plan purchases.
/// </summary>
public class IabPruchasedLogResponse : BaseParams
{
    public const string DATAIABLOG = "dataiablog";
    public const string DATAIABMONTHLOG = "dataiabmonthlog";

    public IabPruchasedLogResponse() : base() { }
    public IabPruchasedLogResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Null when the reply has no such log.</summary>
    public ArrayParams<IabPurchasedUnit> responseIabPurchaseLog { get { JArray a = getArray(DATAIABLOG); return a == null ? null : new ArrayParams<IabPurchasedUnit>(a); } }
    public ArrayParams<IabPurchaseMonthUnit> responseIabPurchaseMonthLog { get { JArray a = getArray(DATAIABMONTHLOG); return a == null ? null : new ArrayParams<IabPurchaseMonthUnit>(a); } }
}
