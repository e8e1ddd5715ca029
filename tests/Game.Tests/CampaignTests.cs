using System;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Quests, the lieutenant, army campaigns and their battles, reports, the world map, the tutorial
    /// and account transfer, from the scene each command-menu button loads.
    /// </summary>
    public class CampaignTests : IDisposable
    {
        const string Panel = "GUI/Camera/Panel/";
        const string FirstRow = Panel + "QuestesDrags/Grid/QuestBtn_0000";

        public CampaignTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        [Fact]
        public void TheWorldMapOpensInItsHoursAndLeadsBackToATownWithTheQuestTip()
        {
            const string Tip = "GUI/Camera/Panel/QuestSimpleTipWnd/";
            Town.ToMenu("Wolf");
            // Past the tutorial: no quest tip in the town it arrived in yet; the world map offers its video first.
            Assert.Null(GameObject.Find(Tip + "m_QuestName"));
            Device.Click(Town.Menu + "MainWorldBattle");
            Device.Until(() => Town.Shows("Watch the short video about the world map?"), "the world map's video offer");
            Town.NoVideo();
            Device.Until(() => Application.loadedLevelName == "MainWorldBattle" && GameObject.Find(Panel + "UserTownPos/m_BtnBackTown") != null, "the world map");
            Device.Click(Panel + "UserTownPos/m_BtnBackTown");
            // The town loaded past the tutorial shows the quest tip, which leads to the quests.
            Device.Until(() => Town.InTown("Wolf") && Shows(Tip + "m_QuestName", "Stone walls"), "the town with the quest tip");
            Device.Click(Tip + "m_QuestWndBtn");
            Device.Until(() => Application.loadedLevelName == "MainQuest", "the quests");
        }

        [Fact]
        public void OutsideItsHoursTheWorldMapButtonSaysItIsClosed()
        {
            WorldMapHours.Opens = WorldMapHours.Closes = 0;
            try
            {
                Town.ToMenu("Shut");
                Device.Click(Town.Menu + "MainWorldBattle");
                Device.Until(() => Town.Shows("The world map is closed now. Come back in its open hours."), "the closed message");
                Player.Game.Run(1f);
                Assert.Equal("MainTown", Application.loadedLevelName);
            }
            finally { WorldMapHours.Opens = 0; WorldMapHours.Closes = 24; }
        }

        [Fact]
        public void TheSubMenusQuitLeavesForTheStartScreen()
        {
            Town.ToMenu("Quint");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Quit");
            Device.Until(() => Application.loadedLevelName == "MainStart" && GameObject.Find("GUI/Camera/Panel/FrameLogin/m_CallForStartEvent") != null, "the start screen");
        }

        [Fact]
        public void TheMercenaryBagPostAndProfileScenesLeadBackToTheTownByTheirCommandPanel()
        {
            Town.ToMenu("Wanda");
            foreach (string scene in new[] { "MainMercenary", "MainPack", "MainPost", "MainProfile" })
            {
                Device.Click(Town.Menu + scene);
                if (scene == "MainPost")
                {
                    // Past the tutorial, the post box's first visit offers its video first: not now.
                    Device.Until(() => Town.Shows("Watch the short video about the post box?"), "the post box's video offer");
                    Town.NoVideo();
                }
                Device.Until(() => Application.loadedLevelName == scene && GameObject.Find(Town.Menu + "MainTown") != null, scene + " with its command panel");
                Device.Click(Town.Menu + "MainTown");
                Device.Until(() => Town.InTown("Wanda") && GameObject.Find(Town.Menu + scene) != null, "the town again");
            }
        }

        static bool Shows(string path, string text) { return GameObject.Find(path)?.GetComponent<UILabel>()?.text == text; }

        [Fact]
        public void AFinishedQuestIsTurnedInForItsRewardAndTheNextOneOpens()
        {
            Town.ToScene("Quinn", "MainQuest");
            Device.Until(() => Shows(FirstRow + "/QuestName", "A farm of our own") && Shows(FirstRow + "/QuestStateLabel", "Complete"), "the first quest, complete");
            Device.Click(FirstRow);
            Device.Until(() => Shows(Panel + "QuestContent/m_QuestRewardGrid/Reward1/m_RewardContext", "Experience 10"), "the quest's rewards");
            Device.Click(Panel + "QuestContent/QuestBtn");

            // The quest leaves the list, the one after it opens, not yet done; the rewards are the user's.
            Device.Until(() => Shows(FirstRow + "/QuestName", "A growing lord") && Shows(FirstRow + "/QuestStateLabel", "In progress"), "the next quest");
            Assert.Equal(55, GData.Instance.GetParam<UserParams>().nCrystal);

            // Unfinished, its button does nothing: no request, the page stays.
            Device.Click(FirstRow);
            Device.Until(() => GameObject.Find(Panel + "QuestContent/QuestBtn") != null, "the next quest's page");
            Device.Click(Panel + "QuestContent/QuestBtn");
            Player.Game.Run(1f);
            Assert.NotNull(GameObject.Find(Panel + "QuestContent"));
            Assert.Equal(55, GData.Instance.GetParam<UserParams>().nCrystal);

            // The growth tab lists the growth quests only.
            Device.Click(Panel + "QuestContent/ExitButton");
            Device.Click(Panel + "QuestWND/m_DragPanel/QuestTypeBtn_GrowUp");
            Device.Until(() => Shows(FirstRow + "/QuestName", "Stone walls") && Shows(FirstRow + "/QuestStateLabel", "In progress"), "the growth quest");
        }
        [Fact]
        public void TheLieutenantTalksLineByLineAndTheScreenLeavesForTheTown()
        {
            const string Talk = "EVENT/Camera/Panel/LieutenantTalkWND/";
            // The lieutenant's picture on the command panel.
            Town.ToMenu("Lena");
            Device.Click("GUI/Camera/Panel/MainControll_Command/m_LieutenantImageButton");
            Device.Click(Panel + "LieutenantWND/m_TalkBtn");
            // Lena chose Gerald (the third lieutenant): his talk group, in order.
            Device.Until(() => Shows(Talk + "TalkerName", "Gerald") && Shows(Talk + "TalkLabel", "The walls hold. The men are ready."), "Gerald's first line");
            Device.Click(Talk + "ExitBtn");
            Device.Until(() => Shows(Talk + "TalkLabel", "A quiet day is a day to prepare for war."), "Gerald's second line");
            Device.Click(Talk + "ExitBtn");
            Device.Until(() => GameObject.Find(Talk + "TalkLabel") == null, "the talk's end");
            Device.Click(Panel + "LieutenantWND/m_ExitBtn");
            Device.Until(() => Town.InTown("Lena"), "the town again");
        }

        [Fact]
        public void TheCampaignListOpensACampaignMapWithTheStagesReachedSoFar()
        {
            const string Map = Panel + "ArmyMap/";
            Town.ToScene("Arno", "MainArmy");
            Device.Until(() => Shows(Panel + "ArmyWND/m_OrdinaryDrag/Grid/00001_00001/battleName", "The Border Woods\n Normal "), "the campaign's card");
            Device.Click(Panel + "ArmyWND/m_OrdinaryDrag/Grid/00001_00001");
            Device.Until(() => Shows(Map + "mapName", "The Border Woods") && Shows(Map + "m_CrusadeCountLable", "10 / 10"), "the campaign map with all attempts");
            // Nothing cleared yet: the first stage only.
            Device.Until(() => GameObject.Find(Map + "mapObject/Woodcutters' Camp") != null, "the first stage");
            Assert.Null(GameObject.Find(Map + "mapObject/Old Watchtower"));
            // A stage shows its enemies in the stage info.
            Device.Click(Map + "mapObject/Woodcutters' Camp");
            Device.Until(() => Shows(Panel + "MainControll_ArmyInfo/CustomsLabel", "Woodcutters' Camp") && Shows(Panel + "MainControll_ArmyInfo/TargetName0", "Czech Houston"), "the stage's info");
            // The map's exit: the campaign list again, under the command panel with its menu.
            Device.Click(Map + "exitButtonListener");
            Device.Until(() => GameObject.Find(Map) == null && GameObject.Find(Town.Menu + "MainTown") != null, "the campaign list with the menu");
        }
        [Fact]
        public void TheReportsOpenOnAllReportsTurnToArmyReportsAndLeaveForTheTown()
        {
            // The reports button of the sub menu.
            Town.ToMenu("Rita");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Repost");
            Device.Until(() => Player.Game.Windows().Contains(Panel + "Report_AllReport"), "the page of all reports");
            Device.Click(Panel + "ReportWND/m_ArmyReportBtn");
            Device.Until(() => Player.Game.Windows().Contains(Panel + "Report_ArmyReport") && !Player.Game.Windows().Contains(Panel + "Report_AllReport"), "the army reports page");
            Device.Click(Panel + "ReportWND/m_ExitBtn");
            Device.Until(() => Town.InTown("Rita"), "the town again");
        }
    }
}
