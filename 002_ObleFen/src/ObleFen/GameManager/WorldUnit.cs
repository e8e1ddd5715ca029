using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.WORLDMAP_DEFINE;
using ObleFen.GameData.SQLWildMap;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;

/// <summary>
/// One tile of the world map: its place, kind and level, the country that holds it, the town
/// standing on it (targetid) and, for towns, the owner's side (DisplayUnitParams).
/// </summary>
public class WorldUnit : BaseParams
{
    /// <summary>
    /// Tile kinds. Several screens name the same kind differently (a territory's position
    /// FRONTLINE..OUTSIDE is the terrain Empty..Town); the stigmata kinds come after.
    /// </summary>
    public enum MAPTYPE
    {
        none = 0, None = none,
        Empty = 1, FRONTLINE = Empty,
        Farm = 2, RADIAL = Farm,
        Forest = 3, CORE = Forest,
        Lake = 4, OUTERLINE = Lake,
        Mountain = 5, BACKLINE = Mountain,
        Town = 6, town = Town, OUTSIDE = Town, CASTLE = Town,
        MtWarTownWar = 7,
        MONSTER_CAMP = 8,
        MAPTYPE_CASTLE = 11, MAPTYPE_BREWARY, MAPTYPE_RANCH, MAPTYPE_FORGE, MAPTYPE_PORT, MAPTYPE_FORTRESS,
    }

    public const string IDPARAMS = "id";
    public const string TILEXPARAMS = "tilex";
    public const string TILEYPARAMS = "tiley";
    public const string LEVELPARAMS = "level";
    public const string TYPEPARAMS = "type";
    public const string COUNTRYPARAMS = "country";
    public const string TARGETIDPARAMS = "targetid";
    public const string PICPARAMS = "pic";
    public const string WILDMAPPARAMS = "wildmap";
    public const string DATADISPLAY = "datadisplay";

    public WorldUnit() : base() { }
    public WorldUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public uint ID { get { return getUInt(IDPARAMS); } }
    public int TileX { get { return getInt(TILEXPARAMS); } }
    public int TileY { get { return getInt(TILEYPARAMS); } }
    public int Level { get { return getInt(LEVELPARAMS); } }
    public MAPTYPE Type { get { return (MAPTYPE)getInt(TYPEPARAMS); } }
    public uint uCountry { get { return getUInt(COUNTRYPARAMS); } }
    public uint uTargetID { get { return getUInt(TARGETIDPARAMS); } }
    public string PicName { get { return getString(PICPARAMS); } }
    public string Coord { get { return string.Format("({0},{1})", TileX, TileY); } }
    public _WILDMAPUNITDATA_ WildMapUnitData { get { return _WILDMAPUNITDATA_.GetData(getUInt(WILDMAPPARAMS)); } }
    /// <summary>Null for tiles no player holds.</summary>
    public DisplayUnitParams displayUnit { get { JObject o = getObject(DATADISPLAY); return o == null ? null : new DisplayUnitParams(o); } }

    /// <summary>
    /// Distance in tiles from the player's default town.
    /// </summary>
    public float fRange
    {
        get
        {
            TownParams towns = GData.Instance.GetParam<TownParams>();
            TownUnit town = towns == null ? null : towns.GetDefaultTown();
            if (town == null) return 0f;
            float dx = TileX - town.nWorldX, dy = TileY - town.nWorldY;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
    }

    /// <summary>
    /// Time to march here: 30 seconds a tile.
    /// </summary>
    public string moveTime { get { TimeSpan t = new TimeSpan((long)(fRange * 300000000)); return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds); } }

    /// <summary>
    /// Fields of a world battle on this tile with these mercenaries (mercid1.. in order).
    /// </summary>
    public Dictionary<string, string> worldBattleParams(List<MercenaryUnit> mercenaries)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields[WorldMapPostKey.WORLDMAPID] = ID.ToString();
        int nCount = 0;
        if (mercenaries != null)
            foreach (MercenaryUnit each in mercenaries)
                if (each != null) fields[string.Format(WorldMapPostKey.MERCIDFORMAT, ++nCount)] = each.uId.ToString();
        fields[WorldMapPostKey.MERCCOUNT] = nCount.ToString();
        return fields;
    }
}
