using System;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The way into the game as a player takes it: start, log in, create a user, the town.</summary>
    public static class Town
    {
        const string StartButton = "GUI/Camera/Panel/FrameLogin/m_CallForStartEvent";
        const string CreateUser = "GUI/Camera/Panel/FrameCreateUser/";
        const string Next = CreateUser + "m_NextListener";
        const string Detail = CreateUser + "m_ActivityWnd/m_DetailRoot/";
        const string Cards = CreateUser + "m_ActivityWnd/m_ActivityDragPanel/m_ActivityGrid/CreateUser_Card_";
        const string NoVoiceDownload = "MASK/Camera/Panel/ChooseMessage/CancelBtn";
        const string Gift = "SUBGUI/Camera/Panel/LoginGiftWnd", News = "SUBGUI/Camera/Panel/AnnouncementWND";
        // The lieutenant's talk: its line, and the button that goes on to the next line.
        public const string Talk = "EVENT/Camera/Panel/LieutenantTalkWND", TalkLine = Talk + "/TalkLabel", NextLine = Talk + "/ExitBtn";
        // The tutorial step the game treats as done (skip button, quest tip, every menu button).
        public const int TutorialDone = 59;

        // ---- The command menu, for every test that goes somewhere from the town (see ToMenu).
        // The command panel's grid: one button per scene the account has, named after its MenuButton
        // (a click loads the scene of that name), e.g. Menu + "MainMercenary". Each button takes one click;
        // the panel builds its buttons anew each time it comes back.
        public const string Menu = "GUI/Camera/Panel/MainControll_Command/m_DragPanel/Grid/";
        // The button that swaps the command panel for the sub panel (system functions).
        public const string SubMenuButton = "GUI/Camera/Panel/MainControll_Command/m_ButtonEx/CommandSub";
        // The sub panel's grid: Serial, Announce, InviteCode, e.g. SubMenu + "InviteCode".
        public const string SubMenu = "GUI/Camera/Panel/MainControll_CommandSub/m_DragPanel/Grid/";
        // On the sub panel: the system settings, and back to the command panel.
        public const string SystemButton = "GUI/Camera/Panel/MainControll_CommandSub/m_ButtonSystemSetting/System";
        public const string BackToMenu = "GUI/Camera/Panel/MainControll_CommandSub/m_ButtonCommand/Command";

        /// <summary>A new account on a new device named userName (its town userName + "ton"), in its town, its
        /// tutorial played to the end (unless tutorial is false: then at the tutorial's first talk), before the
        /// arrival windows. race: the race card picked (the server gives races 1..5 the four countries in turn).</summary>
        public static string Enter(string userName, bool tutorial = true, int race = 2)
        {
            string device = Device.New();
            StartAndLogIn(device);
            FillDetail(userName, userName + "ton", race);
            PickLieutenantAndMercenary();
            Device.Until(() => InTown(userName, userName + "ton"), userName + "'s town");
            if (tutorial) PlayTutorial();
            return device;
        }

        /// <summary>A new account in its town, its tutorial played to the end, past the arrival windows, with the
        /// command menu built (every button): the one way in for every test.</summary>
        public static string ToMenu(string userName, int race = 2)
        {
            string device = Enter(userName, true, race);
            PastArrival(userName);
            return device;
        }

        /// <summary>The tutorial step the client holds (the server's reply to each talk line that reports one).</summary>
        public static int TutorialStep { get { return GData.Instance.GetParam<GameRecordParams>().theTutorialsSteps; } }

        /// <summary>The lieutenant's tutorial talks in the town, as a player reads them: each line, then its button,
        /// until the talks end at the step the game treats as done.</summary>
        public static void PlayTutorial()
        {
            Func<bool> done = () => TutorialStep >= TutorialDone && GameObject.Find(Talk) == null;
            while (!done())
            {
                Device.Until(() => done() || GameObject.Find(TalkLine) != null, "the tutorial's talk");
                if (done()) break;
                string line = Line();
                Device.Click(NextLine);
                Device.Until(() => GameObject.Find(Talk) == null || Line() != line, "the tutorial's next line after " + line);
            }
        }

        /// <summary>Past the tutorial, the first visit of the post box (and of the world map) offers a video first:
        /// not now, and the note that it waits for another time.</summary>
        public static void NoVideo()
        {
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
        }

        /// <summary>The talk's line on screen (null without one).</summary>
        public static string Line() { return GameObject.Find(TalkLine)?.GetComponent<UILabel>().text; }

        /// <summary>ToMenu, then the menu button of scene (e.g. "MainMercenary"), until that scene is loaded.</summary>
        public static string ToScene(string userName, string scene, int race = 2)
        {
            string device = ToMenu(userName, race);
            Device.Click(Menu + scene);
            Device.Until(() => Application.loadedLevelName == scene, scene);
            return device;
        }

        /// <summary>A second start of the device: the town of userName, past the arrival windows.</summary>
        public static void Again(string device, string userName)
        {
            StartAndLogIn(device);
            PastArrival(userName);
        }

        /// <summary>In the town: the login gift (while not taken) closed once it shows its talk and its exit (the
        /// day's gift taken), then the news, which takes its exit button once its pages are up; then the command menu.</summary>
        public static void PastArrival(string userName)
        {
            Device.Until(() => InTown(userName), userName + "'s town");
            Device.Until(() => GameObject.Find(News) != null || GameObject.Find(Gift) != null && !string.IsNullOrEmpty(GameObject.Find(Gift + "/m_TalkLabel")?.GetComponent<UILabel>().text)
                && GameObject.Find(Gift + "/ExitBtn") != null && Player.Game.Click(Gift + "/ExitBtn") && false, "the news");
            Device.Until(() => GameObject.Find(News) == null || !Player.Game.Click(News + "/ExitBtn") && false, "the news closed");
            Device.Until(() => GameObject.Find(Menu + "MainMercenary") != null, "the command menu");
        }

        public static void StartAndLogIn(string device)
        {
            Player.Game.Start(device);
            Device.Click(StartButton);
        }

        /// <summary>The detail step: name, town, the race (the second unless given), Next.</summary>
        public static void FillDetail(string name, string town, int race = 2)
        {
            Device.Until(() => FrameCreateUser.self?.GetComponent<CreateUser_Detail>() != null, "the detail step");
            Device.Type(Detail + "m_DetailName", name);
            Device.Type(Detail + "m_DetailTerritory", town);
            PickCard("Detail", race);
            Device.Click(Next);
        }

        /// <summary>The lieutenant step (the third lieutenant), the mercenary step (the second one), Go,
        /// and no tutorial voices.</summary>
        public static void PickLieutenantAndMercenary()
        {
            PickCard("Lieutenant", 3);
            Device.Click(Next);
            PickCard("Mercenary", 2);
            Device.Click(Next);
            Device.Click(NoVoiceDownload);
        }

        // A card of the current step (named by its picture, e.g. Lieutenant_3), once it is there.
        static void PickCard(string step, int code)
        {
            Device.Until(() => GameObject.Find(Cards + code)?.GetComponent<CreateUser_Card>().cardSpriteName == step + "_" + code, "card " + step + "_" + code);
            Device.Click(Cards + code);
            Device.Until(() => FrameCreateUser.theActivity.activityOwnerSpriteName == step + "_" + code, "the chosen " + step + "_" + code);
        }

        public static bool Shows(string text) { return Player.Game.VisibleTexts().Contains(text); }

        /// <summary>The town scene with the user's name (command panel) and the town's name.</summary>
        public static bool InTown(string userName) { return InTown(userName, userName + "ton"); }

        public static bool InTown(string userName, string townName) { return Application.loadedLevelName == "MainTown" && Shows(userName) && Shows(townName); }
    }
}
