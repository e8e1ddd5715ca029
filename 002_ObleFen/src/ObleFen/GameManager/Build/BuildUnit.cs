/*
 * Holds one building, or a planned building, on a town plot. Its key names come from BUILDPARAMS
 * member names, and its table data is looked up by type and level. InstanceDisplay builds a
 * preview unit with no id on the client. createParams and createParamsWithType turn a unit into
 * request fields for a town, so callers can post actions on the plot.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.Common.BUILDING_DEFINE;
using ObleFen.GameData.SQLBuilding;
using ObleFen.GameData.SQLMapUnit;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// One building on a town plot and its work queue; keys are the BUILDPARAMS names (tid is the
    /// town's id, qtime the unix time the queued work ends).
    /// </summary>
    public class BuildUnit : BaseParams
    {
        /// <summary>
        /// nameof gives exactly the BUILDPARAMS member name, so the JSON key always matches that
        /// member.
        /// </summary>
        public const string IDPARAMS = nameof(BUILDPARAMS.id);
        public const string TOWNPARAMS = nameof(BUILDPARAMS.tid);
        public const string TYPEPARAMS = nameof(BUILDPARAMS.type);
        public const string LEVELPARAMS = nameof(BUILDPARAMS.level);
        public const string TILEXPARAMS = nameof(BUILDPARAMS.tilex);
        public const string TILEYPARAMS = nameof(BUILDPARAMS.tiley);
        public const string FROMACTIONPARAMS = nameof(BUILDPARAMS.fromaction);
        public const string QACTIONPARAMS = nameof(BUILDPARAMS.qaction);
        public const string QSTARTTIMEPARAMS = nameof(BUILDPARAMS.qstarttime);
        public const string QTIMEPARAMS = nameof(BUILDPARAMS.qtime);
        public const string QLEVELPARAMS = nameof(BUILDPARAMS.qlevel);

        public BuildUnit() : base() { }
        public BuildUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// A building shown on a plot before the player confirms it: the building's level-1 data
        /// as the queued level, action Display.
        /// </summary>
        public static BuildUnit InstanceDisplay(_BUILDINGDATA_ data, TownUnit town, _MAPUNITDATA_ mapData)
        {
            // Returns null when any input is missing, so callers must check for null before using
            // the preview.
            if (data == null || town == null || mapData == null) return null;
            JObject o = new JObject();
            // No id key is written, so a preview's id reads 0.
            o[TOWNPARAMS] = town.uId;
            o[TYPEPARAMS] = (int)data.type;
            // The built level and the queued level are both set to the data's level, and the
            // queued action is Display.
            o[LEVELPARAMS] = data.nLevel;
            o[TILEXPARAMS] = mapData.tileX;
            o[TILEYPARAMS] = mapData.tileY;
            o[QACTIONPARAMS] = (int)ELOPATOWNGRIDACTIVE.Display;
            o[QLEVELPARAMS] = data.nLevel;
            return new BuildUnit(o);
        }

        public int id { get { return getInt(IDPARAMS); } }
        public int townID { get { return getInt(TOWNPARAMS); } }
        public BuildType type { get { return (BuildType)getInt(TYPEPARAMS); } }
        public int buildinglevel { get { return getInt(LEVELPARAMS); } }
        public int tileX { get { return getInt(TILEXPARAMS); } }
        public int tileY { get { return getInt(TILEYPARAMS); } }
        public int QLevel { get { return getInt(QLEVELPARAMS); } }
        public ELOPATOWNGRIDACTIVE QAction { get { return (ELOPATOWNGRIDACTIVE)getInt(QACTIONPARAMS); } }
        /// <summary>
        /// The setter goes through setValue, so delegates bound to this key are told about the
        /// change.
        /// </summary>
        public ELOPATOWNGRIDACTIVE fromQAction { get { return (ELOPATOWNGRIDACTIVE)getInt(FROMACTIONPARAMS); } set { setValue(FROMACTIONPARAMS, (int)value); } }
        /// <summary>
        /// Read through getTime, so a missing qtime gives DateTime.MinValue.
        /// </summary>
        public DateTime EndTime { get { return getTime(QTIMEPARAMS); } }

        public _BUILDINGDATA_ buildingData { get { return _BUILDINGDATA_.GetDataWithTypeAndLevel(type, buildinglevel); } }
        /// <summary>
        /// Looks up the table entry one level above the built level, such as level 4 for a level-3
        /// building.
        /// </summary>
        public _BUILDINGDATA_ nextbuildingData { get { return _BUILDINGDATA_.GetDataWithTypeAndLevel(type, buildinglevel + 1); } }
        public _BUILDINGDATA_ qBuildingData { get { return _BUILDINGDATA_.GetDataWithTypeAndLevel(type, QLevel); } }
        /// <summary>
        /// What the plot shows: the built level, or the queued one while nothing is built yet.
        /// </summary>
        public _BUILDINGDATA_ buildingDataWithQAction { get { return buildingData ?? qBuildingData; } }
        public _MAPUNITDATA_ mapUnitData { get { return _MAPUNITDATA_.GetData(tileX, tileY); } }

        public bool isOnPlot(TownUnit town, int nTileX, int nTileY)
        {
            // A null town never matches. Otherwise the town id and both tile coordinates must all
            // be equal.
            return town != null && townID == town.uId && tileX == nTileX && tileY == nTileY;
        }

        /// <summary>
        /// The request fields naming this building: its town, type and plot.
        /// </summary>
        public Dictionary<string, string> createParams(TownUnit town)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // When town is null, the building's own town id is used. A building with town 3, type
            // 2 on tile (4,5) gives tid "3", type "2" and tiles "4" and "5" under the
            // BuildingPostKey names.
            fields[TOWNPARAMS] = (town == null ? townID : town.uId).ToString();
            fields[BuildingPostKey.BUILDINGTYPE] = ((int)type).ToString();
            fields[BuildingPostKey.BUILDINGTILEX] = tileX.ToString();
            fields[BuildingPostKey.BUILDINGTILEY] = tileY.ToString();
            return fields;
        }

        public Dictionary<string, string> createParamsWithType(TownUnit town, ELOPATOWNGRIDACTIVE action)
        {
            Dictionary<string, string> fields = createParams(town);
            // The action's integer value is added to the same fields, so this request also names
            // the plot.
            fields[BuildingPostKey.BUILDINQACTION] = ((int)action).ToString();
            return fields;
        }
    }
}
