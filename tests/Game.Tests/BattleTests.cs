using System;
using System.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Mercenary;
using ObleFen.ScriptTools.Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Army campaigns to the end: a stage attacked with a picked mercenary, the army's arrival,
    /// the battle and its report, listed under the reports at the next start, the marching army in the activity queue.
    /// </summary>
    public class BattleTests : IDisposable
    {
        const string Panel = "GUI/Camera/Panel/";
        const string Map = Panel + "ArmyMap/";
        const string FirstCard = Panel + "MercenaryCardDrag_Mercenary/Grid/MercenaryCard_00000";
        const string Force = Panel + "MainControll_AssaultForce/";
        const string Go = Force + "m_Attacklistener";
        const string Report = Panel + "ReportBattle/";
        const string Queue = Panel + "QueWND/m_Drag/Grid";
        const string Message = "SUBGUI/Camera/Panel/";
        // A new player's first mercenary: half her troop (45 of 90), room to conscript.
        const int Troop = 45;

        public BattleTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        static string Text(string path) { return GameObject.Find(path)?.GetComponent<UILabel>()?.text; }

        /// <summary>A new player's army scene, the first campaign's map, its first stage, Attack: the picker.</summary>
        static string ToFirstStage(string name, bool recruit = false)
        {
            string device = Town.ToMenu(name);
            if (recruit) MercenaryTests.Recruit(device, name);
            Device.Click(Town.Menu + "MainArmy");
            Device.Until(() => Application.loadedLevelName == "MainArmy", "MainArmy");
            Device.Click(Panel + "ArmyWND/m_OrdinaryDrag/Grid/00001_00001");
            Device.Click(Map + "mapObject/Woodcutters' Camp");
            Device.Click(Panel + "MainControll_ArmyInfo/AttackButton");
            Device.Until(() => Text(FirstCard + "/Name") == "Ann Beiya" && GameObject.Find(Force + "m_CurrentGrid/ForceUnit_00") != null, "the mercenary to pick");
            return device;
        }

        /// <summary>Picks the first mercenary and sends it: until its march is the client's.</summary>
        static ActivitiesManager.ActivitiesPackage SendFirstMercenary()
        {
            Device.Click(FirstCard);
            Device.Until(() => Text(Force + "m_CurrentGrid/ForceUnit_00/m_ForceCount") == Troop.ToString(), "the mercenary in the assault force");
            Device.Click(Go);
            Device.Until(() => ActivitiesManager.onlyGet?.recordList.Count > 0, "the army on its way");
            return ActivitiesManager.onlyGet.recordList[0];
        }

        [Fact]
        public void AStageIsAttackedWithThePickedMercenaryWhoMarchesOffToIt()
        {
            ToFirstStage("Sven");
            // Nothing picked: no attack button.
            Player.Game.Run(0.5f);
            Assert.Null(GameObject.Find(Go));

            ActivitiesManager.ActivitiesPackage march = SendFirstMercenary();
            Assert.Equal(MERCENARYSTATE.CAMPAIGN_MOVING, march.type);
            Assert.Equal("2101", march.targetID);
            Assert.Equal(new uint[] { 1 }, march.activityMercenaries);
            // One attempt is taken: the attempts are all back ten minutes from now.
            var recover = GData.Instance.GetParam<ObleFen.GameManager.GameRecord.GameRecordsParams>().crusadeRecoverUnit;
            Assert.InRange((recover.time - march.startTime).TotalSeconds, 599, 601);
        }

        [Fact]
        public void AMercenaryTakenOutOfTheAssaultForceLeavesItsPlaceToTheNext()
        {
            ToFirstStage("Tove", true);
            Device.Click(FirstCard);
            Device.Click(Panel + "MercenaryCardDrag_Mercenary/Grid/MercenaryCard_00001");
            Device.Until(() => !string.IsNullOrEmpty(Text(Force + "m_CurrentGrid/ForceUnit_01/m_ForceCount")), "two in the assault force");
            string second = Text(Force + "m_CurrentGrid/ForceUnit_01/m_ForceCount");
            Device.Click(Force + "m_CurrentGrid/ForceUnit_00");
            Device.Until(() => string.IsNullOrEmpty(Text(Force + "m_CurrentGrid/ForceUnit_01/m_ForceCount")), "the second slot emptied");
            Player.Game.Run(0.5f);
            Assert.Equal(second, Text(Force + "m_CurrentGrid/ForceUnit_00/m_ForceCount"));
        }

        [Fact]
        public void AfterTheAttackThePlayerIsBackOnTheCampaignMapWhoseExitLeadsToTheMenu()
        {
            ToFirstStage("Abel");
            SendFirstMercenary();
            // The picker and its force are gone; the map is back with one attempt taken.
            Device.Until(() => GameObject.Find(Force) == null && Text(Map + "m_CrusadeCountLable") == "9 / 10", "the campaign map again");
            Device.Click(Map + "exitButtonListener");
            Device.Until(() => GameObject.Find(Town.Menu + "MainTown") != null, "the campaign list with the menu");
        }

        [Fact]
        public void AMarchsBattleAfterANewStartLoadsAndIsReported()
        {
            string device = ToFirstStage("Nora");
            SendFirstMercenary();
            // The app started again while the army marches; its battle loads in the town when the march ends.
            Town.Again(device, "Nora");
            Device.Until(() => Application.loadedLevelName == "MainBattle" && GameObject.Find(Panel + "BattleManager/EndBattle") != null, "the battle");
            Device.Click(Panel + "BattleManager/EndBattle");
            Device.Click(Message + "ChooseMessage/EnterBtn");
            Device.Until(() => Text(Report + "reportTitle") == "Nora attacks Woodcutters' Camp", "the battle's report");
        }

        [Fact]
        public void TheArmyArrivesTheBattleIsFoughtItsReportOpensAndTheMapShowsTheAttemptTaken()
        {
            string device = ToFirstStage("Bruno");
            SendFirstMercenary();

            // On arrival the battle loads; the player lets it play out to its end.
            Device.Until(() => Application.loadedLevelName == "MainBattle" && GameObject.Find(Panel + "BattleManager/EndBattle") != null, "the battle");
            Assert.Equal("95", Text(Panel + "BattleManager/EnemyMercenariesManagerUI/m_Panel/Grid/MercenaryUnitBoxEnemys_00/m_MercenaryUnitCount"));
            Device.Click(Panel + "BattleManager/EndBattle");
            Device.Until(() => Text(Message + "ChooseMessage/MessageLabel") == "Let the battle play out to its end?", "the question");
            Device.Click(Message + "ChooseMessage/EnterBtn");

            // The game's own combat (its skills fire by chance): the report shows what each side has left,
            // the outcome the server took from it, and the rounds.
            Device.Until(() => Text(Report + "enemyMercInfo0/mercToTroops") != null, "the battle's report");
            Assert.Equal("Bruno attacks Woodcutters' Camp", Text(Report + "reportTitle"));
            Assert.Equal(new[] { "Ann Beiya", Troop.ToString() }, new[] { Text(Report + "userMercInfo0/mercName"), Text(Report + "userMercInfo0/mercFromTroops") });
            Assert.Equal(new[] { "Czech Houston", "95" }, new[] { Text(Report + "enemyMercInfo0/mercName"), Text(Report + "enemyMercInfo0/mercFromTroops") });
            int ours = int.Parse(Text(Report + "userMercInfo0/mercToTroops")), theirs = int.Parse(Text(Report + "enemyMercInfo0/mercToTroops"));
            Assert.True(ours < Troop && theirs < 95, "both sides lost troops");
            bool won = theirs == 0;
            Assert.Equal(won ? "report_win" : "report_lose", GameObject.Find(Report + "battleResult").GetComponent<UISprite>().spriteName);
            Assert.Equal(won ? "100" : "0", Text(Report + "foodLabel"));
            Assert.Equal((uint)ours, GData.Instance.GetParam<MercenariesParams>().GetMercenary(1).uMilitaryCount);
            Device.Until(() => Town.Shows("Round 1"), "the rounds");

            // Leaving the report returns to the campaign's map: one attempt used, the next stage open if won.
            Device.Click(Report + "ExitBtn");
            Device.Until(() => Application.loadedLevelName == "MainMap" && Text(Map + "m_CrusadeCountLable") == "9 / 10", "the campaign map again");
            Device.Until(() => GameObject.Find(Map + "mapObject/Woodcutters' Camp") != null, "the first stage");
            Player.Game.Run(0.5f);
            Assert.Equal(won, GameObject.Find(Map + "mapObject/Old Watchtower") != null);
            if (ours == 0)
            {
                // Her troops are gone: no mercenary to send; the message offers the town instead.
                Device.Click(Map + "mapObject/Woodcutters' Camp");
                Device.Click(Panel + "MainControll_ArmyInfo/AttackButton");
                Device.Until(() => Text(Message + "ChooseMessage/MessageLabel") == "You have no mercenary to send. Go back to the town?", "the refusal");
                Assert.Null(GameObject.Find(FirstCard));
                Device.Click(Message + "ChooseMessage/EnterBtn");
                Device.Until(() => Town.InTown("Bruno"), "the town");
            }

            // The next start: the report is listed under the reports and opens (a row is named after its time).
            Town.Again(device, "Bruno");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Repost");
            Device.Until(() => GameObject.Find(Panel + "Report_AllReport/m_DragPanel/Grid")?.transform.childCount == 1, "the reports' row");
            Transform row = GameObject.Find(Panel + "Report_AllReport/m_DragPanel/Grid").transform.GetChild(0);
            Assert.Equal("Bruno attacks Woodcutters' Camp", row.Find("titleLabel").GetComponent<UILabel>().text);
            Assert.True(Player.Game.Click(Player.Game.PathOf(row.gameObject)));
            string opened = Message + "ReportBattle/";
            Device.Until(() => Text(opened + "reportTitle") == "Bruno attacks Woodcutters' Camp" && Text(opened + "userMercInfo0/mercToTroops") == ours.ToString(), "the report from the list");
        }

        [Fact]
        public void ASkillThatLaunchesChangesTheDamageOfTheBattlesStrike()
        {
            ToFirstStage("Skye");
            SendFirstMercenary();
            Device.Until(() => Application.loadedLevelName == "MainBattle" && GameObject.Find(Panel + "BattleManager/EndBattle") != null, "the battle");

            // The battle's first strike as the game computes it: the enemy's Czech Houston strikes Ann Beiya's archers, with his
            // Charge launched by the game's own chance and without it (a fresh battle unit draws its skill once).
            MercenaryUnit ann = GData.Instance.GetParam<MercenariesParams>().GetMercenary(1);
            EnemyMercenaryUnit czech = GameObject.Find(Panel + "BattleManager/EnemyMercenariesManagerUI/m_Panel/Grid/MercenaryUnitBoxEnemys_00").GetComponent<MercenaryUnitBox>().enemyMercenaryData;
            Func<bool, uint> strike = charged => new MercenaryCombatResult(
                Enumerable.Range(0, 1000).Select(i => new BattleUnit(czech)).First(unit => (unit.useSkill != null) == charged), new BattleUnit(ann)).uSkillDamage;
            uint with = strike(true), without = strike(false);
            Assert.True(with > without, with + " fell with the charge, " + without + " without it");

            // The fought battle's first strike (the report's row after "Round 1") is the one its chance gave.
            Device.Click(Panel + "BattleManager/EndBattle");
            Device.Click(Message + "ChooseMessage/EnterBtn");
            Func<string> row = () => GameObject.Find(Panel + "ReportBattle")?.GetComponentInChildren<UIGrid>()?.GetComponentsInChildren<BattleInfo>().ElementAtOrDefault(1)?.contentLabel.text;
            Device.Until(() => row() != null, "the report's first strike");
            bool launched = row().Contains("Czech Houston used ChargeLV1.");
            Assert.Contains("Czech Houston struck Ann Beiya: " + (launched ? with : without) + " fell.", row());
        }

        [Fact]
        public void TheFoughtReportIsListedUnderAllAndUnderArmyReports()
        {
            ToFirstStage("Vera");
            SendFirstMercenary();
            Device.Until(() => Application.loadedLevelName == "MainBattle" && GameObject.Find(Panel + "BattleManager/EndBattle") != null, "the battle");
            Device.Click(Panel + "BattleManager/EndBattle");
            Device.Click(Message + "ChooseMessage/EnterBtn");
            Device.Click(Report + "ExitBtn");
            Device.Click(Map + "exitButtonListener");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Repost");
            Device.Until(() => GameObject.Find(Panel + "Report_AllReport/m_DragPanel/Grid")?.transform.childCount == 1, "the report under all reports");
            Device.Click(Panel + "ReportWND/m_ArmyReportBtn");
            Device.Until(() => GameObject.Find(Panel + "Report_ArmyReport/m_DragPanel/Grid")?.transform.childCount == 1, "the report under army reports");
        }

        /// <summary>Five battles won at the first stage (20 experience each) by her and seven recruits bring the player to
        /// level 2 (100 in expData): the command panel shows it.</summary>
        [Fact]
        public void ThePlayersLevelRisesWithTheExperienceOfWonBattles()
        {
            string device = Town.ToMenu("Leo");
            for (int i = 0; i < 7; i++) MercenaryTests.Recruit(device, "Leo");
            Device.Click(Town.Menu + "MainArmy");
            Device.Click(Panel + "ArmyWND/m_OrdinaryDrag/Grid/00001_00001");
            for (int battle = 1; battle <= 5; battle++)
            {
                Device.Click(Map + "mapObject/Woodcutters' Camp");
                Device.Click(Panel + "MainControll_ArmyInfo/AttackButton");
                Device.Until(() => GameObject.Find(FirstCard) != null, "the mercenaries to pick");
                MercenaryCard[] cards = GameObject.Find(Panel + "MercenaryCardDrag_Mercenary").GetComponentsInChildren<MercenaryCard>();
                for (int i = 0; i < cards.Length && i < 5; i++)
                {
                    Device.Click(Player.Game.PathOf(cards[i].gameObject));
                    Device.Until(() => !string.IsNullOrEmpty(Text(Force + "m_CurrentGrid/ForceUnit_0" + i + "/m_ForceCount")), "mercenary " + i + " in the force");
                }
                Device.Click(Go);
                Device.Click(Panel + "BattleManager/EndBattle");
                Device.Click(Message + "ChooseMessage/EnterBtn");
                Device.Until(() => Text(Report + "enemyMercInfo0/mercToTroops") == "0", "battle " + battle + " won");
                Device.Click(Report + "ExitBtn");
            }
            Device.Click(Map + "exitButtonListener");
            Device.Until(() => Text(Panel + "MainControll_Command/UserLevel") == "2", "level 2 on the command panel");
        }

        [Fact]
        public void AMarchingArmyIsInTheTownsQueueWithTheTimeItStillTakes()
        {
            string device = ToFirstStage("Greta");
            SendFirstMercenary();

            // The app closed and opened again while the army marches: the town's queue lists it.
            Town.Again(device, "Greta");
            Device.Click(Panel + "MercenariesQueues/m_ButtonRoot");
            Device.Until(() => GameObject.Find(Queue)?.transform.childCount > 0, "the queue's rows");
            // A row is named after the time the march ends (a name with '/'): its labels are read off it.
            Transform row = GameObject.Find(Queue).transform.GetChild(0);
            Func<string, string> label = name => row.Find(name).GetComponent<UILabel>().text;
            Device.Until(() => label("Name") == "The army" && label("Status") == "marching to battle" && label("Reciprocal") != "", "the marching army and its time");
            Assert.Matches(@"^0:0:\d+$", label("Reciprocal"));
            Assert.NotEqual("0:0:0", label("Reciprocal"));
            Assert.Equal(MERCENARYSTATE.CAMPAIGN_MOVING, ActivitiesManager.getActivityPackageWithMercenaryID(1).type);
        }
    }
}
