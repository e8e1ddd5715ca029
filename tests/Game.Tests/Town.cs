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

        /// <summary>A new account on a new device named userName (its town userName + "ton"), in its town.</summary>
        public static string Enter(string userName)
        {
            string device = Device.New();
            StartAndLogIn(device);
            FillDetail(userName, userName + "ton");
            PickLieutenantAndMercenary();
            Device.Until(() => InTown(userName, userName + "ton"), userName + "'s town");
            return device;
        }

        public static void StartAndLogIn(string device)
        {
            Player.Game.Start(device);
            Device.Click(StartButton);
        }

        /// <summary>The detail step: name, town, the second race, Next.</summary>
        public static void FillDetail(string name, string town)
        {
            Device.Until(() => FrameCreateUser.self?.GetComponent<CreateUser_Detail>() != null, "the detail step");
            Device.Type(Detail + "m_DetailName", name);
            Device.Type(Detail + "m_DetailTerritory", town);
            PickCard("Detail", 2);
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
