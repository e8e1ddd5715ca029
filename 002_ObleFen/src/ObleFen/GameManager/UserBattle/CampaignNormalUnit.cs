using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLMap;

namespace ObleFen.GameManager.UserBattle
{
    /// <summary>
    /// One campaign the player can fight: its id (SQLMap uMapCampagin), group, name, pictures,
    /// the area its maps belong to and its place in the list.
    /// </summary>
    public class CampaignNormalUnit : BaseParams
    {
        public const string ID = "id";
        public const string GROUP = "group";
        public const string NAME = "name";
        public const string MODETITLE = "modetitle";
        public const string IMAGEPIC = "imagepic";
        public const string MAPPIC = "mappic";
        public const string AREATYPE = "areatype";
        public const string SORT = "sort";

        public CampaignNormalUnit() : base() { }
        public CampaignNormalUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uID { get { return getUInt(ID); } }
        public uint uGroup { get { return getUInt(GROUP); } }
        public string pName { get { return getString(NAME); } }
        /// <summary>The mode line under the name on the campaign card.</summary>
        public string CAMPAIN_MODE_CARD_TITLE { get { return getString(MODETITLE); } }
        /// <summary>Sprite of the campaign card in the Events atlas.</summary>
        public string imagePicPath { get { return getString(IMAGEPIC); } }
        /// <summary>Background of the campaign's maps in BattleMaps.</summary>
        public string mapPicPath { get { return getString(MAPPIC); } }
        public AreaType mapCampagin { get { return (AreaType)getInt(AREATYPE); } }
        /// <summary>Object name that orders the cards by the server's sort (grids sort by name).</summary>
        public string sortedName { get { return string.Format("{0:D5}_{1:D5}", getUInt(SORT), uID); } }
    }
}
