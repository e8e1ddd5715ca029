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
	/// locked or the first one; answers the mercenary gone (datamercenary) and the user (datauser).
	/// </summary>
	[Endpoint("mercdismiss_")]
	JsonObject MercenaryDismiss(Account account, Dictionary<string, string> form)
	{
		JsonObject mercenary = MercenaryOf(account, form, "dismissmercid");
		if (mercenary == null || (bool)mercenary["lock"] || (bool)mercenary["isdefault"]) return Failure(OPERATEDATADISABLE, "This mercenary cannot be dismissed.");
		account.Mercenaries.Remove(mercenary);
		foreach (JsonNode skill in account.Skills.Where(s => (int)s["mid"] == (int)mercenary["id"]).ToList()) account.Skills.Remove(skill);
		JsonObject reply = Success();
		reply["datamercenary"] = mercenary;
		reply["datauser"] = account.User.DeepClone();
		return reply;
	}
}
