using System;
using System.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.User;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world map: territories and towns, a territory's info, occupation, garrison, broadcasts.</summary>
    public class WorldMapTests : IDisposable
    {
        const string MapButton = "MainWorldBattle";
        const string Offer = "SUBGUI/Camera/Panel/ChooseMessage/CancelBtn";

        public WorldMapTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); WorldMapHours.Opens = 0; WorldMapHours.Closes = 24; }

        static bool Shows(string path, string text) { return GameObject.Find(path)?.GetComponent<UILabel>()?.text == text; }

        const string Map = "MAIN/Camera/Panel/WorldMapManager/m_Grid/WorldMapUnit_";
        const string Bar = "GUI/Camera/Panel/UserTownPos/";
        const string Info = "GUI/Camera/Panel/WorldMapUnitUI/";
        const string News = "GUI/Camera/Panel/WorldBroadCastUI/m_Grid/";
        const string NewsTime = "GUI/Camera/Panel/WorldBroadCastUI/m_RangeTime";

        /// <summary>The world map by its menu button, once its tiles are up and the loading screen is gone.</summary>
        static string ToMap(string userName, int race = 2)
        {
            string device = Town.ToScene(userName, MapButton, race);
            MapUp();
            return device;
        }

        static void MapUp()
        {
            // Past the tutorial, the map's first opening offers its film (a choice): no, and its notice.
            Device.Until(() => GameObject.Find(Map + "1") != null || GameObject.Find(Offer) != null, "the world map or its film's offer");
            if (GameObject.Find(Offer) != null)
            {
                Device.Click(Offer);
                Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            }
            Device.Until(() => GameObject.Find(Map + "1") != null && GameObject.Find("MASK/Camera/Panel/Loading") == null, "the world map's tiles");
        }

        [Fact]
        public void TheMapShowsTheTerritoriesTheOwnTownAndATerritorysInfo()
        {
            ToMap("Wanda");
            // Three territories and Wanda's town (the first account's, at 8,8); the bar names her and her town's place.
            Assert.NotNull(GameObject.Find(Map + "2"));
            Assert.NotNull(GameObject.Find(Map + "3"));
            Assert.NotNull(GameObject.Find(Map + "101"));
            Device.Until(() => Shows(Bar + "m_UserName", "Wanda") && Shows(Bar + "m_TownPos", "( 8, 8 )") && Shows(Bar + "m_AreaCount", "0"), "the user bar");

            // The farm: wild land, level 1, its place and the march there; its detail lists its defenders.
            Device.Click(Map + "1");
            Device.Until(() => Shows(Info + "m_MapInformation", "FarmLv1") && Shows(Info + "m_SimpleTerritoryPoision", "(9,9)")
                && Shows(Info + "m_SimpleUITerritoryName", "Wild land") && Shows(Info + "m_Country", "Wild land") && Shows(Info + "m_MoveTime", ":00:00:42"), "the farm's info");
            Device.Click(Info + "m_BtnDetail");
            Device.Until(() => GameObject.Find(Info + "m_GarrisonGrid/Czech Houston_1") != null, "the farm's defenders");

            // Wanda's own town: hers, her country's, with her garrison button.
            Device.Click(Info + "m_BtnExit");
            Device.Until(() => GameObject.Find(Info + "m_BtnExit") == null, "the info closed");
            Device.Click(Map + "101");
            Device.Until(() => Shows(Info + "m_UserName", "Wanda") && Shows(Info + "m_MapInformation", "TownLv1") && Shows(Info + "m_Country", "Beast")
                && GameObject.Find(Info + "m_BtnGarrison") != null, "the town's info");
        }

        [Fact]
        public void AMercenarySetToGuardTheTownIsListedAsItsGarrison()
        {
            const string Force = "GUI/Camera/Panel/MainControll_AssaultForce/";
            ToMap("Gary");
            Device.Click(Map + "101");
            Device.Click(Info + "m_BtnGarrison");
            // The garrison's picker: Gary's one mercenary, and the force's five slots.
            Device.Until(() => GameObject.Find(Force + "m_CurrentGrid/ForceUnit_04") != null, "the force's slots");
            Device.Click("GUI/Camera/Panel/MercenaryCardDrag_Mercenary/Grid/MercenaryCard_00000");
            Device.Click(Force + "m_Attacklistener");

            // Back on the map: the town's detail lists her as its guard.
            Device.Until(() => GameObject.Find("GUI/Camera/Panel/BattleReadiness") == null && GameObject.Find(Info + "m_BtnDetail") != null, "the map again");
            Device.Click(Info + "m_BtnDetail");
            Device.Until(() => GameObject.Find(Info + "m_GarrisonGrid/Ann Beiya_1") != null, "the town's garrison");
        }

        [Fact]
        public void AnUnguardedTownsDetailOpensWithNoGuards()
        {
            ToMap("Ivo");
            // Ivo's town before any garrison is set: its detail opens, no guard listed.
            Device.Click(Map + "101");
            Device.Click(Info + "m_BtnDetail");
            Device.Until(() => GameObject.Find(Info + "m_WorldMapUnitDetail") != null, "the town's detail");
            Assert.Null(EngineLoop.lastException);
            Assert.Equal(0, GameObject.Find(Info + "m_GarrisonGrid").transform.childCount);
        }

        const string Force = "GUI/Camera/Panel/MainControll_AssaultForce/";

        /// <summary>On the map: the territory's attack (or the tile's other button) with the player's one mercenary.</summary>
        static void SendTheArmy(string tile, string button = "m_BtnOccupy")
        {
            Device.Click(Map + tile);
            Device.Click(Info + button);
            Device.Until(() => GameObject.Find(Force + "m_CurrentGrid/ForceUnit_04") != null, "the force's slots");
            Device.Click("GUI/Camera/Panel/MercenaryCardDrag_Mercenary/Grid/MercenaryCard_00000");
            Device.Click(Force + "m_Attacklistener");
        }

        // The battle's outcome asks whether to read its report: yes, and the report closed (which empties the
        // game's queue of reports, else the next battle's report window would open this one first).
        static void ReadTheReport()
        {
            Device.Until(() => Player.Game.VisibleTexts().Any(t => t.EndsWith("Read the battle report?")), "the battle's outcome");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ReportBattle/ExitBtn") != null || GameObject.Find("GUI/Camera/Panel/ReportBattle/ExitBtn") != null, "the battle's report");
            Device.Click(GameObject.Find("SUBGUI/Camera/Panel/ReportBattle/ExitBtn") != null ? "SUBGUI/Camera/Panel/ReportBattle/ExitBtn" : "GUI/Camera/Panel/ReportBattle/ExitBtn");
        }

        [Fact]
        public void AnArmySentToAWildTerritoryTakesIt()
        {
            string device = ToMap("Otto");
            SendTheArmy("1");
            // It arrives after its march; the queue asks whether to lead the battle: no, it plays out on its own.
            Device.Until(() => Player.Game.VisibleTexts().Any(t => t.StartsWith("The army marching to (9,9): to take it, arrived")), "the army's arrival");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            ReadTheReport();

            // The farm is Otto's: the bar counts it, its info names him and his country, his army holds it.
            Device.Until(() => Shows(Bar + "m_AreaCount", "1"), "the farm taken");
            Device.Click(Map + "1");
            Device.Until(() => Shows(Info + "m_UserName", "Otto") && Shows(Info + "m_Country", "Beast") && GameObject.Find(Info + "m_BtnBack") != null, "the farm's info");

            // The next start finds it so: the farm still his, his army holding it.
            Town.Again(device, "Otto");
            Device.Click(Town.Menu + MapButton);
            MapUp();
            Device.Until(() => Shows(Bar + "m_AreaCount", "1"), "the farm still his");
            Device.Click(Map + "1");
            Device.Until(() => Shows(Info + "m_UserName", "Otto") && GameObject.Find(Info + "m_BtnBack") != null, "the farm's info again");
        }

        /// <summary>The farm taken by the player's army, which holds it; the report read.</summary>
        static void TakeTheFarm()
        {
            SendTheArmy("1");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn") != null, "the army's arrival");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            ReadTheReport();
            Device.Until(() => Shows(Bar + "m_AreaCount", "1"), "the farm taken");
        }

        [Fact]
        public void AHeldTerritorysDetailListsItsHoldingArmy()
        {
            ToMap("Rudi");
            TakeTheFarm();
            // The farm's detail lists Rudi's army holding it, not the beaten defender.
            Device.Click(Map + "1");
            Device.Click(Info + "m_BtnDetail");
            Device.Until(() => GameObject.Find(Info + "m_GarrisonGrid/Ann Beiya_1") != null, "the holding army");
            Assert.Null(GameObject.Find(Info + "m_GarrisonGrid/Czech Houston_1"));
        }

        [Fact]
        public void TheMapsQueueListsAHoldingArmyAndCallsItBack()
        {
            const string Rows = "GUI/Camera/Panel/ActivityQueWnd/m_Drag/Grid";
            ToMap("Pia");
            TakeTheFarm();
            // The map's queue: the army holding the farm (its row named after its time); its button offers to end the hold.
            Device.Click("GUI/Camera/Panel/MercenariesQueues/m_ButtonRoot");
            Device.Until(() => GameObject.Find(Rows)?.transform.childCount > 0, "the queue's rows");
            Transform row = GameObject.Find(Rows).transform.GetChild(0);
            Func<string, string> label = name => row.Find(name).GetComponent<UILabel>().text;
            Device.Until(() => label("Name") == "The army ( 9, 9 )" && label("Status") == "holding it", "the holding army's row");
            Assert.True(Player.Game.Click(Rows + "/" + row.name + "/m_StatusQueBtn"));
            Device.Click("SUBGUI/Camera/Panel/Quick_CancelMessage/EnterBtn");
            // The army is home, the farm wild again.
            Device.Until(() => Shows(Bar + "m_AreaCount", "0") && ActivitiesManager.getActivityPackageWithMercenaryID(1) == null, "the army home");
        }

        [Fact]
        public void AnotherPlayersMapShowsTheNewsOfATakenTerritory()
        {
            ToMap("Bert");
            SendTheArmy("1");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn") != null, "the army's arrival");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            ReadTheReport();
            Device.Until(() => Shows(Bar + "m_AreaCount", "1"), "the farm taken");

            // Another player, another device: Bert's town and his farm are on her map, and the news tells of it.
            ToMap("Cleo");
            Assert.NotNull(GameObject.Find(Map + "101"));
            Assert.NotNull(GameObject.Find(Map + "102"));
            Device.Click(Bar + "m_BtnBroadcast");
            Device.Until(() => GameObject.Find(News + "broadcast_1/m_Context")?.GetComponent<UILabel>().text.StartsWith("Bert's army took Lv1 Farm. ") == true, "the news of the farm");
            Device.Click(Map + "1");
            Device.Until(() => Shows(Info + "m_UserName", "Bert") && Shows(Info + "m_Country", "Beast"), "Bert's farm");
        }

        [Fact]
        public void AnArmyBeatenAtATerritoryComesHomeAndTheMapSaysSo()
        {
            ToMap("Lena");
            // The forest (10,8): two defenders of two levels' soldiers, more than Lena's one troop beats.
            SendTheArmy("2");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn") != null, "the army's arrival");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Device.Until(() => Town.Shows("Your army lost the battle for the territory.\nRead the battle report?"), "the lost battle's message");
            // Still on the map, no territory won; the mercenary is home, her troop fallen.
            Assert.Equal("0", GameObject.Find(Bar + "m_AreaCount").GetComponent<UILabel>().text);
            Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1) == null, "the army home");
            Assert.Equal(0u, GData.Instance.GetParam<MercenariesParams>().GetMercenary(1).uMilitaryCount);
            ReadTheReport();
        }

        [Fact]
        public void ATownOfAnotherCountryInReachIsAttackedItsGuardFoughtAndTheBattleReported()
        {
            // Tara (Beast, the first town at 8,8) sets her mercenary to guard her town.
            ToMap("Tara");
            SendTheArmy("101", "m_BtnGarrison");
            Device.Until(() => GameObject.Find("GUI/Camera/Panel/BattleReadiness") == null && GameObject.Find(Info + "m_BtnDetail") != null, "the guard set");

            // Udo (Saint, the second town at 11,9): her town is out of his army's reach.
            ToMap("Udo", 1);
            SendTheArmy("101", "m_BtnAttackOther");
            Device.Until(() => Town.Shows("This territory is out of your army's reach."), "the refusal");

            // Vera (Saint, the third town at 9,10): her army marches to Tara's town and fights its guard.
            ToMap("Vera", 1);
            SendTheArmy("101", "m_BtnAttackOther");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn") != null, "the army's arrival");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Device.Until(() => Player.Game.VisibleTexts().Any(t => t.EndsWith(" the battle for the town.\nRead the battle report?")), "the battle's outcome");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            // The report: its title names the town's land and place, its rounds Tara's guard striking.
            Device.Until(() => Town.Shows("Vera attacks Lv1 Open land(8,8)") && Player.Game.VisibleTexts().Any(t => t.Contains("The enemy's Ann Beiya struck")), "the battle's report");
        }

        /// <summary>The map's queue, and its first row's button.</summary>
        internal static void ClickTheQueuesRow()
        {
            const string Rows = "GUI/Camera/Panel/ActivityQueWnd/m_Drag/Grid";
            Device.Click("GUI/Camera/Panel/MercenariesQueues/m_ButtonRoot");
            Device.Until(() => GameObject.Find(Rows)?.transform.childCount > 0, "the queue's rows");
            Assert.True(Player.Game.Click(Rows + "/" + GameObject.Find(Rows).transform.GetChild(0).name + "/m_StatusQueBtn"));
        }

        [Fact]
        public void AMarchTakesItsTimeIsCalledBackOrSpedUpForCrystalsAndSoIsItsWayHome()
        {
            ToMap("Sami");
            // The forest (10,8), two tiles away, is a minute's march; its tile calls the army back, home at once.
            SendTheArmy("2");
            Device.Until(() => GameObject.Find(Info + "m_BtnCancelSpeedUp") != null, "the marching army's tile");
            ActivitiesManager.ActivitiesPackage march = ActivitiesManager.getActivityPackageWithMercenaryID(1);
            Assert.Equal(60, (march.finishTime - march.startTime).TotalSeconds);
            Device.Click(Info + "m_BtnCancelSpeedUp");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1) == null && GameObject.Find(Info + "m_BtnOccupy") != null, "the army home");

            // Sent again, the march is sped up from the queue for 5 crystals: the army is there and fights (and loses).
            Device.Click(Info + "m_BtnExit");
            SendTheArmy("2");
            ClickTheQueuesRow();
            Device.Until(() => Town.Shows("Fight the battle now for 5 crystals?"), "the speed-up's price");
            Device.Click("SUBGUI/Camera/Panel/Quick_CancelMessage/EnterBtn");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn") != null, "the army's arrival");
            Assert.Equal(45, GData.Instance.GetParam<UserParams>().nCrystal);
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Device.Until(() => Town.Shows("Your army lost the battle for the territory.\nRead the battle report?"), "the lost battle");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");

            // Its way home, as long as the march, is sped up for 3 crystals: not from the queue, then from the tile.
            ActivitiesManager.ActivitiesPackage home = ActivitiesManager.getActivityPackageWithMercenaryID(1);
            Assert.Equal(60, (home.finishTime - home.startTime).TotalSeconds);
            ClickTheQueuesRow();
            Device.Until(() => Town.Shows("Bring the army home now for 3 crystals?"), "the way home's price");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Device.Click(Map + "2");
            Device.Click(Info + "m_BtnSpeedUp");
            Device.Until(() => Town.Shows("Bring the army home now for 3 crystals?"), "the tile's way home price");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Assert.Same(home, ActivitiesManager.getActivityPackageWithMercenaryID(1));
            Assert.Equal(45, GData.Instance.GetParam<UserParams>().nCrystal);
            Device.Click(Info + "m_BtnSpeedUp");
            Device.Until(() => Town.Shows("Bring the army home now for 3 crystals?"), "the tile's way home price again");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1) == null, "the army home");
            Assert.Equal(42, GData.Instance.GetParam<UserParams>().nCrystal);
        }

        [Fact]
        public void ATerritoryOutOfReachIsRefusedWithItsMessage()
        {
            ToMap("Rolf");
            // The lake (16,16) is far from Rolf's town (8,8): the army does not set out.
            SendTheArmy("3");
            Device.Until(() => Town.Shows("This territory is out of your army's reach."), "the refusal");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Until(() => GameObject.Find("GUI/Camera/Panel/BattleReadiness") == null && GameObject.Find("GUI/Camera/Panel/MercenariesQueues") == null, "the map again, no army out");
            Assert.Equal("0", GameObject.Find(Bar + "m_AreaCount").GetComponent<UILabel>().text);
        }

        [Fact]
        public void OutsideTheMapsHoursAnArmyIsRefusedAndThePlayerSentHome()
        {
            ToMap("Hana");
            // The hours end while Hana is on the map: the farm's attack is refused, the map says it is closed.
            WorldMapHours.Opens = WorldMapHours.Closes = 0;
            SendTheArmy("1");
            Device.Until(() => Town.Shows("The world map is closed now. Come back in its open hours."), "the closed map's message");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Until(() => Town.InTown("Hana"), "Hana's town");
        }

        [Fact]
        public void TheNewsOpenedAgainAfterAPauseStillCome()
        {
            const string Lost = "The connection was lost. Back to the title screen.";
            Func<bool> news = () => GameObject.Find(NewsTime)?.GetComponent<UILabel>().text.StartsWith("News:") == true;
            ToMap("Pia");
            Device.Click(Bar + "m_BtnBroadcast");
            Device.Until(news, "the news");
            // Pia closes the news and opens them again 15 s after they came (the clicks' frames make up the last
            // hundredths), just as the server stand-in lets the connection, idle for 15 s, go.
            var pause = System.Diagnostics.Stopwatch.StartNew();
            Device.Click("GUI/Camera/Panel/WorldBroadCastUI/m_BtnClose");
            Device.Until(() => pause.Elapsed.TotalSeconds >= 14.988, "the pause");
            Device.Click(Bar + "m_BtnBroadcast");
            Device.Until(() => news() || Town.Shows(Lost), "the news again");
            Assert.DoesNotContain(Lost, Player.Game.VisibleTexts());
        }
    }
}
