/*
 * Drives the town's arrival windows, the command menu and the windows it opens through Device
 * clicks and Device.Until waits, checking both what the screen shows and the data the client holds
 * afterwards. The constructor starts GameServer and Dispose stops it, and xUnit builds a new
 * MenuTests for every test, so each test gets its own server run. Windows are reached by the full
 * GameObject.Find paths held in the constants. Town.Again and Town.StartAndLogIn start the same
 * device again, so later checks read what was kept, not what the open window showed.
 */
using System;
using ObleFen.GameData.SQLLoginGift;
using ObleFen.GameManager;
using ObleFen.GameManager.Item;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The town's arrival windows (login gift, news), the command menu and what it opens (system
    /// settings, news, invite code). The game and patch server runs in-process.
    /// </summary>
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// Gift and News sit under SUBGUI, while Invite, MenuNews and SystemWnd sit under GUI. The
        /// news shown on arrival and the news opened from the menu are therefore found by different
        /// paths, which is why CloseNews takes the path to use.
        /// </summary>
        const string Gift = "SUBGUI/Camera/Panel/LoginGiftWnd/";
        const string News = "SUBGUI/Camera/Panel/AnnouncementWND/";
        const string Invite = "GUI/Camera/Panel/InviteCodeWnd/";
        const string MenuNews = "GUI/Camera/Panel/AnnouncementWND/";   // the news opened from the menu
        const string Title = "Welcome, new lords!";   // the announcement the server runs
        const string SystemWnd = "GUI/Camera/Panel/SystemWND/";
        const string RefusalOk = "EVENT/Camera/Panel/StatusMessage/EnterBtn";   // a server refusal's message

        public MenuTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        // The news window, once it shows the running announcement, closed.
        static void CloseNews(string news = News)
        {
            Device.Until(() => Town.Shows(Title), "the news");
            Device.Click(news + "ExitBtn");
        }

        [Fact]
        public void TheArrivalWindowsComeOneByOneBeforeTheMenu()
        {
            Town.Enter("Arri");
            Device.Until(() => GameObject.Find(Gift + "ExitBtn") != null, "the login gift");
            // Running the game a full second with the gift window still open shows that the news
            // and the menu are held back, not merely slow to appear.
            Player.Game.Run(1f);
            Assert.Null(GameObject.Find(News + "ExitBtn"));
            Assert.Null(GameObject.Find(Town.Menu + "MainMercenary"));
            Device.Click(Gift + "ExitBtn");
            Device.Until(() => Town.Shows(Title), "the news");
            Assert.Null(GameObject.Find(Town.Menu + "MainMercenary"));
            CloseNews();
            Device.Until(() => GameObject.Find(Town.Menu + "MainMercenary") != null, "the command menu");
        }

        [Fact]
        public void TheLoginGiftIsTakenOnceADay()
        {
            // Town.Enter returns the device, kept so the same player can be started again on it
            // below.
            string device = Town.Enter("Gifa");
            // The first entry of the login-gift table is the gift expected on the first day; its
            // item name must show before the window is taken as done.
            var first = _LOGINGIFTDATA_.GetData(1);
            Device.Until(() => Town.Shows(first.itemData.pName) && GameObject.Find(Gift + "ExitBtn") != null, "today's gift taken");
            // One item in the bag, the gift, is the count the second login is compared against.
            Assert.Equal(1, GData.Instance.GetParam<AllItemsParams>().Count);

            // The same day again: no gift window, the news first.
            Town.StartAndLogIn(device);
            Device.Until(() => Town.Shows(Title), "the news");
            Assert.Null(GameObject.Find(Gift + "ExitBtn"));
            // The count still at 1 shows that no second gift was handed out, not only that its
            // window stayed hidden.
            Assert.Equal(1, GData.Instance.GetParam<AllItemsParams>().Count);
        }

        [Fact]
        public void TheNewsOpensFromTheMenuAndItsLinkLeadsToTheStore()
        {
            // Town.ToMenu brings a new player to the command menu; the sub menu button opens the
            // panel that holds Announce.
            Town.ToMenu("Newa");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Announce");
            CloseNews(MenuNews);
            // Announce is clicked again only once this ExitBtn is gone, so the window awaited next
            // is a newly opened one.
            Device.Until(() => GameObject.Find(MenuNews + "ExitBtn") == null, "the news closed");

            // Back on the sub panel: the second page links to the store's gold counter.
            Device.Click(Town.SubMenu + "Announce");
            Device.Until(() => Town.Shows(Title), "the news again");
            // m_ListBtn1 is the entry for the second page, as the wait below shows.
            Device.Click(MenuNews + "m_ListBtn1");
            Device.Until(() => Town.Shows("Gold sale in the store"), "the second page");
            // The page's link loads MainStore, with the gold frame recorded in
            // GameStore.g_RecordStoreFrame.
            Device.Click(MenuNews + "m_ListPage1");
            Device.Until(() => Application.loadedLevelName == "MainStore", "the store");
            Assert.Equal(Store_Frame.MAINTYPE.Gold, GameStore.g_RecordStoreFrame);

            // The gold store sells: five timber bundles for 50 gold.
            Device.Click("GUI/Camera/Panel/Store_Gold/m_Grid/c_1");
            // c_1 is the timber offer; its question names the item, the amount and the price.
            Device.Until(() => Town.Shows("Buy Timber bundle(x5) for 50 gold?"), "the gold store's price");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => Town.Shows("Bought."), "the timber bought");
            // 950 gold after paying 50 means the player held 1000 before the purchase.
            Assert.Equal(950, GData.Instance.GetParam<ObleFen.GameManager.User.UserParams>().nGold);
            // The bundle's nFragment of 5 is the x5 named in the offer.
            Assert.Equal(5, GData.Instance.GetParam<AllItemsParams>().Find(x => x.ItemData.pName == "Timber bundle").nFragment);
        }

        [Fact]
        public void TheMenuButtonsTakeThePlayerToTheirScenes()
        {
            // Each half uses its own player. The second opens the sub menu and goes back first, so
            // its menu button is clicked after that round trip.
            Town.ToMenu("Mena");
            Device.Click(Town.Menu + "MainMercenary");
            Device.Until(() => Application.loadedLevelName == "MainMercenary", "the mercenary scene");

            Town.ToMenu("Menb");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.BackToMenu);
            Device.Click(Town.Menu + "MainPack");
            Device.Until(() => Application.loadedLevelName == "MainPack", "the bag scene");
        }

        [Fact]
        public void SystemSettingsAreKeptOnTheDevice()
        {
            string device = Town.ToMenu("Sysa");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SystemButton);
            // The ?. lets the wait poll before the window is built; the state sprite named "on" is
            // what the test reads as the switch being on.
            Device.Until(() => GameObject.Find(SystemWnd + "btnState_BGM")?.GetComponent<UISprite>().spriteName == "on", "the system settings, BGM on");
            Device.Click(SystemWnd + "turnBtn_BGM");
            Device.Click(SystemWnd + "turnBtn_SE");
            // Only BGM is checked at once; SE is checked after the restart.
            Assert.Equal("off", GameObject.Find(SystemWnd + "btnState_BGM").GetComponent<UISprite>().spriteName);

            // Town.Again starts the same device and player anew, so the states read next come from
            // what was kept, not from the window that was open.
            Town.Again(device, "Sysa");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SystemButton);
            Device.Until(() => GameObject.Find(SystemWnd + "btnState_BGM")?.GetComponent<UISprite>().spriteName == "off", "BGM still off");
            Assert.Equal("off", GameObject.Find(SystemWnd + "btnState_SE").GetComponent<UISprite>().spriteName);
            // The lieutenant's voice stays as the player chose at create user (no voices).
            Assert.Equal("off", GameObject.Find(SystemWnd + "btnState_LIEUTENANT").GetComponent<UISprite>().spriteName);
        }

        /// <summary>The system window names itself and each of its switches.</summary>
        [Fact]
        public void TheSystemWindowNamesItsSwitches()
        {
            Town.ToMenu("Sysb");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SystemButton);
            // All four labels must show at the same time; no switch is touched.
            Device.Until(() => Town.Shows("Settings") && Town.Shows("Music") && Town.Shows("Sound effects") && Town.Shows("Lieutenant voice"), "the settings' labels");
        }

        [Fact]
        public void AFriendsInviteCodeIsEnteredOnceAndCounted()
        {
            // The inviter's own code is read from its window, which starts at a count of 0/5.
            string inviter = Town.ToMenu("Inva");
            string code = OpenInvite("0/5");

            Town.ToMenu("Invb");
            string own = OpenInvite("0/5");
            // The two players' codes differ, so entering the inviter's code below is not the
            // own-code case.
            Assert.NotEqual(code, own);
            // The player's own code is refused with its message: the window stays open for another code.
            Device.Type(Invite + "m_FriendCodeInput", own);
            Device.Click(Invite + "m_ConfirmBtn");
            Device.Until(() => Town.Shows("This code is not valid."), "the own code refused");
            Device.Click(RefusalOk);
            // After the refusal's OK, the confirm button's onClick is set again; that is what
            // shows the window takes a new code.
            Device.Until(() => GameObject.Find(Invite + "m_ConfirmBtn").GetComponent<UIEventListener>().onClick != null, "the window open again");
            // String 19100, which is awaited after the accepted code, must not be on screen yet,
            // so its later appearance can only come from that code.
            Assert.False(Town.Shows(ObleFen.GameData.SQLString._STRINGDATA_.GetString(19100)));
            Device.Type(Invite + "m_FriendCodeInput", code);
            Device.Click(Invite + "m_ConfirmBtn");
            Device.Until(() => Town.Shows(ObleFen.GameData.SQLString._STRINGDATA_.GetString(19100)), "the code taken");
            // Once a code is taken the confirm button is gone, so no second code can be entered in
            // this window.
            Assert.Null(GameObject.Find(Invite + "m_ConfirmBtn"));

            // Back as the inviter on its own device, the count has gone from 0/5 to 1/5 for the
            // one code taken.
            Town.Again(inviter, "Inva");
            OpenInvite("1/5");
        }

        /// <summary>A code no player has is refused with the client's message for a code not valid.</summary>
        [Fact]
        public void AnUnknownInviteCodeIsRefusedWithItsMessage()
        {
            Town.ToMenu("Invc");
            OpenInvite("0/5");
            // The refusal is the same message the player's own code got in the test above.
            Device.Type(Invite + "m_FriendCodeInput", "F000000");
            Device.Click(Invite + "m_ConfirmBtn");
            Device.Until(() => Town.Shows("This code is not valid."), "the unknown code refused");
        }

        [Fact]
        public void SerialCodesWaitForTheirQuest()
        {
            Town.ToMenu("Sera");
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Serial");
            // The expected refusal is string 13057 with quest 53's name put in its placeholder,
            // built from the tables so that the check follows whatever the strings hold.
            string text = string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetString(13057), ObleFen.GameData.SQLQuest._QUESTDATA_.GetData(53U).pName);
            Device.Until(() => Town.Shows(text), "the serial code refused");
            // The quest name inside the text shows the placeholder was filled.
            Assert.Contains("A trusted lord", text);
            // While quest 53 is not done, no treasure window opens.
            Assert.Null(GameObject.Find("GUI/Camera/Panel/VirtualTreasureWnd"));
        }

        /// <summary>Quest 53 turned in opens the treasure window (on its menu); the codes the news tells give their gifts: the
        /// treasure code its item once (used again, refused with its message), an unknown serial refused, the serial
        /// its gift into the post box; the event's gift once.</summary>
        [Fact]
        public void TheNewsCodesGiveTheirGiftsOnceAfterQuest53()
        {
            // QuestBtn_0000 and QuestBtn_0001 are the quest list's first two rows; the wait below
            // shows the second appears only after the first is turned in.
            const string Quests = "GUI/Camera/Panel/QuestesDrags/Grid/", TurnIn = "GUI/Camera/Panel/QuestContent/QuestBtn";
            const string Treasure = "GUI/Camera/Panel/VirtualTreasureWnd/", Input = Treasure + "m_InputMenu/m_InputMessage";
            Town.ToMenu("Serb");
            Device.Click(Town.Menu + "MainQuest");
            Device.Click(Quests + "QuestBtn_0000");
            Device.Click(TurnIn);
            Device.Until(() => Town.Shows("A trusted lord") && GameObject.Find(Quests + "QuestBtn_0001") != null, "quest 53 listed");
            Device.Click(Quests + "QuestBtn_0001");
            Device.Click(TurnIn);
            // The wait needs both the client's flag for serial input and the list moved on to the
            // next quest. The turn-in has then reached the client's data as well as the screen.
            Device.Until(() => GData.Instance.GetParam<ObleFen.GameManager.Quest.QuestsParams>().IsAllowToInputSerialCode()
                && Town.Shows("A growing lord") && !Town.Shows("A trusted lord"), "quest 53 turned in");
            Device.Click("GUI/Camera/Panel/QuestWND/ExitBtn");
            // Town.InTown with the player's name shows the quest scene has been left.
            Device.Until(() => Town.InTown("Serb"), "the town");

            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "Announce");
            // m_ListBtn2 opens the news entry that carries the codes.
            Device.Click(MenuNews + "m_ListBtn2");
            // A failed match gives codes a type and a value before the lambda below assigns each
            // new match to it. The wait ends only on a successful match, so the groups read later
            // are filled.
            var codes = System.Text.RegularExpressions.Regex.Match("", "x");
            // Visible texts are joined with | so that one pattern can search all labels at once.
            // Group 1 is the treasure code, T and digits, and group 2 the serial, S and digits.
            Device.Until(() => (codes = System.Text.RegularExpressions.Regex.Match(string.Join("|", Player.Game.VisibleTexts()), @"Treasure code (T\d+), serial code (S\d+)")).Success, "the codes in the news");
            Device.Click(MenuNews + "ExitBtn");
            Device.Click(Town.SubMenu + "Serial");
            // The window opens on its menu; the input panel waits for a code's button.
            Device.Until(() => GameObject.Find(Treasure + "m_Menu") != null, "the treasure window");
            Assert.Null(GameObject.Find(Treasure + "m_InputMenu"));

            // m_InputMenuBtn opens the input panel for a treasure code and m_SerialMenuBtn the
            // same panel for a serial; m_ConfirmInputBtn sends what was typed.
            Device.Click(Treasure + "m_Menu/m_InputMenuBtn");
            Device.Type(Input, codes.Groups[1].Value);
            Device.Click(Treasure + "m_InputMenu/m_ConfirmInputBtn");
            Device.Until(() => Town.Shows("The treasure is in your bag."), "the treasure");
            // The treasure code's item, a Crystal shard, is now in the bag.
            Assert.NotNull(GData.Instance.GetParam<AllItemsParams>().Find(x => x.ItemData.pName == "Crystal shard"));
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Click(Treasure + "m_Menu/m_InputMenuBtn");
            Device.Type(Input, codes.Groups[1].Value);
            Device.Click(Treasure + "m_InputMenu/m_ConfirmInputBtn");
            // The same treasure code a second time is refused.
            Device.Until(() => Town.Shows("This was used already."), "the used code refused");
            Device.Click(RefusalOk);
            Device.Click(RefusalOk);

            Device.Click(Treasure + "m_Menu/m_SerialMenuBtn");
            // S000000 is refused while the serial from the news is accepted, so what decides is
            // the code, not the button.
            Device.Type(Input, "S000000");
            Device.Click(Treasure + "m_InputMenu/m_ConfirmInputBtn");
            Device.Until(() => Town.Shows("This code is not valid."), "the unknown serial refused");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Click(Treasure + "m_Menu/m_SerialMenuBtn");
            Device.Type(Input, codes.Groups[2].Value);
            Device.Click(Treasure + "m_InputMenu/m_ConfirmInputBtn");
            // The serial's gift goes to the post box, unlike the treasure's item, which went to
            // the bag.
            Device.Until(() => Town.Shows("The gift is in your post box."), "the serial's gift");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");

            // The post count taken before the event button lets the wait expect exactly one new
            // post.
            int posts = GData.Instance.GetParam<ObleFen.GameManager.Post.PostParams>().allPosts.Count;
            Device.Click(Treasure + "m_Menu/m_GetEventVitemBtn");
            Device.Until(() => GData.Instance.GetParam<ObleFen.GameManager.Post.PostParams>().allPosts.Count == posts + 1, "the event's gift posted");
            Device.Click(Treasure + "m_Menu/m_GetEventVitemBtn");
            // Pressed a second time, the event button gives the same used-already message as the
            // treasure code.
            Device.Until(() => Town.Shows("This was used already."), "the event's gift taken once");
        }

        // The invite window from the sub menu, once it shows the count; returns the player's own code.
        static string OpenInvite(string count)
        {
            Device.Click(Town.SubMenuButton);
            Device.Click(Town.SubMenu + "InviteCode");
            // Waiting for the count label both shows the window has loaded and checks the count;
            // the ?. lets the wait run before the window exists.
            Device.Until(() => GameObject.Find(Invite + "m_InputCountLabel")?.GetComponent<UILabel>().text == count, "the invite count " + count);
            // The own code is read only after that wait, once the label holds it.
            return GameObject.Find(Invite + "m_MyCodeLabel").GetComponent<UILabel>().text;
        }
    }
}
