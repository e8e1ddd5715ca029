// Stands in for the game server: answers each *_.php the client posts (RequestFlowManager.postRequest,
// a url-encoded form) on the path from sign-in to the town, from the request and the account's state
// (Accounts). Every reply is one JSON object in the envelope BaseParams reads (LoginPostKey: result,
// resultcode, resultMessage, error, allowedWorldMap); the other keys are the ones the reply classes
// read. A request without a known session gets resultcode -1 (session expired).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;

/// <summary>Marks the handler (Account, form) of one endpoint past the start, in the files beside this one.</summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class EndpointAttribute : Attribute
{
	public readonly string Name;
	public EndpointAttribute(string name) { Name = name; }
}

internal sealed partial class GameSide
{
	static readonly Dictionary<string, MethodInfo> s_Endpoints = typeof(GameSide)
		.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
		.Where(m => m.GetCustomAttribute<EndpointAttribute>() != null)
		.ToDictionary(m => m.GetCustomAttribute<EndpointAttribute>().Name);

	#region Result codes (ObleFen.GameManager.Client.ServerResultCode)
	const int SESSIONOUTOFDATE = -1, NONE = 0, OPERATEDATAERROR = 32, OPERATEDATADISABLE = 33;
	#endregion

	// Prices in crystals of the convenience services (ConvenienceType: building speed-up,
	// technology speed-up, building cancel, technology cancel, a world march's and its way home's speed-up).
	static readonly int[][] CONVENIENCEPRICES = { new[] { 20, 5 }, new[] { 21, 5 }, new[] { 22, 0 }, new[] { 23, 0 }, new[] { 16, 5 }, new[] { 17, 3 } };
	const int POSTBOX = 100;

	readonly Accounts m_Accounts;
	readonly List<JsonObject> m_Announces = new List<JsonObject>();

	public GameSide(DataFile data)
	{
		m_Accounts = new Accounts(data);
		ServerAccounts.Live = m_Accounts;
		// The news this server runs (AnnounceUnit; content is "<atlas>:<sprite>" of its picture).
		m_Announces.Add(new JsonObject
		{
			["title"] = "Welcome, new lords!", ["content"] = "Announce:welcome", ["url"] = "",
			["endtime"] = Accounts.Now + 30 * 86400, ["type"] = 0,
		});
		m_Announces.Add(new JsonObject { ["title"] = "Gold sale in the store", ["content"] = "Announce:sale", ["url"] = "page04", ["endtime"] = Accounts.Now + 7 * 86400, ["type"] = 0 });
		m_Announces.Add(CodeNews());
	}

	/// <summary>The reply to one endpoint (file name without ".php") and its form fields.</summary>
	public JsonObject Answer(string endpoint, string host, Dictionary<string, string> form)
	{
		switch (endpoint)
		{
			case "server_check_login_": return CheckLogin(host, form);
			case "serverlogin_": return Login(form);
			case "createuserchk_": return CheckNames(form, null);
			case "cutoverinput_": return CutoverInput(form);
			case "cutoveruse_": return CutoverUse(form);
		}

		Account account = m_Accounts.BySession(Field(form, "sid"));
		if (account == null) return Failure(SESSIONOUTOFDATE, "Session expired.");
		if (endpoint.StartsWith("itemiabpurchaseget_", StringComparison.Ordinal)) return Purchases();
		if (endpoint == "createuser_") return CreateUser(account, form);
		if (endpoint == "androidnotifytokenchk_") return NotifyToken(account, form);
		if (account.User == null) return Failure(OPERATEDATADISABLE, "No character yet.");
		switch (endpoint)
		{
			case "updateResource_": return UpdateResource(account);
			case "getlogingiftrecord_": return LoginGiftRecord(account);
			case "getitem_": return GetItem(account, form);
			case "serverannounce_": return Announces();
			case "invitecodecountcheck_": return InviteRewards();
		}
		MethodInfo handler;
		if (s_Endpoints.TryGetValue(endpoint, out handler)) return (JsonObject)handler.Invoke(this, new object[] { account, form });
		return Failure(NONE, "The stand-in server does not serve " + endpoint + ".php.");
	}

	#region Envelope
	static JsonObject Success()
	{
		return WorldMapHours.Tell(new JsonObject { ["result"] = true, ["resultcode"] = NONE, ["resultMessage"] = "", ["error"] = "" });
	}

	static JsonObject Failure(int code, string message)
	{
		return WorldMapHours.Tell(new JsonObject { ["result"] = false, ["resultcode"] = code, ["resultMessage"] = message, ["error"] = "" });
	}

	static string Field(Dictionary<string, string> form, string key)
	{
		string value;
		return form.TryGetValue(key, out value) ? value : null;
	}

	static bool Number(Dictionary<string, string> form, string key, int min, int max, out int value)
	{
		return int.TryParse(Field(form, key), out value) && value >= min && value <= max;
	}
	#endregion

	#region Sign-in (SQLiteManager.loginParams: garnorexauthaccid, garnorexauthtoken, runtimedevicetype)
	static bool SignedIn(Dictionary<string, string> form)
	{
		return !string.IsNullOrEmpty(Field(form, "garnorexauthaccid")) && !string.IsNullOrEmpty(Field(form, "garnorexauthtoken"));
	}

	/// <summary>targetIP: the address the client reached this server by; its later requests go there.</summary>
	JsonObject CheckLogin(string host, Dictionary<string, string> form)
	{
		if (!SignedIn(form)) return Failure(NONE, "Not signed in.");
		JsonObject reply = Success();
		reply["targetIP"] = host;
		return reply;
	}

	/// <summary>The ClientParams reply: a new session; without a character only the account part.</summary>
	JsonObject Login(Dictionary<string, string> form)
	{
		if (!SignedIn(form)) return Failure(NONE, "Not signed in.");
		Account account = m_Accounts.SignIn(Field(form, "garnorexauthaccid"));
		if (account.User != null) account.User["finallogintime"] = Accounts.Now;
		return ClientReply(account);
	}

	JsonObject ClientReply(Account account)
	{
		long now = Accounts.Now;
		JsonObject reply = Success();
		reply["sid"] = account.Sid;
		reply["servertime"] = now;
		reply["worldupdatetime"] = now;
		reply["dataaccount"] = account.Info.DeepClone();
		if (account.User == null) return reply;

		// The arrival windows the town opens: the tutorial until done, today's login gift while not taken, the news while any runs.
		m_Accounts.UpdateGift(account, now);
		account.Record["systemPanel"] = ((int)account.Record["isGetLoginGift"] < 2 ? Accounts.SHOWLOGINGIFT : 0)
			| (Announces()["dataannounce"].AsArray().Count > 0 ? Accounts.SHOWNEWS : 0)
			| ((int)account.Record["tutorialsSteps"] < Accounts.TUTORIALDONE ? Accounts.SHOWTUTORIAL : 0);

		var prices = new JsonObject();
		foreach (int[] price in CONVENIENCEPRICES) prices[price[0].ToString()] = price[1];

		reply["datauser"] = account.User.DeepClone();
		reply["dataaccount"]["points"] = account.User["gold"].DeepClone();   // AccountParams.POINTS: the gold the gold and rent stores check
		reply["datagamerecord"] = account.Record.DeepClone();
		reply["datagamerecords"] = new JsonArray(account.ResourceRecord.DeepClone());
		foreach (JsonNode each in SlotRecords(account)) reply["datagamerecords"].AsArray().Add(each.DeepClone());
		reply["datagamerecords"].AsArray().Add(QueueRecord(account));
		JsonArray worlds = WorldTiles(account);   // places the town on the world map first
		reply["datatowns"] = new JsonArray(account.Town.DeepClone());
		reply["databuildings"] = account.Buildings.DeepClone();
		reply["datamercenaries"] = account.Mercenaries.DeepClone();
		reply["datamercskills"] = account.Skills.DeepClone();
		reply["dataconvenience"] = prices;
		reply["dataitems"] = account.Items.DeepClone();
		foreach (string empty in new[] { "datamercactivities", "dataquests", "dataworlds", "datatechnologies", "datacampaignevents", "datafriends", "datanewrequests" })
			reply[empty] = new JsonArray();
		reply["datatechnologies"] = account.Technologies.DeepClone();
		reply["dataquests"] = account.Quests.DeepClone();
		reply["datanormalcampaigns"] = new JsonArray(CAMPAIGNS.Select(c => c.DeepClone()).ToArray());   // CampaignNormalRecordParams: the open campaigns, as campaignrecordget_ gives them
		reply["datagamerecords"].AsArray().Add(CrusadeRecord(account));
		reply["datagamerecords"].AsArray().Add(FriendMaxRecord(account));
		foreach (JsonNode each in AdventureRecords(account)) reply["datagamerecords"].AsArray().Add(each);
		foreach (JsonNode each in account.MercenaryActivities) reply["datamercactivities"].AsArray().Add(each.DeepClone());
		reply["datagamerecords"].AsArray().Add(CountryRecord(account));
		reply["dataworlds"] = worlds;
		foreach (JsonNode each in WorldActivities(account)) reply["datamercactivities"].AsArray().Add(each.DeepClone());
		reply["datagamerecords"].AsArray().Add(CrusadeRecoverRecord(account));
		foreach (JsonNode each in account.Marches) reply["datamercactivities"].AsArray().Add(each.DeepClone());
		reply["friendupdatetime"] = now;
		// PostsSetParams / PostParams: the post boxes (empty) and their sizes.
		reply["dataposts"] = new JsonObject
		{
			["posts"] = new JsonArray(), ["normalcount"] = 0, ["specialcount"] = 0,
			["maxnormal"] = POSTBOX, ["warningnormal"] = POSTBOX - 10, ["maxspecial"] = POSTBOX, ["warningspecial"] = POSTBOX - 10,
		};
		reply["postupdatetime"] = now;
		// GameActivityRecordParams: the town's production rates (Accounts.Produce uses the same).
		var rates = new JsonObject();
		foreach (string each in new[] { "food", "water", "wood", "material" }) rates[each + "rate"] = Accounts.PRODUCTIONRATE;
		reply["datagameactivityrecord"] = rates;
		return reply;
	}
	#endregion

	#region Create user
	/// <summary>CreateUserChkParams: each name banned (empty, too long, filtered) or already taken.</summary>
	JsonObject CheckNames(Dictionary<string, string> form, Account self)
	{
		string userName = Field(form, "username"), townName = Field(form, "townname");
		JsonObject reply = Success();
		reply["usernameban"] = m_Accounts.IsBanned(userName);
		reply["usernamerpt"] = m_Accounts.UserNameTaken(userName, self);
		reply["townnameban"] = m_Accounts.IsBanned(townName);
		reply["townnamerpt"] = m_Accounts.TownNameTaken(townName, self);
		return reply;
	}

	/// <summary>
	/// Makes the character from username, townname, race, lientenant (sic), merc, mon and day, and
	/// answers as the login does; names refused as createuserchk_ refuses them.
	/// </summary>
	JsonObject CreateUser(Account account, Dictionary<string, string> form)
	{
		if (account.User != null) return Failure(OPERATEDATADISABLE, "The character exists already.");
		JsonObject names = CheckNames(form, account);
		string[] flags = { "usernameban", "usernamerpt", "townnameban", "townnamerpt" };
		if (Array.Exists(flags, flag => (bool)names[flag]))
		{
			JsonObject refused = Failure(OPERATEDATAERROR, "Name refused.");
			foreach (string flag in flags) refused[flag] = names[flag].DeepClone();
			return refused;
		}

		int race, lieutenant, mercenary, month, day;
		if (!Number(form, "race", 1, Accounts.RACES, out race) || !Number(form, "lientenant", 1, Accounts.LIEUTENANTS, out lieutenant)
			|| !Number(form, "merc", 0, int.MaxValue, out mercenary) || !m_Accounts.IsStartMercenary(mercenary)
			|| !Number(form, "mon", 0, 11, out month) || !Number(form, "day", 0, DateTime.DaysInMonth(2012, month + 1) - 1, out day))
			return Failure(OPERATEDATAERROR, "Race, lieutenant, mercenary or birthday missing.");

		m_Accounts.Create(account, Field(form, "username"), Field(form, "townname"), race, lieutenant, mercenary, month, day);
		return ClientReply(account);
	}
	#endregion

	#region Town arrival
	/// <summary>BattleResultParams as FrameTown reads it: the changed records (datagamerecords) and town (datatown).</summary>
	JsonObject UpdateResource(Account account)
	{
		m_Accounts.Produce(account, Accounts.Now);
		JsonObject reply = Success();
		reply["datagamerecords"] = new JsonArray(account.ResourceRecord.DeepClone());
		reply["datatown"] = m_Accounts.TownResources(account);
		return reply;
	}

	/// <summary>LoginGiftParams: the streak, today's state, whether none was ever taken, the days of a round.</summary>
	JsonObject LoginGiftRecord(Account account)
	{
		m_Accounts.UpdateGift(account, Accounts.Now);
		JsonObject reply = Success();
		foreach (string key in new[] { "keepLoginCount", "isGetLoginGift", "isFirstLoginGift", "dailyLoginGiftRange" })
			reply[key] = account.Record[key].DeepClone();
		return reply;
	}

	/// <summary>getitemtype 3 (keep-login gift): today's gift into the bag, answered as dataitem.</summary>
	JsonObject GetItem(Account account, Dictionary<string, string> form)
	{
		if (Field(form, "getitemtype") != "3") return Failure(OPERATEDATADISABLE, "Only the login gift is served.");
		JsonObject item = m_Accounts.TakeGift(account, Accounts.Now);
		if (item == null) return Failure(OPERATEDATADISABLE, "Today's gift was taken already.");
		JsonObject reply = Success();
		reply["dataitem"] = new JsonArray(item.DeepClone());
		return reply;
	}

	/// <summary>
	/// InvitedItemHandler (opened with the news): the items earned by players who entered this
	/// player's invite code: the stand-in counts the invited players (invitecodeinput_) but has no reward rows, so none.
	/// </summary>
	static JsonObject InviteRewards()
	{
		JsonObject reply = Success();
		reply["dataitems"] = new JsonArray();
		return reply;
	}

	/// <summary>AnnounceParams: the news still running.</summary>
	JsonObject Announces()
	{
		var running = new JsonArray();
		foreach (JsonObject each in m_Announces)
			if ((long)each["endtime"] > Accounts.Now) running.Add(each.DeepClone());
		JsonObject reply = Success();
		reply["dataannounce"] = running;
		return reply;
	}
	#endregion
}
