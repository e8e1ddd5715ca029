using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;

/// <summary>
/// One stigmata on the world map: its id, the world unit it lies on and the user who holds it.
/// </summary>
public class StigmataUnit : BaseParams
{
    public const string ID = "id";
    public const string WORLDID = "wid";
    public const string USERID = "uid";

    public StigmataUnit() : base() { }
    public StigmataUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint uID { get { return getUInt(ID); } }
    public uint uWID { get { return getUInt(WORLDID); } }
    /// <summary>0 while nobody holds it.</summary>
    public uint uUID { get { return getUInt(USERID); } }

    /// <summary>
    /// True when the user's stigmata information (the record's stigmata id and the time it stays
    /// good until, in ticks) names this stigmata and has not run out.
    /// </summary>
    public bool getIsStigmataNearestAndCouldBeGotAndHadGotInfor(uint uInformationStigmataID, long lInformationEndTicks)
    {
        return uInformationStigmataID == uID && lInformationEndTicks > ClientParams.NOWSERVERUTCTIME.Ticks;
    }
}
