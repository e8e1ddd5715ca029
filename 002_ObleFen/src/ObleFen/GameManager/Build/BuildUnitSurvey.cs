using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Build
{
    /// <summary>
    /// The town whose buildings a town screen shows.
    /// </summary>
    public class BuildUnitSurvey
    {
        public BuildUnitSurvey(TownUnit town) { townData = town; }

        public TownUnit townData { get; private set; }
    }
}
