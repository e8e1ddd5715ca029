/*
 * Holds the player's progress record as JSON and lets code both read and change it. Every property
 * turns a GAMERECORDPARAMS member into its key with K, then uses getInt, getUInt or getBool to
 * read and setValue to write on the same object. The panel properties convert in both directions
 * between the stored integer and the MenuButtonControll, BuildTypeControll and SystemControll
 * enums, so the number in the JSON is the enum's numeric value.
 */
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.GameRecord
{
    /// <summary>
    /// The player's progress record (tutorial step, unlocked panels, login gift state); keys are
    /// the GAMERECORDPARAMS names.
    /// </summary>
    public class GameRecordParams : BaseParams
    {
        /// <summary>
        /// Tutorial steps the code tests by name.
        /// </summary>
        public enum TheTutorialsSteps
        {
            QuestSwitch = 59,
        }

        public GameRecordParams() : base() { }
        public GameRecordParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Enum ToString yields the member name, so the keys are exactly the GAMERECORDPARAMS
        /// member names, such as tutorialsSteps. Renaming a member changes the key it reads and
        /// writes.
        /// </summary>
        private static string K(GAMERECORDPARAMS key) { return key.ToString(); }

        public int theTutorialsSteps { get { return getInt(K(GAMERECORDPARAMS.tutorialsSteps)); } set { setValue(K(GAMERECORDPARAMS.tutorialsSteps), value); } }
        public MenuButtonControll theControllButtons { get { return (MenuButtonControll)getInt(K(GAMERECORDPARAMS.controlPanel)); } set { setValue(K(GAMERECORDPARAMS.controlPanel), (int)value); } }
        public BuildTypeControll theBuildTypeButtons { get { return (BuildTypeControll)getInt(K(GAMERECORDPARAMS.buildingPanel)); } set { setValue(K(GAMERECORDPARAMS.buildingPanel), (int)value); } }
        public SystemControll theSystemControll { get { return (SystemControll)getInt(K(GAMERECORDPARAMS.systemPanel)); } set { setValue(K(GAMERECORDPARAMS.systemPanel), (int)value); } }
        public uint KeepLogin { get { return getUInt(K(GAMERECORDPARAMS.keepLoginCount)); } set { setValue(K(GAMERECORDPARAMS.keepLoginCount), value); } }
        public uint isGetGift { get { return getUInt(K(GAMERECORDPARAMS.isGetLoginGift)); } set { setValue(K(GAMERECORDPARAMS.isGetLoginGift), value); } }
        public bool isFirstLoginGift { get { return getBool(K(GAMERECORDPARAMS.isFirstLoginGift)); } set { setValue(K(GAMERECORDPARAMS.isFirstLoginGift), value); } }
        public uint DailyLoginGiftRange { get { return getUInt(K(GAMERECORDPARAMS.dailyLoginGiftRange)); } set { setValue(K(GAMERECORDPARAMS.dailyLoginGiftRange), value); } }
    }
}
