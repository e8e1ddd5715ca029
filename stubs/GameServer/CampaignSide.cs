// Stands in for the game server's quest, lieutenant and campaign services: the endpoints the
// quest window (GameQuest, QuestContentWND) posts, answered from the account's state and the
// game data rows (quest table) in the reply keys the client's reply classes read.
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonArray Quests = new JsonArray();   // QuestUnit: the quests turned in
	public JsonArray BattleReports = new JsonArray(), AdventureReports = new JsonArray();   // BattleReportUnit, AdventureReportUnit
	public Dictionary<int, int> CampaignRanks = new Dictionary<int, int>();   // campaign id -> stages cleared
}

internal sealed partial class GameSide
{
	#region Quests (QuestAccomplishType: None 0, BuildingLevel 1, UserLevel 5)
	/// <summary>GameRecordsResponseParams: the records the quest window checks.</summary>
	[Endpoint("getRecordForQuest_")]
	JsonObject QuestRecords(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["datagamerecords"] = new JsonArray(account.ResourceRecord.DeepClone());
		return reply;
	}

	/// <summary>
	/// CompleteQuest: turns in quest completenumber when its earlier quest is done, it is not done
	/// yet and its goals hold; gives the row's resources (capped), crystals, experience and prestige.
	/// </summary>
	[Endpoint("questcomplete_")]
	JsonObject CompleteQuest(Account account, Dictionary<string, string> form)
	{
		if (Field(form, "questmercuid") != null) return CompleteMercenaryQuest(account, form);
		string number = Field(form, "completenumber");
		var row = m_Accounts.Data.Rows("quest", "col_1", number);
		if (row.Count == 0) return Failure(OPERATEDATAERROR, "No such quest.");
		var quest = row[0];
		int before = CampaignInt(quest, "col_6");
		if (QuestDone(account, number) || (before != 0 && !QuestDone(account, before.ToString())))
			return Failure(OPERATEDATADISABLE, "This quest cannot be turned in.");
		for (int goal = 0; goal < 4; goal++)
			if (!GoalMet(account, CampaignInt(quest, "col_" + (16 + goal * 5)), CampaignInt(quest, "col_" + (18 + goal * 5)), CampaignInt(quest, "col_" + (19 + goal * 5))))
				return Failure(OPERATEDATADISABLE, "The quest's goals are not met.");

		string[] resources = { "food", "water", "wood", "material" };
		int max = (int)account.Town["maxResource"];
		var town = new JsonObject();
		for (int i = 0; i < resources.Length; i++)
		{
			string key = resources[i] + "Current";
			account.Town[key] = System.Math.Min(max, (int)account.Town[key] + CampaignInt(quest, "col_" + (35 + i)));
			town[key] = account.Town[key].DeepClone();
		}
		var user = new JsonObject();
		string[][] gains = { new[] { "crystal", "col_39" }, new[] { "exp", "col_40" }, new[] { "prestige", "col_41" } };
		foreach (string[] gain in gains)
		{
			account.User[gain[0]] = (int)account.User[gain[0]] + CampaignInt(quest, gain[1]);
			user[gain[0]] = account.User[gain[0]].DeepClone();
		}
		UserLevel(account, user);
		var unit = new JsonObject
		{
			["id"] = account.Quests.Count + 1, ["datanumber"] = int.Parse(number), ["mercnumber"] = 0, ["questmercuid"] = 0, ["updatetime"] = Accounts.Now,
		};
		account.Quests.Add(unit);

		JsonObject reply = Success();
		reply["dataquest"] = unit.DeepClone();
		reply["datauser"] = user;
		reply["datatown"] = town;
		return reply;
	}

	#region Army campaigns
	// The normal campaigns this server runs (CampaignNormalUnit; group 21..40 shows the name whole).
	static readonly JsonObject[] CAMPAIGNS =
	{
		new JsonObject { ["id"] = 1, ["group"] = 21, ["name"] = "The Border Woods", ["modetitle"] = "Normal", ["imagepic"] = "Campaign_1", ["mappic"] = "Map_1", ["areatype"] = 0, ["sort"] = 1 },
	};

	const int MAXCRUSADERECORDTYPE = 13, MAXCRUSADE = 10;   // GAMERECORDTYPEPARAMS.maxcrusadecount; attempts (user crusade) at most

	/// <summary>The record of the most campaign attempts the user holds (param1), for the login's records.</summary>
	static JsonObject CrusadeRecord(Account account)
	{
		return new JsonObject { ["id"] = 400, ["uid"] = account.User["id"].DeepClone(), ["type"] = MAXCRUSADERECORDTYPE, ["param1"] = MAXCRUSADE, ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
	}

	/// <summary>GameActivityRecordResponseParams + CampaignEventRecordParams + CampaignNormalRecordParams:
	/// the town's rates, no event campaigns, the normal campaigns and how far the account got in each.</summary>
	[Endpoint("campaignrecordget_")]
	JsonObject CampaignRecords(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		var rates = new JsonObject();
		foreach (string each in new[] { "food", "water", "wood", "material" }) rates[each + "rate"] = Accounts.PRODUCTIONRATE;
		reply["datagameactivityrecord"] = rates;
		reply["dataeventcampaigns"] = new JsonArray();
		reply["dataeventrecords"] = new JsonArray();
		var campaigns = new JsonArray();
		var records = new JsonArray();
		foreach (JsonObject campaign in CAMPAIGNS)
		{
			campaigns.Add(campaign.DeepClone());
			int rank;
			account.CampaignRanks.TryGetValue((int)campaign["id"], out rank);
			records.Add(new JsonObject { ["campaignid"] = campaign["id"].DeepClone(), ["maprank"] = rank });
		}
		reply["datanormalcampaigns"] = campaigns;
		reply["datanormalrecords"] = records;
		return reply;
	}
	#endregion

	#region Reports
	/// <summary>ReportWND: the account's battle and adventure reports.</summary>
	[Endpoint("reportallget_")]
	JsonObject Reports(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["databattlereports"] = account.BattleReports.DeepClone();
		reply["dataadventurereports"] = account.AdventureReports.DeepClone();
		return reply;
	}

	/// <summary>Marks the reports of the given ids read, or deletes them (ReportPostKey).</summary>
	[Endpoint("reportdeal_")]
	JsonObject DealReports(Account account, Dictionary<string, string> form)
	{
		string[][] deals = { new[] { "readbattleids", "b" }, new[] { "readadventureids", "a" }, new[] { "delbattleids", "b" }, new[] { "deladventureids", "a" } };
		foreach (string[] deal in deals)
		{
			string ids = Field(form, deal[0]);
			if (ids == null) continue;
			JsonArray reports = deal[1] == "b" ? account.BattleReports : account.AdventureReports;
			foreach (string id in ids.Split(','))
				for (int i = reports.Count - 1; i >= 0; i--)
					if (reports[i]["id"].ToString() == id)
					{
						if (deal[0].StartsWith("del")) reports.RemoveAt(i);
						else reports[i]["isread"] = true;
					}
		}
		return Success();
	}
	#endregion

	static bool QuestDone(Account account, string number)
	{
		foreach (JsonNode each in account.Quests)
			if (each["datanumber"].ToString() == number) return true;
		return false;
	}

	static bool GoalMet(Account account, int type, int target, int count)
	{
		switch (type)
		{
			case 0: return true;
			case 1:
				foreach (JsonNode each in account.Buildings)
					if ((int)each["type"] == target && (int)each["level"] >= count) return true;
				return false;
			case 5: return (int)account.User["level"] >= count;
			default: return false;
		}
	}
	#endregion

	static int CampaignInt(Dictionary<string, string> row, string column)
	{
		string text;
		int value;
		return row.TryGetValue(column, out text) && int.TryParse(text, out value) ? value : 0;
	}
}
