using System;
using ObleFen.GameData.SQLString;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The social jobs as a player reaches them from the town's command menu: the profile, the
    /// guild, the rankings; two players on two devices where a job needs them, the game
    /// server in-process keeping both.
    /// </summary>
    public class SocialTests : IDisposable
    {
        public SocialTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        const string Profile = "GUI/Camera/Panel/ProfileWND/";

        /// <summary>The profile, from the command menu, shows the user and its town, saves a new
        /// introduction, and its town row leads back to the town.</summary>
        [Fact]
        public void TheProfileShowsTheUserAndSavesTheIntroduction()
        {
            Town.ToMenu("Prof");
            Device.Click(Town.Menu + "MainProfile");
            Device.Until(() => Town.Shows("Prof") && Town.Shows("Profton") && Town.Shows(_STRINGDATA_.GetString(10005)), "the profile");
            Device.Type(Profile + "introductionInput", "Hello from the hills");
            Device.Click(Profile + "introductionChangeBtn");
            Device.Until(() => Introduction() == "Hello from the hills", "the saved introduction");
            Device.Click(Profile + "m_TownDragPanel/Grid/TownDetails_00");
            Device.Until(() => Town.InTown("Prof"), "the town again");
        }

        /// <summary>The introduction is kept by the server: the next start of the device shows it.</summary>
        [Fact]
        public void TheIntroductionIsKeptForTheNextStart()
        {
            string device = Town.ToMenu("Intro");
            Device.Click(Town.Menu + "MainProfile");
            Device.Type(Profile + "introductionInput", "Trader of salt");
            Device.Click(Profile + "introductionChangeBtn");
            Device.Until(() => Introduction() == "Trader of salt", "the saved introduction");
            Town.Again(device, "Intro");
            Device.Click(Town.Menu + "MainProfile");
            Device.Until(() => Introduction() == "Trader of salt", "the introduction after the second start");
        }

        static string Introduction() { return Shown(Profile + "Introduction"); }

        const string Guild = "GUI/Camera/Panel/";
        const string NameDialog = "SUBGUI/Camera/Panel/MessageCreat/";

        /// <summary>A player founds a guild from the command menu; another, refused no name and a taken
        /// name for a guild of their own, asks to join it by name; the president takes them in from the requests
        /// tab, the members tab lists both, the member's profile takes a higher rank, a donation counts for the
        /// member and the guild, the board lists each message once; the president disbands it.</summary>
        [Fact]
        public void APlayerFoundsAGuildAndTakesInAnotherWhoAskedToJoin()
        {
            string president = Town.ToMenu("Gia");
            Device.Click(Town.Menu + "MainGuild");
            GuildName("Listener_Create", "Wolves");
            Device.Until(() => Shown(Guild + "Guild_Tap/GuildName") == "Wolves" && Shown(Guild + "Guild_Tap/President") == "Gia", "the new guild");
            DateTime founded = DateTime.UtcNow;

            // A second player may not found a guild of no name, nor of a taken name (in any case).
            Town.ToMenu("Gib");
            Device.Click(Town.Menu + "MainGuild");
            GuildName("Listener_Create", "");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11012)), "the refusal of no name");
            Device.Click("EVENT/Camera/Panel/StatusMessage/EnterBtn");
            GuildName("Listener_Create", "WOLVES");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11042)), "the refusal of a taken name");
            Device.Click("EVENT/Camera/Panel/StatusMessage/EnterBtn");
            GuildName("Listener_Join", "wolves");
            Device.Until(() => Listens(Guild + "GuildCreate/Listener_Join"), "the request sent");

            Town.Again(president, "Gia");
            Device.Click(Town.Menu + "MainGuild");
            Device.Click(Guild + "GuildDetailDisplay/m_Btn4");
            // A row is named after its time (with slashes): a tap on the row of Gib's name, by the path the player shows.
            TapRequestOf("Gib");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(11036), "Gib")), "the question");
            // Member rows are named after the joining time to the second: Gib joins in a later second than Gia, so each row has its own path.
            Device.Until(() => DateTime.UtcNow - founded > TimeSpan.FromSeconds(1), "a second after the founding");
            Device.Click("SUBGUI/Camera/Panel/GuildJoinMessage/EnterBtn");
            Device.Click(Guild + "GuildDetailDisplay/m_Btn1");
            // The president's own row reads "You"; no page of an earlier tab stays on screen.
            Device.Until(() => Town.Shows("You") && Town.Shows("Gib") && Town.Shows("Member") && !Town.Shows("Gia"), "both members");
            // Gib's row (named after a time too): the profile; the president raises Gib's rank.
            string member = Player.Game.Labels().Find(p => p.Key.StartsWith(Guild + "Guild_Member/") && p.Value == "Gib").Key;
            TapRow(member.Substring(0, member.LastIndexOf('/')));
            Device.Until(() => Listens(Guild + "MemberProfile/m_RankUpRank"), "Gib's profile");
            Device.Click(Guild + "MemberProfile/m_RankUpRank");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => Shown(Guild + "MemberProfile/m_LabelGuildRank") == "Honorary member", "Gib's new rank");
            Device.Click(Guild + "MemberProfile/m_BackBtn");

            // A donation of 120 food from the town, by the keypad.
            Device.Click(Guild + "GuildDetailDisplay/m_Btn2");
            Device.Click(Guild + "Guild_Contribute/ContributeBtn");
            const string Donate = Guild + "Guild_Contribute/ContributeWND/";
            foreach (string key in new[] { "ResourcesBtn1", "NumberBtn1", "NumberBtn2", "NumberBtn0", "EnterBtn" }) Device.Click(Donate + key);
            Device.Until(() => Shown(Guild + "Guild_Contribute/m_Food") == "120" && Shown(Guild + "Guild_Contribute/m_NowGuildContribute") == "120", "the donation counted");

            // The message board: a message to the whole guild.
            Device.Click(Guild + "GuildDetailDisplay/m_Btn3");
            Device.Until(() => Listens(Guild + "Guild_MessageBook/m_PostNewMessage"), "the board loaded");
            Device.Click(Guild + "Guild_MessageBook/m_PostNewMessage");
            Device.Type(Guild + "Guild_MessageEdit/m_MessageContextInput", "Hunt at dawn");
            Device.Click(Guild + "Guild_MessageEdit/m_SendButton");
            Device.Until(() => Town.Shows("Hunt at dawn") && Town.Shows(string.Format(_STRINGDATA_.GetString(11039), _STRINGDATA_.GetString(112))), "the message on the board");
            // A second message: the board lists each message once.
            Device.Click(Guild + "Guild_MessageBook/m_PostNewMessage");
            Device.Type(Guild + "Guild_MessageEdit/m_MessageContextInput", "Rest at noon");
            Device.Click(Guild + "Guild_MessageEdit/m_SendButton");
            Device.Until(() => GameObject.Find(Guild + "Guild_MessageEdit") == null && Town.Shows("Rest at noon"), "the second message");
            Assert.Equal(1, Player.Game.VisibleTexts().FindAll(t => t == "Hunt at dawn").Count);

            // The president disbands the guild: back in the town, the guild menu offers to found one again.
            Device.Click(Guild + "GuildDetailDisplay/m_Btn0");
            Device.Until(() => Listens(Guild + "Guild_Tap/DismissBtn"), "the guild's page");
            Device.Click(Guild + "Guild_Tap/DismissBtn");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11005)), "the question");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => Town.InTown("Gia"), "the town");
            Device.Click(Town.Menu + "MainGuild");
            Device.Until(() => GameObject.Find(Guild + "GuildCreate") != null, "the guild's founding");
        }

        /// <summary>A request to join a guild name nobody founded is refused with its message.</summary>
        [Fact]
        public void AJoinByAnUnknownGuildNameIsRefused()
        {
            Town.ToMenu("Gus");
            Device.Click(Town.Menu + "MainGuild");
            GuildName("Listener_Join", "Nobody");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11012)), "the refusal of an unknown name");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Until(() => Listens(Guild + "GuildCreate/Listener_Join"), "the join offered again");
        }

        const string Editor = Guild + "GuildInfo_Input/";

        /// <summary>The founder's edit button on the guild's page opens the announcement editor; its mask closes
        /// it unsent, its send button sends the typed announcement and closes it; the page shows the new announcement,
        /// and so does a member's.</summary>
        [Fact]
        public void TheFounderWritesTheAnnouncementAMemberReads()
        {
            string president = Town.ToMenu("Ida");
            Device.Click(Town.Menu + "MainGuild");
            GuildName("Listener_Create", "Owls");
            Device.Until(() => Shown(Guild + "Guild_Tap/GuildName") == "Owls", "the new guild");
            string member = Town.ToMenu("Ian");
            Device.Click(Town.Menu + "MainGuild");
            GuildName("Listener_Join", "Owls");
            Device.Until(() => Listens(Guild + "GuildCreate/Listener_Join"), "the request sent");

            Town.Again(president, "Ida");
            Device.Click(Town.Menu + "MainGuild");
            Device.Until(() => Shown(Guild + "Guild_Tap/GuildName") == "Owls", "the guild's page");
            Device.Click(Guild + "Guild_Tap/GuildInfoBtn");
            Device.Type(Editor + "InFo_Input", "Hunt at dawn");
            Device.Click(Editor + "m_Mask");
            Device.Until(() => GameObject.Find(Editor) == null && Listens(Guild + "Guild_Tap/GuildInfoBtn"), "the page again");
            Assert.False(Town.Shows("Hunt at dawn"));
            Device.Click(Guild + "Guild_Tap/GuildInfoBtn");
            Device.Type(Editor + "InFo_Input", "Meet at the mill");
            Device.Click(Editor + "SendBtn");
            Device.Until(() => GameObject.Find(Editor) == null && Shown(Guild + "Guild_Tap/Announce") == "Meet at the mill", "the new announcement");
            Device.Click(Guild + "GuildDetailDisplay/m_Btn4");
            TapRequestOf("Ian");
            Device.Click("SUBGUI/Camera/Panel/GuildJoinMessage/EnterBtn");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/GuildJoinMessage") == null, "Ian taken in");

            Town.Again(member, "Ian");
            Device.Click(Town.Menu + "MainGuild");
            Device.Until(() => Shown(Guild + "Guild_Tap/Announce") == "Meet at the mill", "the announcement on the member's page");
        }

        // The guild window's name dialog: its button (GuildCreate/Listener_Create or Listener_Join), the name typed, Enter.
        static void GuildName(string button, string name)
        {
            Device.Click(Guild + "GuildCreate/" + button);
            Device.Type(NameDialog + "FilledText", name);
            Device.Click(NameDialog + "EnterBtn");
        }

        // The requests tab's row of the user's name, tapped.
        static void TapRequestOf(string userName)
        {
            Device.Until(() => Player.Game.Labels().Exists(p => p.Key.StartsWith(Guild + "Guild_Raise/") && p.Value == userName), userName + "'s request");
            string row = Player.Game.Labels().Find(p => p.Key.StartsWith(Guild + "Guild_Raise/") && p.Value == userName).Key;
            TapRow(row.Substring(0, row.LastIndexOf('/')));
        }

        // A tap on a row named after its time (its name holds '/'), by the player's path, as Device.Click taps.
        static void TapRow(string path)
        {
            Device.Until(() => Player.Game.Find(path) != null && !Player.Game.Moving(), path);
            Player.Game.Step();
            Assert.True(Player.Game.Click(path));
        }

        static bool Listens(string path) { return Player.Game.Find(path)?.GetComponent<UIEventListener>().onClick != null; }

        static string Shown(string path) { return Player.Game.Labels().Find(p => p.Key == path).Value; }

        /// <summary>A guild row of the rankings opens the guild's detail, from which a player asks to join it.</summary>
        [Fact]
        public void AGuildOfTheRankingsTakesARequestFromItsDetail()
        {
            Town.ToMenu("Hal");
            Device.Click(Town.Menu + "MainGuild");
            GuildName("Listener_Create", "Hawks");
            Device.Until(() => Shown(Guild + "Guild_Tap/GuildName") == "Hawks", "the new guild");
            Town.ToMenu("Ivy");
            Device.Click(Town.Menu + "MainRank");
            Device.Click("GUI/Camera/Panel/RankWND/GuildButton");
            string row = null;
            Device.Until(() => (row = Player.Game.Labels().Find(p => p.Key.StartsWith("GUI/Camera/Panel/Ranking_Guild/") && p.Value == "Hawks").Key) != null, "the guild ranked");
            Device.Click(row.Substring(0, row.LastIndexOf('/')));
            const string Detail = "GUI/Camera/Panel/Ranking_GuildDetail/";
            Device.Until(() => Shown(Detail + "GuildName") == "Hawks" && Shown(Detail + "President") == "Hal" && Listens(Detail + "JoinGuildBtn"), "the guild's detail");
            Device.Click(Detail + "JoinGuildBtn");
            Device.Until(() => GameObject.Find(Detail + "Cancel") != null && GameObject.Find(Detail + "JoinGuildBtn") == null, "the request sent");
        }

        const string Mail = "GUI/Camera/Panel/Mail_GetMail/dragPanel/Grid/", Write = "SUBGUI/Camera/Panel/SendMailWND/", Read = "SUBGUI/Camera/Panel/GetMailWND/";

        /// <summary>Mail, from the command menu: an empty mail is refused with its message; a mail to
        /// another player is in their mail at their next start, read there (marked read) and deleted.</summary>
        [Fact]
        public void APlayerMailsAnotherWhoReadsAndDeletesIt()
        {
            string reader = Town.ToMenu("Mo");
            Town.ToMenu("Mia");
            Device.Click(Town.Menu + "MainMail");
            Device.Click("GUI/Camera/Panel/MailWND/WriteMailBtn");
            Device.Click(Write + "SendBtn");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(15111), _STRINGDATA_.GetString(15102))), "the refusal of an empty mail");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Type(Write + "ReceiverInput", "Mo");
            Device.Type(Write + "SubjectInput", "Salt");
            Device.Type(Write + "ContentInput", "Ten sacks by noon");
            Device.Click(Write + "SendBtn");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/ChooseMessage") == null && !Town.Shows("Salt"), "the mail sent");

            Town.Again(reader, "Mo");
            Device.Click(Town.Menu + "MainMail");
            Device.Until(() => Town.Shows("Salt") && Town.Shows(_STRINGDATA_.GetString(15109)), "the new mail");
            // The row is named after its time (with slashes).
            string sender = Player.Game.Labels().Find(p => p.Key.StartsWith(Mail) && p.Value == "Mia").Key;
            TapRow(sender.Substring(0, sender.LastIndexOf('/')) + "/mailBtn");
            Device.Until(() => Shown(Read + "ContentLabel") == "Ten sacks by noon" && Town.Shows(_STRINGDATA_.GetString(15108)), "the mail read");
            Device.Click(Read + "m_DeleteBtn");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/EnterBtn");
            Device.Until(() => GameObject.Find(Read) == null && !Town.Shows("Salt"), "the mail deleted");
        }

        const string Friends = "GUI/Camera/Panel/FriendWND/m_DragPanel/", Search = "GUI/Camera/Panel/Friend_searchForNew/", NameInput = "GUI/Camera/Panel/MessageInviteCode/";
        const string Asking = "GUI/Camera/Panel/Friend_askForConfirm/m_DragPanel/Grid/FriendUnitButton(Clone)/", Choose = "SUBGUI/Camera/Panel/ChooseMessage/EnterBtn";

        /// <summary>Friends, from the command menu: a player asks two others by name (an unknown name is
        /// refused with its message); one accepts and sends a gift (once a day), the other turns the request
        /// down; the first breaks off the friendship.</summary>
        [Fact]
        public void TwoPlayersBecomeFriendsAndBreakOff()
        {
            string fox = Town.ToMenu("Fox"), fred = Town.ToMenu("Fred");
            string fay = Town.ToMenu("Fay");
            Device.Click(Town.Menu + "MainFriend");
            Device.Click(Friends + "searchForNew");
            Device.Until(() => Town.Shows("Fox") && Town.Shows("Fred") && Listens(Search + "m_SearchTargetButton"), "the players one may ask");
            foreach (string name in new[] { "Nobody", "Fox", "Fred" })
            {
                Device.Click(Search + "m_SearchTargetButton");
                Device.Type(NameInput + "FilledText", name);
                Device.Click(NameInput + "EnterBtn");
                Device.Until(() => Listens(Search + "m_SearchTargetButton") || Town.Shows(_STRINGDATA_.GetString(11012)), "the request to " + name);
                if (name == "Nobody") Device.Click("EVENT/Camera/Panel/StatusMessage/EnterBtn");
            }

            // Fox takes Fay as a friend and sends a gift; a second gift the same day is refused.
            Town.Again(fox, "Fox");
            Device.Click(Town.Menu + "MainFriend");
            Device.Until(() => Town.Shows("Fay") && Listens(Asking + "m_SendPowerButton"), "Fay's request");
            Device.Click(Asking + "m_SendPowerButton");
            Device.Click(Choose);
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(11517), "Fay")), "the new friend");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Click(Friends + "asConfirm");
            Device.Until(() => FriendRow() != null && Listens(FriendRow() + "/m_SendPowerButton"), "Fay among the friends");
            TapRow(FriendRow() + "/m_SendPowerButton");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11507)), "the gift sent");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Until(() => Listens(FriendRow() + "/m_SendPowerButton"), "the row again");
            TapRow(FriendRow() + "/m_SendPowerButton");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(11529), "Fay")), "no second gift today");

            // Fred turns the request down.
            Town.Again(fred, "Fred");
            Device.Click(Town.Menu + "MainFriend");
            Device.Until(() => Town.Shows("Fay") && Listens(Asking + "m_DisFriendButton"), "Fay's request");
            Device.Click(Asking + "m_DisFriendButton");
            Device.Click(Choose);
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11507)), "the request turned down");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Until(() => !Town.Shows("Fay"), "the request gone");

            // Fay has one friend, Fox, and breaks off.
            Town.Again(fay, "Fay");
            Device.Click(Town.Menu + "MainFriend");
            Device.Click(Friends + "asConfirm");
            Device.Until(() => FriendRow() != null && Town.Shows("Fox") && !Town.Shows("Fred") && Listens(FriendRow() + "/m_DisFriendButton"), "Fox among the friends");
            TapRow(FriendRow() + "/m_DisFriendButton");
            Device.Click(Choose);
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11507)), "the friendship ended");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Until(() => !Town.Shows("Fox"), "no friend left");
        }

        /// <summary>The friends' window opens clear of the loading screen; "refuse all" asks whether to turn every request
        /// down. "Accept all" takes every asking player as a friend, within the friend list's limit (the
        /// login's record of it); the mail's friend picker lists the friend and picking him fills the recipient.</summary>
        [Fact]
        public void AcceptAllTakesTheAskingPlayersAsFriends()
        {
            string hal = Town.ToMenu("Hal");
            Town.ToMenu("Gil");
            Device.Click(Town.Menu + "MainFriend");
            Device.Click(Friends + "searchForNew");
            Device.Until(() => Listens(Search + "m_SearchTargetButton"), "the players one may ask");
            Device.Click(Search + "m_SearchTargetButton");
            Device.Type(NameInput + "FilledText", "Hal");
            Device.Click(NameInput + "EnterBtn");
            Device.Until(() => Listens(Search + "m_SearchTargetButton"), "the request to Hal");
            Town.Again(hal, "Hal");
            Device.Click(Town.Menu + "MainFriend");
            Device.Until(() => Town.Shows("Gil") && Listens("GUI/Camera/Panel/Friend_askForConfirm/m_AcceptAllButton"), "Gil's request");
            Assert.Null(GameObject.Find("MASK/Camera/Panel/Loading"));
            // "Refuse all" asks its own question; cancelled, the request stays.
            Device.Click("GUI/Camera/Panel/Friend_askForConfirm/m_RefusalAllButton");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11519)), "the refuse-all question");
            Device.Click("SUBGUI/Camera/Panel/ChooseMessage/CancelBtn");
            Device.Until(() => Listens("GUI/Camera/Panel/Friend_askForConfirm/m_AcceptAllButton"), "the request still there");
            Device.Click("GUI/Camera/Panel/Friend_askForConfirm/m_AcceptAllButton");
            Device.Click(Choose);
            Device.Until(() => !Town.Shows("Gil"), "the request accepted");
            Device.Click(Friends + "asConfirm");
            Device.Until(() => FriendRow() != null && Town.Shows("Gil"), "Gil among the friends");
            Device.Click("GUI/Camera/Panel/FriendWND/m_ExitBtn");
            Device.Click(Town.Menu + "MainMail");
            Device.Click("GUI/Camera/Panel/MailWND/WriteMailBtn");
            Device.Click(Write + "m_OpenFriendListButton");
            const string Picked = "SUBGUI/Camera/Panel/AllConfrimFriendList/m_Darg/Grid/FriendUnitButton(Clone)";
            Device.Until(() => Shown(Picked + "/m_NameLabel") == "Gil", "Gil in the mail's friend picker");
            Device.Click(Picked);
            Device.Until(() => Shown(Write + "ReceiverInput") == "Gil", "Gil as the recipient");
        }

        // The friends page's row (named after its time, so by the player's path), if any.
        static string FriendRow()
        {
            string name = Player.Game.Labels().Find(p => p.Key.StartsWith("GUI/Camera/Panel/Friend_asConfirm/") && p.Key.EndsWith("/m_NameLabel")).Key;
            return name?.Substring(0, name.LastIndexOf('/'));
        }

        const string Chat = "GUI/Camera/Panel/ChatWND/", Talk = Chat + "m_ChatTlakWnd/";

        /// <summary>The town's chat: a line too long is refused with its message; a line on the world channel
        /// is there for another player at their next start, who opens the chat, taps the speaker's line, asks them
        /// to be friends and writes them a mail.</summary>
        [Fact]
        public void PlayersChatInTheTown()
        {
            string cal = Town.ToMenu("Cal");
            Town.ToMenu("Cid");
            Device.Click(Chat + "ScalBtn");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(11541)) && Listens(Talk + "SendTalkBtn") && !Player.Game.Moving(), "the chat open");
            Device.Type(Talk + "ChatInput", new string('a', 61));
            Device.Click(Talk + "SendTalkBtn");
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(2007), "A line of 1 to 60 letters.")), "the refusal of a long line");
            Device.Click("SUBGUI/Camera/Panel/StatusMessage/EnterBtn");
            Device.Type(Talk + "ChatInput", "Hello all");
            Device.Click(Talk + "SendTalkBtn");
            Device.Until(() => Town.Shows("Cid:Hello all"), "the line said");

            // Cal's next start: the chat's button marks a new line; opening the chat reads it and drops the mark.
            Town.Again(cal, "Cal");
            Device.Until(() => GameObject.Find(Chat + "ScalBtn/m_NewChat") != null, "the new-line mark");
            Device.Click(Chat + "ScalBtn");
            Device.Until(() => Town.Shows("Cid:Hello all") && GameObject.Find(Chat + "ScalBtn/m_NewChat") == null, "the line heard");
            string line = Player.Game.Labels().Find(p => p.Value == "Cid:Hello all").Key;
            TapRow(line.Substring(0, line.LastIndexOf('/')));
            const string Speaker = "SUBGUI/Camera/Panel/ChatMemberFunction/";
            Device.Until(() => Shown(Speaker + "m_NameLabel") == "Cid" && Listens(Speaker + "m_InviteFriendListener"), "the speaker's functions");
            Device.Click(Speaker + "m_InviteFriendListener");
            Device.Until(() => Shown(Speaker + "m_InviteFriendLabel") == _STRINGDATA_.GetString(11522) && Listens(Speaker + "m_SendMailListener"), "the friend request sent");
            Device.Click(Speaker + "m_SendMailListener");
            Device.Until(() => Shown(Write + "ReceiverInput") == "Cid", "a mail to Cid");
        }

        /// <summary>Every line read, the next start's chat button shows no new-line mark.</summary>
        [Fact]
        public void TheChatMarksNoLineReadBeforeTheStart()
        {
            string dot = Town.ToMenu("Dot");
            Device.Click(Chat + "ScalBtn");
            Device.Until(() => Listens(Talk + "SendTalkBtn") && !Player.Game.Moving(), "the chat open");
            Device.Type(Talk + "ChatInput", "Hello me");
            Device.Click(Talk + "SendTalkBtn");
            Device.Until(() => Town.Shows("Dot:Hello me"), "the line said");
            Town.Again(dot, "Dot");
            Device.Until(() => GameObject.Find(Chat + "ScalBtn") != null && GameObject.Find(Chat + "ScalBtn/m_NewChat") == null, "no new-line mark");
        }

        const string Rank = "GUI/Camera/Panel/Ranking_Force/m_Darg/Grid/UserRankBtn(Clone)/";

        /// <summary>The rankings, from the command menu, open on the players' ranking, every
        /// player by prestige, then level, then name.</summary>
        [Fact]
        public void TheRankingsListEveryPlayer()
        {
            Town.ToMenu("Rob");
            Town.ToMenu("Ada");
            Device.Click(Town.Menu + "MainRank");
            Device.Until(() => Player.Game.Labels().FindAll(p => p.Key == Rank + "labelPlayName").Count == 2, "both players ranked");
            var rows = Array.ConvertAll(GameObject.Find("GUI/Camera/Panel/Ranking_Force").GetComponentsInChildren<UserRankBtn>(), r => r.labelPlain.text + " " + r.labelPlayName.text);
            Array.Sort(rows);
            Assert.Equal(new[] { "1 Ada", "2 Rob" }, rows);
        }

        /// <summary>The rankings' mercenary tab, under its column titles, lists every player's mercenaries with their owners.</summary>
        [Fact]
        public void TheMercenaryRankingListsThePlayersMercenaries()
        {
            Town.ToMenu("Mira");
            Town.ToMenu("Mock");
            Device.Click(Town.Menu + "MainRank");
            Device.Click("GUI/Camera/Panel/RankWND/MercenaryButton");
            Device.Until(() => GameObject.Find("GUI/Camera/Panel/Ranking_Mercenary")?.GetComponentsInChildren<MercRankBtn>().Length >= 2, "the mercenaries ranked");
            var rows = Array.ConvertAll(GameObject.Find("GUI/Camera/Panel/Ranking_Mercenary").GetComponentsInChildren<MercRankBtn>(), r => r.labelContract.text + " " + r.labelLv.text);
            Assert.Contains("Mira 1", rows);
            Assert.Contains("Mock 1", rows);
            // The rarity and owner columns' titles, which the page cuts to 2 and 5 characters, whole.
            Assert.True(Town.Shows(_STRINGDATA_.GetString(12005)) && Town.Shows(_STRINGDATA_.GetString(12008)));
            // The rankings open on the page seen last (GameRank.g_RecordLastRankPage, kept for the process): back to the players'.
            Device.Click("GUI/Camera/Panel/RankWND/ForceButton");
            Device.Until(() => GameObject.Find("GUI/Camera/Panel/Ranking_Force") != null, "the players' ranking");
        }

    }
}
