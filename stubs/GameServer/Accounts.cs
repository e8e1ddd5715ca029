// Stands in for the game server's player store: in memory, one Account per sign-in id
// (garnorexauthaccid), its session id, and once created its user, town, buildings, mercenaries,
// skills, items and records, kept as the JSON parts the client's reply classes read
// (UserParams/USERPARAMS, TownUnit/TOWNPARAMS, BuildUnit/BUILDPARAMS, MercenaryUnit,
// MercenarySkill, ItemUnit, GameRecordParams/GAMERECORDPARAMS, GameRecordUnit).
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public string AccId;
	public string Sid;
	public JsonObject Info = new JsonObject { ["points"] = 0, ["vippoints"] = 0, ["worldmappoints"] = 0, ["isgm"] = false };
	public JsonObject User, Town, Record, ResourceRecord;
	public JsonArray Buildings = new JsonArray(), Mercenaries = new JsonArray(), Skills = new JsonArray(), Items = new JsonArray();
	public long GiftDay = -1;      // server day of the last login gift taken
	public int GiftStreak;         // login gifts taken on consecutive days
}

internal sealed class Accounts
{
	#region Rules of a new player
	// The client reads times as unix seconds in its region's zone (Localize, TW = +8 h); days
	// (login gifts) turn over at that zone's midnight.
	public const int REGIONHOURS = 8;
	const int RESOURCEPERIOD = 60;             // seconds per production step (resourcelastupdatetime.param1)
	const int RESOURCERECORDTYPE = 217;        // GAMERECORDTYPEPARAMS.resourcelastupdatetime
	public const double PRODUCTIONRATE = 1.0;  // GameActivityRecordParams rate of each resource
	const int STARTRESOURCE = 500, MAXRESOURCE = 5000, MAXPEOPLE = 50;
	const int STARTGOLD = 1000, STARTCRYSTAL = 50, STARTCRUSADE = 10;
	// MenuButtonControll of a new account, before the tutorial: MainTown, MainMercenary, System, Announce.
	const int STARTMENU = 1 | 1 << 2 | 1 << 9 | 1 << 13;
	// The tutorial (lieutenantTalk_): the step the code treats as done, and the buttons each step
	// reached opens: from 1 MainStore, MainPack, MainPost, MainProfile, MainBar; from 30 MainQuest,
	// MainArmy, MainGuild, MainRank, Serial, MainLieutenant, InviteCode, Repost; at 59 every button
	// the menu knows (MainTown .. Quit, with MainMap the world map).
	public const int TUTORIALDONE = 59;
	static readonly int[][] TUTORIALMENU =
	{
		new[] { 1, 1 << 5 | 1 << 6 | 1 << 7 | 1 << 10 | 1 << 15 },
		new[] { 30, 1 << 1 | 1 << 4 | 1 << 8 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 16 | 1 << 17 },
		new[] { TUTORIALDONE, (1 << 19) - 1 },
	};
	// BuildTypeControll: Farmhouse, Well, Sawmill, Mine, House, Storehouse may be built.
	const int STARTBUILDTYPES = 1 << 27 | 1 << 5 | 1 << 6 | 1 << 7 | 1 << 8 | 1 << 9 | 1 << 10 | 1 << 1 | 1;
	// SystemControll flags of the town's arrival windows: ShowAnnouncement, ShowDailyReward.
	public const int SHOWTUTORIAL = 1, SHOWNEWS = 1 << 1, SHOWLOGINGIFT = 1 << 2;   // + ShowTutorials: the tutorial's talks
	public const int GIFTDAYS = 9;             // loginGift rows 1..9, one per day of a streak
	// The starting buildings: BuildType and plot (the mapUnit rows of that type), level 1.
	static readonly int[][] STARTBUILDINGS = { new[] { 1, 2, 2 }, new[] { 2, 1, 1 }, new[] { 3, 1, 2 }, new[] { 4, 1, 3 }, new[] { 5, 2, 1 } };
	static readonly string[] RESOURCES = { "food", "water", "wood", "material" };   // BuildType 2..5 make them
	// The starting mercenaries one may pick (CreateUser_Mercenary.MercenaryID), the lieutenants
	// (Lieutenants 1..4) and the races (RACETYPE 1..5).
	static readonly HashSet<int> STARTMERCENARIES = new HashSet<int> { 4031, 4024, 4014, 4010 };
	public const int LIEUTENANTS = 4, RACES = 5, NAMELENGTH = 8;
	#endregion

	readonly DataFile m_Data;
	readonly Dictionary<string, Account> m_ByAccId = new Dictionary<string, Account>();
	readonly Dictionary<string, Account> m_BySid = new Dictionary<string, Account>();
	readonly Dictionary<string, Account> m_UserNames = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
	readonly Dictionary<string, Account> m_TownNames = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
	int m_NextId = 1;

	public Accounts(DataFile data) { m_Data = data; }
	public DataFile Data { get { return m_Data; } }

	public static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
	public static long Day(long unixSeconds) { return (unixSeconds + REGIONHOURS * 3600) / 86400; }

	/// <summary>The account of a sign-in id (made on first sight) with a new session.</summary>
	public Account SignIn(string accId)
	{
		Account account;
		if (!m_ByAccId.TryGetValue(accId, out account)) m_ByAccId[accId] = account = new Account { AccId = accId };
		if (account.Sid != null) m_BySid.Remove(account.Sid);
		account.Sid = Guid.NewGuid().ToString("N");
		m_BySid[account.Sid] = account;
		return account;
	}

	public IEnumerable<Account> All { get { return m_ByAccId.Values; } }

	public Account BySession(string sid)
	{
		Account account;
		return sid != null && m_BySid.TryGetValue(sid, out account) ? account : null;
	}

	#region Names
	/// <summary>Empty, too long, or containing a filterName word.</summary>
	public bool IsBanned(string name)
	{
		if (string.IsNullOrWhiteSpace(name) || name.Trim().Length > NAMELENGTH) return true;
		foreach (var row in m_Data.Rows("filterName"))
		{
			string word;
			if (row.TryGetValue("col_2", out word) && name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0) return true;
		}
		return false;
	}

	public bool UserNameTaken(string name, Account self) { Account owner; return name != null && m_UserNames.TryGetValue(name.Trim(), out owner) && owner != self; }
	public bool TownNameTaken(string name, Account self) { Account owner; return name != null && m_TownNames.TryGetValue(name.Trim(), out owner) && owner != self; }

	/// <summary>A new name for the user or (town) the town; the old one is free again.</summary>
	public void Rename(Account account, string name, bool town)
	{
		Dictionary<string, Account> names = town ? m_TownNames : m_UserNames;
		JsonObject owner = town ? account.Town : account.User;
		names.Remove((string)owner["name"]);
		owner["name"] = name = name.Trim();
		names[name] = account;
		if (town) account.User["territoryName"] = name;
	}
	#endregion

	#region Create user
	public bool IsStartMercenary(int id) { return STARTMERCENARIES.Contains(id) && m_Data.Cell("mercenary", "col_1", id.ToString(), "col_1") != null; }

	/// <summary>Makes the user, the town with its starting buildings, the first mercenary and the records.</summary>
	public void Create(Account account, string userName, string townName, int race, int lieutenant, int mercenary, int month, int day)
	{
		int id = m_NextId++;
		long now = Now;
		userName = userName.Trim();
		townName = townName.Trim();
		m_UserNames[userName] = account;
		m_TownNames[townName] = account;

		account.User = new JsonObject
		{
			["id"] = id, ["aid"] = account.AccId, ["name"] = userName, ["race"] = race, ["level"] = 1, ["exp"] = 0,
			["prestige"] = 0, ["reward"] = 0, ["crystal"] = STARTCRYSTAL, ["gold"] = STARTGOLD, ["crusade"] = STARTCRUSADE,
			["lieutenant"] = lieutenant, ["birthdayMon"] = month + 1, ["birthdayDay"] = day + 1,
			["territoryName"] = townName, ["introduction"] = "", ["finallogintime"] = now, ["armyBattleConquers"] = 0,
		};

		int townId = id;
		account.Town = new JsonObject
		{
			["id"] = townId, ["uid"] = id, ["wid"] = 0, ["worldX"] = id % 100, ["worldY"] = id / 100,
			["name"] = townName, ["allPeople"] = 0, ["maxPeople"] = MAXPEOPLE, ["maxResource"] = MAXRESOURCE, ["isDefault"] = true,
		};
		foreach (string each in RESOURCES)
		{
			account.Town[each + "Current"] = STARTRESOURCE;
			account.Town[each + "Percentage"] = 100;
			account.Town[each + "Output"] = 0;
		}

		foreach (int[] start in STARTBUILDINGS)
		{
			int type = start[0];
			account.Buildings.Add(new JsonObject
			{
				["id"] = account.Buildings.Count + 1, ["tid"] = townId, ["type"] = type, ["level"] = 1, ["tilex"] = start[1], ["tiley"] = start[2],
				// ELOPATOWNGRIDACTIVE.NoActive: standing, nothing queued.
				["fromaction"] = -1, ["qaction"] = -1, ["qstarttime"] = 0, ["qtime"] = 0, ["qlevel"] = 1,
			});
			// Hourly output of a resource building: its building row's effect (col_13).
			if (type >= 2 && type <= 5)
			{
				string effect = m_Data.Cell("building", "col_1", (type * 100 + 1).ToString(), "col_13");
				string key = RESOURCES[type - 2] + "Output";
				account.Town[key] = (int)account.Town[key] + (effect == null ? 0 : int.Parse(effect));
			}
		}

		string mercenaryRow = mercenary.ToString();
		string leader = m_Data.Cell("mercenary", "col_1", mercenaryRow, "col_16");
		// Its troop: the first unit of its rank path (col_22); its soldiers: half its leadership (col_16), room to conscript.
		string[] units = (m_Data.Cell("mercenary", "col_1", mercenaryRow, "col_22") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
		account.Mercenaries.Add(new JsonObject
		{
			["id"] = 1, ["did"] = mercenary, ["level"] = 1, ["exp"] = 0, ["hp"] = 100, ["unitnumber"] = units.Length > 0 ? int.Parse(units[0]) : 0,
			["military"] = leader == null ? 0 : int.Parse(leader) / 2, ["atkpoints"] = 0, ["defpoints"] = 0, ["nice"] = 0,
			["lock"] = false, ["systemlock"] = false, ["isdefault"] = true, ["createtime"] = now,
		});
		// The mercenary's skills at the levels its row gives (col_25 ids, col_26 levels).
		string[] skills = (m_Data.Cell("mercenary", "col_1", mercenaryRow, "col_25") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
		string[] ranks = (m_Data.Cell("mercenary", "col_1", mercenaryRow, "col_26") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < skills.Length; i++)
			account.Skills.Add(new JsonObject { ["msid"] = i + 1, ["mid"] = 1, ["skilldatanum"] = int.Parse(skills[i]), ["skillrank"] = i < ranks.Length ? int.Parse(ranks[i]) : 1 });

		account.Record = new JsonObject
		{
			["id"] = id, ["uid"] = id, ["time"] = now, ["keepLoginCount"] = 0, ["isGetLoginGift"] = 0, ["tutorialsSteps"] = 0,
			["controlPanel"] = STARTMENU, ["buildingPanel"] = STARTBUILDTYPES, ["systemPanel"] = 0,
			["isFirstLoginGift"] = false, ["dailyLoginGiftRange"] = GIFTDAYS,
		};
		account.ResourceRecord = new JsonObject
		{
			["id"] = 1, ["uid"] = id, ["type"] = RESOURCERECORDTYPE, ["param1"] = RESOURCEPERIOD, ["param2"] = townId, ["group"] = 0, ["time"] = now,
		};
	}
	#endregion

	#region Tutorial
	/// <summary>Moves the tutorial on to step and opens the buttons of the steps reached.</summary>
	public void TutorialStep(Account account, int step)
	{
		account.Record["tutorialsSteps"] = step;
		int menu = (int)account.Record["controlPanel"];
		foreach (int[] opens in TUTORIALMENU)
			if (step >= opens[0]) menu |= opens[1];
		account.Record["controlPanel"] = menu;
	}
	#endregion

	#region Town resources
	/// <summary>
	/// Adds what the town made since the resource record's time, in whole production steps
	/// (output per hour, capped at the town's maximum), and moves the record's time on by those
	/// steps, as GameRecordsParams.outputValueWithRecord counts it.
	/// </summary>
	public void Produce(Account account, long now)
	{
		long since = (long)account.ResourceRecord["time"];
		long steps = (now - since) / RESOURCEPERIOD;
		if (steps <= 0) return;
		int max = (int)account.Town["maxResource"];
		foreach (string each in RESOURCES)
		{
			int current = (int)account.Town[each + "Current"];
			long made = (long)Math.Floor((int)account.Town[each + "Output"] * steps * RESOURCEPERIOD / 3600.0 * PRODUCTIONRATE);
			if (current < max) account.Town[each + "Current"] = (int)Math.Min(max, current + made);
		}
		account.ResourceRecord["time"] = since + steps * RESOURCEPERIOD;
	}

	public JsonObject TownResources(Account account)
	{
		var part = new JsonObject();
		foreach (string each in RESOURCES) part[each + "Current"] = account.Town[each + "Current"].DeepClone();
		return part;
	}
	#endregion

	#region Login gift
	/// <summary>
	/// Brings the gift state to today: 2 = taken today, 1 = a new day's gift waits, 0 = none taken
	/// yet; a missed day or a full round of GIFTDAYS starts the streak again.
	/// </summary>
	public void UpdateGift(Account account, long now)
	{
		long today = Day(now);
		if (account.GiftDay < today - 1 || (account.GiftDay < today && account.GiftStreak >= GIFTDAYS)) account.GiftStreak = 0;
		account.Record["keepLoginCount"] = account.GiftStreak;
		account.Record["isGetLoginGift"] = account.GiftDay == today ? 2 : account.GiftDay < 0 ? 0 : 1;
		account.Record["dailyLoginGiftRange"] = GIFTDAYS;
	}

	/// <summary>Today's gift (the loginGift row of the streak's next day) into the bag; null when taken already.</summary>
	public JsonObject TakeGift(Account account, long now)
	{
		UpdateGift(account, now);
		if ((int)account.Record["isGetLoginGift"] == 2) return null;
		string item = m_Data.Cell("loginGift", "col_1", (account.GiftStreak + 1).ToString(), "col_2");
		if (item == null) return null;
		account.GiftStreak++;
		account.GiftDay = Day(now);
		UpdateGift(account, now);
		return AddItem(account, int.Parse(item));
	}

	public JsonObject AddItem(Account account, int dataNumber)
	{
		foreach (JsonNode each in account.Items)
			if ((int)each["datanumber"] == dataNumber)
			{
				each["count"] = (int)each["count"] + 1;
				return (JsonObject)each;
			}
		var unit = new JsonObject { ["id"] = account.Items.Count + 1, ["datanumber"] = dataNumber, ["count"] = 1, ["maxcount"] = 99 };
		account.Items.Add(unit);
		return unit;
	}
	#endregion

	#region Transfer
	/// <summary>The account of a sign-in id, or null.</summary>
	public Account Find(string accId)
	{
		Account account;
		return accId != null && m_ByAccId.TryGetValue(accId, out account) ? account : null;
	}

	/// <summary>
	/// Moves the account to the sign-in id accId (the device it was transferred to): that id's own
	/// account goes, the old id signs in to a new account, and both sessions end.
	/// </summary>
	public void MoveTo(Account account, string accId)
	{
		Account old = Find(accId);
		if (old != null && old.Sid != null) m_BySid.Remove(old.Sid);
		if (account.Sid != null) m_BySid.Remove(account.Sid);
		account.Sid = null;
		m_ByAccId.Remove(account.AccId);
		account.AccId = accId;
		if (account.User != null) account.User["aid"] = accId;
		m_ByAccId[accId] = account;
	}
	#endregion
}
