// Stands in for the game server's town endpoints: building work on a plot (buildingqadd_: build,
// level up, demolish; buildingqchk_ when its time is up; buildingqdone_ to finish it at once for
// crystals; buildingqcancel_ with the costs given back) and the market (marketexchange_), from the
// request (BuildUnit.createParams: tid, buildingtype, buildingtilex, buildingtiley, qaction) and the
// account's town, buildings and records. Costs and times are the building table's rows.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonArray Technologies = new JsonArray();   // TechnologyForBuildUnit records of the research of the military, forge and tent
}

internal sealed partial class GameSide
{
	// ELOPATOWNGRIDACTIVE (qaction) and GAMERECORDTYPEPARAMS.builgingqueuesbasecount.
	const int NOACTIVE = -1, LEVELUP = 0, CREATE = 1, DESTROY = 2, CANCEL = 3, DESTROYED = 4;
	const int QUEUERECORDTYPE = 218, BUILDQUEUES = 1, CASTLE2UNLOCKS = 1 << 11 | 1 << 12 | 1 << 13 | 1 << 14;
	// TECHNOLOGYTYPE 1..3 (Unit, Merc, Occupied): the building type that researches it and its table (col_2 level, col_3 type;
	// Technology_Unit's col_4 the UNITTYPE's name, then each table's name, effect, four costs and time).
	static readonly int[] TECHNOLOGYBUILDINGS = { 0, 8, 12, 11 };
	static readonly string[] TECHNOLOGYTABLES = { null, "Technology_Unit", "Technology_Merc", "Technology_Occupied" };
	static readonly string[] UNITTYPES = { "SABER", "LANCER", "RIDER", "ARCHER", "CASTER" };
	const int TECHNOLOGYUNIT = 1;
	static readonly string[] TOWNRESOURCES = { "food", "water", "wood", "material" };   // RESOURCE 1..4, building row col_7..col_10

	/// <summary>The record of how many buildings may be at work at once (sent with the login's records).</summary>
	static JsonObject QueueRecord(Account account)
	{
		return new JsonObject { ["id"] = 300, ["uid"] = account.User["id"].DeepClone(), ["type"] = QUEUERECORDTYPE, ["param1"] = BUILDQUEUES, ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
	}

	Dictionary<string, string> BuildingRow(int type, int level)
	{
		var rows = m_Accounts.Data.Rows("building", "col_1", (type * 100 + level).ToString());
		return rows.Count > 0 && rows[0]["col_2"] == type.ToString() ? rows[0] : null;
	}

	static int RowInt(Dictionary<string, string> row, string column)
	{
		string text;
		int value;
		return row != null && row.TryGetValue(column, out text) && int.TryParse(text, out value) ? value : 0;
	}

	static JsonObject BuildingOn(Account account, Dictionary<string, string> form)
	{
		foreach (JsonNode each in account.Buildings)
			if (each["tilex"].ToString() == Field(form, "buildingtilex") && each["tiley"].ToString() == Field(form, "buildingtiley")) return (JsonObject)each;
		return null;
	}

	static int NextBuildingId(Account account)
	{
		int id = 0;
		foreach (JsonNode each in account.Buildings) id = Math.Max(id, (int)each["id"]);
		return id + 1;
	}

	static int CastleLevel(Account account)
	{
		foreach (JsonNode each in account.Buildings) if ((int)each["type"] == 1) return (int)each["level"];
		return 0;
	}

	static int AtWork(Account account)
	{
		int count = 0;
		foreach (JsonNode each in account.Buildings) if ((int)each["qaction"] != NOACTIVE) count++;
		return count;
	}

	/// <summary>Takes the row's costs from the town (sign 1) or gives them back (sign -1); false when short.</summary>
	static bool Pay(Account account, Dictionary<string, string> row, int sign)
	{
		for (int i = 0; i < TOWNRESOURCES.Length; i++)
			if (sign > 0 && (int)account.Town[TOWNRESOURCES[i] + "Current"] < RowInt(row, "col_" + (7 + i))) return false;
		for (int i = 0; i < TOWNRESOURCES.Length; i++)
		{
			string key = TOWNRESOURCES[i] + "Current";
			account.Town[key] = Math.Min((int)account.Town["maxResource"], (int)account.Town[key] - sign * RowInt(row, "col_" + (7 + i)));
		}
		return true;
	}

	JsonObject TownReply(Account account)
	{
		JsonObject reply = Success();
		var town = m_Accounts.TownResources(account);
		foreach (string key in new[] { "allPeople", "maxPeople", "maxResource" }) town[key] = account.Town[key].DeepClone();
		reply["datatown"] = town;
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		return reply;
	}

	/// <summary>BuildRequestResponse: builds (qaction 1) on an empty plot, levels up (0) or demolishes (2) a standing building.</summary>
	[Endpoint("buildingqadd_")]
	JsonObject BuildingAdd(Account account, Dictionary<string, string> form)
	{
		int type, action;
		if (!Number(form, "buildingtype", 1, 99, out type) || !Number(form, "qaction", LEVELUP, DESTROY, out action)) return Failure(OPERATEDATAERROR, "Bad building request.");
		m_Accounts.Produce(account, Accounts.Now);
		JsonObject building = BuildingOn(account, form);
		if (action == CREATE ? building != null : building == null || (int)building["qaction"] != NOACTIVE || (int)building["type"] != type)
			return Failure(OPERATEDATADISABLE, "The plot is not ready for that.");
		int level = building == null ? 0 : (int)building["level"];
		var row = action == DESTROY ? BuildingRow(type, level) : BuildingRow(type, level + 1);
		if (row == null || (action == DESTROY && type == 1)) return Failure(OPERATEDATADISABLE, "No such building work.");
		if (action != DESTROY && type != 1 && level + 1 > CastleLevel(account)) return Failure(OPERATEDATADISABLE, "Raise the castle's level first.");
		if (AtWork(account) >= BUILDQUEUES) return Failure(OPERATEDATADISABLE, "Every builder is at work.");
		if (action != DESTROY && !Pay(account, row, 1)) return Failure(OPERATEDATADISABLE, "Not enough resources.");
		if (building == null)
		{
			building = new JsonObject
			{
				["id"] = NextBuildingId(account), ["tid"] = account.Town["id"].DeepClone(), ["type"] = type, ["level"] = 0,
				["tilex"] = int.Parse(Field(form, "buildingtilex")), ["tiley"] = int.Parse(Field(form, "buildingtiley")), ["fromaction"] = NOACTIVE,
			};
			account.Buildings.Add(building);
		}
		long now = Accounts.Now;
		building["qaction"] = action;
		building["qlevel"] = action == DESTROY ? level : level + 1;
		building["qstarttime"] = now;
		building["qtime"] = now + RowInt(row, "col_11");
		JsonObject reply = TownReply(account);
		reply["databuild"] = building.DeepClone();
		return reply;
	}

	/// <summary>Ends the building's work: the new level (and its people and output), or the plot cleared.</summary>
	void FinishWork(Account account, JsonObject building)
	{
		int type = (int)building["type"], level = (int)building["level"], action = (int)building["qaction"];
		int next = action == DESTROY ? 0 : (int)building["qlevel"];
		var before = BuildingRow(type, level);
		var after = BuildingRow(type, next);
		account.Town["allPeople"] = Math.Max(0, (int)account.Town["allPeople"] + RowInt(after, "col_12") - RowInt(before, "col_12"));
		if (type >= 2 && type <= 5)
		{
			string key = TOWNRESOURCES[type - 2] + "Output";
			account.Town[key] = (int)account.Town[key] + RowInt(after, "col_13") - RowInt(before, "col_13");
		}
		// A house raises the town's people limit, a storehouse its resource limit, by its level's value (col_16) while it stands.
		if (type == 6 || type == 7)
		{
			string key = type == 6 ? "maxPeople" : "maxResource";
			account.Town[key] = (int)account.Town[key] + RowInt(after, "col_16") - RowInt(before, "col_16");
		}
		// The castle's second level opens the military, the market, the tent and the forge (their BuildTypeControll bits).
		if (type == 1 && next >= 2) account.Record["buildingPanel"] = (int)account.Record["buildingPanel"] | CASTLE2UNLOCKS;
		building["fromaction"] = action;
		building["level"] = next;
		building["qtime"] = Math.Min((long)building["qtime"], Accounts.Now);
		building["qaction"] = action == DESTROY ? DESTROYED : NOACTIVE;
		if (action == DESTROY) account.Buildings.Remove(building);
	}

	JsonObject WorkReply(Account account, JsonObject building)
	{
		JsonObject reply = TownReply(account);
		reply["databuilds"] = new JsonArray(building.DeepClone());
		// The build types the record opens (a castle's second level opens more), read as the login's record.
		reply["datagamerecord"] = new JsonObject { ["buildingPanel"] = account.Record["buildingPanel"].DeepClone() };
		return reply;
	}

	/// <summary>BuildServiceResponse: the building whose time is up, finished.</summary>
	[Endpoint("buildingqchk_")]
	JsonObject BuildingCheck(Account account, Dictionary<string, string> form)
	{
		JsonObject building = BuildingOn(account, form);
		if (building == null) return Failure(OPERATEDATADISABLE, "No building there.");
		if ((int)building["qaction"] != NOACTIVE && (long)building["qtime"] <= Accounts.Now) FinishWork(account, building);
		return WorkReply(account, building);
	}

	/// <summary>BuildServiceResponse: the building's work finished now, for the speed-up price in crystals.</summary>
	[Endpoint("buildingqdone_")]
	JsonObject BuildingDone(Account account, Dictionary<string, string> form)
	{
		JsonObject building = BuildingOn(account, form);
		if (building == null || (int)building["qaction"] == NOACTIVE) return Failure(OPERATEDATADISABLE, "Nothing is being built there.");
		int price = CONVENIENCEPRICES[0][1];
		if ((int)account.User["crystal"] < price) return Failure(CRYSTALSHORT, "Not enough crystals.");
		account.User["crystal"] = (int)account.User["crystal"] - price;
		FinishWork(account, building);
		return WorkReply(account, building);
	}

	/// <summary>BuildRequestResponse: the work stopped and its costs given back; a building never finished leaves the plot.</summary>
	[Endpoint("buildingqcancel_")]
	JsonObject BuildingCancel(Account account, Dictionary<string, string> form)
	{
		JsonObject building = BuildingOn(account, form);
		if (building == null || (int)building["qaction"] == NOACTIVE) return Failure(OPERATEDATADISABLE, "Nothing is being built there.");
		int action = (int)building["qaction"];
		if (action != DESTROY) Pay(account, BuildingRow((int)building["type"], (int)building["qlevel"]), -1);
		// fromaction names the work that ended (BuildingUnit plays its end once): a cancelled build's plot is
		// cleared as a failed entry (CANCEL), keeping the queued level the plot is drawn with (BuildUnit.buildingDataWithQAction);
		// a cancelled upgrade or demolition ended nothing, the building stands.
		building["fromaction"] = action == CREATE ? CANCEL : NOACTIVE;
		if (action != CREATE) building["qlevel"] = building["level"].DeepClone();
		building["qaction"] = action == CREATE ? DESTROYED : NOACTIVE;
		if (action == CREATE) account.Buildings.Remove(building);
		JsonObject reply = TownReply(account);
		reply["databuild"] = building.DeepClone();
		return reply;
	}

	// ServerResultCode.kFailureCode_ItemNotPurchaseAble: the refusal BaseFlow shows for a trade not made (its string 257 with the code).
	const int NOTEXCHANGED = 13;

	/// <summary>MarketExchangeResponseParams: exchangevalue of one resource (exchangetype 1..4) for another
	/// at the market's rate (its row's col_15), no more than the target's storage takes.</summary>
	[Endpoint("marketexchange_")]
	JsonObject MarketExchange(Account account, Dictionary<string, string> form)
	{
		JsonObject market = BuildingOn(account, form);
		int from, to, value;
		if (market == null || (int)market["type"] != 9 || (int)market["level"] < 1) return Failure(NOTEXCHANGED, "No market there.");
		if (!Number(form, "exchangetype", 1, 4, out from) || !Number(form, "exchangetargettype", 1, 4, out to) || from == to || !Number(form, "exchangevalue", 1, int.MaxValue, out value))
			return Failure(NOTEXCHANGED, "Bad exchange.");
		m_Accounts.Produce(account, Accounts.Now);
		string fromKey = TOWNRESOURCES[from - 1] + "Current", toKey = TOWNRESOURCES[to - 1] + "Current";
		double rate = double.Parse(BuildingRow(9, (int)market["level"])["col_15"], System.Globalization.CultureInfo.InvariantCulture);
		int room = (int)account.Town["maxResource"] - (int)account.Town[toKey];
		if (value > (int)account.Town[fromKey] || room <= 0) return Failure(NOTEXCHANGED, "Not enough to exchange.");
		account.Town[fromKey] = (int)account.Town[fromKey] - value;
		account.Town[toKey] = (int)account.Town[toKey] + Math.Min(room, (int)Math.Floor(value * rate));
		return TownReply(account);
	}

	/// <summary>TechnologyLevelUpParams: a research (technologytype, type, unittype) of its next level started in its
	/// building, paid from the town; its record (datatechnologyforbuild) keeps the level reached until endtime.</summary>
	[Endpoint("technologyforbuildup_")]
	JsonObject TechnologyUp(Account account, Dictionary<string, string> form)
	{
		int kind, type, unit;
		if (!Number(form, "technologytype", 1, TECHNOLOGYTABLES.Length - 1, out kind) || !Number(form, "type", 1, 99, out type) || !Number(form, "unittype", -1, 99, out unit))
			return Failure(OPERATEDATAERROR, "No such research.");
		bool built = false;
		foreach (JsonNode each in account.Buildings) built |= (int)each["type"] == TECHNOLOGYBUILDINGS[kind] && (int)each["level"] >= 1;
		JsonObject record = Research(account, kind, type, unit);
		long now = Accounts.Now;
		if (!built || record != null && (long)record["endtime"] != 0) return Failure(OPERATEDATADISABLE, "No building for it, or it is researching.");
		int level = record == null ? 1 : (int)record["level"] + 1, cost = kind == TECHNOLOGYUNIT ? 7 : 6;
		Dictionary<string, string> row = null;
		foreach (var each in m_Accounts.Data.Rows(TECHNOLOGYTABLES[kind], "col_3", type.ToString()))
			if (each["col_2"] == level.ToString() && (kind != TECHNOLOGYUNIT || unit >= 0 && unit < UNITTYPES.Length && each["col_4"] == UNITTYPES[unit])) row = each;
		m_Accounts.Produce(account, now);
		if (row == null || !Pay(account, new Dictionary<string, string> { ["col_7"] = row["col_" + cost], ["col_8"] = row["col_" + (cost + 1)], ["col_9"] = row["col_" + (cost + 2)], ["col_10"] = row["col_" + (cost + 3)] }, 1))
			return Failure(OPERATEDATADISABLE, "No such research, or not enough resources.");
		if (record == null) account.Technologies.Add(record = new JsonObject { ["id"] = account.Technologies.Count + 1, ["technologytype"] = kind, ["type"] = type, ["unittype"] = unit, ["level"] = 0 });
		record["endtime"] = now + RowInt(row, "col_" + (cost + 4));
		JsonObject reply = TownReply(account);
		reply["datatechnologyforbuild"] = record.DeepClone();
		return reply;
	}

	/// <summary>result: the research has ended (its level is then reached; endtime 0 = none running).</summary>
	[Endpoint("technologyforbuildchk_")]
	JsonObject TechnologyCheck(Account account, Dictionary<string, string> form)
	{
		int kind, type, unit;
		JsonObject record = Number(form, "technologytype", 1, TECHNOLOGYTABLES.Length - 1, out kind) && Number(form, "type", 1, 99, out type) && Number(form, "unittype", -1, 99, out unit) ? Research(account, kind, type, unit) : null;
		bool ended = record != null && (long)record["endtime"] != 0 && (long)record["endtime"] <= Accounts.Now;
		if (ended)
		{
			record["level"] = (int)record["level"] + 1;
			record["endtime"] = 0L;
		}
		JsonObject reply = Success();
		reply["result"] = ended;
		return reply;
	}

	static JsonObject Research(Account account, int kind, int type, int unit)
	{
		foreach (JsonNode each in account.Technologies)
			if ((int)each["technologytype"] == kind && (int)each["type"] == type && (int)each["unittype"] == unit) return (JsonObject)each;
		return null;
	}
}
