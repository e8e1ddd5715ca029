using Newtonsoft.Json.Linq;
using ObleFen.Common.CREATE_DEFINE;
using ObleFen.Common.GUILD_DEFINE;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;

/// <summary>
/// The owner's side of a world-map town: town, owner, guild and the castle building.
/// </summary>
public class DisplayUnitParams : BaseParams
{
    public const string TOWNNAME = CreatePostKey.TOWNNAME;
    public const string OWNERNAME = CreatePostKey.PLAYERNAME;
    public const string OWNERLEVEL = "userlevel";
    public const string GUILDNAME = GuildPostKey.GUILDNAME;
    public const string DATACASTLE = "datacastle";

    public DisplayUnitParams() : base() { }
    public DisplayUnitParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public string townName { get { return getString(TOWNNAME); } }
    public string ownerName { get { return getString(OWNERNAME); } }
    public uint ownerLevel { get { return getUInt(OWNERLEVEL); } }
    /// <summary>Empty when the owner has no guild.</summary>
    public string guildName { get { return getString(GUILDNAME); } }

    /// <summary>The town's castle; null when the reply has none.</summary>
    public BuildUnit CastleData
    {
        get
        {
            JToken t;
            if (!CheckIsExist(DATACASTLE, out t) || !(t is JObject)) return null;
            BuildUnit castle = new BuildUnit();
            castle.JSONReload((JObject)t);
            return castle;
        }
    }
}
