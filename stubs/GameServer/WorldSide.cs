// Stands in for the game server's world-map service: one small world per server (a few territories
// from the wildMap rows, and the town of every account it holds), served in the keys the client's
// world classes read (WorldUnit: id, tilex, tiley, level, type, country, targetid, pic, wildmap,
// datadisplay; GameRecordUnit towncountrybelong), and the endpoints the world map posts.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public JsonObject TownTile;   // the WorldUnit of the account's town on the world map
	public List<int> Garrison = new List<int>();   // the mercenaries (ids) that guard the town
}

internal sealed partial class GameSide
{
	#region The world
	// WorldUnit.MAPTYPE of the tiles served: Farm 2, Forest 3, Lake 4, Town 6.
	const int TOWNTYPE = 6, TOWNTILEBASE = 100;
	const int COUNTRYRECORDTYPE = 219;   // GAMERECORDTYPEPARAMS.towncountrybelong (param1: the country)
	const int COUNTRIES = 4;             // WorldMapUnit: 1 saint, 2 beast, 3 dark, 4 monster
	// The territories: id, tile x, tile y, MAPTYPE, wildMap row (its level, picture and defenders).
	static readonly int[][] TERRITORIES = { new[] { 1, 9, 9, 2, 1 }, new[] { 2, 10, 8, 3, 2 }, new[] { 3, 16, 16, 4, 3 } };
	// Where the towns stand, in the order the accounts are made (then again from the first).
	static readonly int[][] TOWNSPOTS = { new[] { 8, 8 }, new[] { 11, 9 }, new[] { 9, 10 }, new[] { 8, 10 } };

	List<JsonObject> m_Territories;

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
			["id"] = TOWNTILEBASE + id, ["tilex"] = spot[0], ["tiley"] = spot[1], ["type"] = TOWNTYPE, ["level"] = 1, ["wildmap"] = 0,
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

	/// <summary>BattleResultParams + datamerc: who guards the player's own town (worldtargetparams).</summary>
	[Endpoint("getselfgarrison_")]
	JsonObject SelfGarrison(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		var guards = new JsonArray();
		if (Field(form, "worldtargetparams") == PlaceTown(account)["id"].ToString())
			foreach (int id in account.Garrison) guards.Add(Mercenary(account, id).DeepClone());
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
}
