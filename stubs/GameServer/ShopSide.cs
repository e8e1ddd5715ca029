// Stands in for the game server's shop side: the bag (itemuse_, itemdel_), the convenience store
// (storepruchaseable_, itemstorebuy_), the tavern (mercenariesrecruitable_, merccomplexrecruit_), the
// real-money store's logs (itemiabpurchaselog_Android, itemiabpurchaseitemlog: billing never pays, so
// they stay empty) and the post box (postdataget_, postobjectgetone_, postobjectgetall_, postdatadel_),
// from the request and the account's items, gold, mercenaries, posts and slot records.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonArray SlotRecords;  // the bag's and the mercenaries' slot counts (GameRecordUnit)
	public JsonArray Posts;        // the post box (PostUnit), a welcome gift in it at first
	public int LastPostId;
}

internal sealed partial class GameSide
{
	// GAMERECORDTYPEPARAMS.packageslot and mercenariesslot, and the slots a player starts with.
	const int PACKAGESLOT = 1, MERCENARIESSLOT = 4, BAGSLOTS = 50, MERCENARYSLOTS = 10;
	// _ITEMDATA_.ITEMTYPE.RESOURCES: adds V1 (col_13) of the resource its use target (col_12) names.
	const string RESOURCEITEM = "3";
	// ServerResultCode: gold short (kFailureCode_PointShort), no free mercenary slot (kFailureCode_MercenariesSpaceShort).
	const int POINTSHORT = 2, MERCENARIESSPACESHORT = 6;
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
	// StoreType flags of the stores this server runs (storeopened): the convenience store (gold).
	const int STOREOPENED = 4;
	// _STOREDATA_.EffectCode of the store rows this server sells: TownFoodGet..TownMaterialGet.
	static readonly string[] TOWNGETCODES = { "TownFoodGet", "TownWaterGet", "TownWoodGet", "TownMaterialGet" };

	/// <summary>PurchaseableResponse: the stores open, no discounts or server-listed goods; the town's rates.</summary>
	[Endpoint("storepruchaseable_")]
	JsonObject StoreOpen(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["storeopened"] = STOREOPENED;
		foreach (string empty in new[] { "datadiscounts", "datarecruitable", "datarentmerc", "dataworldbattlestore", "datagoldstore" })
			reply[empty] = new JsonArray();
		var rates = new JsonObject();
		foreach (string each in RESOURCENAMES) rates[each + "rate"] = Accounts.PRODUCTIONRATE;
		reply["datagameactivityrecord"] = rates;
		return reply;
	}

	/// <summary>StorePurcahseResponse: a convenience-store row (itemstoreid) bought with gold; a town
	/// resource row adds its param1 (col_8) to the town. Gold short or a row not on sale is refused.</summary>
	[Endpoint("itemstorebuy_")]
	JsonObject StoreBuy(Account account, Dictionary<string, string> form)
	{
		string id = Field(form, "itemstoreid");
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

	/// <summary>RecruitComplexAbleMercenary: the mercenaries a recruit for that currency may draw (every mercenary row).</summary>
	[Endpoint("merccomplexrecruitable_")]
	JsonObject RecruitPool(Account account, Dictionary<string, string> form)
	{
		var pool = new JsonArray();
		if (Field(form, "currencytype") == RECRUITCURRENCY.ToString())
			foreach (Dictionary<string, string> row in m_Accounts.Data.Rows("mercenary")) pool.Add(row["col_1"]);
		JsonObject reply = Success();
		reply["recruitablemercs"] = pool;
		return reply;
	}

	/// <summary>RecruitComplexMercenary: one recruit (recruittype 1) for gold: a mercenary drawn from the
	/// mercenary rows joins with the skills its row gives (datarecruits), the gold is paid (datauser).
	/// Refused for other currencies or kinds, short gold, or no free mercenary slot.</summary>
	[Endpoint("merccomplexrecruit_")]
	JsonObject Recruit(Account account, Dictionary<string, string> form)
	{
		if (Field(form, "currencytype") != RECRUITCURRENCY.ToString() || Field(form, "recruittype") != "1")
			return Failure(OPERATEDATADISABLE, "Only one recruit for gold is served.");
		if ((int)account.User["gold"] < RECRUITPRICE) return Failure(POINTSHORT, "Not enough gold.");
		if (account.Mercenaries.Count >= MERCENARYSLOTS) return Failure(MERCENARIESSPACESHORT, "No free mercenary slot.");
		var rows = m_Accounts.Data.Rows("mercenary");
		if (rows.Count == 0) return Failure(OPERATEDATADISABLE, "No mercenary to recruit.");

		Dictionary<string, string> row = rows[s_Recruits.Next(rows.Count)];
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

		account.User["gold"] = (int)account.User["gold"] - RECRUITPRICE;
		account.Mercenaries.Add(mercenary.DeepClone());
		foreach (JsonNode each in skills) account.Skills.Add(each.DeepClone());
		JsonObject reply = Success();
		reply["datarecruits"] = new JsonArray(new JsonObject { ["datamercenary"] = mercenary, ["datamercskills"] = skills });
		reply["datauser"] = new JsonObject { ["gold"] = account.User["gold"].DeepClone() };
		return reply;
	}

	static string Cell(Dictionary<string, string> row, string column) { string value; return row.TryGetValue(column, out value) && value != null ? value : ""; }
	#endregion

	#region Real-money purchase logs
	/// <summary>IabPruchasedLogResponse: the account's paid purchases; billing never pays, so none go through.</summary>
	[Endpoint("itemiabpurchaselog_Android")]
	JsonObject PaidLog(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["dataiablog"] = new JsonArray();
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

	#region Post box
	// PostUnit.gettype GETTYPE.item, PostParams box size; the welcome gift every new player finds in the box.
	const int POSTITEM = 2, WELCOMEITEM = 1002, WELCOMECOUNT = 3;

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
		reply["dataposts"] = new JsonObject
		{
			["posts"] = Posts(account).DeepClone(), ["normalcount"] = PostCount(account, 0), ["specialcount"] = PostCount(account, 1),
			["maxnormal"] = POSTBOX, ["warningnormal"] = POSTBOX - 10, ["maxspecial"] = POSTBOX, ["warningspecial"] = POSTBOX - 10,
		};
		reply["postupdatetime"] = Accounts.Now;
		return reply;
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

	/// <summary>ReceiverPostObject: the post claimed (datadelpost) and the whole bag (dataitems), or itemspaceenough false.</summary>
	[Endpoint("postobjectgetone_")]
	JsonObject ClaimPost(Account account, Dictionary<string, string> form)
	{
		JsonObject post = PostById(account, form);
		if (post == null) return Failure(OPERATEDATAERROR, "No such post.");
		JsonObject reply = Success();
		reply["itemspaceenough"] = Claim(account, post);
		reply["mercspaceenough"] = false;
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
