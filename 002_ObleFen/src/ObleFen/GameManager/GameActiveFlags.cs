using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameManager
{
    /// <summary>
    /// Reply of a tutorial step: the tutorial step and the panels it unlocks, under the
    /// GAMERECORDPARAMS names (as GameRecordParams keeps them).
    /// </summary>
    public class GameActiveFlags : BaseParams
    {
        public GameActiveFlags() : base() { }
        public GameActiveFlags(JObject receivedJSONObject) : base(receivedJSONObject) { }

        private static string K(GAMERECORDPARAMS key) { return key.ToString(); }

        public int theTutorialsSteps { get { return getInt(K(GAMERECORDPARAMS.tutorialsSteps)); } }
        public MenuButtonControll theControllButtons { get { return (MenuButtonControll)getInt(K(GAMERECORDPARAMS.controlPanel)); } }
        public BuildTypeControll theBuildTypeButtons { get { return (BuildTypeControll)getInt(K(GAMERECORDPARAMS.buildingPanel)); } }
        public SystemControll theSystemControll { get { return (SystemControll)getInt(K(GAMERECORDPARAMS.systemPanel)); } }
    }
}
