// Stands in for the game server's social side: the profile's introduction, the guilds (found, join
// requests, members, donations, message board) and the rankings, kept in memory beside the accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public Guild Guild;          // the guild joined, or asked to join (GuildRank RequestJoin)
	public int GuildRank = -2;   // GuildMemberRank: NotExist -2, RequestJoin -1, President 0, VicePresident 1, Member 3
	public int Contribution;
	public long GuildTime;       // when the player joined the guild or asked to
	public readonly int[] Donated = new int[4];   // food, water, wood, material given to the guild
}

/// <summary>A guild: its name, announcement, members in joining order (the first is the president), requests.</summary>
internal sealed class Guild
{
	public int Id;
	public string Name, Announce = "";
	public int Level = 1, Prestige, Contribution;
	public readonly List<Account> Members = new List<Account>(), Requests = new List<Account>();
	public readonly List<JsonObject> Messages = new List<JsonObject>();   // the board (GuildChatMessageUnit), oldest first
	public int NextMessageId = 1;
	public long LastMessageTime;   // the newest message's time (unix seconds), 0 before the first
}

internal sealed partial class GameSide
{
	#region Result codes of the social side (BaseFlow.onReceivedFailureResponseBase)
	const int ROOMNAMEEXIST = 88;
	const int GUILDCREATENAMEDISABLE = 79;   // kFailureCode_GuildCreateNameRepeatOrDisable: string 11012
	#endregion
	const int GUILDMAXMEMBER = 30, GUILDNAMELENGTH = 12;
	static readonly string[] GUILDRANKNAMES = { "President", "Vice president", "Honorary member", "Member", "Member" };
	readonly List<Guild> m_Guilds = new List<Guild>();

	#region Profile
	/// <summary>The user's new introduction (UserParams.pIntroduction reads it back as introduction).</summary>
	[Endpoint("userintroductionset_")]
	JsonObject SetIntroduction(Account account, Dictionary<string, string> form)
	{
		account.User["introduction"] = Field(form, "introduction") ?? "";
		JsonObject reply = Success();
		reply["introduction"] = account.User["introduction"].DeepClone();
		return reply;
	}
	#endregion

	#region Guild
	Guild GuildNamed(string name) { return m_Guilds.FirstOrDefault(g => string.Equals(g.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase)); }
	static bool InGuild(Account account) { return account.Guild != null && account.GuildRank >= 0; }

	/// <summary>GuildUnit: the guild as its detail pages read it.</summary>
	JsonObject GuildPart(Guild guild)
	{
		Func<int, string> holder = rank => guild.Members.Where(m => m.GuildRank == rank).Select(m => (string)m.User["name"]).FirstOrDefault() ?? "";
		return new JsonObject
		{
			["id"] = guild.Id, ["name"] = guild.Name, ["level"] = guild.Level, ["prestige"] = guild.Prestige, ["rank"] = RankedGuilds().IndexOf(guild) + 1,
			["membercount"] = guild.Members.Count, ["maxmember"] = GUILDMAXMEMBER, ["announce"] = guild.Announce,
			["president"] = holder(0), ["vicepresident"] = holder(1), ["contribution"] = guild.Contribution,
		};
	}

	/// <summary>GuildMemberUnit / GuildUserMemberUnit: a member (or asking player) with its user's name, race and level.</summary>
	static JsonObject MemberPart(Account account)
	{
		return new JsonObject
		{
			["userid"] = (int)account.User["id"], ["guildid"] = account.Guild?.Id ?? 0, ["rank"] = account.GuildRank,
			["rankname"] = account.GuildRank >= 0 ? GUILDRANKNAMES[account.GuildRank] : "", ["contribution"] = account.Contribution,
			["name"] = account.User["name"].DeepClone(), ["race"] = account.User["race"].DeepClone(), ["level"] = account.User["level"].DeepClone(),
			["finallogintime"] = account.User["finallogintime"].DeepClone(), ["jointime"] = account.GuildTime,
			["food"] = account.Donated[0], ["water"] = account.Donated[1], ["wood"] = account.Donated[2], ["material"] = account.Donated[3],
		};
	}

	/// <summary>GuildCheckResponse: the player's guild (dataguild) and standing (dataguildmember), none when not a member.</summary>
	JsonObject GuildReply(Account account)
	{
		JsonObject reply = Success();
		if (InGuild(account)) reply["dataguild"] = GuildPart(account.Guild);
		if (account.Guild != null) reply["dataguildmember"] = MemberPart(account);
		return reply;
	}

	[Endpoint("guildallreadyjoined_")]
	JsonObject GuildJoined(Account account, Dictionary<string, string> form) { return GuildReply(account); }

	/// <summary>A new guild of guildname with the player as its president.</summary>
	[Endpoint("guildcreate_")]
	JsonObject GuildCreate(Account account, Dictionary<string, string> form)
	{
		string name = Field(form, "guildname")?.Trim();
		if (InGuild(account)) return Failure(OPERATEDATADISABLE, "Already in a guild.");
		if (string.IsNullOrEmpty(name) || name.Length > GUILDNAMELENGTH || m_Accounts.IsBanned(name)) return Failure(GUILDCREATENAMEDISABLE, "This guild name cannot be used.");
		if (GuildNamed(name) != null) return Failure(ROOMNAMEEXIST, "This guild name is taken.");
		LeaveGuild(account);
		var guild = new Guild { Id = m_Guilds.Count + 1, Name = name };
		m_Guilds.Add(guild);
		guild.Members.Add(account);
		account.Guild = guild;
		account.GuildRank = 0;
		account.Contribution = 0;
		account.GuildTime = Accounts.Now;
		return GuildReply(account);
	}

	static void LeaveGuild(Account account)
	{
		if (account.Guild == null) return;
		account.Guild.Members.Remove(account);
		account.Guild.Requests.Remove(account);
		account.Guild = null;
		account.GuildRank = -2;
	}

	/// <summary>GuildAnnounceChangeResponse: the guild's new announcement, set by its president, vice president or a member.</summary>
	[Endpoint("guildannounce_")]
	JsonObject GuildAnnounce(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account) || account.GuildRank == 2 || account.GuildRank == 4) return Failure(OPERATEDATADISABLE, "Not allowed to change the announcement.");
		account.Guild.Announce = Field(form, "announce") ?? "";
		JsonObject reply = Success();
		reply["announce"] = account.Guild.Announce;
		return reply;
	}

	/// <summary>The president disbands the guild (every member and asking player is let go); anyone else leaves it.</summary>
	[Endpoint("guilddelete_")]
	JsonObject GuildDelete(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account)) return Failure(OPERATEDATADISABLE, "Not in a guild.");
		Guild guild = account.Guild;
		if (account.GuildRank == 0)
		{
			foreach (Account each in guild.Members.Concat(guild.Requests).ToList()) LeaveGuild(each);
			m_Guilds.Remove(guild);
		}
		else LeaveGuild(account);
		return GuildReply(account);
	}

	/// <summary>processstates true: ask to join guildname; false: withdraw the request.</summary>
	[Endpoint("guilduserjoinrequestprocess_")]
	JsonObject GuildJoinRequest(Account account, Dictionary<string, string> form)
	{
		if (InGuild(account)) return Failure(OPERATEDATADISABLE, "Already in a guild.");
		Guild guild = GuildNamed(Field(form, "guildname"));
		if (guild == null) return Failure(GUILDCREATENAMEDISABLE, "No guild of that name.");
		LeaveGuild(account);
		if (string.Equals(Field(form, "processstates"), "true", StringComparison.OrdinalIgnoreCase))
		{
			guild.Requests.Add(account);
			account.Guild = guild;
			account.GuildRank = -1;
			account.GuildTime = Accounts.Now;
		}
		return GuildReply(account);
	}

	/// <summary>GuildUserMembersParams: the players asking to join the player's guild (datamembers), with the guild.</summary>
	[Endpoint("guildjoinrequestget_")]
	JsonObject GuildRequests(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = GuildReply(account);
		reply["datamembers"] = new JsonArray((InGuild(account) ? account.Guild.Requests : new List<Account>()).Select(a => (JsonNode)MemberPart(a)).ToArray());
		return reply;
	}

	/// <summary>The president or vice president takes in (processstates true) or turns away the asking player processname.</summary>
	[Endpoint("guildjoinrequestprocess_")]
	JsonObject GuildProcessRequest(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account) || account.GuildRank > 1) return Failure(OPERATEDATADISABLE, "Only the president or vice president decides.");
		Guild guild = account.Guild;
		Account asking = guild.Requests.FirstOrDefault(a => string.Equals((string)a.User["name"], Field(form, "processname"), StringComparison.OrdinalIgnoreCase));
		if (asking == null) return Failure(OPERATEDATAERROR, "No such request.");
		bool take = string.Equals(Field(form, "processstates"), "true", StringComparison.OrdinalIgnoreCase);
		if (take && guild.Members.Count >= GUILDMAXMEMBER) return Failure(OPERATEDATADISABLE, "The guild is full.");
		guild.Requests.Remove(asking);
		if (!take) LeaveGuild(asking);
		else { guild.Members.Add(asking); asking.GuildRank = 3; asking.Contribution = 0; asking.GuildTime = Accounts.Now; }
		return GuildReply(account);
	}

	/// <summary>The player's own standing: its guild or the guild it asked to join (datamembers: itself while asking).</summary>
	[Endpoint("guilduserjoinrequestget_")]
	JsonObject GuildOwnRequest(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = GuildReply(account);
		reply["datamembers"] = account.GuildRank == -1 ? new JsonArray(MemberPart(account)) : new JsonArray();
		return reply;
	}

	/// <summary>GuildDetailViewUnit: the guild guildname (a ranking row's detail) and the player's standing in it, if any.</summary>
	[Endpoint("guildsearchdetailwithname_")]
	JsonObject GuildDetail(Account account, Dictionary<string, string> form)
	{
		Guild guild = GuildNamed(Field(form, "guildname"));
		if (guild == null) return Failure(GUILDCREATENAMEDISABLE, "No guild of that name.");
		JsonObject reply = Success();
		reply["dataguild"] = GuildPart(guild);
		if (account.Guild == guild) reply["dataguildmember"] = MemberPart(account);
		return reply;
	}

	Account MemberNamed(Guild guild, string name) { return guild.Members.FirstOrDefault(m => string.Equals((string)m.User["name"], name, StringComparison.OrdinalIgnoreCase)); }

	/// <summary>GuildUserMemberDetailUnit: the member membername's user (datauser) and towns (datatowns), with the guild.</summary>
	[Endpoint("guildcombinememberdetial_")]
	JsonObject GuildMemberDetail(Account account, Dictionary<string, string> form)
	{
		Account member = InGuild(account) ? MemberNamed(account.Guild, Field(form, "membername")) : null;
		if (member == null) return Failure(OPERATEDATAERROR, "No such member.");
		JsonObject reply = GuildReply(account);
		reply["datauser"] = member.User.DeepClone();
		reply["datatowns"] = new JsonArray(member.Town.DeepClone());
		return reply;
	}

	/// <summary>The president or vice president sends away the member kickuserid of a lower rank.</summary>
	[Endpoint("guildkick_")]
	JsonObject GuildKick(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account) || account.GuildRank > 1) return Failure(OPERATEDATADISABLE, "Only the president or vice president sends members away.");
		Account member = account.Guild.Members.FirstOrDefault(m => Field(form, "kickuserid") == ((int)m.User["id"]).ToString());
		if (member == null || member.GuildRank <= account.GuildRank) return Failure(OPERATEDATADISABLE, "Not a member of a lower rank.");
		LeaveGuild(member);
		return GuildReply(account);
	}

	/// <summary>
	/// GuildMemberRankOperateResponse: the president or vice president moves the member membername one
	/// rank up (rankoperate 1: towards vice president) or down (0: towards member), never to its own rank or above.
	/// </summary>
	[Endpoint("guildrankoperate_")]
	JsonObject GuildRankOperate(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account) || account.GuildRank > 1) return Failure(OPERATEDATADISABLE, "Only the president or vice president changes ranks.");
		Account member = MemberNamed(account.Guild, Field(form, "membername"));
		if (member == null || member.GuildRank <= account.GuildRank) return Failure(OPERATEDATADISABLE, "Not a member of a lower rank.");
		int rank = Field(form, "rankoperate") == "1" ? member.GuildRank - 1 : member.GuildRank + 1;
		if (rank <= account.GuildRank || rank < 1) return Failure(OPERATEDATADISABLE, "The highest rank already.");
		if (rank > 3) return Failure(OPERATEDATADISABLE, "The lowest rank already.");
		member.GuildRank = rank;
		JsonObject reply = GuildReply(account);
		reply["datamember"] = MemberPart(member);
		return reply;
	}

	/// <summary>GuildUserMembersParams: the members of the player's guild (datamembers), with the guild.</summary>
	[Endpoint("guildjoinedmembersget_")]
	JsonObject GuildMembers(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = GuildReply(account);
		reply["datamembers"] = new JsonArray((InGuild(account) ? account.Guild.Members : new List<Account>()).Select(a => (JsonNode)MemberPart(a)).ToArray());
		return reply;
	}
	#endregion

	#region Guild donations
	static readonly string[] DONATED = { "food", "water", "wood", "material" };

	/// <summary>
	/// GuildContributeResponse: gives the town's food, water, wood and material (each at most its
	/// stock) to the guild; every unit counts one point of the member's and the guild's contribution.
	/// </summary>
	[Endpoint("guildcontribute_")]
	JsonObject GuildContribute(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account)) return Failure(OPERATEDATADISABLE, "Not in a guild.");
		m_Accounts.Produce(account, Accounts.Now);
		var amounts = new int[4];
		for (int i = 0; i < 4; i++)
			if (!Number(form, DONATED[i], 0, (int)account.Town[DONATED[i] + "Current"], out amounts[i])) return Failure(OPERATEDATAERROR, "Not that much " + DONATED[i] + ".");
		for (int i = 0; i < 4; i++)
		{
			account.Town[DONATED[i] + "Current"] = (int)account.Town[DONATED[i] + "Current"] - amounts[i];
			account.Donated[i] += amounts[i];
			account.Contribution += amounts[i];
			account.Guild.Contribution += amounts[i];
		}
		JsonObject reply = GuildReply(account);
		reply["datatown"] = m_Accounts.TownResources(account);
		return reply;
	}
	#endregion

	#region Guild message board
	/// <summary>
	/// GuildChatMessageResponse: the board as the player may read it (to all, to or from them), newest
	/// first; only the messages after since (the client's finalrequesttime) when given. finalrequesttime
	/// answers the newest message's time: each message's time is after the one before it.
	/// </summary>
	JsonObject BoardReply(Account account, long since = long.MinValue)
	{
		JsonObject reply = Success();
		var rows = new JsonArray();
		if (InGuild(account))
			foreach (JsonObject message in Enumerable.Reverse(account.Guild.Messages))
				if ((long)message["time"] > since && ((string)message["messagetarget"] == "" || (int)message["targetuserid"] == (int)account.User["id"] || (int)message["userid"] == (int)account.User["id"]))
					rows.Add(message.DeepClone());
		reply["datamessages"] = rows;
		reply["finalrequesttime"] = LastMessageTime(account.Guild);
		return reply;
	}

	static long LastMessageTime(Guild guild) { return guild == null || guild.LastMessageTime == 0 ? Accounts.Now - 1 : guild.LastMessageTime; }

	/// <summary>The whole board: the page asks once as it opens (its finalrequesttime then is the moment it asks).</summary>
	[Endpoint("guildmessageget_")]
	JsonObject GuildMessages(Account account, Dictionary<string, string> form) { return BoardReply(account); }

	/// <summary>A message (messagecontent, messageface) to the whole guild or to the member messagetarget.</summary>
	[Endpoint("guildmessagesend_")]
	JsonObject GuildMessageSend(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account)) return Failure(OPERATEDATADISABLE, "Not in a guild.");
		string content = Field(form, "messagecontent"), target = Field(form, "messagetarget") ?? "";
		if (string.IsNullOrEmpty(content)) return Failure(OPERATEDATAERROR, "Empty message.");
		Account reader = account.Guild.Members.FirstOrDefault(m => string.Equals((string)m.User["name"], target, StringComparison.OrdinalIgnoreCase));
		if (target != "" && reader == null) return Failure(OPERATEDATAERROR, "No such member.");
		account.Guild.Messages.Add(new JsonObject
		{
			["messageid"] = account.Guild.NextMessageId++, ["userid"] = account.User["id"].DeepClone(), ["name"] = account.User["name"].DeepClone(),
			["targetuserid"] = reader == null ? 0 : (int)reader.User["id"], ["messagetarget"] = reader == null ? "" : (string)reader.User["name"],
			["messageface"] = Field(form, "messageface") ?? "", ["messagecontent"] = content, ["time"] = account.Guild.LastMessageTime = Math.Max(Accounts.Now, LastMessageTime(account.Guild) + 1),
		});
		long since;
		// The editor adds what it gets to the board: only what came after the board's last reply.
		return BoardReply(account, long.TryParse(Field(form, "finalrequesttime"), out since) ? since : long.MinValue);
	}

	/// <summary>Deletes the messages processmessageid (a JSON array of ids) the player wrote or received; the president any.</summary>
	[Endpoint("guildmessagedelete_")]
	JsonObject GuildMessageDelete(Account account, Dictionary<string, string> form)
	{
		if (!InGuild(account)) return Failure(OPERATEDATADISABLE, "Not in a guild.");
		var ids = new HashSet<int>();
		try { foreach (JsonNode id in JsonNode.Parse(Field(form, "processmessageid") ?? "[]").AsArray()) ids.Add(int.Parse(id.ToString())); }
		catch (Exception) { return Failure(OPERATEDATAERROR, "Bad message list."); }
		int self = (int)account.User["id"];
		account.Guild.Messages.RemoveAll(m => ids.Contains((int)m["messageid"]) && (account.GuildRank == 0 || (int)m["userid"] == self || (int)m["targetuserid"] == self));
		return BoardReply(account);
	}
	#endregion

	#region Rankings
	/// <summary>RankParams datauserrank: every player, by prestige, then level, then name.</summary>
	[Endpoint("userrankget_")]
	JsonObject UserRanking(Account account, Dictionary<string, string> form)
	{
		var rows = new JsonArray();
		foreach (Account each in m_Accounts.All.Where(a => a.User != null)
			.OrderByDescending(a => (int)a.User["prestige"]).ThenByDescending(a => (int)a.User["level"]).ThenBy(a => (string)a.User["name"]))
			rows.Add(new JsonObject
			{
				["rankid"] = rows.Count + 1, ["name"] = each.User["name"].DeepClone(), ["guildname"] = InGuild(each) ? each.Guild.Name : "",
				["race"] = each.User["race"].DeepClone(), ["level"] = each.User["level"].DeepClone(), ["prestige"] = each.User["prestige"].DeepClone(),
				["crusade"] = each.User["crusade"].DeepClone(), ["workforce"] = each.Town["allPeople"].DeepClone(),
			});
		JsonObject reply = Success();
		reply["datauserrank"] = rows;
		return reply;
	}

	/// <summary>
	/// RankParams datamercrank: every player's mercenaries (MercRankUnit), by level, then attack, then
	/// troops; contract is the owner's name; attack and defence as MercenaryUnit counts them (base + add per point).
	/// </summary>
	[Endpoint("mercrankget_")]
	JsonObject MercenaryRanking(Account account, Dictionary<string, string> form)
	{
		DataFile data = m_Accounts.Data;
		Func<JsonNode, string, int> stat = (merc, column) => int.TryParse(data.Cell("mercenary", "col_1", merc["did"].ToString(), column), out int v) ? v : 0;
		var rows = new List<JsonObject>();
		foreach (Account each in m_Accounts.All.Where(a => a.User != null))
			foreach (JsonNode merc in each.Mercenaries)
				rows.Add(new JsonObject
				{
					["did"] = merc["did"].DeepClone(), ["unitnumber"] = merc["unitnumber"].DeepClone(), ["level"] = merc["level"].DeepClone(),
					["military"] = merc["military"].DeepClone(), ["contract"] = each.User["name"].DeepClone(),
					["attack"] = stat(merc, "col_14") + stat(merc, "col_17") * (int)merc["atkpoints"],
					["defense"] = stat(merc, "col_15") + stat(merc, "col_18") * (int)merc["defpoints"],
				});
		var ranked = new JsonArray();
		foreach (JsonObject row in rows.OrderByDescending(r => (int)r["level"]).ThenByDescending(r => (int)r["attack"]).ThenByDescending(r => (int)r["military"]).ThenBy(r => (string)r["contract"]))
		{
			row["rankid"] = ranked.Count + 1;
			ranked.Add(row);
		}
		JsonObject reply = Success();
		reply["datamercrank"] = ranked;
		return reply;
	}

	List<Guild> RankedGuilds() { return m_Guilds.OrderByDescending(g => g.Prestige).ThenByDescending(g => g.Members.Count).ThenBy(g => g.Id).ToList(); }

	/// <summary>RankParams dataguildrank: every guild, by prestige, then members, then founding.</summary>
	[Endpoint("guildrankget_")]
	JsonObject GuildRanking(Account account, Dictionary<string, string> form)
	{
		var rows = new JsonArray();
		foreach (Guild guild in RankedGuilds())
		{
			JsonObject row = GuildPart(guild);
			row["rankid"] = rows.Count + 1;
			rows.Add(row);
		}
		JsonObject reply = Success();
		reply["dataguildrank"] = rows;
		return reply;
	}
	#endregion
}
