// Stands in for the game server's mercenary endpoints (scene MainMercenary: the list, a mercenary's
// details, its skills, conscription, adventure and personal quests), computed from the request and
// the account's mercenaries (MercenaryUnit), skills (MercenarySkill) and records.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class GameSide
{
	// The odds (0..1) of a skill level-up by its rank (SkillReinforceUnit: skillrank, odds).
	static readonly double[] SKILLODDS = { 1.0, 0.8, 0.6, 0.4, 0.2 };
	// ServerResultCode: kFailureCode_TargetMercenaryIsDefault.
	const int TARGETMERCENARYISDEFAULT = 65, CRYSTALSHORT = 1;

	/// <summary>
	/// MercenaryCountCheckResponse on opening the list: needupdate when the client's count
	/// (mercCountClient) differs, with the ids and mercenaries kept; the town's rates
	/// (datagameactivityrecord), discounts (none) and skill level-up odds (datareinforces).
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
	/// of that skill's rank (dataskill when learnt); the teacher is spent either way.
	/// </summary>
	[Endpoint("merccompoundskilladd_")]
	JsonObject CompoundSkillAdd(Account account, Dictionary<string, string> form)
	{
		JsonObject to, from;
		if (!CompoundPair(account, form, out to, out from)) return Failure(OPERATEDATAERROR, "No such mercenaries.");
		JsonNode taught = SkillsOf(account, (int)from["id"]).FirstOrDefault(s => s["skilldatanum"].ToString() == Field(form, "skilldatanum"));
		if (taught == null) return Failure(SKILLNOTEXIST, "The teacher has no such skill.");
		if (SkillsOf(account, (int)to["id"]).Count() >= MAXSKILLS) return Failure(SKILLSMAX, "The mercenary knows three skills.");

		JsonObject reply = Success();
		if (s_Odds.NextDouble() < SkillOdds((int)taught["skillrank"]))
		{
			var skill = new JsonObject { ["msid"] = account.Skills.Select(s => (int)s["msid"]).DefaultIfEmpty(0).Max() + 1, ["mid"] = to["id"].DeepClone(), ["skilldatanum"] = taught["skilldatanum"].DeepClone(), ["skillrank"] = 1 };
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
		if (!CompoundPair(account, form, out to, out from)) return Failure(OPERATEDATAERROR, "No such mercenaries.");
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

	/// <summary>CompoundSkillStates: the odds of a skill level-up by its rank.</summary>
	[Endpoint("merccompoundskillstates_")]
	JsonObject CompoundSkillStates(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["datareinforces"] = new JsonArray(SKILLODDS.Select((odds, i) => (JsonNode)new JsonObject { ["skillrank"] = i + 1, ["odds"] = odds }).ToArray());
		return reply;
	}
	#endregion
}
