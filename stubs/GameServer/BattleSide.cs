// Stands in for the game server's army battle service: sending mercenaries to a campaign stage
// (atkarmybattleconsume_), the army's arrival and the battle's start (atkarmybattlestart_) and the
// battle's end (atkarmybattlechk_), from the request, the account's mercenaries, campaign ranks and
// attempts, and the stage's row (map table: enemies, rewards, attempts it takes). The battle itself
// is the client's: the server takes the troops each side has left as the client posts them. A won
// battle's experience raises its mercenaries' levels (expData), here and on the world map, and here the user's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonArray Marches = new JsonArray();   // MercenaryActivityParams of the armies sent to campaign stages
	public long CrusadeFull;                       // when every campaign attempt is back (0: all there)
}

internal sealed partial class GameSide
{
	#region Army battles
	// MERCENARYSTATE: ArmyBattleRequest (CAMPAIGN_MOVING), ArmyBattleing (CAMPAIGN_BATTLE).
	const int CAMPAIGNMOVING = 11, CAMPAIGNBATTLE = 12;
	// ServerResultCode the client shows (BaseFlow): TatgetCampaignEventNotAble (string 7020), FaileActMercenariesOnBattle (5140).
	const int CAMPAIGNNOTABLE = 87, MERCENARIESONBATTLE = 104;
	const int CRUSADERECOVERTYPE = 12;   // GAMERECORDTYPEPARAMS.crusaderecover: param1 seconds per attempt, time all back
	const int CRUSADEINTERVAL = 600, MARCHSECONDS = 60, ARMYSIZE = 5;

	/// <summary>The attempts the account has now (MAXCRUSADE less those still recovering).</summary>
	static int CrusadeLeft(Account account, long now)
	{
		long missing = account.CrusadeFull > now ? (account.CrusadeFull - now + CRUSADEINTERVAL - 1) / CRUSADEINTERVAL : 0;
		return (int)Math.Max(0, MAXCRUSADE - missing);
	}

	static JsonObject CrusadeRecoverRecord(Account account)
	{
		return new JsonObject
		{
			["id"] = 401, ["uid"] = account.User["id"].DeepClone(), ["type"] = CRUSADERECOVERTYPE, ["param1"] = CRUSADEINTERVAL, ["param2"] = 0,
			["group"] = 0, ["time"] = Math.Max(account.CrusadeFull, Accounts.Now),
		};
	}

	/// <summary>The campaign (CAMPAIGNS) whose group the stage row belongs to, or null.</summary>
	static JsonObject CampaignOfStage(Dictionary<string, string> stage)
	{
		return CAMPAIGNS.FirstOrDefault(c => c["group"].ToString() == stage["col_2"]);
	}

	/// <summary>
	/// ArmyBattleRequestResponseParams: sends the mercenaries mercid1..merccount to the stage mapid of a
	/// normal campaign (battletype ArmyNormalMapWar) when the stage is reached, each mercenary is the
	/// account's, idle, alive and has troops, and the stage's attempts are left; the army marches
	/// MARCHSECONDS. Answers the marches (datamercactivities) and the attempts' record.
	/// </summary>
	[Endpoint("atkarmybattleconsume_")]
	JsonObject ArmyBattleConsume(Account account, Dictionary<string, string> form)
	{
		long now = Accounts.Now;
		var stage = m_Accounts.Data.Rows("map", "col_1", Field(form, "mapid") ?? "").FirstOrDefault();
		JsonObject campaign = stage == null ? null : CampaignOfStage(stage);
		if (Field(form, "battletype") != "ArmyNormalMapWar" || campaign == null) return Failure(OPERATEDATAERROR, "No such campaign stage.");
		int rank;
		account.CampaignRanks.TryGetValue((int)campaign["id"], out rank);
		if (CampaignInt(stage, "col_18") > rank + 1) return Failure(CAMPAIGNNOTABLE, "This stage is not reached yet.");
		if (CrusadeLeft(account, now) < Math.Max(1, CampaignInt(stage, "col_17"))) return Failure(CAMPAIGNNOTABLE, "Too few campaign attempts left.");

		int count;
		if (!Number(form, "merccount", 1, ARMYSIZE, out count)) return Failure(OPERATEDATADISABLE, "Choose the mercenaries to send.");
		var army = new List<JsonObject>();
		for (int i = 1; i <= count; i++)
		{
			JsonObject mercenary = MercenaryOf(account, form, "mercid" + i);
			if (mercenary == null || army.Contains(mercenary)) return Failure(OPERATEDATAERROR, "No such mercenary.");
			if (account.Marches.Any(m => m["mid"].ToString() == mercenary["id"].ToString())) return Failure(MERCENARIESONBATTLE, "This mercenary is busy.");
			if ((int)mercenary["hp"] <= 0 || (int)mercenary["military"] <= 0) return Failure(MERCENARIESONBATTLE, "This mercenary cannot fight.");
			army.Add(mercenary);
		}

		account.CrusadeFull = Math.Max(account.CrusadeFull, now) + (long)Math.Max(1, CampaignInt(stage, "col_17")) * CRUSADEINTERVAL;
		var marches = new JsonArray();
		foreach (JsonObject mercenary in army)
		{
			var march = new JsonObject
			{
				["mid"] = mercenary["id"].DeepClone(), ["type"] = CAMPAIGNMOVING, ["target"] = stage["col_1"],
				["starttime"] = now, ["finishtime"] = now + MARCHSECONDS, ["param1"] = mercenary["military"].DeepClone(),
			};
			account.Marches.Add(march);
			marches.Add(march.DeepClone());
		}
		JsonObject reply = Success();
		reply["datamercactivities"] = marches;
		reply["datagamerecords"] = new JsonArray(CrusadeRecoverRecord(account));
		return reply;
	}

	List<JsonNode> MarchesTo(Account account, string target, int type)
	{
		return account.Marches.Where(m => m["target"].ToString() == target && (int)m["type"] == type).ToList();
	}

	/// <summary>
	/// ArmyBattleResponseParams: the army marching to targetparams has arrived (the client asks when the
	/// march's finish time has passed by its clock, or when the player taps it in the queue); the battle starts
	/// (startbattle) with its mercenaries (datamercenaries) against the stage's enemies (dataenemies:
	/// the map row's mercenaries, units and levels), the marches turned into the battle.
	/// </summary>
	[Endpoint("atkarmybattlestart_")]
	JsonObject ArmyBattleStart(Account account, Dictionary<string, string> form)
	{
		string target = Field(form, "targetparams") ?? "";
		List<JsonNode> marches = MarchesTo(account, target, CAMPAIGNMOVING);
		if (marches.Count == 0) return Failure(OPERATEDATAERROR, "No army marches there.");
		var stage = m_Accounts.Data.Rows("map", "col_1", target).First();

		var enemies = new JsonArray();
		string[][] lineup = new[] { "col_7", "col_8", "col_9" }.Select(c => (stage.TryGetValue(c, out string v) ? v : "").Split(',', StringSplitOptions.RemoveEmptyEntries)).ToArray();
		for (int i = 0; i < lineup[0].Length && i < lineup[1].Length && i < lineup[2].Length; i++)
			enemies.Add(new JsonObject { ["did"] = int.Parse(lineup[0][i]), ["unitnumber"] = int.Parse(lineup[1][i]), ["level"] = int.Parse(lineup[2][i]), ["military"] = 0, ["atkpoints"] = 0, ["defpoints"] = 0 });

		var mercenaries = new JsonArray();
		foreach (JsonNode march in marches)
		{
			march["type"] = CAMPAIGNBATTLE;
			mercenaries.Add(account.Mercenaries.First(m => m["id"].ToString() == march["mid"].ToString()).DeepClone());
		}
		return BattleStartReply(mercenaries, enemies, marches, 0);
	}

	/// <summary>The battle starts (ArmyBattleResponseParams): its mercenaries, enemies and marches.</summary>
	JsonObject BattleStartReply(JsonArray mercenaries, JsonArray enemies, List<JsonNode> marches, int continueWinRate)
	{
		JsonObject reply = Success();
		reply["startbattle"] = true;
		reply["attackworld"] = false;
		reply["continuewinrate"] = continueWinRate;
		reply["datamercenaries"] = mercenaries;
		reply["dataenemies"] = enemies;
		reply["datamercactivities"] = new JsonArray(marches.Select(m => m.DeepClone()).ToArray());
		return reply;
	}

	/// <summary>
	/// The mercenaries of a battle (the marches' mid; troops: what each led into it) gain its experience and
	/// rise to the highest level of expData whose mercenary total (col_5) their experience reaches (the client
	/// frees _MERCENARYDATA_.LEVELADDSKILLPOINTS points a level). Their report lines usermercinfo{i} (UserMercInfo:
	/// id, hp from/to, troops from/to, experience gained, level from/to).
	/// </summary>
	void Experience(Account account, JsonObject report, List<JsonNode> battles, int[] troops, int gain)
	{
		for (int i = 0; i < battles.Count; i++)
		{
			JsonObject mercenary = MercenaryOf(account, new Dictionary<string, string> { ["id"] = battles[i]["mid"].ToString() }, "id");
			int from = (int)mercenary["level"], exp = (int)mercenary["exp"] + gain, level = LevelOf(exp, "col_5", from);
			mercenary["exp"] = exp;
			mercenary["level"] = level;
			report["usermercinfo" + (i + 1)] = new JsonArray(mercenary["did"].DeepClone(), mercenary["hp"].DeepClone(), mercenary["hp"].DeepClone(), troops[i], mercenary["military"].DeepClone(), gain, from, level);
		}
	}

	/// <summary>The highest level of expData (at least from) whose total in column (col_3 the player's, col_5 a mercenary's) exp reaches.</summary>
	int LevelOf(int exp, string column, int from)
	{
		foreach (Dictionary<string, string> row in m_Accounts.Data.Rows("expData"))
			if (CampaignInt(row, column) <= exp) from = Math.Max(from, CampaignInt(row, "col_1"));
		return from;
	}

	/// <summary>
	/// The user's level after experience was added to it: the highest of expData whose player total (col_3) the user's
	/// experience reaches; the reply's user part (datauser) carries it beside the experience.
	/// </summary>
	void UserLevel(Account account, JsonObject user)
	{
		account.User["level"] = LevelOf((int)account.User["exp"], "col_3", (int)account.User["level"]);
		user["level"] = account.User["level"].DeepClone();
	}

	/// <summary>
	/// The experience of a battle won at a campaign stage of that rank (map col_18): the stage's (col_15). A world
	/// territory's row (wildMap) has no experience: its battle gives that of the stage of the territory's level.
	/// </summary>
	int StageExperience(string rank)
	{
		return CampaignInt(m_Accounts.Data.Rows("map", "col_18", rank).FirstOrDefault() ?? new Dictionary<string, string>(), "col_15");
	}

	/// <summary>
	/// BattleResultParams + ReportParam: the battle at targetparams ended as the client computed it;
	/// each mercenary keeps the troops it has left (mercid{i}units), the player won when no enemy has
	/// any (enemy{j}units). A win clears the stage (the campaign's rank) and gives the stage's
	/// resources (capped), crystals and experience (the player's and its mercenaries'). The mercenaries come
	/// home; the report (title and rounds as posted) is kept for the reports list and answered (databattlereport).
	/// </summary>
	[Endpoint("atkarmybattlechk_")]
	JsonObject ArmyBattleCheck(Account account, Dictionary<string, string> form)
	{
		string target = Field(form, "targetparams") ?? "";
		List<JsonNode> battles = MarchesTo(account, target, CAMPAIGNBATTLE);
		int mercenaryCount, enemyCount;
		if (battles.Count == 0) return Failure(OPERATEDATAERROR, "No battle there.");
		if (!Number(form, "merccount", 0, ARMYSIZE, out mercenaryCount) || !Number(form, "enemycount", 0, ARMYSIZE, out enemyCount))
			return Failure(OPERATEDATAERROR, "The battle's result is missing.");
		var stage = m_Accounts.Data.Rows("map", "col_1", target).First();

		var report = new JsonObject
		{
			["id"] = account.BattleReports.Count + 1, ["reporttitle"] = Field(form, "reporttitle") ?? "", ["reportdetails"] = Field(form, "reportdetails") ?? "[]",
			["time"] = Accounts.Now, ["isread"] = false, ["type"] = 2,   // REPORTTYPE.ArmyBattleReport
		};
		// The client posts the mercenaries still standing; the others of the battle have no troops left.
		var standing = new Dictionary<string, int>();
		for (int i = 1; i <= mercenaryCount; i++)
		{
			string id = Field(form, "mercid" + i);
			int units;
			if (!battles.Any(b => b["mid"].ToString() == id) || !Number(form, "mercid" + i + "units", 0, int.MaxValue, out units))
				return Failure(OPERATEDATAERROR, "No such mercenary in this battle.");
			standing[id] = units;
		}
		var troops = new int[battles.Count];
		for (int i = 0; i < battles.Count; i++)
		{
			JsonObject mercenary = MercenaryOf(account, new Dictionary<string, string> { ["id"] = battles[i]["mid"].ToString() }, "id");
			int before = (int)mercenary["military"], units;
			mercenary["military"] = standing.TryGetValue(mercenary["id"].ToString(), out units) ? Math.Min(before, units) : 0;
			troops[i] = before;
		}
		// Likewise the enemies still standing (enemy{j}: the mercenary row, enemy{j}units); the player won when none has troops.
		var enemiesLeft = new List<int[]>();
		for (int j = 1; j <= enemyCount; j++)
		{
			int did, units;
			if (!Number(form, "enemy" + j, 0, int.MaxValue, out did) || !Number(form, "enemy" + j + "units", 0, int.MaxValue, out units))
				return Failure(OPERATEDATAERROR, "The battle's result is missing.");
			enemiesLeft.Add(new[] { did, units });
		}
		bool won = enemiesLeft.All(e => e[1] == 0);
		// Won, the stage's experience (col_15) goes to each mercenary of the battle, as to the player below.
		Experience(account, report, battles, troops, won ? CampaignInt(stage, "col_15") : 0);
		string[] enemyIds = (stage.TryGetValue("col_7", out string ids) ? ids : "").Split(',', StringSplitOptions.RemoveEmptyEntries);
		string[] enemyLevels = (stage.TryGetValue("col_9", out string levels) ? levels : "").Split(',', StringSplitOptions.RemoveEmptyEntries);
		for (int j = 0; j < enemyIds.Length && j < ARMYSIZE; j++)
		{
			// EnemyMercInfo: mercenary number, troops from (its leadership at its level, as the client counts them) and to.
			int leader = CampaignInt(m_Accounts.Data.Rows("mercenary", "col_1", enemyIds[j]).FirstOrDefault() ?? new Dictionary<string, string>(), "col_16");
			int level = j < enemyLevels.Length ? int.Parse(enemyLevels[j]) : 1;
			int[] left = enemiesLeft.FirstOrDefault(e => e[0].ToString() == enemyIds[j]);
			if (left != null) enemiesLeft.Remove(left);
			report["enemymercinfo" + (j + 1)] = new JsonArray(int.Parse(enemyIds[j]), leader + leader * (level - 1) * 2 / 100, left == null ? 0 : left[1]);
		}
		foreach (JsonNode battle in battles) account.Marches.Remove(battle);

		JsonObject reply = Success();
		var user = new JsonObject();
		var town = new JsonObject();
		string[] resources = { "food", "water", "wood", "material" };
		if (won)
		{
			JsonObject campaign = CampaignOfStage(stage);
			int rank;
			account.CampaignRanks.TryGetValue((int)campaign["id"], out rank);
			account.CampaignRanks[(int)campaign["id"]] = Math.Max(rank, CampaignInt(stage, "col_18"));
			int max = (int)account.Town["maxResource"];
			for (int i = 0; i < resources.Length; i++)
			{
				int gain = CampaignInt(stage, "col_" + (10 + i));
				account.Town[resources[i] + "Current"] = Math.Min(max, (int)account.Town[resources[i] + "Current"] + gain);
				report[resources[i] + "gain"] = gain;
			}
			report["crystalgain"] = CampaignInt(stage, "col_14");
			account.User["crystal"] = (int)account.User["crystal"] + CampaignInt(stage, "col_14");
			account.User["exp"] = (int)account.User["exp"] + CampaignInt(stage, "col_15");
		}
		report["outcome"] = won;
		account.BattleReports.Add(report);
		foreach (string each in resources) town[each + "Current"] = account.Town[each + "Current"].DeepClone();
		foreach (string each in new[] { "crystal", "exp" }) user[each] = account.User[each].DeepClone();
		UserLevel(account, user);

		reply["battleresult"] = won;
		reply["datauser"] = user;
		reply["datatown"] = town;
		reply["datamercenaries"] = account.Mercenaries.DeepClone();
		reply["datamercactivities"] = new JsonArray();
		reply["databattlereport"] = report.DeepClone();
		return reply;
	}
	#endregion
}
