using System;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The town's jobs: a new building on an empty plot, or its build window cancelled, a building's info panel: upgrade, demolish,
    /// speed-up, cancel, the build queue and the crystals it costs, the market's trade, the research of the forge, the military and the tent,
    /// and the rules they rest on. The game server runs in-process.
    /// </summary>
    public class TownTests : IDisposable
    {
        const string Plot = "MAIN/Camera/Panel/FrameTown/m_TownUnitPanel/Grid/BuildingUnit_";
        const string Square = "col_3_3&col_2_2";   // the empty plot at (2,3)
        const string DrillGround = "col_3_2&col_2_3";   // the empty plot at (3,2)
        const string BuildList = "GUI/Camera/Panel/MainControll_Building/m_DragPanel/Grid/";
        const string BuildWindow = "GUI/Camera/Panel/BuildingActiveWND/";
        const string QueueButton = "GUI/Camera/Panel/QueOpenBtn";
        const string Queue = "GUI/Camera/Panel/QueWND/";
        const string Forge = "GUI/Camera/Panel/ForgingWND/mDrag/Grid/";
        const string Research = "GUI/Camera/Panel/TechnologyWND/";
        const string Military = "GUI/Camera/Panel/MilitaryWND/";
        const string Info = "GUI/Camera/Panel/MainControll_BuildInfo/";
        const string QuickOk = "SUBGUI/Camera/Panel/Quick_CancelMessage/EnterBtn";
        const string Farmhouse = "col_3_1&col_2_1";   // the farmhouse at (1,1)
        const string Castle = "col_3_2&col_2_2";   // the castle at (2,2)
        const string MessageOk = "SUBGUI/Camera/Panel/StatusMessage/EnterBtn";
        const string ChooseOk = "SUBGUI/Camera/Panel/ChooseMessage/EnterBtn";
        const string Market = "GUI/Camera/Panel/MarketWND/";
        const string Crystals = "GUI/Camera/Panel/MainControll_Command/UserCrystal";

        public TownTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        [Fact]
        public void AHouseOnAnEmptyPlotShowsItsCostsAndGoesUnderConstruction()
        {
            Town.ToMenu("Ann");
            PickHouse();
            Assert.True(Town.Shows("Homes for the town's people.") && Town.Shows("80") && Town.Shows("Build time: 10m "));
            Device.Click(BuildWindow + "m_ConfirmListener");
            Device.Until(() => GameObject.Find(QueueButton) != null && Shown(Plot + Square + "/m_CreateBuildName", "House"), "the house under construction");
        }

        [Fact]
        public void ACancelledBuildLeavesThePlotEmpty()
        {
            Town.ToMenu("Gil");
            PickHouse();
            Device.Click(BuildWindow + "m_CancelListener");
            Device.Until(() => GameObject.Find(BuildWindow) == null, "the build window closed");
            Device.Click(Plot + Square);
            Device.Until(() => GameObject.Find(Info) != null || GameObject.Find(BuildList + "BuildUnit_06") != null, "the plot's panel");
            Assert.True(GameObject.Find(BuildList + "BuildUnit_06") != null && !Shown(Plot + Square + "/UnitLevel/LvLabel", "1"), "the plot empty, its build list open");
        }

        [Fact]
        public void ABuildUnderWayIsCancelledFromTheInfoPanelAndLeavesThePlotEmpty()
        {
            Town.ToMenu("Ida");
            PickHouse();
            Device.Click(BuildWindow + "m_ConfirmListener");
            Device.Until(() => GameObject.Find(QueueButton) != null, "the house under construction");
            Device.Click(Plot + Square);
            Device.Click(Info + "brkORcancelBtn");
            Device.Click(ChooseOk);
            // The reply clears the plot, still picked: the build list takes the info panel's place.
            Device.Until(() => GameObject.Find(BuildList + "BuildUnit_06") != null, "the plot's build list");
            Assert.False(Shown(Plot + Square + "/m_CreateBuildName", "House"));
        }

        [Fact]
        public void TheQueueFinishesABuildingAtOnceForCrystals()
        {
            Town.ToMenu("Bea");
            Assert.True(Shown(Crystals, "50"), "the account's crystals in the command panel");
            PickHouse();
            Device.Click(BuildWindow + "m_ConfirmListener");
            Device.Click(QueueButton);
            Device.Until(() => Town.Shows("House") && Town.Shows(_STRINGDATA_.GetString(3311)), "the house in the queue");
            Device.Click(Queue + "m_Drag/Grid/BuildQueBtn(Clone)");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(3316) + "\n" + _STRINGDATA_.GetString(3326), 5)), "the speed-up price");
            Device.Click(QuickOk);
            Device.Until(() => Shown(Plot + Square + "/UnitLevel/LvLabel", "1") && GameObject.Find(QueueButton) == null, "the house built");
            Device.Until(() => Shown(Crystals, "45"), "the speed-up's price paid");
        }

        [Fact]
        public void TheCastleIsUpgradedAndFinishedAtOnceFromItsInfoPanel()
        {
            Town.ToMenu("Cid");
            Device.Click(Plot + Castle);
            Device.Until(() => Shown(Info + "buildLv", string.Format(_STRINGDATA_.GetString(3321), 1)), "the castle's info");
            Device.Click(Info + "upORquickBtn");
            Device.Until(() => Shown(BuildWindow + "buildTimeLabel", "Upgrade time: 5m ") && Shown(BuildWindow + "m_RequiredFoodLabel", "200"), "the upgrade's costs");
            Device.Click(BuildWindow + "m_ConfirmListener");
            Device.Until(() => GameObject.Find(QueueButton) != null, "the upgrade under way");
            Device.Click(Plot + Castle);
            Device.Click(Info + "upORquickBtn");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(3317), 5)), "the speed-up question");
            Device.Click(ChooseOk);
            Device.Until(() => Shown(Plot + Castle + "/UnitLevel/LvLabel", "2") && GameObject.Find(QueueButton) == null, "the castle at level 2");
        }

        [Fact]
        public void AnUpgradeIsRefusedPastTheCastlesLevelAndWhileTheBuildersAreBusy()
        {
            Town.ToMenu("Dan");
            Device.Click(Plot + Farmhouse);
            Device.Click(Info + "upORquickBtn");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(3308)), "the castle's level refusal");
            Device.Click(MessageOk);
            Device.Click(Info + "escButton");
            PickHouse();
            Device.Click(BuildWindow + "m_ConfirmListener");
            Device.Until(() => GameObject.Find(QueueButton) != null, "the house under construction");
            Device.Click(Plot + Castle);
            Device.Click(Info + "upORquickBtn");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(3307)), "the busy builders' refusal");
            Assert.True(BuildingActiveWND.self == null);
        }

        [Fact]
        public void ADemolitionIsStartedAndCancelledFromTheInfoPanel()
        {
            Town.ToMenu("Fay");
            Device.Click(Plot + Farmhouse);
            Device.Click(Info + "brkORcancelBtn");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(3106), "1m ") + "\n" + _STRINGDATA_.GetString(3319)), "the demolish question");
            Device.Click(ChooseOk);
            Device.Until(() => GameObject.Find(QueueButton) != null, "the demolition under way");
            // The farmhouse stays picked: its info panel slides back by itself (another tap would unpick it).
            Device.Until(() => MainControll_Frame.currentStatus == MainControll_Frame.STATUS.SHOW, "the info panel back");
            Device.Click(Info + "brkORcancelBtn");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(3326), 0)), "the cancel question");
            Device.Click(ChooseOk);
            // The reply: the panel offers the demolition again, or closes when the farmhouse is gone.
            Device.Until(() => GameObject.Find(Info) == null || GameObject.Find(Info + "brkORcancelBtn")?.GetComponentInChildren<UISprite>().spriteName == "Dynamite", "the cancel answered");
            Assert.True(GameObject.Find(QueueButton) == null && Shown(Plot + Farmhouse + "/UnitLevel/LvLabel", "1"), "the farmhouse standing again");
        }

        [Fact]
        public void AHouseRaisesThePeopleLimitWhileItStandsAndAStorehouseTheResourceLimit()
        {
            Town.ToMenu("Uma");
            Func<TownUnit> town = () => GData.Instance.GetParam<TownParams>().GetDefaultTown();
            Assert.True(town().uMaxPeople == 50 && town().nMaxResource == 5000, "a new town's limits");
            BuildAtOnce(Square, "BuildUnit_06");
            Device.Until(() => town().uMaxPeople == 75, "the house's room for 25 people");
            BuildAtOnce(DrillGround, "BuildUnit_07");
            Device.Until(() => town().nMaxResource == 10000, "the storehouse's room for 5000 of each resource");

            // The house's info names its room; demolished, the room goes with it.
            Device.Click(Plot + Square);
            Device.Until(() => Shown(Info + "buildFunction", "Room for people : 25"), "the house's function");
            Device.Click(Info + "brkORcancelBtn");
            Device.Click(ChooseOk);
            FinishFromQueue();
            Device.Until(() => town().uMaxPeople == 50, "the house's room gone");
        }

        [Fact]
        public void TheForgeOpenedByTheCastlesSecondLevelStartsAResearchThatHoldsItsDemolition()
        {
            CastleUpThenOpen("Eve", "BuildUnit_12");
            Device.Click(Forge + "Technology(Clone)");
            Device.Until(() => Shown(Research + "technologyName", "Sharper blades") && Shown(Research + "foodLabel", "50") && Shown(Research + "timeLabel", "10m "), "the research's costs");
            Device.Click(Research + "LvUpBtn");
            // The research runs: the forge cannot be demolished meanwhile.
            Device.Until(() => GameObject.Find(Research) == null, "the research started");
            Device.Click("GUI/Camera/Panel/ForgingWND/EseBtn");
            Device.Click(Info + "brkORcancelBtn");
            string busy = string.Format(_STRINGDATA_.GetString(3335), "Forging", "Sharper blades", "|").Split('|')[0];
            Device.Until(() => Player.Game.VisibleTexts().Exists(text => text.StartsWith(busy)), "the forge busy researching");
        }

        [Fact]
        public void TheMilitaryAndTheTentOpenedByTheCastlesSecondLevelStartTheirResearch()
        {
            CastleUpThenOpen("Ivy", "BuildUnit_08");
            Device.Click(Military + "defBtn");
            Device.Click("GUI/Camera/Panel/Military_Def/m_Drag/Grid/Technology(Clone)");
            StartResearch("Swordsmen's defence");
            // The research runs: the military cannot be demolished meanwhile, as the forge.
            Device.Click(Military + "EseBtn");
            Device.Click(Info + "brkORcancelBtn");
            string busy = string.Format(_STRINGDATA_.GetString(3335), "Military", "Swordsmen's defence", "|").Split('|')[0];
            Device.Until(() => Player.Game.VisibleTexts().Exists(text => text.StartsWith(busy)), "the military busy researching");
            Device.Click(MessageOk);
            Device.Click(Info + "escButton");
            BuildThenOpen(DrillGround, "BuildUnit_11");
            Device.Click("GUI/Camera/Panel/TentWND/mDrag/Grid/Technology(Clone)");
            StartResearch("Territory food");
        }

        // The research window of the row tapped, on its first level's costs; its level-up starts the research and closes it.
        static void StartResearch(string name)
        {
            Device.Until(() => Shown(Research + "technologyName", name) && Shown(Research + "foodLabel", "50"), name + "'s costs");
            Device.Click(Research + "LvUpBtn");
            Device.Until(() => GameObject.Find(Research) == null, name + " started");
        }

        [Fact]
        public void TheMarketTradesFoodForWaterAtItsRateAndShowsItsRefusal()
        {
            CastleUpThenOpen("Hal", "BuildUnit_09", "50 %");
            // Nothing offered: the server refuses, and the refusal is on screen.
            Device.Click(Market + "EnterBtn");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(257), 13)), "the market's refusal");
            Device.Click(MessageOk);
            int food = Amount("foodCurrent"), water = Amount("waterCurrent");
            foreach (string key in new[] { "1", "0", "0" }) Device.Click(Market + "NumberBtn" + key);
            Device.Until(() => Shown(Market + "fromResLabel", "100") && Shown(Market + "toResLabel", "50"), "100 food offered for 50 water");
            Device.Click(Market + "EnterBtn");
            Device.Until(() => Amount("waterCurrent") != water, "the trade");
            // The town may have made a step of its hourly output (2) meanwhile.
            Assert.InRange(food - Amount("foodCurrent"), 98, 100);
            Assert.InRange(Amount("waterCurrent") - water, 50, 52);
        }

        static int Amount(string resource) { return int.Parse(GameObject.Find(Market + resource).GetComponent<UILabel>().text); }

        // A new account's castle raised to level 2, whose finished upgrade opens the building (buildUnit of the
        // build list) at once, with no new login; that building built on the square and its function opened.
        static void CastleUpThenOpen(string name, string buildUnit, string effect = null)
        {
            Town.ToMenu(name);
            Device.Click(Plot + Castle);
            Device.Click(Info + "upORquickBtn");
            Device.Click(BuildWindow + "m_ConfirmListener");
            FinishFromQueue();
            Device.Until(() => Shown(Plot + Castle + "/UnitLevel/LvLabel", "2"), "the castle at level 2");
            BuildThenOpen(Square, buildUnit, effect);
        }

        // The building (buildUnit of the build list) built on an empty plot at once and its function opened.
        static void BuildThenOpen(string plot, string buildUnit, string effect = null)
        {
            BuildAtOnce(plot, buildUnit, effect);
            Device.Click(Plot + plot);
            Device.Click(Info + "funcButton");
        }

        // The building (buildUnit of the build list) built on an empty plot at once; where an effect is given, the
        // build window shows it first.
        static void BuildAtOnce(string plot, string buildUnit, string effect = null)
        {
            Device.Click(Plot + plot);
            Device.Click(BuildList + buildUnit);
            if (effect != null) Device.Until(() => Shown(BuildWindow + "m_EffectAfterLabel", effect), "the build window's " + effect);
            Device.Click(BuildWindow + "m_ConfirmListener");
            FinishFromQueue();
            Device.Until(() => Shown(Plot + plot + "/UnitLevel/LvLabel", "1"), buildUnit + " built");
        }

        static void FinishFromQueue()
        {
            Device.Click(QueueButton);
            Device.Click(Queue + "m_Drag/Grid/BuildQueBtn(Clone)");
            Device.Click(QuickOk);
        }

        // Taps the empty plot, then the house in the build list: the build window opens on it.
        static void PickHouse()
        {
            Device.Click(Plot + Square);
            Device.Click(BuildList + "BuildUnit_06");
            Device.Until(() => Shown(BuildWindow + "m_TitleLabel", "House"), "the house's build window");
        }

        static bool Shown(string path, string text)
        {
            var label = GameObject.Find(path)?.GetComponent<UILabel>();
            return label != null && label.gameObject.activeInHierarchy && label.text == text;
        }

    }
}
