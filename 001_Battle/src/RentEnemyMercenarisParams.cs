using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// The last enemy-garrison reply, kept whole in GData for the screens that show that enemy.
/// </summary>
public class RentEnemyMercenarisParams : BaseParams
{
    public RentEnemyMercenarisParams() : base() { }
    public RentEnemyMercenarisParams(JToken receivedJSONToken) : base(receivedJSONToken as JObject) { }
}
