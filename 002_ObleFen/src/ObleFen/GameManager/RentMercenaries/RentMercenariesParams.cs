using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.RentMercenaries
{
    /// <summary>
    /// The rented-mercenary state of the last reply that carried it (login, mercenary count
    /// check, dismiss, rent store).
    /// </summary>
    public class RentMercenariesParams : BaseParams
    {
        public RentMercenariesParams() : base() { }
        public RentMercenariesParams(JObject receivedJSONObject) : base(receivedJSONObject) { }
    }
}
