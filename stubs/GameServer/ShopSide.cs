// Stands in for the game server's shop side: the bag (itemuse_, itemdel_, changename_), the store's tabs
// (storepruchaseable_; convenience itemstorebuy_, equipment itempurchase_, gold itempurchase_GoldStore_,
// VIP itempurchase_VIP_, war points itempurchase_WorldBattle, rent mercenaryrentstore_), the tavern
// (mercenariesrecruitable_, merccomplexrecruit_), the real-money store (itemiabpurchaseget_ products,
// itemiabpurchase_Android settling a purchase billing made, itemiabpurchaselog_Android,
// itemiabpurchaseitemlog) and the post box (postdataget_, postobjectgetone_, postobjectgetall_,
// postdatadel_), from the request and the account's items, gold, crystals, points, mercenaries, posts
// and slot records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonArray SlotRecords;  // the bag's and the mercenaries' slot counts (GameRecordUnit)
	public JsonArray Posts;        // the post box (PostUnit), a welcome gift in it at first
	public int LastPostId;
	public JsonArray PaidLog = new JsonArray();   // the purchases settled (IabPurchasedUnit)
	public HashSet<string> CodesUsed = new HashSet<string>();   // treasure codes this player used
	public bool SerialEntered, EventGiftTaken;
}

internal sealed partial class GameSide
{
	// GAMERECORDTYPEPARAMS.packageslot and mercenariesslot, and the slots a player starts with.
	const int PACKAGESLOT = 1, MERCENARIESSLOT = 4, BAGSLOTS = 50, MERCENARYSLOTS = 10;
	// _ITEMDATA_.ITEMTYPE.RESOURCES: adds V1 (col_13) of the resource its use target (col_12) names.
	const string RESOURCEITEM = "3";
	// _ITEMDATA_.ITEMTYPE.NAMECARD; ServerResultCode.kFailureCode_TargetItemDataNotUseable.
	const string NAMECARDITEM = "18";
	const int ITEMNOTUSEABLE = 59;
	// ServerResultCode: gold short (kFailureCode_PointShort), no free mercenary slot (kFailureCode_MercenariesSpaceShort);
	// crystals, VIP points, bag slots, war points short (kFailureCode_CrystalShort, _VippointShort, _ItemSpaceShort, WorldBattlePointNotEnough).
	const int POINTSHORT = 2, MERCENARIESSPACESHORT = 6, CRYSTALSHORT = 1, VIPPOINTSHORT = 4, ITEMSPACESHORT = 5, WARPOINTSHORT = 116, EVENTPOSTFULL = 77;
	// _ITEMDATA_.SellType of the items the equipment tab sells (CurrencyType.Crystal).
	const string CRYSTALCURRENCY = "8";
	static readonly string[] RESOURCENAMES = { "food", "water", "wood", "material" };

	/// <summary>The slot records of the account (made on first use), sent with the login's datagamerecords.</summary>
	static JsonArray SlotRecords(Account account)
	{
		if (account.SlotRecords != null) return account.SlotRecords;
		int uid = (int)account.User["id"];
		account.SlotRecords = new JsonArray();
		foreach (int[] slot in new[] { new[] { PACKAGESLOT, BAGSLOTS }, new[] { MERCENARIESSLOT, MERCENARYSLOTS } })
			account.SlotRecords.Add(new JsonObject { ["id"] = 100 + slot[0], ["uid"] = uid, ["type"] = slot[0], ["param1"] = slot[1], ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now });
		return account.SlotRecords;
	}

	static JsonObject ItemById(Account account, Dictionary<string, string> form)
	{
		foreach (JsonNode each in account.Items)
			if (each["id"].ToString() == Field(form, "itemid")) return (JsonObject)each;
		return null;
	}

	#region Bag
	/// <summary>ItemUsedResponse: a resource item adds its amount to the town (datatown) and is used up
	/// by one (dataitems, or datadelitems when none is left). Other kinds are not served.</summary>
	[Endpoint("itemuse_")]
	JsonObject UseItem(Account account, Dictionary<string, string> form)
	{
		JsonObject item = ItemById(account, form);
		if (item == null) return Failure(OPERATEDATAERROR, "No such item.");
		string number = item["datanumber"].ToString();
		if (m_Accounts.Data.Cell("item", "col_1", number, "col_5") == EQUIPITEM) return Equip(account, item, form);
		int target, amount;
		if (m_Accounts.Data.Cell("item", "col_1", number, "col_5") != RESOURCEITEM
			|| !int.TryParse(m_Accounts.Data.Cell("item", "col_1", number, "col_12"), out target) || target < 1 || target > RESOURCENAMES.Length
			|| !int.TryParse(m_Accounts.Data.Cell("item", "col_1", number, "col_13"), out amount))
			return Failure(OPERATEDATADISABLE, "This item cannot be used.");

		string key = RESOURCENAMES[target - 1] + "Current";
		account.Town[key] = Math.Min((int)account.Town["maxResource"], (int)account.Town[key] + amount);
		JsonObject reply = Success();
		reply["datatown"] = new JsonObject { [key] = account.Town[key].DeepClone() };
		return TakeOne(account, item, reply);
	}

	/// <summary>Throws the item away (all of its count).</summary>
	[Endpoint("itemdel_")]
	JsonObject DeleteItem(Account account, Dictionary<string, string> form)
	{
		JsonObject item = ItemById(account, form);
		if (item == null) return Failure(OPERATEDATAERROR, "No such item.");
		account.Items.Remove(item);
		JsonObject reply = Success();
		reply["datadelitems"] = new JsonArray(item.DeepClone());
		return reply;
	}

	/// <summary>
	/// A name card (itemid, _ITEMDATA_.ITEMTYPE.NAMECARD) used with a new name: the user's, or the town's when its
	/// V1 (col_13) is 1. Refused as the account's creation refuses a name (CreateUserChkParams' flags, which the bag
	/// shows: banned when empty, too long or filtered, or taken); else the card is used up and the user
	/// (datauser) and the town (datatown) carry the new name (ItemUsedResponse).
	/// </summary>
	[Endpoint("changename_")]
	JsonObject ChangeName(Account account, Dictionary<string, string> form)
	{
		JsonObject item = ItemById(account, form);
		if (item == null) return Failure(OPERATEDATAERROR, "No such item.");
		string number = item["datanumber"].ToString(), kind = m_Accounts.Data.Cell("item", "col_1", number, "col_13");
		if (m_Accounts.Data.Cell("item", "col_1", number, "col_5") != NAMECARDITEM || kind != "0" && kind != "1")
			return Failure(ITEMNOTUSEABLE, "This item cannot be used here.");
		bool town = kind == "1";
		string name = Field(form, "name") ?? "";
		JsonObject reply = CheckNames(new Dictionary<string, string>
		{
			["username"] = town ? (string)account.User["name"] : name, ["townname"] = town ? name : (string)account.Town["name"],
		}, account);
		if (new[] { "usernameban", "usernamerpt", "townnameban", "townnamerpt" }.Any(flag => (bool)reply[flag])) return reply;
		m_Accounts.Rename(account, name, town);
		reply["datauser"] = new JsonObject { ["name"] = account.User["name"].DeepClone(), ["territoryName"] = account.User["territoryName"].DeepClone() };
		reply["datatown"] = new JsonObject { ["name"] = account.Town["name"].DeepClone() };
		return TakeOne(account, item, reply);
	}

	// One of the item used: the changed item in dataitems, or in datadelitems when it is gone.
	static JsonObject TakeOne(Account account, JsonObject item, JsonObject reply)
	{
		item["count"] = (int)item["count"] - 1;
		if ((int)item["count"] > 0) reply["dataitems"] = new JsonArray(item.DeepClone());
		else
		{
			account.Items.Remove(item);
			reply["datadelitems"] = new JsonArray(item.DeepClone());
		}
		return reply;
	}
	#endregion

	#region Store
	// StoreType flags of the stores this server runs (storeopened): VIP, equipment, convenience,
	// rent-a-mercenary, war points, gold store.
	const int STOREOPENED = 1 | 2 | 4 | 32 | 64 | 128;
	// _STOREDATA_.EffectCode of the store rows this server sells: TownFoodGet..TownMaterialGet.
	static readonly string[] TOWNGETCODES = { "TownFoodGet", "TownWaterGet", "TownWoodGet", "TownMaterialGet" };
	// How long the listed rows stay on sale (starttime..endtime, unix seconds), and a rented mercenary stays (continuetime).
	const int SALEDAYS = 30, RENTSECONDS = 7 * 86400;

	/// <summary>PurchaseableResponse: the stores open with the rows on sale (col_onsale 1) of the gold-store,
	/// war-point and rent-a-mercenary tables (GoldStoreItemUnit, WorldBattleItemUnit, RentMercDataUnit), no
	/// discounts; the town's rates. The rent store runs while the world map is open (allowedWorldMap, WorldMapHours).</summary>
	[Endpoint("storepruchaseable_")]
	JsonObject StoreOpen(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["storeopened"] = STOREOPENED;
		reply["datadiscounts"] = new JsonArray();
		reply["datarecruitable"] = new JsonArray();
		reply["datagoldstore"] = OnSale("store_gold", "col_8", null);
		reply["dataworldbattlestore"] = OnSale("WorldBattleStore", "col_5", null);
		reply["datarentmerc"] = OnSale("mercenary_rent_store", "col_6", "col_4");
		var rates = new JsonObject();
		foreach (string each in RESOURCENAMES) rates[each + "rate"] = Accounts.PRODUCTIONRATE;
		reply["datagameactivityrecord"] = rates;
		return reply;
	}

	// The rows of table marked on sale (onSale column 1), as the store's list units; priceColumn adds price, level and continuetime (rent).
	JsonArray OnSale(string table, string onSale, string priceColumn)
	{
		var list = new JsonArray();
		long now = Accounts.Now;
		foreach (Dictionary<string, string> row in m_Accounts.Data.Rows(table))
		{
			if (Cell(row, onSale) != "1") continue;
			var unit = new JsonObject
			{
				["id"] = int.Parse(row["col_1"]), ["datanumber"] = int.Parse(row["col_1"]), ["sort"] = list.Count + 1,
				["starttime"] = now - 86400, ["endtime"] = now + SALEDAYS * 86400,
			};
			if (priceColumn != null)
			{
				unit["price"] = int.Parse(Cell(row, priceColumn));
				unit["level"] = 1;
				unit["continuetime"] = RENTSECONDS;
			}
			list.Add(unit);
		}
		return list;
	}

	// A row of table by its id (col_1) when its onSale column is 1; null otherwise.
	Dictionary<string, string> RowOnSale(string table, string id, string onSale)
	{
		var rows = m_Accounts.Data.Rows(table, "col_1", id ?? "");
		return rows.Count > 0 && Cell(rows[0], onSale) == "1" ? rows[0] : null;
	}

	// count of item dataNumber into the bag (one slot per kind); the changed units. Null when the bag has no slot for a new kind.
	JsonArray GiveItems(Account account, int dataNumber, int count)
	{
		bool stacked = false;
		foreach (JsonNode each in account.Items) stacked |= (int)each["datanumber"] == dataNumber;
		if (!stacked && account.Items.Count >= BAGSLOTS) return null;
		JsonObject unit = null;
		for (int i = 0; i < count; i++) unit = m_Accounts.AddItem(account, dataNumber);
		return new JsonArray(unit.DeepClone());
	}

	// Pays price from the account part (User or Info) key; false when short.
	static bool Pay(JsonObject part, string key, int price)
	{
		if ((int)part[key] < price) return false;
		part[key] = (int)part[key] - price;
		return true;
	}

	/// <summary>ComplexPointResponseWithItemParams for the equipment tab: an item row with a sell title (col_6)
	/// sold for crystals (col_7 CurrencyType.Crystal) at its price (col_8), into the bag (dataitem), the crystals
	/// paid (datauser). Refused when not on sale, crystals short, or the bag full.</summary>
	[Endpoint("itempurchase_")]
	JsonObject BuyEquipment(Account account, Dictionary<string, string> form)
	{
		string id = Field(form, "datanumber") ?? "";
		int price;
		if (string.IsNullOrEmpty(m_Accounts.Data.Cell("item", "col_1", id, "col_6")) || m_Accounts.Data.Cell("item", "col_1", id, "col_7") != CRYSTALCURRENCY
			|| !int.TryParse(m_Accounts.Data.Cell("item", "col_1", id, "col_8"), out price))
			return Failure(OPERATEDATADISABLE, "This is not on sale.");
		if ((int)account.User["crystal"] < price) return Failure(CRYSTALSHORT, "Not enough crystals.");
		JsonArray items = GiveItems(account, int.Parse(id), 1);
		if (items == null) return Failure(ITEMSPACESHORT, "The bag is full.");
		Pay(account.User, "crystal", price);
		JsonObject reply = Success();
		reply["dataitem"] = items[0].DeepClone();
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		return reply;
	}

	/// <summary>The gold tab: a store_gold row on sale (goldstoreid) for its price (col_6) in gold gives col_5 of
	/// item col_4; the whole bag (dataallitem) and the gold (datauser). Refused when not on sale, gold short, bag full.</summary>
	[Endpoint("itempurchase_GoldStore_")]
	JsonObject BuyInGoldStore(Account account, Dictionary<string, string> form)
	{
		var row = RowOnSale("store_gold", Field(form, "goldstoreid"), "col_8");
		if (row == null || Field(form, "currencytype") != RECRUITCURRENCY.ToString()) return Failure(OPERATEDATADISABLE, "This is not on sale.");
		int price = int.Parse(Cell(row, "col_6"));
		if ((int)account.User["gold"] < price) return Failure(POINTSHORT, "Not enough gold.");
		if (GiveItems(account, int.Parse(Cell(row, "col_4")), int.Parse(Cell(row, "col_5"))) == null) return Failure(ITEMSPACESHORT, "The bag is full.");
		Pay(account.User, "gold", price);
		JsonObject reply = Success();
		reply["dataallitem"] = account.Items.DeepClone();
		reply["datauser"] = new JsonObject { ["gold"] = account.User["gold"].DeepClone() };
		return reply;
	}

	/// <summary>The VIP tab: a VIP_Shop row on sale (vipDataIndex) for its price (col_4) in VIP points gives col_3
	/// of item col_2 (dataitems) and names the row bought (vipdata). Refused when not on sale, VIP points short, bag full.</summary>
	[Endpoint("itempurchase_VIP_")]
	JsonObject BuyInVipStore(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = BuyForPoints(account, "VIP_Shop", Field(form, "vipDataIndex"), "vippoints", VIPPOINTSHORT, "Not enough VIP points.");
		if ((bool)reply["result"]) reply["vipdata"] = int.Parse(Field(form, "vipDataIndex"));
		return reply;
	}

	/// <summary>The war-points tab: a WorldBattleStore row on sale (worldbattlestoreid) for its price (col_4) in war
	/// points gives col_3 of item col_2 (dataitems). Refused when not on sale, war points short, bag full.</summary>
	[Endpoint("itempurchase_WorldBattle")]
	JsonObject BuyInWarPointStore(Account account, Dictionary<string, string> form)
	{
		return BuyForPoints(account, "WorldBattleStore", Field(form, "worldbattlestoreid"), "worldmappoints", WARPOINTSHORT, "Not enough war points.");
	}

	// A points tab's row on sale (id) for its price (col_4) in the account's points gives col_3 of item col_2 (dataitems).
	JsonObject BuyForPoints(Account account, string table, string id, string points, int shortCode, string shortMessage)
	{
		var row = RowOnSale(table, id, "col_5");
		if (row == null) return Failure(OPERATEDATADISABLE, "This is not on sale.");
		int price = int.Parse(Cell(row, "col_4"));
		if ((int)account.Info[points] < price) return Failure(shortCode, shortMessage);
		JsonArray items = GiveItems(account, int.Parse(Cell(row, "col_2")), int.Parse(Cell(row, "col_3")));
		if (items == null) return Failure(ITEMSPACESHORT, "The bag is full.");
		Pay(account.Info, points, price);
		JsonObject reply = Success();
		reply["dataitems"] = items;
		return reply;
	}

	/// <summary>RecruitComplexMercenary for the rent tab: a mercenary_rent_store row on sale (rentmercstoreid) for its
	/// price (col_4) in gold: the mercenary of col_3 joins (datarecruits), the gold is paid (datauser). Refused when not
	/// on sale, gold short, or no free mercenary slot.</summary>
	[Endpoint("mercenaryrentstore_")]
	JsonObject RentMercenary(Account account, Dictionary<string, string> form)
	{
		var row = RowOnSale("mercenary_rent_store", Field(form, "rentmercstoreid"), "col_6");
		var mercenaryRows = row == null ? null : m_Accounts.Data.Rows("mercenary", "col_1", Cell(row, "col_3"));
		if (mercenaryRows == null || mercenaryRows.Count == 0) return Failure(OPERATEDATADISABLE, "This is not on sale.");
		int price = int.Parse(Cell(row, "col_4"));
		if ((int)account.User["gold"] < price) return Failure(POINTSHORT, "Not enough gold.");
		if (OwnMercenaries(account) >= MERCENARYSLOTS) return Failure(MERCENARIESSPACESHORT, "No free mercenary slot.");
		Pay(account.User, "gold", price);
		JsonObject reply = Success();
		reply["datarecruits"] = new JsonArray(Join(account, mercenaryRows[0]));
		reply["datauser"] = new JsonObject { ["gold"] = account.User["gold"].DeepClone() };
		reply["datanewrequests"] = new JsonArray();
		return reply;
	}

	/// <summary>StorePurcahseResponse: a convenience-store row (itemstoreid) bought with gold; a town
	/// resource row adds its param1 (col_8) to the town, an adventure pass one outing today, up to param1 a day
	/// (datagamerecords). Gold short or a row not on sale is refused.</summary>
	[Endpoint("itemstorebuy_")]
	JsonObject StoreBuy(Account account, Dictionary<string, string> form)
	{
		string id = Field(form, "itemstoreid");
		if (m_Accounts.Data.Cell("store", "col_1", id, "col_7") == "AdventureCountAdd") return AdventurePass(account, id);
		int price, amount, resource = Array.IndexOf(TOWNGETCODES, m_Accounts.Data.Cell("store", "col_1", id, "col_7") ?? "");
		if (m_Accounts.Data.Cell("store", "col_1", id, "col_14") != "1" || resource < 0
			|| !int.TryParse(m_Accounts.Data.Cell("store", "col_1", id, "col_10"), out price) || !int.TryParse(m_Accounts.Data.Cell("store", "col_1", id, "col_8"), out amount))
			return Failure(OPERATEDATADISABLE, "This is not on sale.");
		if ((int)account.User["gold"] < price) return Failure(POINTSHORT, "Not enough gold.");

		account.User["gold"] = (int)account.User["gold"] - price;
		string key = RESOURCENAMES[resource] + "Current";
		account.Town[key] = Math.Min((int)account.Town["maxResource"], (int)account.Town[key] + amount);
		JsonObject reply = Success();
		reply["datauser"] = new JsonObject { ["gold"] = account.User["gold"].DeepClone() };
		reply["datatown"] = new JsonObject { [key] = account.Town[key].DeepClone() };
		return reply;
	}

	JsonObject AdventurePass(Account account, string id)
	{
		int price, most;
		AdventureRecords(account).ToList();
		if (m_Accounts.Data.Cell("store", "col_1", id, "col_14") != "1" || !int.TryParse(m_Accounts.Data.Cell("store", "col_1", id, "col_10"), out price)
			|| !int.TryParse(m_Accounts.Data.Cell("store", "col_1", id, "col_8"), out most) || most > 0 && account.AdventuresBought >= most)
			return Failure(OPERATEDATADISABLE, "This is not on sale.");
		if ((int)account.User["gold"] < price) return Failure(POINTSHORT, "Not enough gold.");
		account.User["gold"] = (int)account.User["gold"] - price;
		account.AdventuresBought++;
		JsonObject reply = Success();
		reply["datauser"] = new JsonObject { ["gold"] = account.User["gold"].DeepClone() };
		reply["datagamerecords"] = new JsonArray(AdventureRecords(account).ToArray());
		return reply;
	}
	#endregion

	#region Recruit
	// PurchaseableResponse.storeOpened bit of the tavern (RecruitBar), and the currencies it recruits with (CurrencyType.Gold).
	const int BAROPEN = 8, RECRUITCURRENCY = 4, RECRUITPRICE = 100;

	/// <summary>PurchaseableResponse for the tavern: open, with its recruit tabs (datarecruitable buttontype).</summary>
	[Endpoint("mercenariesrecruitable_")]
	JsonObject Recruitable(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["storeopened"] = BAROPEN;
		reply["datarecruitable"] = new JsonArray(new JsonObject { ["buttontype"] = RECRUITCURRENCY, ["once"] = RECRUITPRICE });
		return reply;
	}

	static readonly Random s_Recruits = new Random();

	/// <summary>RecruitComplexAbleMercenary: the mercenaries a recruit for that currency may draw (every mercenary row
	/// but the rent store's, col_35 1).</summary>
	[Endpoint("merccomplexrecruitable_")]
	JsonObject RecruitPool(Account account, Dictionary<string, string> form)
	{
		var pool = new JsonArray();
		if (Field(form, "currencytype") == RECRUITCURRENCY.ToString())
			foreach (Dictionary<string, string> row in m_Accounts.Data.Rows("mercenary")) if (Cell(row, "col_35") != "1") pool.Add(row["col_1"]);
		JsonObject reply = Success();
		reply["recruitablemercs"] = pool;
		return reply;
	}

	/// <summary>RecruitComplexMercenary: one recruit (recruittype 1) for gold: a mercenary drawn from the
	/// mercenary rows (not the rented ones) joins with the skills its row gives (datarecruits), or with the list full goes to the post box
	/// (datarecruitposts, GETTYPE.mercenaries_goldrecruit); the gold is paid (datauser).
	/// Refused for other currencies or kinds, short gold, or a full list with a full post box.</summary>
	[Endpoint("merccomplexrecruit_")]
	JsonObject Recruit(Account account, Dictionary<string, string> form)
	{
		if (Field(form, "currencytype") != RECRUITCURRENCY.ToString() || Field(form, "recruittype") != "1")
			return Failure(OPERATEDATADISABLE, "Only one recruit for gold is served.");
		if ((int)account.User["gold"] < RECRUITPRICE) return Failure(POINTSHORT, "Not enough gold.");
		if (OwnMercenaries(account) >= MERCENARYSLOTS && PostCount(account, 0) >= POSTBOX) return Failure(MERCENARIESSPACESHORT, "No free mercenary slot.");
		var rows = m_Accounts.Data.Rows("mercenary").Where(r => Cell(r, "col_35") != "1").ToList();
		if (rows.Count == 0) return Failure(OPERATEDATADISABLE, "No mercenary to recruit.");

		account.User["gold"] = (int)account.User["gold"] - RECRUITPRICE;
		JsonObject reply = Success();
		var row = rows[s_Recruits.Next(rows.Count)];
		if (OwnMercenaries(account) < MERCENARYSLOTS) reply["datarecruits"] = new JsonArray(Join(account, row));
		else
		{
			var post = new JsonObject { ["postid"] = ++account.LastPostId, ["posttype"] = 0, ["gettype"] = POSTGOLDRECRUIT, ["datanumber"] = int.Parse(row["col_1"]), ["count"] = 1, ["description"] = "", ["lastupdate"] = Accounts.Now };
			Posts(account).Add(post);
			reply["datarecruitposts"] = new JsonArray(post.DeepClone());
		}
		reply["datauser"] = new JsonObject { ["gold"] = account.User["gold"].DeepClone() };
		return reply;
	}

	// The mercenaries that fill the list's slots, as the client counts them (n/10): a rented one (its row's col_35 1) stands beside them.
	int OwnMercenaries(Account account) =>
		account.Mercenaries.Count(m => m_Accounts.Data.Rows("mercenary", "col_1", m["did"].ToString()).All(r => Cell(r, "col_35") != "1"));

	// The mercenary of a mercenary row joins with the skills its row gives: a RecruitUnit (datamercenary, datamercskills).
	static JsonObject Join(Account account, Dictionary<string, string> row)
	{
		int id = 1, skillId = 1;
		foreach (JsonNode each in account.Mercenaries) id = Math.Max(id, (int)each["id"] + 1);
		foreach (JsonNode each in account.Skills) skillId = Math.Max(skillId, (int)each["msid"] + 1);
		string[] units = Cell(row, "col_22").Split(',', StringSplitOptions.RemoveEmptyEntries);
		int leader;
		int.TryParse(Cell(row, "col_16"), out leader);
		var mercenary = new JsonObject
		{
			["id"] = id, ["did"] = int.Parse(row["col_1"]), ["level"] = 1, ["exp"] = 0, ["hp"] = 100, ["unitnumber"] = units.Length > 0 ? int.Parse(units[0]) : 0,
			["military"] = leader, ["atkpoints"] = 0, ["defpoints"] = 0, ["nice"] = 0,
			["lock"] = false, ["systemlock"] = false, ["isdefault"] = false, ["createtime"] = Accounts.Now,
		};
		var skills = new JsonArray();
		string[] skillRows = Cell(row, "col_25").Split(',', StringSplitOptions.RemoveEmptyEntries), ranks = Cell(row, "col_26").Split(',', StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < skillRows.Length; i++)
			skills.Add(new JsonObject { ["msid"] = skillId + i, ["mid"] = id, ["skilldatanum"] = int.Parse(skillRows[i]), ["skillrank"] = i < ranks.Length ? int.Parse(ranks[i]) : 1 });
		account.Mercenaries.Add(mercenary.DeepClone());
		foreach (JsonNode each in skills) account.Skills.Add(each.DeepClone());
		return new JsonObject { ["datamercenary"] = mercenary, ["datamercskills"] = skills };
	}

	static string Cell(Dictionary<string, string> row, string column) { string value; return row.TryGetValue(column, out value) && value != null ? value : ""; }
	#endregion

	#region Real-money purchases
	// The products sold for money (IabHalperUnit): id, store product id (numeral), name, kind, price in
	// money, crystals and VIP points it brings.
	static readonly object[][] PRODUCTS = { new object[] { 1, "crystals_100", "100 crystals", "inapp", 120, 100, 10 } };
	// Orders settled (purchase orderId), over all accounts: a receipt counts once.
	readonly HashSet<string> m_SettledOrders = new HashSet<string>();

	/// <summary>IabHalperParams: the products sold for money (dataiabitems); the real-money store lists them and
	/// the login settles the purchases waiting in billing against them.</summary>
	static JsonObject Purchases()
	{
		var list = new JsonArray();
		foreach (object[] each in PRODUCTS)
			list.Add(new JsonObject
			{
				["id"] = (int)each[0], ["numeral"] = (string)each[1], ["name"] = (string)each[2], ["soldtype"] = (string)each[3],
				["price"] = (int)each[4], ["firsteffect"] = 0, ["foldername"] = "Store", ["iconname"] = (string)each[1],
			});
		JsonObject reply = Success();
		reply["dataiabitems"] = list;
		return reply;
	}

	/// <summary>IabHalperResponse: a purchase billing made (encodejson, signed by encodesignature; each URL-escaped
	/// by the client) is settled: its product's crystals and VIP points (datauser), process true and the product
	/// (numeral), so the client consumes it. An order settled before is answered alike without a second payout;
	/// a receipt whose signature does not hold, or an unknown product, is refused.</summary>
	[Endpoint("itemiabpurchase_Android")]
	JsonObject SettlePurchase(Account account, Dictionary<string, string> form)
	{
		string receipt = WebUtility.UrlDecode(Field(form, "encodejson") ?? ""), signature = WebUtility.UrlDecode(Field(form, "encodesignature") ?? "");
		if (receipt.Length == 0 || signature != Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(receipt))))
			return Failure(OPERATEDATAERROR, "The receipt does not hold.");
		JsonObject purchase;
		try { purchase = JsonNode.Parse(receipt) as JsonObject; } catch (System.Text.Json.JsonException) { purchase = null; }
		string order = purchase?["orderId"]?.ToString(), sku = purchase?["productId"]?.ToString();
		object[] product = Array.Find(PRODUCTS, x => (string)x[1] == sku);
		if (order == null || product == null) return Failure(OPERATEDATAERROR, "No such product.");
		if (m_SettledOrders.Add(order))
		{
			account.User["crystal"] = (int)account.User["crystal"] + (int)product[5];
			account.Info["vippoints"] = (int)account.Info["vippoints"] + (int)product[6];
			account.PaidLog.Add(new JsonObject { ["time"] = Accounts.Now, ["addpoints"] = (int)product[5], ["costcashs"] = (int)product[4] });
		}
		JsonObject reply = Success();
		reply["process"] = true;
		reply["numeral"] = sku;
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		return reply;
	}

	/// <summary>IabPruchasedLogResponse: the account's settled purchases (IabPurchasedUnit: time, crystals added, money paid).</summary>
	[Endpoint("itemiabpurchaselog_Android")]
	JsonObject PaidLog(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["dataiablog"] = account.PaidLog.DeepClone();
		reply["dataiabmonthlog"] = new JsonArray();
		return reply;
	}

	/// <summary>ItemPruchasedLogResponse: the items bought with paid crystals; none, as no payment goes through.</summary>
	[Endpoint("itemiabpurchaseitemlog")]
	JsonObject PaidItemLog(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["dataitemlog"] = new JsonArray();
		return reply;
	}
	#endregion

	#region Treasure, serial and event codes
	// The codes this server issues at its start, told in the news (CodeNews): a treasure code (VirtualTreasureWnd's
	// item code, once per player) and a serial code (once in all); what each gives; the event's gift, once per player.
	readonly string m_TreasureCode = NewCode("T"), m_SerialCode = NewCode("S");
	readonly HashSet<string> m_SerialsUsed = new HashSet<string>();
	const int TREASUREITEM = 1005, SERIALITEM = 1001, SERIALCOUNT = 2, EVENTITEM = 1003;

	static string NewCode(string kind) { return kind + s_Recruits.Next(100000, 1000000); }

	/// <summary>The news that tells the codes (AnnounceUnit).</summary>
	JsonObject CodeNews()
	{
		return new JsonObject
		{
			["title"] = "Treasure code " + m_TreasureCode + ", serial code " + m_SerialCode, ["content"] = "Announce:codes", ["url"] = "",
			["endtime"] = Accounts.Now + 30 * 86400, ["type"] = 0,
		};
	}

	/// <summary>The treasure code (inputcode) gives its item into the bag once per player (dataitems, datauser).
	/// Refused with the client's messages: an unknown code (74), a code this player used (73), a full bag (5).</summary>
	[Endpoint("getvirtualitembycode_")]
	JsonObject TreasureCode(Account account, Dictionary<string, string> form)
	{
		string code = (Field(form, "inputcode") ?? "").Trim().ToUpperInvariant();
		if (code != m_TreasureCode) return Failure(CODEINVALID, "No such code.");
		if (!account.CodesUsed.Add(code)) return Failure(CODEUSED, "This code was used.");
		JsonArray items = GiveItems(account, TREASUREITEM, 1);
		if (items == null) { account.CodesUsed.Remove(code); return Failure(ITEMSPACESHORT, "The bag is full."); }
		JsonObject reply = Success();
		reply["dataitems"] = items;
		reply["datauser"] = new JsonObject();
		return reply;
	}

	/// <summary>SerialCodeResponseParams: a serial code (serialcode) the server issued and nobody used gives its gift
	/// into the post box (dataposts); isvalid false for an unknown code, isunused false for a used one (the client's
	/// messages 13025, 13024); inputserial once this player redeemed one (one serial per player).</summary>
	[Endpoint("serialcodeinput_")]
	JsonObject SerialCode(Account account, Dictionary<string, string> form)
	{
		string code = (Field(form, "serialcode") ?? "").Trim().ToUpperInvariant();
		bool valid = code == m_SerialCode, unused = valid && !account.SerialEntered && m_SerialsUsed.Add(code);
		JsonObject reply = Success();
		if (unused)
		{
			account.SerialEntered = true;
			Posts(account).Add(new JsonObject
			{
				["postid"] = ++account.LastPostId, ["posttype"] = 0, ["gettype"] = POSTITEM, ["datanumber"] = SERIALITEM,
				["count"] = SERIALCOUNT, ["description"] = "Serial code gift", ["lastupdate"] = Accounts.Now,
			});
			reply["dataposts"] = PostBox(account);
			reply["postupdatetime"] = Accounts.Now;
		}
		reply["isvalid"] = valid;
		reply["isunused"] = unused;
		reply["inputserial"] = account.SerialEntered;
		return reply;
	}

	/// <summary>ComplexPointResponseWithItemParams: the event's gift into the post box (dataposts), once per player;
	/// again refused as used (73); a full post box refused with NotEnoughPostGetEventVItem (77).</summary>
	[Endpoint("geteventvirtualitem_")]
	JsonObject EventGift(Account account, Dictionary<string, string> form)
	{
		if (account.EventGiftTaken) return Failure(CODEUSED, "The event's gift was taken.");
		if (PostCount(account, 0) >= POSTBOX) return Failure(EVENTPOSTFULL, "The post box is full.");
		account.EventGiftTaken = true;
		Posts(account).Add(new JsonObject
		{
			["postid"] = ++account.LastPostId, ["posttype"] = 0, ["gettype"] = POSTITEM, ["datanumber"] = EVENTITEM,
			["count"] = 1, ["description"] = "Event gift", ["lastupdate"] = Accounts.Now,
		});
		JsonObject reply = Success();
		reply["dataposts"] = PostBox(account);
		reply["postupdatetime"] = Accounts.Now;
		return reply;
	}
	#endregion

	#region Post box
	// PostUnit.gettype GETTYPE.item and mercenaries_goldrecruit, PostParams box size; the welcome gift every new player finds in the box.
	const int POSTITEM = 2, POSTGOLDRECRUIT = 10, WELCOMEITEM = 1002, WELCOMECOUNT = 3;

	static JsonArray Posts(Account account)
	{
		if (account.Posts == null)
			account.Posts = new JsonArray(new JsonObject
			{
				["postid"] = ++account.LastPostId, ["posttype"] = 0, ["gettype"] = POSTITEM, ["datanumber"] = WELCOMEITEM,
				["count"] = WELCOMECOUNT, ["description"] = "Welcome gift", ["lastupdate"] = Accounts.Now,
			});
		return account.Posts;
	}

	static int PostCount(Account account, int postType)
	{
		int n = 0;
		foreach (JsonNode each in Posts(account)) if ((int)each["posttype"] == postType) n++;
		return n;
	}

	/// <summary>PostsSetParams: the box (dataposts) with its counts and sizes.</summary>
	[Endpoint("postdataget_")]
	JsonObject PostData(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["dataposts"] = PostBox(account);
		reply["postupdatetime"] = Accounts.Now;
		return reply;
	}

	// PostParams: the box with its counts and sizes.
	static JsonObject PostBox(Account account)
	{
		return new JsonObject
		{
			["posts"] = Posts(account).DeepClone(), ["normalcount"] = PostCount(account, 0), ["specialcount"] = PostCount(account, 1),
			["maxnormal"] = POSTBOX, ["warningnormal"] = POSTBOX - 10, ["maxspecial"] = POSTBOX, ["warningspecial"] = POSTBOX - 10,
		};
	}

	JsonObject PostById(Account account, Dictionary<string, string> form)
	{
		foreach (JsonNode each in Posts(account))
			if (each["postid"].ToString() == Field(form, "postid")) return (JsonObject)each;
		return null;
	}

	// An item post into the bag when a slot is free (a stack of its kind counts as one slot).
	bool Claim(Account account, JsonObject post)
	{
		if ((int)post["gettype"] != POSTITEM || account.Items.Count >= BAGSLOTS) return false;
		for (int i = 0; i < (int)post["count"]; i++) m_Accounts.AddItem(account, (int)post["datanumber"]);
		Posts(account).Remove(post);
		return true;
	}

	/// <summary>ReceiverPostObject: the post claimed (datadelpost) and the whole bag (dataitems), or itemspaceenough false;
	/// a recruit's post joins the list when a slot is free (datarecruit, mercspaceenough).</summary>
	[Endpoint("postobjectgetone_")]
	JsonObject ClaimPost(Account account, Dictionary<string, string> form)
	{
		JsonObject post = PostById(account, form);
		if (post == null) return Failure(OPERATEDATAERROR, "No such post.");
		JsonObject reply = Success();
		bool mercenary = (int)post["gettype"] == POSTGOLDRECRUIT && OwnMercenaries(account) < MERCENARYSLOTS;
		if (mercenary)
		{
			reply["datarecruit"] = Join(account, m_Accounts.Data.Rows("mercenary", "col_1", post["datanumber"].ToString())[0]);
			Posts(account).Remove(post);
		}
		reply["itemspaceenough"] = !mercenary && Claim(account, post);
		reply["mercspaceenough"] = mercenary;
		reply["dataitems"] = account.Items.DeepClone();
		reply["datadelpost"] = post.DeepClone();
		return reply;
	}

	/// <summary>ReceiverAllPostObject: every post of the box (posttype) that fits is claimed (datadelposts), and the whole bag.</summary>
	[Endpoint("postobjectgetall_")]
	JsonObject ClaimAllPosts(Account account, Dictionary<string, string> form)
	{
		var claimed = new JsonArray();
		foreach (JsonNode each in new List<JsonNode>(Posts(account)))
			if (each["posttype"].ToString() == Field(form, "posttype") && Claim(account, (JsonObject)each)) claimed.Add(each.DeepClone());
		JsonObject reply = Success();
		reply["dataitems"] = account.Items.DeepClone();
		reply["datadelposts"] = claimed;
		return reply;
	}

	/// <summary>Throws a post away: ReceiverPostObject.datadelpost.</summary>
	[Endpoint("postdatadel_")]
	JsonObject DeletePost(Account account, Dictionary<string, string> form)
	{
		JsonObject post = PostById(account, form);
		if (post == null) return Failure(OPERATEDATAERROR, "No such post.");
		Posts(account).Remove(post);
		JsonObject reply = Success();
		reply["datadelpost"] = post.DeepClone();
		return reply;
	}
	#endregion
}
