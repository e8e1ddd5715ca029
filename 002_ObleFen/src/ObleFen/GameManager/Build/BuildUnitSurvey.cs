using System.Collections.Generic;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// A town with the buildings that stand in it.
    /// </summary>
    public class BuildUnitSurvey
    {
        public BuildUnitSurvey(TownUnit town, List<BuildUnit> buildings) { townData = town; buildUnits = buildings; }

        public TownUnit townData { get; private set; }
        public List<BuildUnit> buildUnits { get; private set; }
    }
}
