using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.IabHalper;

/// <summary>
/// Reply of the item-purchase log.
/// </summary>
public class ItemPruchasedLogResponse : BaseParams
{
    public const string DATAITEMLOG = "dataitemlog";

    public ItemPruchasedLogResponse() : base() { }
    public ItemPruchasedLogResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>Empty when the reply has no log.</summary>
    public ArrayParams<ItemPurchasedUnit> responseItemPurchaseLog { get { return new ArrayParams<ItemPurchasedUnit>(getArray(DATAITEMLOG)); } }
}
