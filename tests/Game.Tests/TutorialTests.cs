using System;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tutorial: the lieutenant's talks on a new account's arrival, each reported step kept by the
    /// server, the menu's buttons opened as the steps go.</summary>
    public class TutorialTests : IDisposable
    {
        const string Welcome = "Welcome to your town, my lord. Let me show you around.";
        const string Menu = "The menu below leads to every part of your realm.";
        const string Quests = "Quests tell you what to build next. The army awaits your orders.";

        public TutorialTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        static MenuButtonControll Buttons { get { return GData.Instance.GetParam<GameRecordParams>().theControllButtons; } }

        [Fact]
        public void TheTutorialsStepIsKeptSoASecondStartGoesOnFromItToTheEndWithEveryButton()
        {
            string device = Town.Enter("Tilda", false);
            // Tilda chose Gerald: his talk, from step 0.
            Device.Until(() => Town.Line() == Welcome && GameObject.Find(Town.Talk + "/TalkerName").GetComponent<UILabel>().text == "Gerald", "the first line");
            Assert.Equal(0, Town.TutorialStep);
            Assert.Equal((MenuButtonControll)0, Buttons & MenuButtonControll.MainStore);
            Device.Click(Town.NextLine);
            Device.Until(() => Town.Line() == Menu, "the second line");
            Assert.Equal(1, Town.TutorialStep);
            Assert.NotEqual((MenuButtonControll)0, Buttons & MenuButtonControll.MainStore);
            Device.Click(Town.NextLine);
            // Step 30: the next talk goes on; quests are open, the world map not yet.
            Device.Until(() => Town.Line() == Quests, "the talk from step 30");
            Assert.Equal(30, Town.TutorialStep);
            Assert.NotEqual((MenuButtonControll)0, Buttons & MenuButtonControll.MainQuest);
            Assert.Equal((MenuButtonControll)0, Buttons & MenuButtonControll.MainMap);

            // Tilda leaves here; the next start goes on from step 30, not from the start.
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Tilda") && !string.IsNullOrEmpty(Town.Line()), "the town's talk");
            Assert.Equal(Quests, Town.Line());
            Town.PlayTutorial();
            Assert.Equal(Town.TutorialDone, Town.TutorialStep);
            Town.PastArrival("Tilda");
            foreach (string button in new[] { "MainQuest", "MainArmy", "MainWorldBattle", "MainPack", "MainGuild" })
                Assert.NotNull(GameObject.Find(Town.Menu + button));
            Assert.NotNull(GameObject.Find("GUI/Camera/Panel/MainControll_Command/m_LieutenantImageButton"));
            Device.Click(Town.SubMenuButton);
            Device.Until(() => GameObject.Find(Town.SubMenu + "Repost") != null && GameObject.Find(Town.SubMenu + "Quit") != null, "reports and quit");

            // Done: a third start has no talk.
            Town.Again(device, "Tilda");
            Assert.Null(GameObject.Find(Town.Talk));
        }
    }
}
