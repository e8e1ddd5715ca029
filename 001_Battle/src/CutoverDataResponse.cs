using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.ValidCutover;

/// <summary>
/// Reply of asking for or using a device-transfer account: the result and the account.
/// </summary>
public class CutoverDataResponse : BaseParams
{
    public const string CUTOVERRESULT = "cutoverresult";
    public const string DATACUTOVER = "datacutover";

    public CutoverDataResponse() : base() { }
    public CutoverDataResponse(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public ValidCutoverResult validCutoverResult { get { return (ValidCutoverResult)getInt(CUTOVERRESULT); } }

    /// <summary>Null when the reply has no account.</summary>
    public ValidCutover validCutover
    {
        get
        {
            JToken t;
            return CheckIsExist(DATACUTOVER, out t) && t is JObject ? new ValidCutover((JObject)t) : null;
        }
    }
}
