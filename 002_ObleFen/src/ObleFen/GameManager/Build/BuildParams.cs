using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLMapUnit;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// All buildings of the player's towns (an array of BuildUnit).
    /// </summary>
    public class BuildParams : ArrayParams<BuildUnit>
    {
        public BuildParams() : base() { }
        public BuildParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        public List<BuildUnit> FindAllTownBuilding(TownUnit town) { return FindAll(x => town != null && x.townID == town.uId); }
        public BuildUnit FindCastle(TownUnit town) { return Find(x => town != null && x.townID == town.uId && x.type == BuildType.Castle); }
        public BuildUnit Find(TownUnit town, _MAPUNITDATA_ mapData) { return mapData == null ? null : Find(x => x.isOnPlot(town, mapData.tileX, mapData.tileY)); }
        public BuildUnitSurvey GetBuildSurvey(TownUnit town) { return new BuildUnitSurvey(town); }

        /// <summary>
        /// Puts the building in place of the one with its id, or of whatever stands on its plot
        /// (a building shown before confirming has no id yet).
        /// </summary>
        public BuildUnit replace(BuildUnit target)
        {
            if (target == null) return null;
            m_Units.RemoveAll(x => (target.id != 0 && x.id == target.id) || (x.townID == target.townID && x.tileX == target.tileX && x.tileY == target.tileY));
            return Add(target);
        }

        public List<BuildUnit> replace(BuildParams targetArray)
        {
            List<BuildUnit> result = new List<BuildUnit>();
            if (targetArray == null) return result;
            foreach (BuildUnit each in targetArray.GetAll()) result.Add(replace(each));
            return result;
        }
    }
}
