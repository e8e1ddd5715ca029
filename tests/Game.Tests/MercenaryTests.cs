using System;
using ObleFen.GameData.SQLString;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The mercenaries (scene MainMercenary, from the town's command menu): the list and its sort, a
    /// mercenary's details and lock, its skills, conscription. The server runs in-process.
    /// </summary>
    public class MercenaryTests : IDisposable
    {
        const string Card = "GUI/Camera/Panel/MercenaryCardDrag_Mercenary/Grid/MercenaryCard_00000";
        const string Sort = "SUBGUI/Camera/Panel/MercenaryCommand";
        const string Details = "GUI/Camera/Panel/MercenaryDetails/";
        const string Activits = "GUI/Camera/Panel/MercenaryDetails_Activits/";
        const string Message = "SUBGUI/Camera/Panel/ChooseMessage/";

        public MercenaryTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        [Fact]
        public void TheListShowsTheMercenaryItsDetailsTalkEquipmentAndLock()
        {
            string device = Town.ToMenu("Ann");
            OpenList();
            string name = Label(Card + "/Name");
            Assert.Equal("1/10", Label("GUI/Camera/Panel/Mercenary/MercCount"));
            Device.Click(Card);
            Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null, "the mercenary's details");
            Assert.Equal(name, Label(Details + "NameLabel"));
            Assert.Equal("She never misses twice.", Label(Activits + "StoryLabel"));

            Device.Click(Details + "TalkBtn");
            Device.Until(() => Town.Shows("My arrows are yours, commander."), "the mercenary's friendly line");
            Device.Click(Player.Game.PathOf(GameObject.Find("TalkWND")) + "/EscBtn");
            Device.Until(() => !Town.Shows("My arrows are yours, commander."), "the talk closed");

            // The equipment window (a new player's bag holds no equipment) and back.
            Device.Click(Details + "EquipBtn");
            Device.Until(() => Player.Game.Windows().Contains("SUBGUI/Camera/Panel/EquipmentWND"), "the equipment window");
            Device.Click("SUBGUI/Camera/Panel/EquipmentWND/ExitBtn");
            Device.Until(() => GameObject.Find(Details + "NameLabel") != null, "the details again");

            Device.Click(Details + "LockBtn");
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
            Assert.Equal(_STRINGDATA_.GetString(4003), Label(Sort + "/textLabel"));
            Device.Click(Sort);
            Device.Click(Sort + "/" + _STRINGDATA_.GetString(4008));
            Assert.Equal(_STRINGDATA_.GetString(4008), Label(Sort + "/textLabel"));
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
            Assert.Equal("Eagle Eye Lv1", Label(Activits + "m_MercenarySkillButtons0/m_DetailLabel"));
            Device.Click(Activits + "CombinBtn");
            Device.Click("GUI/Camera/Panel/MercenaryDetails_Combination/SelectBtn");
            Device.Until(() => Town.Shows(_STRINGDATA_.GetString(4334)), "the refusal for want of a teacher");
            Assert.Null(EngineLoop.lastException);
        }

        [Fact]
        public void ConscriptionShowsTheTroopAndTownAndOffersNoEnterForAFullTroop()
        {
            Town.ToMenu("Ann");
            OpenDetails();
            Device.Click(Activits + "m_MercenaryConscription/AcitvityEventListener");
            const string Detail = "GUI/Camera/Panel/ConscriptionDetail/";
            Device.Until(() => GameObject.Find(Detail + "ArmyPeople") != null, "the conscription window");
            Assert.Equal("90/90", Label(Detail + "ArmyPeople"));
            Assert.Equal("0/50", Label(Detail + "AllPeople"));
            Assert.Equal("500", Label(Detail + "Resources_Food"));
            Assert.Null(GameObject.Find(Detail + "EnterBtn"));
            Assert.Null(EngineLoop.lastException);
        }

        static void OpenList()
        {
            Device.Click(Town.Menu + "MainMercenary");
            Device.Until(() => Application.loadedLevelName == "MainMercenary" && GameObject.Find(Card) != null, "the mercenary list");
        }

        static void OpenDetails()
        {
            OpenList();
            Device.Click(Card);
            Device.Until(() => GameObject.Find(Activits + "StoryLabel") != null, "the mercenary's details");
        }

        static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
    }
}
