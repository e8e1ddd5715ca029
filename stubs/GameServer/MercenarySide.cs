// Stands in for the game server's mercenary endpoints (scene MainMercenary: the list, a mercenary's
// details, lock, dismissal and equipment, its skills, conscription and rank-up, adventures and personal
// quests), computed from the request and the account's mercenaries (MercenaryUnit), skills
// (MercenarySkill), activities (MercenaryActivityParams), quests and records. Refusals the client
// guards against itself (busy, short of resources, no outing left, not finished) answer the game's own
// code for them even where BaseFlow shows none; the others answer codes the client shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonArray MercenaryActivities = new JsonArray();   // MercenaryActivityParams: adventures, rank-ups
	public long AdventureDay = -1;                            // the server day of Adventures
	public int Adventures;                                    // outings taken that day
	public int AdventuresBought;                              // outings bought that day (the store's adventure pass)
}

internal sealed partial class GameSide
{
	// The odds (0..1) of a skill level-up by its rank (SkillReinforceUnit: skillrank, odds).
	static readonly double[] SKILLODDS = { 1.0, 0.8, 0.6, 0.4, 0.2 };
	// The odds (0..1) of learning a teacher's skill by its place among the teacher's skills (SkillFusionUnit: odds).
	static readonly double[] FUSIONODDS = { 1.0, 0.8, 0.6 };
	// ServerResultCode: kFailureCode_TargetMercenaryIsDefault.
	const int TARGETMERCENARYISDEFAULT = 65;   // CRYSTALSHORT: ShopSide

	/// <summary>
	/// MercenaryCountCheckResponse on opening the list: needupdate when the client's count
	/// (mercCountClient) differs, with the ids and mercenaries kept; the town's rates
	/// (datagameactivityrecord), discounts (none) and skill level-up and learning odds (datareinforces, dataskillfusion).
	/// </summary>
	[Endpoint("merc_dismiss_check_")]
	JsonObject MercenaryCountCheck(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["needupdate"] = Field(form, "mercCountClient") != account.Mercenaries.Count.ToString();
		reply["mercids"] = new JsonArray(account.Mercenaries.Select(m => (JsonNode)(int)m["id"]).ToArray());
		reply["datamerc"] = account.Mercenaries.DeepClone();
		reply["datagamerecords"] = new JsonArray(account.ResourceRecord.DeepClone());
		var rates = new JsonObject();
		foreach (string each in new[] { "food", "water", "wood", "material" }) rates[each + "rate"] = Accounts.PRODUCTIONRATE;
		reply["datagameactivityrecord"] = rates;
		reply["datadiscounts"] = new JsonArray();
		reply["datareinforces"] = new JsonArray(SKILLODDS.Select((odds, i) => (JsonNode)new JsonObject { ["skillrank"] = i + 1, ["odds"] = odds }).ToArray());
		reply["dataskillfusion"] = new JsonObject { ["odds"] = new JsonArray(FUSIONODDS.Select(odds => (JsonNode)odds).ToArray()) };
		return reply;
	}

	JsonObject MercenaryOf(Account account, Dictionary<string, string> form, string key)
	{
		string id = Field(form, key);
		return (JsonObject)account.Mercenaries.FirstOrDefault(m => m["id"].ToString() == id);
	}

	/// <summary>Locks (merclock 1) or unlocks (0) the mercenary tomercid.</summary>
	[Endpoint("mercchangelock_")]
	JsonObject MercenaryLock(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "tomercid");
		int locked;
		if (mercenary == null || !Number(form, "merclock", 0, 1, out locked)) return Failure(OPERATEDATAERROR, "No such mercenary.");
		mercenary["lock"] = locked == 1;
		return Success();
	}

	// The points each level above the first frees (_MERCENARYDATA_.LEVELADDSKILLPOINTS); ServerResultCode
	// kFailureCode_ItemUseMercenaryNoPointReset, which the client shows (string 6035).
	const int LEVELPOINTS = 3, NOPOINTS = 125;

	/// <summary>
	/// PointWND's confirm: the points atkpoints and defpoints added to the mercenary mercid's attack and defence
	/// points, refused when they are more than its free points (MercenaryUnit.uLeftPoints).
	/// </summary>
	[Endpoint("mercpointadd_")]
	JsonObject MercenaryPointAdd(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "mercid");
		int attack, defence;
		if (mercenary == null || !Number(form, "atkpoints", 0, int.MaxValue, out attack) || !Number(form, "defpoints", 0, int.MaxValue, out defence))
			return Failure(OPERATEDATAERROR, "No such mercenary or points.");
		long free = ((int)mercenary["level"] - 1) * LEVELPOINTS - (int)mercenary["atkpoints"] - (int)mercenary["defpoints"];
		if ((long)attack + defence > free) return Failure(NOPOINTS, "The mercenary has not so many points.");
		mercenary["atkpoints"] = (int)mercenary["atkpoints"] + attack;
		mercenary["defpoints"] = (int)mercenary["defpoints"] + defence;
		return Success();
	}

	/// <summary>
	/// MercenaryDismissResponse: dismisses the mercenary dismissmercid with its skills, unless it is
	/// locked or the first one (kFailureCode_TargetMercenaryIsDefault, which the client shows); answers the mercenary gone (datamercenary) and the user (datauser).
	/// </summary>
	[Endpoint("mercdismiss_")]
	JsonObject MercenaryDismiss(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "dismissmercid");
		if (mercenary != null && (bool)mercenary["isdefault"]) return Failure(TARGETMERCENARYISDEFAULT, "The first mercenary cannot be dismissed.");
		if (mercenary == null || (bool)mercenary["lock"]) return Failure(OPERATEDATADISABLE, "This mercenary cannot be dismissed.");
		account.Mercenaries.Remove(mercenary);
		foreach (JsonNode skill in account.Skills.Where(s => (int)s["mid"] == (int)mercenary["id"]).ToList()) account.Skills.Remove(skill);
		JsonObject reply = Success();
		reply["datamercenary"] = mercenary;
		reply["datauser"] = account.User.DeepClone();
		return reply;
	}

	#region Equipment (itemuse_ of an equipment item)
	// _ITEMDATA_.ITEMTYPE.EQUIP; a mercenary wears one item (MercenaryUnit equipitem: the item's id).
	const string EQUIPITEM = "1";

	/// <summary>
	/// ItemUsedResponse for an equipment item (itemid) and the mercenary mercid: put on when that
	/// mercenary does not wear it (taken off whoever wore it), else taken off; the changed
	/// mercenaries in datamercenaries.
	/// </summary>
	JsonObject Equip(Account account, JsonObject item, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "mercid");
		if (mercenary == null) return Failure(OPERATEDATAERROR, "No such mercenary.");
		int itemId = (int)item["id"];
		bool wears = mercenary["equipitem"] != null && (int)mercenary["equipitem"] == itemId;
		var changed = new JsonArray();
		foreach (JsonNode each in account.Mercenaries)
			if (each["equipitem"] != null && (int)each["equipitem"] == itemId || each == mercenary)
			{
				each["equipitem"] = each == mercenary && !wears ? itemId : 0;
				changed.Add(each.DeepClone());
			}
		JsonObject reply = Success();
		reply["datamercenaries"] = changed;
		return reply;
	}
	#endregion

	#region Skills (Combination: SelectAddSkill, SelectUpLvSkill; MercenarySkillButton)
	// ServerResultCode: the target has three skills, the skill is at its top rank, no such skill.
	const int SKILLSMAX = 28, SKILLLEVELMAX = 29, SKILLNOTEXIST = 30;
	const int MAXSKILLS = 3, MAXSKILLRANK = 10, DELETESKILLPRICE = 6;   // ConvenienceType.DeleteSkillJudge
	static readonly System.Random s_Odds = new System.Random();

	static double SkillOdds(int rank) { return SKILLODDS[System.Math.Clamp(rank, 1, SKILLODDS.Length) - 1]; }

	IEnumerable<JsonNode> SkillsOf(Account account, int mercenaryId) { return account.Skills.Where(s => (int)s["mid"] == mercenaryId); }

	// The mercenary frommercid, spent by a compound: it goes with its skills.
	static void Spend(Account account, JsonObject mercenary)
	{
		account.Mercenaries.Remove(mercenary);
		foreach (JsonNode skill in account.Skills.Where(s => (int)s["mid"] == (int)mercenary["id"]).ToList()) account.Skills.Remove(skill);
	}

	// The target (tomercid) and the teacher (frommercid, neither the target nor the first mercenary), or null.
	bool CompoundPair(Account account, Dictionary<string, string> form, out JsonObject to, out JsonObject from)
	{
		to = MercenaryOf(account, form, "tomercid");
		from = MercenaryOf(account, form, "frommercid");
		return to != null && from != null && to != from && !(bool)from["isdefault"] && !(bool)from["lock"];
	}

	/// <summary>
	/// CompoundSkillResult: the target learns the teacher's skill skilldatanum at rank 1 with the odds
	/// of its place among the teacher's skills (dataskill when learnt); the teacher is spent either way.
	/// </summary>
	[Endpoint("merccompoundskilladd_")]
	JsonObject CompoundSkillAdd(Account account, Dictionary<string, string> form)
	{
		JsonObject to, from;
		if (!CompoundPair(account, form, out to, out from)) return Failure(from != null && (bool)from["isdefault"] ? TARGETMERCENARYISDEFAULT : OPERATEDATAERROR, "No such mercenaries, or the first as teacher.");
		int place = SkillsOf(account, (int)from["id"]).ToList().FindIndex(s => s["skilldatanum"].ToString() == Field(form, "skilldatanum"));
		if (place < 0) return Failure(SKILLNOTEXIST, "The teacher has no such skill.");
		if (SkillsOf(account, (int)to["id"]).Count() >= MAXSKILLS) return Failure(SKILLSMAX, "The mercenary knows three skills.");

		JsonObject reply = Success();
		if (s_Odds.NextDouble() < FUSIONODDS[Math.Min(place, FUSIONODDS.Length - 1)])
		{
			var skill = new JsonObject { ["msid"] = account.Skills.Select(s => (int)s["msid"]).DefaultIfEmpty(0).Max() + 1, ["mid"] = to["id"].DeepClone(), ["skilldatanum"] = int.Parse(Field(form, "skilldatanum")), ["skillrank"] = 1 };
			account.Skills.Add(skill);
			reply["dataskill"] = skill.DeepClone();
		}
		Spend(account, from);
		return reply;
	}

	/// <summary>
	/// CompoundSkillResult: the target's skill msid goes up a rank with the odds of its rank
	/// (datareinforces; dataskill when raised); the teacher is spent either way.
	/// </summary>
	[Endpoint("merccompoundskillenh_")]
	JsonObject CompoundSkillEnhance(Account account, Dictionary<string, string> form)
	{
		JsonObject to, from;
		if (!CompoundPair(account, form, out to, out from)) return Failure(from != null && (bool)from["isdefault"] ? TARGETMERCENARYISDEFAULT : OPERATEDATAERROR, "No such mercenaries, or the first as teacher.");
		JsonNode skill = SkillsOf(account, (int)to["id"]).FirstOrDefault(s => s["msid"].ToString() == Field(form, "msid"));
		if (skill == null) return Failure(SKILLNOTEXIST, "No such skill.");
		if ((int)skill["skillrank"] >= MAXSKILLRANK) return Failure(SKILLLEVELMAX, "The skill is at its top rank.");

		JsonObject reply = Success();
		if (s_Odds.NextDouble() < SkillOdds((int)skill["skillrank"]))
		{
			skill["skillrank"] = (int)skill["skillrank"] + 1;
			reply["dataskill"] = skill.DeepClone();
		}
		Spend(account, from);
		return reply;
	}

	/// <summary>DeleteSkillResult: the skill msid of mercenary mid (not its first) is forgotten for the convenience price.</summary>
	[Endpoint("merccompoundskilldel_")]
	JsonObject CompoundSkillDelete(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "mid");
		JsonNode skill = mercenary == null ? null : SkillsOf(account, (int)mercenary["id"]).Skip(1).FirstOrDefault(s => s["msid"].ToString() == Field(form, "msid"));
		if (skill == null) return Failure(SKILLNOTEXIST, "No such skill.");
		int price = CONVENIENCEPRICES.Where(p => p[0] == DELETESKILLPRICE).Select(p => p[1]).FirstOrDefault();
		if ((int)account.User["crystal"] < price) return Failure(CRYSTALSHORT, "Not enough crystals.");
		account.User["crystal"] = (int)account.User["crystal"] - price;
		account.Skills.Remove(skill);
		JsonObject reply = Success();
		reply["msid"] = skill["msid"].DeepClone();
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		return reply;
	}

	/// <summary>CompoundSkillStates: the odds of a skill level-up by its rank and of learning one by its place.</summary>
	[Endpoint("merccompoundskillstates_")]
	JsonObject CompoundSkillStates(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["datareinforces"] = new JsonArray(SKILLODDS.Select((odds, i) => (JsonNode)new JsonObject { ["skillrank"] = i + 1, ["odds"] = odds }).ToArray());
		reply["dataskillfusion"] = new JsonObject { ["odds"] = new JsonArray(FUSIONODDS.Select(odds => (JsonNode)odds).ToArray()) };
		return reply;
	}
	#endregion

	#region Activities (MercenaryActivityParams: mid, type, target, starttime, finishtime, param1)
	// MERCENARYSTATE.Adventure, UnitRankUp; ServerResultCode: busy, no outing left, not finished, no next rank.
	const int ADVENTURE = 1, UNITRANKUP = 10;
	const int INACTIVITY = 17, NOTINACTIVITY = 16, ADVENTURECOUNTSHORT = 61, ADVENTURENOTFINISHED = 63, FORCEUNITLEVELMAX = 68, RESOURCESHORT = 45;
	const int HPSHORT = 60, ADVENTUREDATANOTEXIST = 62, MERCCONSCRIPTFULL = 108, REWARDSHORT = 3;
	const int MINIACTIVEHP = 30;   // _MERCENARYDATA_.MINIACTIVEHP: at or below it a mercenary rests

	static JsonObject ActivityOf(Account account, int mercenaryId) { return (JsonObject)account.MercenaryActivities.FirstOrDefault(a => (int)a["mid"] == mercenaryId); }

	static JsonObject StartActivity(Account account, JsonObject mercenary, int type, int target, int seconds)
	{
		long now = Accounts.Now;
		var activity = new JsonObject { ["mid"] = mercenary["id"].DeepClone(), ["type"] = type, ["target"] = target.ToString(), ["starttime"] = now, ["finishtime"] = now + seconds, ["param1"] = 0 };
		account.MercenaryActivities.Add(activity);
		return activity;
	}

	// The mercenary of activitymercid and its activity of that type, or a refusal.
	JsonObject Activity(Account account, Dictionary<string, string> form, int type, out JsonObject mercenary, out JsonObject activity)
	{
		mercenary = MercenaryOf(account, form, "activitymercid");
		activity = mercenary == null ? null : ActivityOf(account, (int)mercenary["id"]);
		if (mercenary == null) return Failure(OPERATEDATAERROR, "No such mercenary.");
		if (activity == null || (int)activity["type"] != type) return Failure(NOTINACTIVITY, "The mercenary is not on this activity.");
		return null;
	}

	static bool Finished(JsonObject activity) { return (long)activity["finishtime"] <= Accounts.Now; }

	static JsonObject PayConvenience(Account account, int type, JsonObject reply)
	{
		int price = CONVENIENCEPRICES.Where(p => p[0] == type).Select(p => p[1]).FirstOrDefault();
		if ((int)account.User["crystal"] < price) return Failure(CRYSTALSHORT, "Not enough crystals.");
		account.User["crystal"] = (int)account.User["crystal"] - price;
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		return null;
	}
	#endregion

	#region Conscription and rank-up (ConscriptionDetail, UnitRankWND)
	// The unit rows' cost of one soldier (col_10 food, col_11 water, col_12 wood, col_13 material).
	static readonly string[][] UNITCOSTS = { new[] { "food", "col_10" }, new[] { "water", "col_11" }, new[] { "wood", "col_12" }, new[] { "material", "col_13" } };

	int Cell(string table, string key, string column) { int value; int.TryParse(m_Accounts.Data.Cell(table, "col_1", key, column), out value); return value; }

	// MercenaryUnit.uMaxMilitaryCount: the row's leadership (col_16) and 2 % more a level.
	int Leadership(JsonObject mercenary)
	{
		int lead = Cell("mercenary", mercenary["did"].ToString(), "col_16"), level = (int)mercenary["level"];
		return lead + lead * (level - 1) * 2 / 100;
	}

	/// <summary>
	/// MercenaryConscriptionResponse: conscriptcount soldiers of the troop's unit join the mercenary
	/// conscriptmercid for the unit row's cost each (with conscripttype 1: its class, col_3, in reward
	/// points), from the town's free people (datamercenary, datatown, datauser). Refused past the troop's
	/// leadership, the town's people, or the cost.
	/// </summary>
	[Endpoint("mercconscript_")]
	JsonObject Conscript(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "conscriptmercid");
		int count;
		bool reward = Field(form, "conscripttype") == "1";
		if (mercenary == null || !Number(form, "conscriptcount", 1, 100000, out count) || !reward && Field(form, "conscripttype") != null) return Failure(OPERATEDATAERROR, "No such conscription.");
		if (ActivityOf(account, (int)mercenary["id"]) != null) return Failure(INACTIVITY, "The mercenary is busy.");
		if ((int)mercenary["military"] + count > Leadership(mercenary) || (int)account.Town["allPeople"] + count > (int)account.Town["maxPeople"])
			return Failure(MERCCONSCRIPTFULL, "No room for so many soldiers.");
		string unit = mercenary["unitnumber"].ToString();
		m_Accounts.Produce(account, Accounts.Now);
		int points = Cell("unit", unit, "col_3") * count;
		if (reward && (int)account.User["reward"] < points) return Failure(REWARDSHORT, "Not enough reward points.");
		if (!reward && UNITCOSTS.Any(c => (int)account.Town[c[0] + "Current"] < Cell("unit", unit, c[1]) * count)) return Failure(RESOURCESHORT, "Not enough resources.");

		JsonObject reply = Success();
		var town = new JsonObject();
		if (reward)
		{
			account.User["reward"] = (int)account.User["reward"] - points;
			reply["datauser"] = new JsonObject { ["reward"] = account.User["reward"].DeepClone() };
		}
		else foreach (string[] cost in UNITCOSTS)
		{
			account.Town[cost[0] + "Current"] = (int)account.Town[cost[0] + "Current"] - Cell("unit", unit, cost[1]) * count;
			town[cost[0] + "Current"] = account.Town[cost[0] + "Current"].DeepClone();
		}
		account.Town["allPeople"] = (int)account.Town["allPeople"] + count;
		town["allPeople"] = account.Town["allPeople"].DeepClone();
		mercenary["military"] = (int)mercenary["military"] + count;
		reply["datamercenary"] = mercenary.DeepClone();
		reply["datatown"] = town;
		return reply;
	}

	// The next unit on the mercenary's path (col_22) and the level it needs (col_21 at the same place), or null.
	string[] NextRank(JsonObject mercenary)
	{
		string did = mercenary["did"].ToString();
		string[] units = (m_Accounts.Data.Cell("mercenary", "col_1", did, "col_22") ?? "").Split(','), levels = (m_Accounts.Data.Cell("mercenary", "col_1", did, "col_21") ?? "").Split(',');
		int at = System.Array.IndexOf(units, mercenary["unitnumber"].ToString());
		return at < 0 || at + 1 >= units.Length || at + 1 >= levels.Length ? null : new[] { units[at + 1], levels[at + 1] };
	}

	/// <summary>
	/// ConscriptionResponse: the troop of mercenid starts training to its next unit (UnitRankUp in the
	/// queue for the unitRankUp row's time by the mercenary's rarity), paying the row's cost and the
	/// dearer soldiers' difference; refused without a next rank, below its level, or short of the cost.
	/// </summary>
	[Endpoint("mercunitrankup_")]
	JsonObject UnitRankUp(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "mercid");
		if (mercenary == null) return Failure(OPERATEDATAERROR, "No such mercenary.");
		if (ActivityOf(account, (int)mercenary["id"]) != null) return Failure(INACTIVITY, "The mercenary is busy.");
		string[] next = NextRank(mercenary);
		var row = next == null ? null : m_Accounts.Data.Rows("unitRankUp", "col_4", next[0]).FirstOrDefault();
		if (row == null || (int)mercenary["level"] < int.Parse(next[1])) return Failure(FORCEUNITLEVELMAX, "No next rank now.");

		m_Accounts.Produce(account, Accounts.Now);
		string unit = mercenary["unitnumber"].ToString();
		int soldiers = (int)mercenary["military"];
		string[] rowColumns = { "col_5", "col_6", "col_7", "col_8" };
		var costs = new int[4];
		for (int i = 0; i < 4; i++) costs[i] = int.Parse(row[rowColumns[i]]) + (Cell("unit", next[0], UNITCOSTS[i][1]) - Cell("unit", unit, UNITCOSTS[i][1])) * soldiers;
		int crystal = int.Parse(row["col_9"]), gold = int.Parse(row["col_10"]);
		if (Enumerable.Range(0, 4).Any(i => (int)account.Town[UNITCOSTS[i][0] + "Current"] < costs[i]) || (int)account.User["crystal"] < crystal || (int)account.User["gold"] < gold)
			return Failure(RESOURCESHORT, "Not enough to rank up.");

		var town = new JsonObject();
		for (int i = 0; i < 4; i++)
		{
			string key = UNITCOSTS[i][0] + "Current";
			account.Town[key] = (int)account.Town[key] - costs[i];
			town[key] = account.Town[key].DeepClone();
		}
		account.User["crystal"] = (int)account.User["crystal"] - crystal;
		account.User["gold"] = (int)account.User["gold"] - gold;
		// _UNITRANKUPDATA_.uNeedTime: col_11..col_16 for rarity SS, S, A, B, C, D.
		int rarity = System.Array.IndexOf(new[] { "SS", "S", "A", "B", "C", "D" }, m_Accounts.Data.Cell("mercenary", "col_1", mercenary["did"].ToString(), "col_4"));
		JsonObject activity = StartActivity(account, mercenary, UNITRANKUP, int.Parse(next[0]), int.Parse(row["col_" + (11 + System.Math.Max(0, rarity))]));
		JsonObject reply = Success();
		reply["datamercactivity"] = activity.DeepClone();
		reply["datatown"] = town;
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone(), ["gold"] = account.User["gold"].DeepClone() };
		return reply;
	}

	// ActivityResponseParams: the trained troop's new unit (datamercenary); the activity is over.
	JsonObject RankUpDone(Account account, JsonObject mercenary, JsonObject activity, JsonObject reply)
	{
		account.MercenaryActivities.Remove(activity);
		mercenary["unitnumber"] = int.Parse(activity["target"].ToString());
		reply["datamercenary"] = mercenary.DeepClone();
		return reply;
	}

	/// <summary>The finished training: the troop takes its new unit.</summary>
	[Endpoint("mercunitrankupchk_")]
	JsonObject UnitRankUpCheck(Account account, Dictionary<string, string> form)
	{
		return ActivityCheck(account, form, UNITRANKUP, "The training is not finished yet.", RankUpDone);
	}

	/// <summary>The training finished at once for the convenience price (ConvenienceType.RANKUP).</summary>
	[Endpoint("mercunitrankupdone_")]
	JsonObject UnitRankUpNow(Account account, Dictionary<string, string> form)
	{
		return ActivityNow(account, form, UNITRANKUP, RANKUPSPEEDUP, RankUpDone);
	}

	/// <summary>The training called off: the troop keeps its unit; what was paid is not returned.</summary>
	[Endpoint("mercunitrankupcancel_")]
	JsonObject UnitRankUpCancel(Account account, Dictionary<string, string> form) { return ActivityCancel(account, form, UNITRANKUP); }

	/// <summary>The mercenary's finished activity of type (its done), or its refusal: not finished yet.</summary>
	JsonObject ActivityCheck(Account account, Dictionary<string, string> form, int type, string notFinished,
		Func<Account, JsonObject, JsonObject, JsonObject, JsonObject> done)
	{
		JsonObject mercenary, activity;
		JsonObject refused = Activity(account, form, type, out mercenary, out activity);
		if (refused != null) return refused;
		if (!Finished(activity)) return Failure(ADVENTURENOTFINISHED, notFinished);
		return done(account, mercenary, activity, Success());
	}

	/// <summary>The mercenary's activity of type done at once for the convenience price.</summary>
	JsonObject ActivityNow(Account account, Dictionary<string, string> form, int type, int price,
		Func<Account, JsonObject, JsonObject, JsonObject, JsonObject> done)
	{
		JsonObject mercenary, activity;
		JsonObject refused = Activity(account, form, type, out mercenary, out activity);
		if (refused != null) return refused;
		JsonObject reply = Success();
		return PayConvenience(account, price, reply) ?? done(account, mercenary, activity, reply);
	}

	/// <summary>The mercenary's activity of type called off: it comes back with nothing; what was paid is not returned.</summary>
	JsonObject ActivityCancel(Account account, Dictionary<string, string> form, int type)
	{
		JsonObject mercenary, activity;
		JsonObject refused = Activity(account, form, type, out mercenary, out activity);
		if (refused != null) return refused;
		account.MercenaryActivities.Remove(activity);
		JsonObject reply = Success();
		reply["datamercenary"] = mercenary.DeepClone();
		return reply;
	}
	#endregion

	#region Adventure (MercenaryAdventure; adventure and adventureClient rows)
	// GAMERECORDTYPEPARAMS adventurecount (today's outings), maxadventurecount; outings a day, seconds
	// an outing takes, the mercenary's health it costs, and what it brings home.
	const int ADVENTURECOUNTRECORD = 9, MAXADVENTURERECORD = 11, PURCHASEADVENTURERECORD = 7, ADVENTURESADAY = 3, ADVENTURESECONDS = 5, ADVENTUREHP = 10, ADVENTURENICE = 1;
	const int ADVENTURESPEEDUP = 11, RANKUPSPEEDUP = 12;   // ConvenienceType (no price set: free)
	static readonly string[] ADVENTUREGAINS = { "food", "water", "wood", "material" };
	const int ADVENTUREGAIN = 100, ADVENTURECRYSTAL = 1;

	/// <summary>The adventure records (GameRecordUnit): the outings a day, today's, and those bought today (made on first use).</summary>
	public static IEnumerable<JsonNode> AdventureRecords(Account account)
	{
		long today = Accounts.Day(Accounts.Now);
		if (account.AdventureDay != today) { account.AdventureDay = today; account.Adventures = account.AdventuresBought = 0; }
		int uid = (int)account.User["id"];
		yield return new JsonObject { ["id"] = 200 + MAXADVENTURERECORD, ["uid"] = uid, ["type"] = MAXADVENTURERECORD, ["param1"] = ADVENTURESADAY, ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
		yield return new JsonObject { ["id"] = 200 + ADVENTURECOUNTRECORD, ["uid"] = uid, ["type"] = ADVENTURECOUNTRECORD, ["param1"] = account.Adventures, ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
		yield return new JsonObject { ["id"] = 200 + PURCHASEADVENTURERECORD, ["uid"] = uid, ["type"] = PURCHASEADVENTURERECORD, ["param1"] = account.AdventuresBought, ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
	}

	/// <summary>
	/// AdventureResponse: the mercenary activitymercid sets out on an adventure of its level's group
	/// (adventuregroup: the adventure rows of that group, col_2), back after ADVENTURESECONDS; one of
	/// today's outings is used (datagamerecords). Refused when busy, too weak, or no outing is left.
	/// </summary>
	[Endpoint("mercadventure_")]
	JsonObject Adventure(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "activitymercid");
		if (mercenary == null) return Failure(OPERATEDATAERROR, "No such mercenary.");
		if (ActivityOf(account, (int)mercenary["id"]) != null) return Failure(INACTIVITY, "The mercenary is busy.");
		AdventureRecords(account).ToList();
		if (account.Adventures >= ADVENTURESADAY + account.AdventuresBought) return Failure(ADVENTURECOUNTSHORT, "No adventure left today.");
		if ((int)mercenary["hp"] <= MINIACTIVEHP) return Failure(HPSHORT, "The mercenary is too weak.");
		var adventures = m_Accounts.Data.Rows("adventure", "col_2", Field(form, "adventuregroup") ?? "");
		if (adventures.Count == 0) return Failure(ADVENTUREDATANOTEXIST, "No such adventure.");

		account.Adventures++;
		JsonObject activity = StartActivity(account, mercenary, ADVENTURE, int.Parse(adventures[s_Odds.Next(adventures.Count)]["col_1"]), ADVENTURESECONDS);
		JsonObject reply = Success();
		reply["datamercactivity"] = activity.DeepClone();
		reply["datagamerecords"] = new JsonArray(AdventureRecords(account).ToArray());
		return reply;
	}

	// ActivityResponseParams of a finished adventure: the town gains, a crystal, the mercenary's health
	// spent and its friendship grown (datamercenary, datatown, datauser), and its report (dataadventurereport).
	JsonObject AdventureDone(Account account, JsonObject mercenary, JsonObject activity, JsonObject reply)
	{
		account.MercenaryActivities.Remove(activity);
		m_Accounts.Produce(account, Accounts.Now);
		int max = (int)account.Town["maxResource"];
		var town = new JsonObject();
		var report = new JsonObject
		{
			["id"] = account.AdventureReports.Count + 1, ["reporttitle"] = (string)m_Accounts.Data.Cell("mercenary", "col_1", mercenary["did"].ToString(), "col_2") + ": " + m_Accounts.Data.Cell("adventure", "col_1", activity["target"].ToString(), "col_3"),
			["time"] = Accounts.Now, ["isread"] = false, ["adventureid"] = int.Parse(activity["target"].ToString()), ["did"] = mercenary["did"].DeepClone(),
			["crystalgain"] = ADVENTURECRYSTAL, ["mercfromhp"] = mercenary["hp"].DeepClone(), ["mercfromnice"] = mercenary["nice"].DeepClone(),
		};
		foreach (string each in ADVENTUREGAINS)
		{
			string key = each + "Current";
			int gain = System.Math.Max(0, System.Math.Min(max, (int)account.Town[key] + ADVENTUREGAIN) - (int)account.Town[key]);
			account.Town[key] = (int)account.Town[key] + gain;
			town[key] = account.Town[key].DeepClone();
			report[each + "gain"] = gain;
		}
		account.User["crystal"] = (int)account.User["crystal"] + ADVENTURECRYSTAL;
		mercenary["hp"] = System.Math.Max(0, (int)mercenary["hp"] - ADVENTUREHP);
		mercenary["nice"] = (int)mercenary["nice"] + ADVENTURENICE;
		report["merctohp"] = mercenary["hp"].DeepClone();
		report["merctonice"] = mercenary["nice"].DeepClone();
		account.AdventureReports.Add(report.DeepClone());

		reply["datamercenary"] = mercenary.DeepClone();
		reply["datatown"] = town;
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		reply["dataadventurereport"] = report;
		return reply;
	}

	/// <summary>The adventure back home: its gains and report.</summary>
	[Endpoint("mercadventurechk_")]
	JsonObject AdventureCheck(Account account, Dictionary<string, string> form)
	{
		return ActivityCheck(account, form, ADVENTURE, "The adventure is not over yet.", AdventureDone);
	}

	/// <summary>The adventure over at once for the convenience price (ConvenienceType.ADVENTUREMONEYMAKING).</summary>
	[Endpoint("mercadventuredone_")]
	JsonObject AdventureNow(Account account, Dictionary<string, string> form)
	{
		return ActivityNow(account, form, ADVENTURE, ADVENTURESPEEDUP, AdventureDone);
	}

	/// <summary>The adventure called off: the mercenary comes back with nothing; the outing stays used.</summary>
	[Endpoint("mercadventurecancel_")]
	JsonObject AdventureCancel(Account account, Dictionary<string, string> form) { return ActivityCancel(account, form, ADVENTURE); }
	#endregion

	#region Personal quests (MercenaryDetails_Quest; quest rows of type 4, col_12 the mercenary's row)
	// QuestType.Mercenaries; QuestAccomplishType None, MercenaryLevel, MercenaryImpression; ServerResultCode.
	const string MERCENARYQUEST = "4";
	const int QUESTNOTEXIST = 84, FRONTQUESTNOTCOMPLETE = 85, QUESTNOTCOMPLETEABLE = 86;

	static bool MercenaryQuestDone(Account account, JsonObject mercenary, string number)
	{
		return account.Quests.Any(q => q["datanumber"].ToString() == number && q["questmercuid"].ToString() == mercenary["id"].ToString());
	}

	static bool MercenaryGoalMet(JsonObject mercenary, int type, int count)
	{
		switch (type)
		{
			case 0: return true;
			case 17: return (int)mercenary["level"] >= count;
			case 18: return (int)mercenary["nice"] >= count;
			default: return false;
		}
	}

	/// <summary>
	/// CompleteQuest for the personal quest completenumber of the mercenary questmercuid: its row is that
	/// mercenary's, its earlier quest done for it, its goals met (col_16/col_19, ...); gives the row's
	/// resources (capped), crystals, experience, prestige and item (col_42, dataitem).
	/// </summary>
	JsonObject CompleteMercenaryQuest(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "questmercuid");
		string number = Field(form, "completenumber");
		var quest = m_Accounts.Data.Rows("quest", "col_1", number ?? "").FirstOrDefault();
		if (mercenary == null || quest == null || quest.GetValueOrDefault("col_4") != MERCENARYQUEST || quest.GetValueOrDefault("col_12") != mercenary["did"].ToString())
			return Failure(QUESTNOTEXIST, "No such quest for this mercenary.");
		string before = quest.GetValueOrDefault("col_6");
		if (MercenaryQuestDone(account, mercenary, number) || (!string.IsNullOrEmpty(before) && before != "0" && !MercenaryQuestDone(account, mercenary, before)))
			return Failure(FRONTQUESTNOTCOMPLETE, "This quest cannot be turned in now.");
		for (int goal = 0; goal < 4; goal++)
			if (!MercenaryGoalMet(mercenary, CampaignInt(quest, "col_" + (16 + goal * 5)), CampaignInt(quest, "col_" + (19 + goal * 5))))
				return Failure(QUESTNOTCOMPLETEABLE, "The quest's goals are not met.");

		m_Accounts.Produce(account, Accounts.Now);
		int max = (int)account.Town["maxResource"];
		var town = new JsonObject();
		string[] resources = { "food", "water", "wood", "material" };
		for (int i = 0; i < resources.Length; i++)
		{
			string key = resources[i] + "Current";
			account.Town[key] = System.Math.Min(max, (int)account.Town[key] + CampaignInt(quest, "col_" + (35 + i)));
			town[key] = account.Town[key].DeepClone();
		}
		var user = new JsonObject();
		foreach (string[] gain in new[] { new[] { "crystal", "col_39" }, new[] { "exp", "col_40" }, new[] { "prestige", "col_41" } })
		{
			account.User[gain[0]] = (int)account.User[gain[0]] + CampaignInt(quest, gain[1]);
			user[gain[0]] = account.User[gain[0]].DeepClone();
		}
		UserLevel(account, user);
		var unit = new JsonObject
		{
			["id"] = account.Quests.Count + 1, ["datanumber"] = int.Parse(number), ["mercnumber"] = mercenary["did"].DeepClone(), ["questmercuid"] = mercenary["id"].DeepClone(), ["updatetime"] = Accounts.Now,
		};
		account.Quests.Add(unit);

		JsonObject reply = Success();
		reply["dataquest"] = unit.DeepClone();
		reply["datauser"] = user;
		reply["datatown"] = town;
		int item = CampaignInt(quest, "col_42");
		if (item != 0) reply["dataitem"] = m_Accounts.AddItem(account, item).DeepClone();
		return reply;
	}
	#endregion
}
