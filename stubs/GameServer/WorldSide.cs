// Stands in for the game server's world-map service: one small world per server (a few territories
// from the wildMap rows, and the town of every account it holds), served in the keys the client's
// world classes read (WorldUnit: id, tilex, tiley, level, type, country, targetid, pic, wildmap,
// datadisplay; GameRecordUnit towncountrybelong), and the endpoints the world map posts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonObject TownTile;   // the WorldUnit of the account's town on the world map
	public List<int> Garrison = new List<int>();   // the mercenaries (ids) that guard the town
	public JsonArray WorldMarches = new JsonArray();   // MercenaryActivityParams of the armies out on the world map
	public List<JsonObject> Held = new List<JsonObject>();   // the territories the account holds
}

internal sealed partial class GameSide
{
	#region The world
	// WorldUnit.MAPTYPE of the tiles served: Farm 2, Forest 3, Lake 4, Town 6.
	const int TOWNTYPE = 6, TOWNTILEBASE = 100;
	const int TOWNLAND = 4;              // the wildMap row a town stands on: open land, no wild defenders (the town's guards are its garrison)
	const int COUNTRYRECORDTYPE = 219;   // GAMERECORDTYPEPARAMS.towncountrybelong (param1: the country)
	const int COUNTRIES = 4;             // WorldMapUnit: 1 saint, 2 beast, 3 dark, 4 monster
	// The territories: id, tile x, tile y, MAPTYPE, wildMap row (its level, picture and defenders).
	static readonly int[][] TERRITORIES = { new[] { 1, 9, 9, 2, 1 }, new[] { 2, 10, 8, 3, 2 }, new[] { 3, 16, 16, 4, 3 } };
	// Where the towns stand, in the order the accounts are made (then again from the first).
	static readonly int[][] TOWNSPOTS = { new[] { 8, 8 }, new[] { 11, 9 }, new[] { 9, 10 }, new[] { 8, 10 } };

	List<JsonObject> m_Territories;
	readonly JsonArray m_Broadcasts = new JsonArray();   // WorldBroadcastUnit: id, context, updatetime

	List<JsonObject> Territories
	{
		get
		{
			if (m_Territories != null) return m_Territories;
			m_Territories = new List<JsonObject>();
			foreach (int[] each in TERRITORIES)
			{
				string row = each[4].ToString();
				m_Territories.Add(new JsonObject
				{
					["id"] = each[0], ["tilex"] = each[1], ["tiley"] = each[2], ["type"] = each[3], ["wildmap"] = each[4],
					["level"] = CampaignInt(m_Accounts.Data.Rows("wildMap", "col_1", row)[0], "col_2"),
					["pic"] = m_Accounts.Data.Cell("wildMap", "col_1", row, "col_4"), ["country"] = 0, ["targetid"] = 0,
				});
			}
			return m_Territories;
		}
	}

	/// <summary>The account's country: its race's (races 1..5 over the four countries).</summary>
	static int Country(Account account) { return ((int)account.User["race"] - 1) % COUNTRIES + 1; }

	static JsonObject CountryRecord(Account account)
	{
		return new JsonObject { ["id"] = 401, ["uid"] = account.User["id"].DeepClone(), ["type"] = COUNTRYRECORDTYPE, ["param1"] = Country(account), ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
	}

	/// <summary>DisplayUnitParams: whose the tile is.</summary>
	static JsonObject Display(Account account)
	{
		return new JsonObject
		{
			["townname"] = account.Town["name"].DeepClone(), ["username"] = account.User["name"].DeepClone(),
			["userlevel"] = account.User["level"].DeepClone(), ["guildname"] = "",
		};
	}

	/// <summary>The account's town on the world map, placed on the next town spot the first time.</summary>
	static JsonObject PlaceTown(Account account)
	{
		if (account.TownTile != null) return account.TownTile;
		int id = (int)account.User["id"];
		int[] spot = TOWNSPOTS[(id - 1) % TOWNSPOTS.Length];
		account.Town["wid"] = TOWNTILEBASE + id;
		account.Town["worldX"] = spot[0];
		account.Town["worldY"] = spot[1];
		account.TownTile = new JsonObject
		{
			["id"] = TOWNTILEBASE + id, ["tilex"] = spot[0], ["tiley"] = spot[1], ["type"] = TOWNTYPE, ["level"] = 1, ["wildmap"] = TOWNLAND,
			["pic"] = "City_" + account.User["race"], ["country"] = Country(account), ["targetid"] = id, ["datadisplay"] = Display(account),
		};
		return account.TownTile;
	}

	/// <summary>WorldParams: every territory and the town of every account with a character.</summary>
	JsonArray WorldTiles(Account self)
	{
		PlaceTown(self);
		var tiles = new JsonArray();
		foreach (JsonObject each in Territories) tiles.Add(each.DeepClone());
		foreach (Account account in m_Accounts.All)
			if (account.User != null) tiles.Add(PlaceTown(account).DeepClone());
		return tiles;
	}
	#endregion

	#region The map
	/// <summary>RefreshWorldParams: the whole world and its update time (WorldMapManager opens the map with it).</summary>
	[Endpoint("worldmapdataget_")]
	JsonObject WorldMapData(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["dataworlds"] = WorldTiles(account);
		reply["worldupdatetime"] = Accounts.Now;
		reply["datastigmata"] = new JsonArray();
		return reply;
	}

	/// <summary>RefreshWorldParams (ActivitiesManager.RequestLatestWorldData): the world as it is now, and whether the map is open.</summary>
	[Endpoint("refreshworld_")]
	JsonObject RefreshWorld(Account account, Dictionary<string, string> form)
	{
		return WorldMapHours.Tell(WorldMapData(account, form));
	}
	#endregion

	#region Garrison (MERCENARYSTATE.Garrison)
	const int GARRISONSTATE = 18;
	const int GARRISONNONE = 101, GARRISONFAILED = 99;   // ServerResultCode: no mercenary chosen; not the player's own

	/// <summary>A MercenaryActivityParams: mid, type, target (a world tile id), start and finish, param1.</summary>
	static JsonObject Activity(int mercenary, int state, int target, long start, long finish)
	{
		return new JsonObject { ["mid"] = mercenary, ["type"] = state, ["target"] = target.ToString(), ["starttime"] = start, ["finishtime"] = finish, ["param1"] = 0 };
	}

	static JsonObject Mercenary(Account account, int id)
	{
		foreach (JsonNode each in account.Mercenaries)
			if ((int)each["id"] == id) return (JsonObject)each;
		return null;
	}

	JsonArray GarrisonActivities(Account account)
	{
		var activities = new JsonArray();
		foreach (int id in account.Garrison) activities.Add(Activity(id, GARRISONSTATE, (int)PlaceTown(account)["id"], Accounts.Now, 0));
		return activities;
	}

	/// <summary>The account's armies on the world map and its town's guards (the login's activities).</summary>
	JsonArray WorldActivities(Account account)
	{
		ComeHome(account, Accounts.Now);
		JsonArray activities = GarrisonActivities(account);
		foreach (JsonNode each in account.WorldMarches) activities.Add(each.DeepClone());
		return activities;
	}

	/// <summary>
	/// BattleReadiness (ArmyGarrison) → MainControll_AssaultForce: the chosen mercenaries (mercid1.., only those
	/// picked) guard the town from now on; the others leave it. WorldActivitysResponseParams: their activities.
	/// </summary>
	[Endpoint("garrisonselect_")]
	JsonObject GarrisonSelect(Account account, Dictionary<string, string> form)
	{
		var chosen = new List<int>();
		foreach (var field in form)
		{
			int id;
			if (!field.Key.StartsWith("mercid", StringComparison.Ordinal) || !int.TryParse(field.Value, out id)) continue;
			if (Mercenary(account, id) == null) return Failure(GARRISONFAILED, "Not your mercenary.");
			chosen.Add(id);
		}
		if (chosen.Count == 0) return Failure(GARRISONNONE, "No mercenary chosen.");
		account.Garrison = chosen;
		JsonObject reply = Success();
		reply["datamercactivities"] = GarrisonActivities(account);
		return reply;
	}

	/// <summary>BattleResultParams + datamerc: who guards the player's own town or holds the player's territory (worldtargetparams).</summary>
	[Endpoint("getselfgarrison_")]
	JsonObject SelfGarrison(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		var guards = new JsonArray();
		if (Field(form, "worldtargetparams") == PlaceTown(account)["id"].ToString())
			foreach (int id in account.Garrison) guards.Add(Mercenary(account, id).DeepClone());
		foreach (JsonNode hold in WorldMarchesTo(account, Field(form, "worldtargetparams") ?? "", OCCUPIED)) guards.Add(Mercenary(account, (int)hold["mid"]).DeepClone());
		reply["datamerc"] = guards;
		reply["datamercactivities"] = GarrisonActivities(account);
		return reply;
	}

	/// <summary>RentEnemyMercenarisParams + EnemyGarrisonParams + datamerc: who guards another player's town; no buffs.</summary>
	[Endpoint("getenemygarrison_")]
	JsonObject EnemyGarrison(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		var guards = new JsonArray();
		foreach (Account other in m_Accounts.All)
			if (other.User != null && Field(form, "worldtargetparams") == PlaceTown(other)["id"].ToString())
				foreach (int id in other.Garrison) guards.Add(Mercenary(other, id).DeepClone());
		reply["datamerc"] = guards;
		foreach (string buff in new[] { "territorydefbuff", "stigmataprotectcount", "stigmatacount" }) reply[buff] = 0;
		return reply;
	}
	#endregion

	#region Occupation (MERCENARYSTATE OccupyMove 3 → OccupyBattleing 13 → Occupy 5)
	// OccupyBattleing (OCCUPY_BATTLE): the battle a led fight's BattleManager opens and whose end returns to the map.
	const int OCCUPYMOVE = 3, OCCUPYBATTLE = 13, OCCUPIED = 5, OCCUPYBACK = 9;
	const double REACH = 3.0;             // tiles from the player's town an army may march
	const int SECONDSPERTILE = 30;        // the march's length a tile (WorldUnit.moveTime reads the same)
	const int BATTLETIME = 600, HOLDTIME = 3600;   // seconds a battle may take; an army holds a territory
	const int WILDTROOPS = 20;            // a wild territory's defender leads 20 soldiers a level (a new account's troop, at half its leadership, takes a level 1 one)
	const int ARMY = 5;                   // MainControll_AssaultForce: at most five mercenaries
	const int MAPCLOSED = 103, SAMECOUNTRY = 93;   // FaileOpenWorldMap, WorldBattleFailedAtackCountry
	const int OUTOFREACH = 92, MERCENARYBUSY = 104, OWNEDALREADY = 94;   // ServerResultCode: WorldBattleActiveUnable, FaileActMercenariesOnBattle, WorldBattleFailedAtackOwned

	JsonObject Territory(string id)
	{
		foreach (JsonObject each in Territories)
			if (each["id"].ToString() == id) return each;
		return null;
	}

	/// <summary>The account whose town stands on the tile, null for none.</summary>
	Account TownOwner(string id)
	{
		foreach (Account each in m_Accounts.All)
			if (each.User != null && PlaceTown(each)["id"].ToString() == id) return each;
		return null;
	}

	/// <summary>A wild territory or a player's town: the tiles an army may march to.</summary>
	JsonObject Target(string id)
	{
		Account owner = TownOwner(id);
		return owner != null ? PlaceTown(owner) : Territory(id);
	}

	/// <summary>The march between the player's town and the tile: SECONDSPERTILE a tile, as the client's info shows it (WorldUnit.fRange).</summary>
	static long MarchSeconds(Account account, JsonObject tile) { return (long)(Distance(PlaceTown(account), tile) * SECONDSPERTILE); }

	/// <summary>The army of the march turns for home (MERCENARYSTATE.OccupyBack), a march as long as the way there.</summary>
	static JsonNode WayHome(Account account, JsonNode march, JsonObject tile, long now)
	{
		march["type"] = OCCUPYBACK;
		march["starttime"] = now;
		march["finishtime"] = now + MarchSeconds(account, tile);
		return march;
	}

	/// <summary>The armies whose way home is over are home (the client drops them at their finish time on its own).</summary>
	static void ComeHome(Account account, long now)
	{
		foreach (JsonNode each in account.WorldMarches.ToList())
			if ((int)each["type"] == OCCUPYBACK && (long)each["finishtime"] <= now) account.WorldMarches.Remove(each);
	}

	static double Distance(JsonObject from, JsonObject to)
	{
		double dx = (int)from["tilex"] - (int)to["tilex"], dy = (int)from["tiley"] - (int)to["tiley"];
		return Math.Sqrt(dx * dx + dy * dy);
	}

	List<JsonNode> WorldMarchesTo(Account account, string target, int state)
	{
		var found = new List<JsonNode>();
		foreach (JsonNode each in account.WorldMarches)
			if (each["target"].ToString() == target && (int)each["type"] == state) found.Add(each);
		return found;
	}

	/// <summary>
	/// BattleReadiness (OccupyMapWar) → MainControll_AssaultForce: the army (worldid, mercid1.., merccount) sets
	/// out for a wild territory in reach of the player's town. WorldActivitysResponseParams: the marches, the tile.
	/// </summary>
	[Endpoint("occupybattleconfirm_")]
	JsonObject OccupyConfirm(Account account, Dictionary<string, string> form)
	{
		long now = Accounts.Now;
		if (!WorldMapHours.Open(now)) return Failure(MAPCLOSED, "The world map is closed.");
		JsonObject tile = Target(Field(form, "worldid") ?? "");
		if (tile == null) return Failure(OPERATEDATAERROR, "No such territory.");
		if ((int)tile["targetid"] == (int)account.User["id"]) return Failure(OWNEDALREADY, "The territory is yours already.");
		if ((int)tile["targetid"] != 0 && (int)tile["country"] == Country(account)) return Failure(SAMECOUNTRY, "The territory is your country's.");
		double distance = Distance(PlaceTown(account), tile);
		if (distance > REACH) return Failure(OUTOFREACH, "The territory is out of reach.");
		int count;
		if (!Number(form, "merccount", 1, ARMY, out count)) return Failure(OPERATEDATADISABLE, "Choose the mercenaries to send.");
		ComeHome(account, now);
		var army = new List<int>();
		for (int i = 1; i <= count; i++)
		{
			int id;
			if (!int.TryParse(Field(form, "mercid" + i), out id) || Mercenary(account, id) == null || army.Contains(id)) return Failure(OPERATEDATAERROR, "No such mercenary.");
			foreach (JsonNode march in account.WorldMarches)
				if ((int)march["mid"] == id) return Failure(MERCENARYBUSY, "This mercenary is busy.");
			army.Add(id);
		}
		var marches = new JsonArray();
		foreach (int id in army)
		{
			account.Garrison.Remove(id);
			JsonObject march = Activity(id, OCCUPYMOVE, (int)tile["id"], now, now + MarchSeconds(account, tile));
			account.WorldMarches.Add(march);
			marches.Add(march.DeepClone());
		}
		JsonObject reply = Success();
		reply["datamercactivities"] = marches;
		reply["dataworldunit"] = tile.DeepClone();
		reply["datagamerecords"] = new JsonArray();
		return reply;
	}

	/// <summary>
	/// WorldBattleResponseParams: the army has arrived (targetparams; the client asks once the march's finish
	/// time has passed by its clock, which runs on its frames, as a campaign's march does); its mercenaries
	/// against the territory's defenders (wildMap row) or the town's guards.
	/// </summary>
	[Endpoint("occupybattlestart_")]
	JsonObject OccupyStart(Account account, Dictionary<string, string> form)
	{
		string target = Field(form, "targetparams") ?? "";
		JsonObject tile = Target(target);
		List<JsonNode> marches = WorldMarchesTo(account, target, OCCUPYMOVE);
		if (tile == null || marches.Count == 0) return Failure(23, "No army marches there.");   // TargetWorldActiviesNotExist

		// Held by another player: that player's holding army defends it; a town: its owner's guards.
		Account holder = Holder(tile) ?? TownOwner(target);
		var enemies = new JsonArray();
		foreach (int id in Defenders(holder, tile))
		{
			JsonObject defender = Mercenary(holder, id);
			enemies.Add(new JsonObject
			{
				["did"] = defender["did"].DeepClone(), ["unitnumber"] = defender["unitnumber"].DeepClone(), ["level"] = defender["level"].DeepClone(),
				["military"] = defender["military"].DeepClone(), ["atkpoints"] = defender["atkpoints"].DeepClone(), ["defpoints"] = defender["defpoints"].DeepClone(),
			});
		}
		string row = tile["wildmap"].ToString();
		string[][] lineup = { Split(m_Accounts.Data.Cell("wildMap", "col_1", row, "col_5")), Split(m_Accounts.Data.Cell("wildMap", "col_1", row, "col_6")), Split(m_Accounts.Data.Cell("wildMap", "col_1", row, "col_7")) };
		for (int i = 0; holder == null && i < lineup[0].Length && i < lineup[1].Length && i < lineup[2].Length; i++)
			enemies.Add(new JsonObject
			{
				["did"] = int.Parse(lineup[0][i]), ["unitnumber"] = int.Parse(lineup[1][i]), ["level"] = int.Parse(lineup[2][i]),
				["military"] = int.Parse(lineup[2][i]) * WILDTROOPS, ["atkpoints"] = 0, ["defpoints"] = 0,
			});
		var mercenaries = new JsonArray();
		foreach (JsonNode march in marches)
		{
			march["type"] = OCCUPYBATTLE;
			march["finishtime"] = Accounts.Now + BATTLETIME;
			mercenaries.Add(Mercenary(account, (int)march["mid"]).DeepClone());
		}
		return BattleStartReply(mercenaries, enemies, marches, 1);
	}

	/// <summary>Who defends the tile for its holder: the army holding the territory, or the town's guards.</summary>
	List<int> Defenders(Account holder, JsonObject tile)
	{
		if (holder == null) return new List<int>();
		if ((int)tile["type"] == TOWNTYPE) return holder.Garrison;
		return WorldMarchesTo(holder, tile["id"].ToString(), OCCUPIED).Select(hold => (int)hold["mid"]).ToList();
	}

	/// <summary>The account holding a territory, null when it is wild.</summary>
	Account Holder(JsonObject tile)
	{
		foreach (Account each in m_Accounts.All)
			if (each.Held.Contains(tile)) return each;
		return null;
	}

	static string[] Split(string list) { return (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries); }
	#endregion

	#region The battle's end
	/// <summary>
	/// The battle the client fought (auto or led) for the territory or town (targetparams): each side's troops
	/// left (mercid{i}units, enemy{j}units, the defenders in the order the battle's start gave them). Won when
	/// no defender is left: the territory becomes the player's, the army holds it (MERCENARYSTATE.Occupy), and
	/// the world hears of it (a broadcast); a town stays its owner's. Lost, or a town's battle: the army marches
	/// home (OccupyBack). BattleResultParams: the result, the mercenaries, their activities, the tile, the report.
	/// </summary>
	[Endpoint("occupybattlechk_")]
	JsonObject OccupyCheck(Account account, Dictionary<string, string> form)
	{
		long now = Accounts.Now;
		string target = Field(form, "targetparams") ?? "";
		JsonObject tile = Target(target);
		Account town = TownOwner(target);
		List<JsonNode> battles = WorldMarchesTo(account, target, OCCUPYBATTLE);
		int mercenaryCount, enemyCount;
		if (tile == null || battles.Count == 0) return Failure(23, "No battle there.");   // TargetWorldActiviesNotExist
		if (!Number(form, "merccount", 0, ARMY, out mercenaryCount) || !Number(form, "enemycount", 0, ARMY, out enemyCount))
			return Failure(OPERATEDATAERROR, "The battle's result is missing.");
		bool standing = false;
		var posted = new List<int>();
		int[] troops = battles.ConvertAll(b => (int)Mercenary(account, (int)b["mid"])["military"]).ToArray();
		for (int i = 1; i <= mercenaryCount; i++)
		{
			int id, left;
			if (!int.TryParse(Field(form, "mercid" + i), out id) || !battles.Exists(b => (int)b["mid"] == id) || !Number(form, "mercid" + i + "units", 0, int.MaxValue, out left))
				return Failure(OPERATEDATAERROR, "No such mercenary in this battle.");
			JsonObject mercenary = Mercenary(account, id);
			mercenary["military"] = Math.Min((int)mercenary["military"], left);
			standing |= left > 0;
			posted.Add(id);
		}
		bool won = standing;
		Account holder = Holder(tile) ?? town;
		List<int> defenders = Defenders(holder, tile);
		for (int j = 1; j <= enemyCount; j++)
		{
			int left;
			if (!Number(form, "enemy" + j + "units", 0, int.MaxValue, out left)) return Failure(OPERATEDATAERROR, "The battle's result is missing.");
			won &= left == 0;
			// The defenders keep the troops they have left.
			if (j <= defenders.Count) Mercenary(holder, defenders[j - 1])["military"] = Math.Min((int)Mercenary(holder, defenders[j - 1])["military"], left);
		}

		var activities = new JsonArray();
		foreach (JsonNode battle in battles)
		{
			// The client posts the mercenaries still standing; the others fell with all their soldiers.
			if (!posted.Contains((int)battle["mid"])) Mercenary(account, (int)battle["mid"])["military"] = 0;
			if (won && town == null)
			{
				battle["type"] = OCCUPIED;
				battle["starttime"] = now;
				battle["finishtime"] = now + HOLDTIME;
				activities.Add(battle.DeepClone());
			}
			else activities.Add(WayHome(account, battle, tile, now).DeepClone());   // the client's result message names the tile of the first activity
		}
		if (won && town == null)
		{
			// The holder's army is beaten and the territory is no longer theirs.
			if (holder != null)
			{
				foreach (JsonNode hold in WorldMarchesTo(holder, target, OCCUPIED)) holder.WorldMarches.Remove(hold);
				holder.Held.Remove(tile);
			}
			tile["country"] = Country(account);
			tile["targetid"] = account.User["id"].DeepClone();
			tile["datadisplay"] = Display(account);
			account.Held.Add(tile);
			// WorldBroadCastListUnit: "<the territory>,<who took it>" (its name as the client writes it, 5120).
			string name = string.Format(m_Accounts.Data.Cell("string", "col_1", "5120", "col_3") ?? "Lv{0} {1}", tile["level"], m_Accounts.Data.Cell("string", "col_1", TypeName((int)tile["type"]), "col_3"));
			string context = name + "," + account.User["name"] + (holder == null ? "" : "," + holder.User["name"]);
			m_Broadcasts.Add(new JsonObject { ["id"] = m_Broadcasts.Count + 1, ["context"] = context, ["updatetime"] = now });
		}

		JsonObject reply = Success();
		reply["battleresult"] = won;
		reply["datamercactivities"] = activities;
		reply["dataworldunit"] = tile.DeepClone();
		reply["datagamerecords"] = new JsonArray();
		reply["databattlereport"] = new JsonObject
		{
			["id"] = account.BattleReports.Count + 1, ["reporttitle"] = Field(form, "reporttitle") ?? "", ["reportdetails"] = Field(form, "reportdetails") ?? "[]",
			["time"] = now, ["isread"] = false, ["outcome"] = won, ["type"] = town == null ? 4 : 3,   // REPORTTYPE WorldOccupiedReport: an occupation battle; WorldATKReport: a town's
		};
		Experience(account, (JsonObject)reply["databattlereport"], battles, troops, won ? StageExperience(tile["level"].ToString()) : 0);
		reply["datamercenaries"] = account.Mercenaries.DeepClone();
		account.BattleReports.Add(reply["databattlereport"].DeepClone());
		return reply;
	}

	/// <summary>The string row of a territory kind's name (WorldMapUnitUI: Farm 5103, Forest 5106, Lake 5104).</summary>
	static string TypeName(int type) { return type == 2 ? "5103" : type == 3 ? "5106" : type == 4 ? "5104" : "5219"; }
	#endregion

	#region Broadcast
	/// <summary>WorldParamsData.DATAWORLDBROADCAST: what happened in the world in the last thirty minutes.</summary>
	[Endpoint("worldbroadcast_")]
	JsonObject WorldBroadcast(Account account, Dictionary<string, string> form)
	{
		var recent = new JsonArray();
		foreach (JsonNode each in m_Broadcasts)
			if ((long)each["updatetime"] > Accounts.Now - 1800) recent.Add(each.DeepClone());
		JsonObject reply = Success();
		reply["dataworldbroadcast"] = recent;
		return reply;
	}
	#endregion

	#region The hold's end (OccupyResultParams)
	/// <summary>
	/// The army holding the territory (targetparams) marches home: with the territory's yield (its wildMap row's
	/// food, water, wood, material, capped by the town's store) unless the hold was given up. The territory goes
	/// back to the wild. OccupyResultParams: the town, the mercenaries, the way home, the tile.
	/// </summary>
	JsonObject EndHold(Account account, Dictionary<string, string> form, bool gains)
	{
		long now = Accounts.Now;
		string target = Field(form, "targetparams") ?? "";
		JsonObject tile = Territory(target);
		List<JsonNode> holds = WorldMarchesTo(account, target, OCCUPIED);
		if (tile == null || holds.Count == 0) return Failure(106, "No army holds it.");   // FailedFindTerritoryActivity
		var activities = new JsonArray();
		foreach (JsonNode hold in holds) activities.Add(WayHome(account, hold, tile, now).DeepClone());
		var town = new JsonObject();
		string[] resources = { "food", "water", "wood", "material" };
		int max = (int)account.Town["maxResource"];
		for (int i = 0; i < resources.Length; i++)
		{
			string key = resources[i] + "Current";
			if (gains) account.Town[key] = Math.Min(max, (int)account.Town[key] + CampaignInt(m_Accounts.Data.Rows("wildMap", "col_1", tile["wildmap"].ToString())[0], "col_" + (8 + i)));
			town[key] = account.Town[key].DeepClone();
		}
		tile["country"] = 0;
		tile["targetid"] = 0;
		tile.Remove("datadisplay");
		account.Held.Remove(tile);
		JsonObject reply = Success();
		reply["datatown"] = town;
		reply["datamercenaries"] = account.Mercenaries.DeepClone();
		reply["datagamerecords"] = new JsonArray();
		reply["dataworldunit"] = tile.DeepClone();
		reply["datamercactivities"] = activities;
		return reply;
	}

	/// <summary>The army called back (WorldMapUnitUI's back button, or the queue once the hold is over).</summary>
	[Endpoint("occupychk_")]
	JsonObject OccupyCheckBack(Account account, Dictionary<string, string> form) { return EndHold(account, form, true); }

	/// <summary>The queue: the hold finished now.</summary>
	[Endpoint("occupydone_")]
	JsonObject OccupyDone(Account account, Dictionary<string, string> form) { return EndHold(account, form, true); }

	/// <summary>The queue: the hold given up, nothing gathered.</summary>
	[Endpoint("occupycancel_")]
	JsonObject OccupyCancel(Account account, Dictionary<string, string> form) { return EndHold(account, form, false); }
	#endregion

	#region A march's speed-up and cancel, the way home's speed-up (WorldMapUnitUI's buttons, the queue)
	const int MARCHSPEEDUP = 16, HOMESPEEDUP = 17;   // ConvenienceType: ForceOccupyWorldSpeedUp, ForceOccupyWorldReturnSpeedUp

	/// <summary>The price of a convenience (CONVENIENCEPRICES) paid from the user's crystals; false when they are short.</summary>
	static bool Pay(Account account, int type)
	{
		int price = CONVENIENCEPRICES.Where(p => p[0] == type).Select(p => p[1]).FirstOrDefault();
		if ((int)account.User["crystal"] < price) return false;
		account.User["crystal"] = (int)account.User["crystal"] - price;
		return true;
	}

	/// <summary>
	/// The army marching to targetparams is there now, for crystals. WorldBattleChangeResponseParams: the user's
	/// crystals, the marches arrived (the client then starts the battle), startbattle.
	/// </summary>
	[Endpoint("occupybattlespeedup_")]
	JsonObject MarchSpeedUp(Account account, Dictionary<string, string> form)
	{
		List<JsonNode> marches = WorldMarchesTo(account, Field(form, "targetparams") ?? "", OCCUPYMOVE);
		if (marches.Count == 0) return Failure(23, "No army marches there.");   // TargetWorldActiviesNotExist
		if (!Pay(account, MARCHSPEEDUP)) return Failure(CRYSTALSHORT, "Not enough crystals.");
		foreach (JsonNode march in marches) march["finishtime"] = Accounts.Now;
		JsonObject reply = Success();
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		reply["datagamerecords"] = new JsonArray();
		reply["datamercactivities"] = new JsonArray(marches.Select(m => m.DeepClone()).ToArray());
		reply["startbattle"] = true;
		return reply;
	}

	/// <summary>The army marching to targetparams turns back: it is home at once (the client drops the march). WorldBattleChangeResponseParams.</summary>
	[Endpoint("occupybattlecancel_")]
	JsonObject MarchCancel(Account account, Dictionary<string, string> form)
	{
		List<JsonNode> marches = WorldMarchesTo(account, Field(form, "targetparams") ?? "", OCCUPYMOVE);
		if (marches.Count == 0) return Failure(23, "No army marches there.");   // TargetWorldActiviesNotExist
		foreach (JsonNode march in marches) account.WorldMarches.Remove(march);
		JsonObject reply = Success();
		reply["datagamerecords"] = new JsonArray();
		reply["datamercactivities"] = new JsonArray();
		return reply;
	}

	/// <summary>The army on its way home from targetparams is home now, for crystals. BaseAccountPointResponseParams: the user's crystals.</summary>
	[Endpoint("backtownspeedup_")]
	JsonObject HomeSpeedUp(Account account, Dictionary<string, string> form)
	{
		List<JsonNode> returns = WorldMarchesTo(account, Field(form, "targetparams") ?? "", OCCUPYBACK);
		if (returns.Count == 0) return Failure(23, "No army comes home from there.");   // TargetWorldActiviesNotExist
		if (!Pay(account, HOMESPEEDUP)) return Failure(CRYSTALSHORT, "Not enough crystals.");
		foreach (JsonNode march in returns) account.WorldMarches.Remove(march);
		JsonObject reply = Success();
		reply["datauser"] = new JsonObject { ["crystal"] = account.User["crystal"].DeepClone() };
		return reply;
	}
	#endregion

	#region Conscription of the guards (WorldMapUnitUI's conscript-all)
	const int CONSCRIPTFULL = 108;   // ServerResultCode.MercConscriptFull

	/// <summary>
	/// The guards of the player's town or the army holding the player's territory (targetparams) refilled to
	/// their full troops (MercenaryUnit.uMaxMilitaryCount), each soldier paid in the town's resources as its
	/// unit row asks (col_10..13), as far as the store allows. The town, all mercenaries (datamerc), the cost.
	/// </summary>
	[Endpoint("occupymercconscriptterritory_")]
	JsonObject ConscriptGuards(Account account, Dictionary<string, string> form)
	{
		string target = Field(form, "targetparams") ?? "";
		var guards = new List<int>();
		if (target == PlaceTown(account)["id"].ToString()) guards.AddRange(account.Garrison);
		foreach (JsonNode hold in WorldMarchesTo(account, target, OCCUPIED)) guards.Add((int)hold["mid"]);
		string[] resources = { "food", "water", "wood", "material" };
		int[] paid = new int[4];
		int soldiers = 0;
		foreach (int id in guards)
		{
			JsonObject mercenary = Mercenary(account, id);
			string row = mercenary["did"].ToString(), unit = mercenary["unitnumber"].ToString();
			int leader = CampaignInt(m_Accounts.Data.Rows("mercenary", "col_1", row)[0], "col_16"), level = (int)mercenary["level"];
			int need = leader + leader * (level - 1) * 2 / 100 - (int)mercenary["military"];
			var price = new int[4];
			int affordable = need;
			for (int i = 0; i < 4; i++)
			{
				price[i] = CampaignInt(m_Accounts.Data.Rows("unit", "col_1", unit)[0], "col_" + (10 + i));
				if (price[i] > 0) affordable = Math.Min(affordable, ((int)account.Town[resources[i] + "Current"]) / price[i]);
			}
			if (affordable <= 0) continue;
			for (int i = 0; i < 4; i++)
			{
				account.Town[resources[i] + "Current"] = (int)account.Town[resources[i] + "Current"] - price[i] * affordable;
				paid[i] += price[i] * affordable;
			}
			mercenary["military"] = (int)mercenary["military"] + affordable;
			soldiers += affordable;
		}
		if (soldiers == 0) return Failure(CONSCRIPTFULL, "No soldier to conscript.");
		JsonObject reply = Success();
		var town = new JsonObject();
		foreach (string each in resources) town[each + "Current"] = account.Town[each + "Current"].DeepClone();
		reply["datatown"] = town;
		reply["datagamerecords"] = new JsonArray();
		reply["datamerc"] = account.Mercenaries.DeepClone();
		reply["conscriptCost"] = string.Format("{0} soldiers: food {1}, water {2}, wood {3}, material {4}", soldiers, paid[0], paid[1], paid[2], paid[3]);
		return reply;
	}
	#endregion
}
