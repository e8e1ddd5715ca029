using System;
using System.Linq;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shop jobs as a player reaches them from the town's command menu: bag, store,
    /// real-money store (nothing goes through, billing answers unpaid), tavern, post box;
    /// the game and patch server in-process.
    /// </summary>
    public class ShopTests : IDisposable
    {
        public ShopTests() { GameServer.Start(80); }
        public void Dispose() { GameServer.Stop(); }

        const string Bag = "GUI/Camera/Panel/BagWND/";
        const string FirstSlot = Bag + "m_PageDarg/m_PageGrid/ItemPage_000/Grid/BagItemBtn_000";
        const string Post = "GUI/Camera/Panel/PostWND/";
        const string Store = "GUI/Camera/Panel/Store_Convenient/";
        const string GoodsTab = "GUI/Camera/Panel/StoreWND/ConverientBtn";
        const string Age = "SUBGUI/Camera/Panel/CALNERODetail/";
        const string Iab = "SUBGUI/Camera/Panel/IABStore/";
        const string MessageOk = "SUBGUI/Camera/Panel/StatusMessage/EnterBtn";
        const string EventOk = "EVENT/Camera/Panel/StatusMessage/EnterBtn";   // a server refusal's message
        const string Yes = "SUBGUI/Camera/Panel/ChooseMessage/EnterBtn";
        const string Crystals = Iab + "m_PurchaseableGrid/BuyGoldBtn_01";   // the crystal pack's button

        static bool Shows(string text) { return Town.Shows(text); }

        /// <summary>The bag from the town's menu; the login gift (a food crate) used adds its food to the town.</summary>
        [Fact]
        public void TheBagUsesAFoodCrate()
        {
            Town.ToMenu("Bag1");
            Device.Click(Town.Menu + "MainPack");
            Device.Until(() => Shows("Bag 1/50"), "the bag with the login gift");
            Device.Click(FirstSlot);
            Device.Until(() => Shows("Food crate") && Shows("Adds 200 food to the town."), "the crate's details");
            int food = GData.Instance.GetParam<TownParams>().GetDefaultTown().nFood;
            Device.Click(Bag + "ControllButtons/EquipBtn");
            Device.Until(() => Shows("Use Food crate?"), "the use question");
            Device.Click(Yes);
            Device.Until(() => Shows("Bag 0/50"), "the empty bag");
            Assert.InRange(GData.Instance.GetParam<TownParams>().GetDefaultTown().nFood - food, 200, 210);
        }

        /// <summary>An item thrown away is gone from the bag, also at the next start (the server dropped it).</summary>
        [Fact]
        public void AnItemThrownAwayStaysGone()
        {
            string device = Town.ToMenu("Bag2");
            Device.Click(Town.Menu + "MainPack");
            Device.Click(FirstSlot);
            Device.Click(Bag + "DeleteEquipBtn");
            Device.Until(() => Shows("Throw away Food crate?"), "the delete question");
            Device.Click(Yes);
            Device.Until(() => Shows("Bag 0/50"), "the empty bag");
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Bag2"), "the town again");
            Assert.Equal(0, GData.Instance.GetParam<AllItemsParams>().Count);
        }

        /// <summary>A sword bought in the store is equipped from the bag (the mercenary picker, yes) and worn;
        /// the bag left for the town by the menu leaves no error behind.</summary>
        [Fact]
        public void ASwordEquippedFromTheBagIsWornAndTheBagIsLeftCleanly()
        {
            Town.ToMenu("Bag3");
            Device.Click(Town.Menu + "MainStore");
            Device.Click("GUI/Camera/Panel/StoreWND/EquipBtn");
            Device.Click("GUI/Camera/Panel/Store_Equip/m_Grid/c_1601");
            Device.Click(Yes);
            Device.Click(MessageOk);
            Device.Click("GUI/Camera/Panel/StoreWND/EixtButton");
            Device.Click(Town.Menu + "MainPack");
            Device.Click(Bag + "m_PageDarg/m_PageGrid/ItemPage_000/Grid/BagItemBtn_001");
            Device.Until(() => Shows("Bronze sword"), "the sword's details");
            Device.Click(Bag + "ControllButtons/EquipBtn");
            Device.Click("GUI/Camera/Panel/MercenaryCardDrag/Grid/MercenaryCard_00000");
            Device.Click(Yes);
            Device.Until(() => Player.Game.VisibleTexts().Exists(text => text.StartsWith("Worn by ")), "the sword worn");
            Device.Click(Town.Menu + "MainTown");
            Device.Until(() => Town.InTown("Bag3"), "the town");
            Assert.Null(EngineLoop.lastException);
        }

        /// <summary>The post box from the town's menu holds the welcome gift; claim all empties it into the bag.</summary>
        [Fact]
        public void ThePostBoxClaimsTheWelcomeGift()
        {
            string device = Town.ToMenu("Post1");
            Device.Click(Town.Menu + "MainPost");
            Town.NoVideo();
            Device.Until(() => Shows("Posts 1/100") && GameObject.Find(Post + "allReceive").GetComponent<UIEventListener>().onClick != null, "the welcome gift listed");
            Device.Click(Post + "allReceive");
            Device.Until(() => Shows("Posts 0/100"), "the empty post box");
            Town.Again(device, "Post1");
            Device.Click(Town.Menu + "MainPack");
            Device.Until(() => Shows("Bag 2/50"), "the bag with the gift");
            Assert.Equal(3, GData.Instance.GetParam<AllItemsParams>().Find(x => x.ItemData.pName == "Water barrel").nFragment);
        }

        /// <summary>Two name cards bought in the equipment tab: the town's card refuses the name of another
        /// player's town, with its message, and keeps; with a free name it renames the town, the player's card the
        /// player, as the next start shows.</summary>
        [Fact]
        public void NameCardsRenameThePlayerAndTheTown()
        {
            const string Name = "SUBGUI/Camera/Panel/MessageInviteCode/";
            Town.ToMenu("Card1");
            string device = Town.ToMenu("Card2");
            Device.Click(Town.Menu + "MainStore");
            Device.Click("GUI/Camera/Panel/StoreWND/EquipBtn");
            foreach (string card in new[] { "c_1801", "c_1802" })
            {
                Device.Click("GUI/Camera/Panel/Store_Equip/m_Grid/" + card);
                Device.Click(Yes);
                Device.Until(() => Shows("Bought."), "the card bought");
                Device.Click(MessageOk);
                Device.Until(() => !Shows("Bought."), "the purchase message closed");
            }
            Device.Click("GUI/Camera/Panel/StoreWND/EixtButton");
            Device.Click(Town.Menu + "MainPack");
            // The bag: the login gift, the name card, the town's card.
            Action<string> rename = name =>
            {
                Device.Click(Bag + "ControllButtons/EquipBtn");
                Device.Type(Name + "FilledText", name);
                Device.Click(Name + "EnterBtn");
            };
            Device.Click(Bag + "m_PageDarg/m_PageGrid/ItemPage_000/Grid/BagItemBtn_002");
            Device.Until(() => Shows("Town name card"), "the town card's details");
            rename("Card1ton");
            Device.Until(() => Shows("This town name is already taken."), "the refusal");
            Device.Click(MessageOk);
            rename("Carafort");
            Device.Until(() => Shows("Bag 2/50"), "the town card used up");
            Device.Click(Bag + "m_PageDarg/m_PageGrid/ItemPage_000/Grid/BagItemBtn_001");
            Device.Until(() => Shows("Name card"), "the name card's details");
            rename("Cara");
            Device.Until(() => Shows("Bag 1/50"), "the cards used up");
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Cara", "Carafort"), "the town of Cara, Carafort");
        }

        /// <summary>The store from the town's menu opens on its goods; a food cart bought for gold
        /// brings its food to the town, and the gold paid stays paid at the next start.</summary>
        [Fact]
        public void TheStoreSellsAFoodCartForGold()
        {
            string device = Town.ToMenu("Shop1");
            Device.Click(Town.Menu + "MainStore");
            Device.Click(GoodsTab);
            Device.Until(() => Shows("Food cart") && Shows("Brings 1000 food to the town."), "the store's goods");
            int food = GData.Instance.GetParam<TownParams>().GetDefaultTown().nFood;
            Device.Click(Store + "m_Grid/c_1");
            Device.Until(() => Shows("Buy Food cart for 100 gold?"), "the price question");
            Device.Click(Yes);
            Device.Until(() => Shows("Bought."), "the purchase");
            Assert.InRange(GData.Instance.GetParam<TownParams>().GetDefaultTown().nFood - food, 1000, 1010);
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Shop1") && Shows("900"), "the town with 900 gold");
        }

        /// <summary>An adventure pass bought for gold gives one more adventure today.</summary>
        [Fact]
        public void AnAdventurePassAddsAnAdventureToday()
        {
            Town.ToMenu("Shop4");
            Device.Click(Town.Menu + "MainStore");
            Device.Click(GoodsTab);
            uint adventures = GData.Instance.GetParam<GameRecordsParams>().maxAdventureCount;
            Device.Click(Store + "m_Grid/c_2012");
            Device.Click(Yes);
            Device.Until(() => Shows("Bought."), "the purchase");
            Assert.Equal(adventures + 1, GData.Instance.GetParam<GameRecordsParams>().maxAdventureCount);
        }

        /// <summary>The server sells only for gold the player has: with 1000 gold ten food carts
        /// are bought, the eleventh is refused with "Not enough gold.".</summary>
        [Fact]
        public void TheStoreRefusesAPurchaseWithoutTheGold()
        {
            Town.ToMenu("Shop2");
            Device.Click(Town.Menu + "MainStore");
            Device.Click(GoodsTab);
            for (int i = 0; i < 10; i++)
            {
                Device.Click(Store + "m_Grid/c_1");
                Device.Click(Yes);
                Device.Until(() => Shows("Bought."), "purchase " + (i + 1));
                Device.Click(MessageOk);
                Device.Until(() => !Shows("Bought."), "the purchase message closed");
            }
            Assert.Equal(0, GData.Instance.GetParam<UserParams>().nGold);
            Device.Click(Store + "m_Grid/c_1");
            Device.Click(Yes);
            Device.Until(() => Shows("Not enough gold."), "the refusal");
        }

        /// <summary>Every tab of the store lists the rows of its own table and posts its purchase: a mercenary
        /// rented for gold joins as a rented one, a sword bought for crystals goes into the bag; the VIP and war-point tabs refuse
        /// a player without those points, each with its message.</summary>
        [Fact]
        public void EveryStoreTabSellsItsOwnRows()
        {
            Town.ToMenu("Shop3");
            Device.Click(Town.Menu + "MainStore");
            Device.Click("GUI/Camera/Panel/StoreWND/RentMercBtn");
            Device.Click("GUI/Camera/Panel/Store_RentMerc/m_Grid/c_1");
            Device.Until(() => Shows("Rent Gerald for a week for 300 gold?"), "the rent question");
            Device.Click(Yes);
            Device.Until(() => Shows("Gerald has joined for a week."), "the rented mercenary");
            Assert.Equal(2, GData.Instance.GetParam<MercenariesParams>().Count);
            Assert.Single(GData.Instance.GetParam<MercenariesParams>().RentMercenaries);
            Assert.Equal(700, GData.Instance.GetParam<UserParams>().nGold);
            Device.Click(MessageOk);

            Device.Click("GUI/Camera/Panel/StoreWND/EquipBtn");
            Device.Click("GUI/Camera/Panel/Store_Equip/m_Grid/c_1601");
            Device.Until(() => Shows("Buy Bronze sword for 20 crystals?"), "the sword's price");
            Device.Click(Yes);
            Device.Until(() => Shows("Bought."), "the sword bought");
            Device.Click(MessageOk);
            Device.Until(() => GData.Instance.GetParam<AllItemsParams>().Find(x => x.ItemData.pName == "Bronze sword") != null, "the sword in the bag");
            Assert.Equal(30, GData.Instance.GetParam<UserParams>().nCrystal);

            Device.Click("GUI/Camera/Panel/StoreWND/VIPPointBtn");
            Device.Click("GUI/Camera/Panel/Store_VIP/m_Grid/c_1");
            Device.Click(Yes);
            Device.Until(() => Shows("Not enough VIP points."), "the VIP refusal");
            Device.Click(EventOk);
            Device.Click("GUI/Camera/Panel/StoreWND/m_WorldBattleStoreBtn");
            Device.Click("GUI/Camera/Panel/Store_WorldBattle/m_Grid/c_1");
            Device.Until(() => Shows("Not enough war points."), "the war-point refusal");
            Assert.True(Shows("Water barrelx2"));
        }

        // The real-money store from the store's goods tab, past the age question, once its product is listed.
        static void OpenRealMoneyStore()
        {
            Device.Click(Town.Menu + "MainStore");
            Device.Click(GoodsTab);
            Device.Click("GUI/Camera/Panel/StoreWND/IAPStoreButton");
            Device.Until(() => Shows("I am 20 or older"), "the age question");
            Device.Click(Age + "m_1_TwentyYearsOld");
            Device.Click(Age + "m_2_Confirm");
            Device.Until(() => Shows("100 crystals") && GameObject.Find(Crystals)?.GetComponent<UIEventListener>()?.enabled == true, "the crystal pack");
        }

        /// <summary>The real-money store lists its product, but unpaid (billing's default) the purchase does
        /// not go through: no crystals, an empty paid-purchase log; the terms of sale show.</summary>
        [Fact]
        public void UnpaidTheRealMoneyStoreSellsNothingAndShowsItsLogAndTerms()
        {
            Town.ToMenu("Iap1");
            OpenRealMoneyStore();
            Device.Click(Crystals);
            Device.Until(() => Shows("The purchase did not go through."), "the purchase refused");
            Device.Click(MessageOk);
            Assert.Equal(50, GData.Instance.GetParam<UserParams>().nCrystal);
            Device.Click(Iab + "m_InAppPurchaseListener");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/PurchasedLog/m_ReturnButton")?.GetComponent<UIEventListener>().onClick != null, "the purchase log");
            Assert.Empty(GameObject.Find("SUBGUI/Camera/Panel/PurchasedLog/m_PurchasedDrag/Grid").GetComponentsInChildren<PurchasedLogButton>());
            Device.Click("SUBGUI/Camera/Panel/PurchasedLog/m_ReturnButton");
            Device.Click(Iab + "m_LawListener");
            Device.Until(() => Player.Game.VisibleTexts().Exists(t => t.StartsWith("Terms of sale: crystals bought with money")), "the terms of sale");
            Assert.Equal("", IabHelper.getNextProcessPurchase());
        }

        /// <summary>With billing let through by the test, the crystal pack bought is settled by the server:
        /// the crystals arrive, the purchase is consumed and shows in the paid-purchase log; its VIP points buy
        /// in the store's VIP tab.</summary>
        [Fact]
        public void APaidCrystalPackIsSettledAndItsCrystalsArrive()
        {
            Town.ToMenu("Iap3");
            AndroidPlugins.UnityPlayerActivity.purchasesGoThrough = true;
            OpenRealMoneyStore();
            Device.Click(Crystals);
            Device.Until(() => Shows("Bought."), "the purchase settled");
            Assert.Equal(150, GData.Instance.GetParam<UserParams>().nCrystal);
            Assert.Equal("", IabHelper.getNextProcessPurchase());
            Device.Click(MessageOk);
            Device.Click(Iab + "m_InAppPurchaseListener");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/PurchasedLog/m_PurchasedDrag/Grid")?.GetComponentsInChildren<PurchasedLogButton>().Length == 1, "the purchase in the log");

            // The pack's VIP points buy in the VIP tab.
            Device.Click("SUBGUI/Camera/Panel/PurchasedLog/m_ReturnButton");
            Device.Click(Iab + "m_ExitListener");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/IABStore") == null, "the real-money store closed");
            Device.Click("GUI/Camera/Panel/StoreWND/VIPPointBtn");
            Device.Click("GUI/Camera/Panel/Store_VIP/m_Grid/c_1");
            Device.Until(() => Shows("Buy Ore sack(x3) for 10 VIP points?"), "the VIP price");
            Device.Click(Yes);
            Device.Until(() => Shows("Got Ore sack(x3)."), "the VIP purchase");
            Assert.Equal(3, GData.Instance.GetParam<AllItemsParams>().Find(x => x.ItemData.pName == "Ore sack").nFragment);
        }

        /// <summary>A paid purchase the game did not settle before it was closed is settled at the next login,
        /// once: the crystals arrive and nothing waits in billing.</summary>
        [Fact]
        public void APurchaseLeftUnsettledIsSettledAtTheNextLogin()
        {
            string device = Town.ToMenu("Iap4");
            AndroidPlugins.UnityPlayerActivity.purchasesGoThrough = true;
            OpenRealMoneyStore();
            Device.Click(Crystals);
            Device.Until(() => IabHelper.getNextProcessPurchase() == "crystals_100", "the purchase paid");
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Iap4"), "the town again");
            Assert.Equal(150, GData.Instance.GetParam<UserParams>().nCrystal);
            Assert.Equal("", IabHelper.getNextProcessPurchase());
        }

        /// <summary>A player under 20 is asked for a parent's consent; without it the real-money store does not open.</summary>
        [Fact]
        public void UnderTwentyWithoutConsentTheRealMoneyStoreStaysShut()
        {
            Town.ToMenu("Iap2");
            Device.Click(Town.Menu + "MainStore");
            Device.Click(GoodsTab);
            Device.Click("GUI/Camera/Panel/StoreWND/IAPStoreButton");
            Device.Click(Age + "m_1_NotTwentyYearsOld");
            Device.Until(() => Shows("Ask a parent before you buy.") && Shows("Do you have a parent's consent?"), "the consent question");
            Device.Click(Age + "m_3_Refusal");
            Device.Until(() => GameObject.Find("SUBGUI/Camera/Panel/CALNERODetail") == null, "the age question closed");
            global::Player.Game.Run(1f);
            Assert.Null(GameObject.Find("SUBGUI/Camera/Panel/IABStore"));
        }

        /// <summary>The tavern from the town's menu, its gold tab, one recruit for 100 gold: the
        /// recruited mercenary shows, and at the next start the gold is paid and the mercenary stays.</summary>
        [Fact]
        public void TheTavernRecruitsAMercenaryForGold()
        {
            string device = Town.ToMenu("Bar1");
            Device.Click(Town.Menu + "MainBar");
            Device.Click("GUI/Camera/Panel/RecruitActive/m_DragPanelGrid/RecruitButton_05");
            Device.Click("GUI/Camera/Panel/RecruitMercenariesBuy/m_DragPanelGrid/RecruitBuyButton_1");
            Device.Until(() => Shows("Recruit 1 for 100 gold?"), "the recruit question");
            Device.Click("SUBGUI/Camera/Panel/MessageBigChoose/EnterBtn");
            // Past the tutorial the recruit shows in the tavern's animation: the reel, then out to the recruited box.
            Device.Click("GUI/Camera/Panel/RecruitAnimeWnd/m_TouchButton");
            Device.Click("GUI/Camera/Panel/RecruitAnimeWnd/m_Exit");
            const string Card = "SUBGUI/Camera/Panel/RecruitedBox/m_Grid/MercenaryCardSimple(Clone)/Name";
            Device.Until(() => !string.IsNullOrEmpty(GameObject.Find(Card)?.GetComponent<UILabel>().text), "the recruited mercenary");
            string name = GameObject.Find(Card).GetComponent<UILabel>().text;
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Bar1") && Shows("900"), "the town with 900 gold");
            Assert.Contains(GData.Instance.GetParam<MercenariesParams>().GetAll(), m => m.mercenaryData.pName == name);
        }

        /// <summary>A recruit let go from the recruited box leaves it, and is gone at the next start.</summary>
        [Fact]
        public void ARecruitLetGoIsGone()
        {
            string device = Town.ToMenu("Bar3");
            Device.Click(Town.Menu + "MainBar");
            Device.Click("GUI/Camera/Panel/RecruitActive/m_DragPanelGrid/RecruitButton_05");
            Device.Click("GUI/Camera/Panel/RecruitMercenariesBuy/m_DragPanelGrid/RecruitBuyButton_1");
            Device.Click("SUBGUI/Camera/Panel/MessageBigChoose/EnterBtn");
            // Past the tutorial the recruit shows in the tavern's animation: the reel, then out to the recruited box.
            Device.Click("GUI/Camera/Panel/RecruitAnimeWnd/m_TouchButton");
            Device.Click("GUI/Camera/Panel/RecruitAnimeWnd/m_Exit");
            const string Card = "SUBGUI/Camera/Panel/RecruitedBox/m_Grid/MercenaryCardSimple(Clone)";
            Device.Click(Card);
            Device.Click("SUBGUI/Camera/Panel/RecruitedMercenary/m_RecruitFire");
            Device.Until(() => Shows("Let this mercenary go?"), "the dismiss question");
            Device.Click(Yes);
            Device.Until(() => GameObject.Find(Card) == null && GameObject.Find("SUBGUI/Camera/Panel/RecruitedBox") != null, "the empty recruited box");
            Town.StartAndLogIn(device);
            Device.Until(() => Town.InTown("Bar3"), "the town again");
            Assert.Equal(1, GData.Instance.GetParam<MercenariesParams>().Count);
        }

        /// <summary>With the list full (the first mercenary and nine recruits), a tenth recruit goes to the post
        /// box; the tavern's exit still leads out, and the post box lists the recruit, which joins the list once a
        /// mercenary is dismissed.</summary>
        [Fact]
        public void ARecruitOverAFullListGoesToThePostBox()
        {
            Town.ToMenu("Bar4");
            RecruitsForGold(10);
            Device.Click(Town.Menu + "MainPost");
            Town.NoVideo();
            Device.Until(() => Shows("Posts 2/100") && Shows("Recruited"), "the recruit in the post box");
            Device.Click(Town.Menu + "MainMercenary");
            Device.Click("GUI/Camera/Panel/MercenaryCardDrag_Mercenary/Grid/MercenaryCard_00001");
            Device.Click("GUI/Camera/Panel/MercenaryDetails/FireBtn");
            Device.Click(Yes);
            Device.Until(() => GData.Instance.GetParam<MercenariesParams>().Count == 9, "a mercenary dismissed");
            Device.Click(Town.Menu + "MainPost");
            Func<PostObjectBtn> recruit = () => GameObject.Find(Post)?.GetComponentsInChildren<PostObjectBtn>().FirstOrDefault(b => b.name.EndsWith("_10_2") && b.clickBtn.onClick != null);
            Device.Until(() => recruit() != null, "the recruit's post");
            Player.Game.Click(Player.Game.PathOf(recruit().clickBtn.gameObject));
            Device.Until(() => Shows("Posts 1/100") && GData.Instance.GetParam<MercenariesParams>().Count == 10, "the recruit claimed into the list");
        }

        /// <summary>A rented mercenary takes no slot: with nine own mercenaries and a rented one the list shows
        /// 9/10, a recruit still joins it (10/10), and only the next goes to the post box.</summary>
        [Fact]
        public void ARentedMercenaryLeavesItsSlotToARecruit()
        {
            string device = Town.ToMenu("Bar5");
            // A new player's 1000 gold pays ten recruits, or a rent and seven: this one gets the rent's 300 more.
            ServerAccounts.Live.Find(GarnorexSDK.GarnorexID).User["gold"] = 1300;
            Town.Again(device, "Bar5");
            RecruitsForGold(8);
            Device.Click(Town.Menu + "MainStore");
            Device.Click("GUI/Camera/Panel/StoreWND/RentMercBtn");
            Device.Click("GUI/Camera/Panel/Store_RentMerc/m_Grid/c_1");
            Device.Click(Yes);
            Device.Until(() => Shows("Gerald has joined for a week."), "the rented mercenary");
            Device.Click(MessageOk);
            Device.Click("GUI/Camera/Panel/StoreWND/EixtButton");
            Device.Click(Town.Menu + "MainMercenary");
            Device.Until(() => Shows("9/10"), "nine of ten slots taken");
            RecruitsForGold(2);
            Device.Click(Town.Menu + "MainMercenary");
            Device.Until(() => Shows("10/10"), "the recruit in the list");
            Device.Click(Town.Menu + "MainPost");
            Town.NoVideo();
            Device.Until(() => Shows("Posts 2/100") && Shows("Recruited"), "the next recruit in the post box");
        }

        // The tavern from the town's menu: count recruits for gold, each seen through, then out of the tavern.
        static void RecruitsForGold(int count)
        {
            Device.Click(Town.Menu + "MainBar");
            Device.Click("GUI/Camera/Panel/RecruitActive/m_DragPanelGrid/RecruitButton_05");
            for (int i = 0; i < count; i++)
            {
                Device.Click("GUI/Camera/Panel/RecruitMercenariesBuy/m_DragPanelGrid/RecruitBuyButton_1");
                Device.Click("SUBGUI/Camera/Panel/MessageBigChoose/EnterBtn");
                Device.Click("GUI/Camera/Panel/RecruitAnimeWnd/m_TouchButton");
                Device.Click("GUI/Camera/Panel/RecruitAnimeWnd/m_Exit");
                Device.Click("SUBGUI/Camera/Panel/RecruitedBox/m_ExitButton");
            }
            Device.Click("GUI/Camera/Panel/RecruitBar/m_ExitButton");
        }

        /// <summary>"View all" of the gold tab lists every mercenary a gold recruit may bring.</summary>
        [Fact]
        public void TheTavernListsWhomAGoldRecruitMayBring()
        {
            Town.ToMenu("Bar2");
            Device.Click(Town.Menu + "MainBar");
            Device.Click("GUI/Camera/Panel/RecruitActive/m_DragPanelGrid/RecruitButton_05");
            Device.Click("GUI/Camera/Panel/RecruitBar/m_ViewAllButton");
            Device.Until(() => Shows("Dora") && Shows("Ann Beiya") && Shows("Gerald") && Shows("Czech Houston"), "the recruitable mercenaries");
        }

    }
}
