/*
 * Takes new players through the mercenary scene opened from the town's command menu, using Device
 * clicks and Device.Until waits on the list, a mercenary's details and the windows they open. Most
 * tests end by starting the same device again with Town.Again and reading GData's params, so they
 * check what the server kept, not only what the screen showed. The helpers chain together:
 * OpenList opens the scene and waits for the first card, OpenDetails opens a card on top of it,
 * and Over, StartAdventure, Recruit, Row and TeacherCard wrap the waits each step needs. Each test
 * starts its own GameServer and stops it in Dispose.
 */
using System;
using System.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Quest;
using ObleFen.GameData.SQLString;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The mercenaries (scene MainMercenary, from the town's command menu): the list and its sort, a
    /// mercenary's details, lock and dismissal, its skills, conscription and rank-up, adventures, its
    /// personal quest and equipment. The server runs in-process.
    /// </summary>
    public class MercenaryTests : IDisposable
    {
        // The first card of the list (MercenaryCardDrag's panel holds the cards' grid).
        static string Card { get { return Player.Game.PathOf(Cards().First(c => c.name == "MercenaryCard_00000").gameObject); } }
        /// <summary>
        /// Sort is the sort drop-down itself. Its options are children named by their display
        /// strings, so the path of the option clicked is built from _STRINGDATA_.
        /// </summary>
        const string Sort = "SUBGUI/Camera/Panel/MercenaryCommand";
        /// <summary>
        /// Details holds the card's header and buttons (name, lock, talk, equip, fire, points),
        /// while Activits holds the story, the skills and the conscription and adventure rows.
        /// </summary>
        const string Details = "GUI/Camera/Panel/MercenaryDetails/";
        const string Activits = "GUI/Camera/Panel/MercenaryDetails_Activits/";
        /// <summary>
        /// Message is the yes/no question most actions open first; EnterBtn answers yes.
        /// </summary>
        const string Message = "SUBGUI/Camera/Panel/ChooseMessage/";

        public MercenaryTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        [Fact]
        public void TheListShowsTheMercenaryItsDetailsTalkEquipmentAndLock()
        {
            string device = Town.ToMenu("Ann");
            OpenList();
            // The name is read from the card before opening it, so the details and the lock
            // question can be checked against it.
            string name = Label(Card + "/Name");
            // 1/10 is the count of a new player, who has a single mercenary.
            Assert.Equal("1/10", Label("GUI/Camera/Panel/Mercenary/MercCount"));
            Device.Click(Card);
            Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null, "the mercenary's details");
            Assert.Equal(name, Label(Details + "NameLabel"));
            Assert.Equal("She never misses twice.", Label(Activits + "StoryLabel"));

            Device.Click(Details + "TalkBtn");
            Device.Until(() => Town.Shows("My arrows are yours, commander."), "the mercenary's friendly line");
            // The talk window is found by its name, then addressed by its full path for the click.
            Device.Click(Player.Game.PathOf(GameObject.Find("TalkWND")) + "/EscBtn");
            Device.Until(() => !Town.Shows("My arrows are yours, commander."), "the talk closed");

            // The equipment window (a new player's bag holds no equipment) and back.
            Device.Click(Details + "EquipBtn");
            // Windows() lists the open windows' paths, so the equipment window is found without
            // relying on its content.
            Device.Until(() => Player.Game.Windows().Contains("SUBGUI/Camera/Panel/EquipmentWND"), "the equipment window");
            Device.Click("SUBGUI/Camera/Panel/EquipmentWND/ExitBtn");
            Device.Until(() => GameObject.Find(Details + "NameLabel") != null, "the details again");

            Device.Click(Details + "LockBtn");
            // The lock question is string 4015 with the mercenary's name filled in.
            Device.Until(() => Town.Shows(string.Format(_STRINGDATA_.GetString(4015), name)), "the lock question");
            Device.Click(Message + "EnterBtn");
            Device.Until(() => GameObject.Find(Details + "LockState").GetComponent<UISprite>().spriteName == "on", "the lock shown");

            // The server keeps it: after a new start the details show it locked.
            Town.Again(device, "Ann");
            OpenDetails();
            Device.Until(() => GameObject.Find(Details + "LockState").GetComponent<UISprite>().spriteName == "on", "the lock kept");
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void TheSortChosenIsKeptForTheNextVisit()
        {
            string device = Town.ToMenu("Ann");
            OpenList();
            // A first visit shows the default sort, string 4003.
            Assert.Equal(_STRINGDATA_.GetString(4003), Label(Sort + "/textLabel"));
            Device.Click(Sort);
            Device.Click(Sort + "/" + _STRINGDATA_.GetString(4008));
            Assert.Equal(_STRINGDATA_.GetString(4008), Label(Sort + "/textLabel"));
            // The choice is stored in PlayerPrefs under MercenarySortType as the int of
            // Mercenary.SORTTYPE.MercLV, and the restart below finds the same label shown.
            Assert.Equal((int)Mercenary.SORTTYPE.MercLV, PlayerPrefs.GetInt("MercenarySortType"));

            Town.Again(device, "Ann");
            OpenList();
            Device.Until(() => Label(Sort + "/textLabel") == _STRINGDATA_.GetString(4008), "the sort kept");
        }

        [Fact]
        public void ASkillCannotBeLearnedWithoutAnotherMercenaryToTeachIt()
        {
            Town.ToMenu("Ann");
            OpenDetails();
            // A new player's mercenary knows one skill, Eagle Eye at level 1.
            Assert.Equal("Eagle Eye Lv1", Label(Activits + "m_MercenarySkillButtons0/m_DetailLabel"));
            Device.Click(Activits + "CombinBtn");
            Device.Click("GUI/Camera/Panel/MercenaryDetails_Combination/SelectBtn");
            // With only one mercenary there is no teacher to pick, and refusal 4334 shows.
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(4334)), "the refusal for want of a teacher");
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void ATroopBelowItsLeadershipIsRefilledForResources()
        {
            string device = Town.ToMenu("Mer3");
            OpenDetails();
            Device.Click(Conscription);
            Device.Until(() => GameObject.Find(Detail + "ArmyPeople") != null, "the conscription window");
            // ArmyPeople 45/90 is 45 soldiers in a troop that holds 90; MaxBtn below asks for the
            // 45 missing.
            Assert.Equal("45/90", Label(Detail + "ArmyPeople"));
            Assert.Equal("0/50", Label(Detail + "AllPeople"));
            Assert.Equal("500", Label(Detail + "Resources_Food"));
            Device.Click(Detail + "MaxBtn");
            // 450 food for 45 soldiers is 10 food each. The 500 food shown above, less 450, leaves
            // 50, which the check after the restart (under 100) relies on.
            Device.Until(() => Text(Detail + "needResources_Food") == "450", "the cost of 45 soldiers");
            Device.Click(Detail + "EnterBtn");
            Device.Until(() => GameObject.Find(Detail + "ArmyPeople") == null && Text(Details + "m_ForceCountLabel") == "90", "the full troop");
            // A full troop offers its rank-up instead; the server kept the soldiers and took the cost.
            Device.Until(() => Text(Activits + "m_MercenaryConscription/ActivityStatusLabels") == _STRINGDATA_.GetString(4108), "the troop full");
            Town.Again(device, "Mer3");
            // GetAll()[0] is the only mercenary; its 90 soldiers after the restart come from what
            // the server kept.
            Assert.Equal(90u, GData.Instance.GetParam<MercenariesParams>().GetAll()[0].uMilitaryCount);
            // Under 100: the 500 food less the 450 paid leaves 50.
            Assert.True(GData.Instance.GetParam<TownParams>().GetDefaultTown().nFood < 100);
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void ATroopRanksUpInTheQueue()
        {
            Town.ToMenu("Mer4");
            OpenDetails();
            Device.Click(Conscription);
            Device.Click(Detail + "rankUpBtn");
            // The conscription window's rankUpBtn first shows the next unit, Longbowmen, in
            // UnitRankWND. That window's own rankUpBtn and the yes answer start the training.
            Device.Until(() => Town.Shows("Longbowmen"), "the next unit");
            Device.Click("SUBGUI/Camera/Panel/UnitRankWND/rankUpBtn");
            Device.Click(Message + "EnterBtn");
            // Training: in the queue until its time is up, then collected with a tap.
            Device.Until(() => GameObject.Find("GUI/Camera/Panel/MercenariesQueues") != null && ActivitiesManager.getActivityPackageWithMercenaryID(1) != null, "the training in the queue");
            Over();
            // A tap on the row of a finished training collects it and its package goes away; the
            // second tap opens the conscription window again, now for the new unit.
            Device.Click(Conscription);
            Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1) == null, "the training collected");
            Device.Click(Conscription);
            Device.Until(() => GameObject.Find(Detail + "unitName") != null, "the conscription window");
            Assert.Equal("Longbowmen", Label(Detail + "unitName"));
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void ARankUpShortOfResourcesSaysWhatIsMissing()
        {
            Town.ToMenu("Mer8");
            OpenDetails();
            Device.Click(Conscription);
            // Max and Enter fill the troop first, so the row offers the rank-up (string 4010)
            // instead of conscription.
            Device.Click(Detail + "MaxBtn");
            Device.Click(Detail + "EnterBtn");
            // The full troop's button offers the rank-up; about 50 of each resource is left, 280 needed.
            Device.Until(() => Text(Activits + "m_MercenaryConscription/ActivityEventListenerTitle") == _STRINGDATA_.GetString(4010), "the rank-up offered");
            Device.Click(Conscription);
            Device.Click("GUI/Camera/Panel/UnitRankWND/rankUpBtn");
            // The text must start with string 3301 and hold 3303's text up to its first
            // placeholder, followed by [FF0000], the red colour tag of what is missing.
            Device.Until(() => Player.Game.VisibleTexts().Any(t => t.StartsWith(_STRINGDATA_.GetString(3301)) && t.Contains(_STRINGDATA_.GetString(3303).Split('{')[0] + "[FF0000]")), "what is missing");
            // Once the rank-up is refused, no training is in the queue.
            Assert.Null(ActivitiesManager.getActivityPackageWithMercenaryID(1));
        }

        [Fact]
        public void AnAdventureRunsInTheQueueAndEndsWithItsReportAndGains()
        {
            Town.ToMenu("Mer5");
            OpenDetails();
            StartAdventure();
            Over();
            // With the adventure over, a tap on its row asks to collect it, and the report follows
            // the yes.
            Device.Click(Adventure);
            Device.Click(Message + "EnterBtn");
            Device.Until(() => GameObject.Find(Report + "foodLabel") != null, "the adventure's report");
            // The report gives 100 food and 90 hp. Town food of at least 600 is the 500 a new
            // player holds, as shown in the conscription test, plus those 100.
            Assert.Equal("100", Label(Report + "foodLabel"));
            Assert.Equal("90", Label(Report + "toHpLabel"));
            Assert.True(GData.Instance.GetParam<TownParams>().GetDefaultTown().nFood >= 600);
            Device.Click(Report + "ExitBtn");
            Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null, "the details again");
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void WithNoOutingLeftTheAdventureSaysSo()
        {
            Town.ToMenu("Mer6");
            OpenDetails();
            // Three outings use up all that are allowed; the tap after them is refused.
            for (int outing = 0; outing < 3; outing++)
            {
                // Each outing over, collected and its report closed (the client's frames outrun the server's
                // clock, so a 5 s outing can show as over on the client at once: no finishing it now here).
                StartAdventure();
                Over();
                Device.Click(Adventure);
                Device.Click(Message + "EnterBtn");
                Device.Click(Report + "ExitBtn");
                // Both the details showing again and no package left are waited for before the
                // next StartAdventure.
                Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null && ActivitiesManager.getActivityPackageWithMercenaryID(1) == null, "the details again");
            }
            // With none left, the row's status label becomes string 4201, and the tap then shows
            // the same string in a status message.
            Device.Until(() => Text(Activits + "m_MercenaryAdventure/ActivityStatusLabels") == _STRINGDATA_.GetString(4201), "no outing left");
            Device.Click(Adventure);
            Device.Until(() => Player.Game.Windows().Contains("SUBGUI/Camera/Panel/StatusMessage") && Town.Shows(_STRINGDATA_.GetString(4201)), "the message");
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void APersonalQuestDoneAfterAnAdventureGivesASwordToEquip()
        {
            string device = Town.ToMenu("Mer7");
            OpenDetails();
            // Friendship 1 (the quest's goal) from one adventure, finished at once.
            StartAdventure();
            // Tapped while the adventure runs, the row offers to finish it at once;
            // Quick_CancelMessage's EnterBtn accepts, and the next question collects it.
            Device.Click(Adventure);
            Device.Click("SUBGUI/Camera/Panel/Quick_CancelMessage/EnterBtn");
            Device.Click(Message + "EnterBtn");
            Device.Click(Report + "ExitBtn");
            // TrimEnd drops Message's last slash, since Windows() names windows without one; no
            // question may be left open before the quest button is tapped.
            Assert.DoesNotContain(Message.TrimEnd('/'), Player.Game.Windows());
            Device.Click(Activits + "QuestBtn");
            // Both the quest's name and its item reward are waited for before it is turned in.
            Device.Until(() => Text(Quest + "QuestNameLabel") == "A walk with Ann" && Town.Shows("Item: Iron sword"), "the personal quest");
            Device.Click(Quest + "QuestBtn");
            Device.Until(() => Town.Shows("The forest was kind to us. Take this sword, commander."), "her thanks");
            Device.Click("SUBGUI/Camera/Panel/MercenaryTalkWND/EscBtn");

            Device.Click(Details + "EquipBtn");
            // BagItemBtn_000 on ItemPage_000 is the bag's first slot, where the sword just given
            // is expected.
            Device.Click("SUBGUI/Camera/Panel/EquipmentWND/m_Darg/Grid/ItemPage_000/Grid/BagItemBtn_000");
            Device.Click("SUBGUI/Camera/Panel/EquipmentWND/EquipBtn");
            // An attack of 33 is what the details show once the sword is on.
            Device.Until(() => Text(Details + "AttackLabel") == "33", "the sword's attack");
            // The server keeps the quest done for her and the sword on her.
            Town.Again(device, "Mer7");
            // 402 must be among the quest ids kept as done for mercenary 1.
            Assert.Contains(402u, GData.Instance.GetParam<QuestsParams>().GetDataIDWithMercenaryUID(1));
            Assert.Equal("Iron sword", GData.Instance.GetParam<MercenariesParams>().GetMercenary(1).EquipItemUnit.ItemData.pName);
            Assert.Null(EngineLoop.lastException);
        }

        /// <summary>The farm taken five times on the world map (a level 1 territory: 20 experience a win) brings
        /// the first mercenary, behind two recruits who do the fighting, to level 2 (100 in expData), as the fifth
        /// report shows; her three points go to attack and defence in PointWND and show after a new start.</summary>
        [Fact]
        public void AMercenaryLevelledUpInBattleSpendsItsPoints()
        {
            // Tile is the farm on the world map, and Info is its window with the occupy, back and
            // exit buttons.
            const string Tile = "MAIN/Camera/Panel/WorldMapManager/m_Grid/WorldMapUnit_1", Info = "GUI/Camera/Panel/WorldMapUnitUI/";
            const string Point = "GUI/Camera/Panel/PointWND/", Result = "GUI/Camera/Panel/ReportBattle/", Force = "GUI/Camera/Panel/MainControll_AssaultForce/";
            string device = Town.ToMenu("Mer9");
            Recruit(device, "Mer9");
            Recruit(device, "Mer9");
            Device.Click(Town.Menu + "MainWorldBattle");
            Town.NoVideo();
            for (int battle = 1; battle <= 5; battle++)
            {
                Device.Click(Tile);
                Device.Click(Info + "m_BtnOccupy");
                // Both the default card and a fifth force slot, ForceUnit_04, must exist before
                // any card is picked.
                Device.Until(() => Cards().Any(c => c.currentMercUnit?.bIsDefault == true) && GameObject.Find(Force + "m_CurrentGrid/ForceUnit_04") != null, "the mercenaries to pick");
                // The recruits with troops left first, she last.
                MercenaryCard[] cards = Cards().OrderBy(c => c.currentMercUnit.bIsDefault).ToArray();
                // OrderBy on a bool puts false first, so the two recruits lead and the default
                // mercenary comes last. With three cards she takes slot 2, and her report row is
                // userMercInfo2, which cards.Length - 1 gives below.
                for (int i = 0; i < cards.Length; i++)
                {
                    Device.Click(Player.Game.PathOf(cards[i].gameObject));
                    // Each pick is waited for until slot i shows a troop count, so the next click
                    // fills the next slot.
                    Device.Until(() => !string.IsNullOrEmpty(Text(Force + "m_CurrentGrid/ForceUnit_0" + i + "/m_ForceCount")), "mercenary " + i + " in the force");
                }
                // The march and the way home sped up from the queue: the test's clock, faster than the server's, would part from it.
                Device.Click(Force + "m_Attacklistener");
                // The queue's row, the yes to finishing at once and then Cancel on the next
                // question leave the battle to end right away.
                WorldMapTests.ClickTheQueuesRow();
                Device.Click("SUBGUI/Camera/Panel/Quick_CancelMessage/EnterBtn");
                Device.Click(Message + "CancelBtn");
                // Only the question's ending, "Read the battle report?", is fixed; the text before
                // it varies.
                Device.Until(() => Player.Game.VisibleTexts().Any(t => t.EndsWith("Read the battle report?")), "the outcome of battle " + battle);
                Device.Click(Message + "EnterBtn");
                string her = Result + "userMercInfo" + (cards.Length - 1) + "/";
                // 20 experience a battle: after five, 5 × 20 = 100 reaches level 2, which is why
                // only the fifth report is checked for levels 1 to 2.
                Device.Until(() => Text(her + "mercExp") == "20", "the report of battle " + battle);
                if (battle == 5) Assert.Equal(new[] { "1", "2" }, new[] { Label(her + "mercFromLv"), Label(her + "mercToLv") });
                Device.Click(Result + "ExitBtn");
                Device.Click(Tile);
                Device.Click(Info + "m_BtnBack");
                // Back and yes send the army home, and the wait below checks that its package
                // turns to OCCUPY_RETURN.
                Device.Click(Message + "EnterBtn");
                Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1)?.type == MERCENARYSTATE.OCCUPY_RETURN, "the army on its way home");
                // The queue's row and yes speed up the return as the march was sped up, and the
                // package is gone once the army is home.
                WorldMapTests.ClickTheQueuesRow();
                Device.Click(Message + "EnterBtn");
                Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1) == null, "the army home");
                // The farm's info must be closed before the next battle clicks the tile again.
                Device.Until(() => GameObject.Find(Info + "m_BtnExit") == null, "the farm's info closed");
            }
            Device.Click("GUI/Camera/Panel/UserTownPos/m_BtnBackTown");
            OpenDetails(m => m.bIsDefault);
            Assert.Equal("2", Label(Details + "LevelLabel"));
            Device.Click(Details + "PointBtn");
            // Level 2 brings three points to spend.
            Device.Until(() => Text(Point + "AllPointLabel") == "3", "three points to spend");
            // Ability 0 twice and ability 1 once: two points to attack and one to defence.
            Device.Click(Point + "m_AllMercenaryAbilitys0/m_AddPoint");
            Device.Click(Point + "m_AllMercenaryAbilitys0/m_AddPoint");
            Device.Click(Point + "m_AllMercenaryAbilitys1/m_AddPoint");
            Device.Until(() => Text(Point + "AllPointLabel") == "0", "the points spent");
            Device.Click(Point + "EnterBtn");
            Device.Until(() => GameObject.Find(Point) == null, "the points sent");

            // Ann Beiya: attack 28 + 3 a point, defence 18 + 2 a point.
            Town.Again(device, "Mer9");
            OpenDetails(m => m.bIsDefault);
            // 34 = 28 + 2 × 3 and 20 = 18 + 1 × 2.
            Assert.Equal(new[] { "34", "20" }, new[] { Label(Details + "AttackLabel"), Label(Details + "DefenseLabel") });
            // With no points left, the point button is either inactive or gone; ?. together with
            // == true covers both.
            Assert.False(GameObject.Find(Details + "PointBtn")?.activeInHierarchy == true);
        }

        /// <summary>
        /// These are consts, so the tests above may use them although they are declared later.
        /// </summary>
        const string Quest = "GUI/Camera/Panel/MercenaryDetails_Quest/";
        const string Conscription = Activits + "m_MercenaryConscription/AcitvityEventListener";
        const string Adventure = Activits + "m_MercenaryAdventure/AcitvityEventListener";
        const string Detail = "GUI/Camera/Panel/ConscriptionDetail/";
        const string Report = "SUBGUI/Camera/Panel/ReportAdventure/";

        // Until the first mercenary's activity is over on the client and, in real time, on the server (5 s).
        static void Over()
        {
            // The deadline is 6 s from now, a second past the server's 5 s activity, because the
            // client can show it finished earlier. Started at t, Over returns only when finished
            // is true and t + 6 s has passed.
            DateTime over = DateTime.UtcNow.AddSeconds(6);
            Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1)?.finished == true && DateTime.UtcNow > over, "the activity over");
        }

        // The mercenary sets out: the question, then the adventure in the queue.
        static void StartAdventure()
        {
            Device.Click(Adventure);
            Device.Click(Message + "EnterBtn");
            // The adventure runs once its package exists, which the following Over or tap relies
            // on.
            Device.Until(() => ActivitiesManager.getActivityPackageWithMercenaryID(1) != null, "the adventure in the queue");
        }

        [Fact]
        public void TheFirstMercenaryIsNotDismissedAndTheRefusalShows()
        {
            Town.ToMenu("Mer1");
            OpenDetails();
            Device.Click(Details + "FireBtn");
            Device.Click(Message + "EnterBtn");
            // After refusal 4018, the single mercenary left shows that nobody was dismissed.
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(4018)), "the refusal");
            Assert.Single(GData.Instance.GetParam<MercenariesParams>().GetAll());
        }

        [Fact]
        public void ASkillIsLearnedFromOneRecruitRaisedWithAnotherAndForgotten()
        {
            string device = Town.ToMenu("Mer2");
            // Two recruits: one teaches a new skill and the other raises the first, and each is
            // spent.
            Recruit(device, "Mer2");
            Recruit(device, "Mer2");
            // bIsDefault picks the first mercenary, not a recruit, whatever the order of the list.
            OpenDetails(m => m.bIsDefault);
            Device.Click(Activits + "CombinBtn");

            // Learn a teacher's skill: the teacher is spent, the skill is the mercenary's second.
            Device.Click(Combination + "SelectBtn");
            Device.Click(TeacherCard());
            Device.Click(Combination + "AddSkillBtn");
            Device.Click(Row("SelectAddSkill"));
            string question = null;
            // The assignment inside the condition keeps the last label read, so the odds can be
            // checked after the wait; Labels() pairs each path with its label text.
            Device.Until(() => !string.IsNullOrEmpty(question = Player.Game.Labels().Find(p => p.Key == "SUBGUI/Camera/Panel/ChooseMessage/MessageLabel").Value), "the learning's odds");
            // The new skill is learned at level 1 with 100 % odds.
            Assert.EndsWith("LV1 (100 %)", question);
            Device.Click(Message + "EnterBtn");
            // Three mercenaries down to two: the teacher is gone.
            Device.Until(() => GData.Instance.GetParam<MercenariesParams>().Count == 2, "the teacher spent");
            // Raise the first skill with the other recruit.
            Device.Click(Combination + "SelectBtn");
            Device.Click(TeacherCard());
            Device.Click(Combination + "UpSkillLVBtn");
            Device.Click(Row("SelectUpLvSkill"));
            Device.Click(Message + "EnterBtn");
            Device.Until(() => GData.Instance.GetParam<MercenariesParams>().Count == 1, "the second teacher spent");
            Device.Click(Combination + "BackBtn");
            // The raised first skill shows Lv2, while the learnt second one stays at Lv1.
            Device.Until(() => GameObject.Find(Activits + "m_MercenarySkillButtons0/m_DetailLabel")?.GetComponent<UILabel>().text == "Eagle Eye Lv2", "the raised skill");
            Assert.EndsWith("Lv1", Label(Activits + "m_MercenarySkillButtons1/m_DetailLabel"));

            // Forget the learnt one; the server keeps one skill.
            Device.Click(Activits + "m_MercenarySkillButtons1/m_DeleteActiveListener");
            Device.Click(Message + "EnterBtn");
            // Deleting the second skill's row leaves only the first.
            Device.Until(() => GameObject.Find(Activits + "m_MercenarySkillButtons1") == null, "the skill forgotten");
            Town.Again(device, "Mer2");
            // After the restart GetLinkedListAll holds one skill, so the server forgot the second.
            Assert.Single(GData.Instance.GetParam<MercenarySkillsParams>().GetLinkedListAll());
            Assert.Null(EngineLoop.lastException);
        }

        const string Combination = "GUI/Camera/Panel/MercenaryDetails_Combination/";

        // A mercenary from the tavern (gold), then a new start of the device.
        internal static void Recruit(string device, string name)
        {
            Device.Click(Town.Menu + "MainBar");
            // RecruitButton_05 and then RecruitBuyButton_1 are the tavern offer this helper buys.
            Device.Click("GUI/Camera/Panel/RecruitActive/m_DragPanelGrid/RecruitButton_05");
            Device.Click("GUI/Camera/Panel/RecruitMercenariesBuy/m_DragPanelGrid/RecruitBuyButton_1");
            Device.Click("SUBGUI/Camera/Panel/MessageBigChoose/EnterBtn");
            // Either the recruited box or the recruit animation counts as the recruit done,
            // whichever appears.
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/RecruitedBox/m_Grid/MercenaryCardSimple(Clone)") != null || GameObject.Find("GUI/Camera/Panel/RecruitAnimeWnd") != null, "the recruit");
            Assert.Null(EngineLoop.lastException);   // the tavern's banner (RecruitBar) included
            // Recruit ends with a restart, so callers carry on from a fresh start on the same
            // device and player, not from the tavern.
            Town.Again(device, name);
        }

        // The first row of a skill window (SelectAddSkill, SelectUpLvSkill).
        static string Row(string window)
        {
            // The ?. chain lets the wait poll until the window and its grid exist and hold a row;
            // a null count compared with > 0 gives false.
            Device.Until(() => GameObject.Find(window)?.GetComponentInChildren<UIGrid>()?.transform.childCount > 0, "the rows of " + window);
            return Player.Game.PathOf(GameObject.Find(window).GetComponentInChildren<UIGrid>().transform.GetChild(0).gameObject);
        }

        // The first card of the teacher picker.
        static string TeacherCard()
        {
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/MercenaryCardDrag_SelectCompoundMerc")?.GetComponentInChildren<MercenaryCard>() != null, "the teachers");
            return Player.Game.PathOf(GameObject.Find("SUBGUI/Camera/Panel/MercenaryCardDrag_SelectCompoundMerc").GetComponentInChildren<MercenaryCard>().gameObject);
        }

        static void OpenDetails(Func<MercenaryUnit, bool> which)
        {
            OpenList();
            // Only cards whose currentMercUnit is set are matched, and the first match is the one
            // clicked.
            Device.Until(() => Cards().Any(c => c.currentMercUnit != null && which(c.currentMercUnit)), "the mercenary's card");
            Device.Click(Player.Game.PathOf(Cards().First(c => c.currentMercUnit != null && which(c.currentMercUnit)).gameObject));
            Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null, "the mercenary's details");
        }

        /// <summary>
        /// When the drag panel is not found this returns an empty array, so Any() gives false while
        /// the scene loads instead of throwing.
        /// </summary>
        static MercenaryCard[] Cards() { return GameObject.Find("GUI/Camera/Panel/MercenaryCardDrag_Mercenary")?.GetComponentsInChildren<MercenaryCard>() ?? new MercenaryCard[0]; }

        static void OpenList()
        {
            Device.Click(Town.Menu + "MainMercenary");
            // The scene name alone is not enough; the first card must exist too, because Card
            // looks it up by name.
            Device.Until(() => Application.loadedLevelName == "MainMercenary" && Cards().Any(c => c.name == "MercenaryCard_00000"), "the mercenary list");
        }

        static void OpenDetails()
        {
            OpenList();
            Device.Click(Card);
            Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null, "the mercenary's details");
        }

        /// <summary>
        /// Label throws when the path is not found, so it is used on objects already waited for;
        /// Text gives null instead, for use inside Device.Until conditions.
        /// </summary>
        static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

        static string Text(string path) { return GameObject.Find(path)?.GetComponent<UILabel>().text; }
    }
}
