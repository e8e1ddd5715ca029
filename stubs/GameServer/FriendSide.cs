// Stands in for the game server's friends: one relation per pair of players (FriendUnit: the asking
// user, the asked friend, the answer), kept in memory beside the accounts; requests, answers, gifts,
// the search of players one may ask, the break-off.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

/// <summary>A relation from User to Friend: asked (0), friends (1), turned down (-1), broken off (-2).</summary>
internal sealed class FriendRelation
{
	public Account User, Friend;
	public int Respones;          // ResponesType
	public long UpdateTime, GiftTime;
}

internal sealed partial class GameSide
{
	// ResponesType: askBreakOff -2, askRefusal -1, askForConfirm 0, asConfirm 1.
	const int FRIENDBROKEN = -2, FRIENDREFUSED = -1, FRIENDASKED = 0, FRIENDS = 1;
	const int FRIENDMAX = 30, FRIENDSEARCHCOUNT = 10;
	const int FRIENDCOUNTMAX = 82;   // kFailureCode_FriendCountMax: string 11530
	const int FRIENDMAXRECORDTYPE = 59;   // GAMERECORDTYPEPARAMS.friendparamsmaxcount

	/// <summary>The record of how many friends the account may have (sent with the login's records).</summary>
	static JsonObject FriendMaxRecord(Account account)
	{
		return new JsonObject { ["id"] = 500, ["uid"] = account.User["id"].DeepClone(), ["type"] = FRIENDMAXRECORDTYPE, ["param1"] = FRIENDMAX, ["param2"] = 0, ["group"] = 0, ["time"] = Accounts.Now };
	}
	readonly List<FriendRelation> m_Friends = new List<FriendRelation>();

	/// <summary>The names in friendname: one name, or a JSON array of names (the lists' "all" buttons).</summary>
	static List<string> FriendNames(Dictionary<string, string> form)
	{
		string field = (Field(form, "friendname") ?? "").Trim();
		if (!field.StartsWith("[")) return field == "" ? new List<string>() : new List<string> { field };
		try { return JsonNode.Parse(field).AsArray().Select(n => n.ToString()).ToList(); }
		catch (Exception) { return new List<string>(); }
	}

	FriendRelation Relation(Account a, Account b) { return m_Friends.FirstOrDefault(r => r.User == a && r.Friend == b); }

	// The relation from a to b, made or changed to respones.
	void Relate(Account a, Account b, int respones)
	{
		FriendRelation relation = Relation(a, b);
		if (relation == null) m_Friends.Add(relation = new FriendRelation { User = a, Friend = b });
		relation.Respones = respones;
		relation.UpdateTime = Accounts.Now;
	}

	static JsonObject FriendPart(FriendRelation relation)
	{
		return new JsonObject
		{
			["username"] = relation.User.User["name"].DeepClone(), ["friendname"] = relation.Friend.User["name"].DeepClone(),
			["userlevel"] = relation.User.User["level"].DeepClone(), ["friendlevel"] = relation.Friend.User["level"].DeepClone(),
			["userlogintime"] = relation.User.User["finallogintime"].DeepClone(), ["friendlogintime"] = relation.Friend.User["finallogintime"].DeepClone(),
			["respones"] = relation.Respones, ["updatetime"] = relation.UpdateTime, ["gifttime"] = relation.GiftTime,
		};
	}

	int FriendCount(Account account) { return m_Friends.Count(r => r.User == account && r.Respones == FRIENDS); }

	/// <summary>
	/// FriendDataSetParams / FriendDataResponseParams: every relation the player is in (datafriends), also those
	/// turned down or broken off, so the client drops them; the friend records (gifts today, the friend limit).
	/// </summary>
	JsonObject FriendReply(Account account)
	{
		JsonObject reply = Success();
		reply["datafriends"] = new JsonArray(m_Friends.Where(r => r.User == account || r.Friend == account).Select(r => (JsonNode)FriendPart(r)).ToArray());
		reply["friendupdatetime"] = Accounts.Now;
		return reply;
	}

	[Endpoint("usersfrienddataget_")]
	JsonObject FriendData(Account account, Dictionary<string, string> form) { return FriendReply(account); }

	/// <summary>
	/// FriendUserDataSetParams: players the player may ask (datafriendusers: not itself, not a friend, not asked
	/// either way), those last seen first.
	/// </summary>
	[Endpoint("userfrienddatasearch_")]
	JsonObject FriendSearch(Account account, Dictionary<string, string> form)
	{
		var rows = new JsonArray();
		foreach (Account each in m_Accounts.All.Where(a => a.User != null && a != account)
			.Where(a => !m_Friends.Any(r => (r.User == account && r.Friend == a || r.User == a && r.Friend == account) && r.Respones >= FRIENDASKED))
			.OrderByDescending(a => (long)a.User["finallogintime"]).Take(FRIENDSEARCHCOUNT))
			rows.Add(new JsonObject { ["name"] = each.User["name"].DeepClone(), ["level"] = each.User["level"].DeepClone(), ["finallogintime"] = each.User["finallogintime"].DeepClone() });
		JsonObject reply = Success();
		reply["datafriendusers"] = rows;
		reply["frienduserupdatetime"] = Accounts.Now;
		return reply;
	}

	/// <summary>The player asks each user in friendname (by name) to be friends; a friend or one asked already stays as is.</summary>
	[Endpoint("userfriendrequest_")]
	JsonObject FriendRequest(Account account, Dictionary<string, string> form)
	{
		List<Account> asked = FriendNames(form).Select(UserNamed).ToList();
		if (asked.Count == 0 || asked.Any(a => a == null || a == account)) return Failure(GUILDCREATENAMEDISABLE, "No such player.");
		if (FriendCount(account) >= FRIENDMAX) return Failure(FRIENDCOUNTMAX, "The friend list is full.");
		foreach (Account friend in asked)
		{
			FriendRelation mine = Relation(account, friend), theirs = Relation(friend, account);
			if (mine != null && mine.Respones >= FRIENDASKED || theirs != null && theirs.Respones >= FRIENDASKED) continue;
			Relate(account, friend, FRIENDASKED);
		}
		return FriendReply(account);
	}

	/// <summary>The users in friendname, each of whom asked the player to be friends; null if any did not.</summary>
	List<Account> Asking(Account account, Dictionary<string, string> form)
	{
		List<Account> asking = FriendNames(form).Select(UserNamed).ToList();
		return asking.Count == 0 || asking.Any(a => a == null || Relation(a, account)?.Respones != FRIENDASKED) ? null : asking;
	}

	/// <summary>The player takes each asking user in friendname as a friend: the relation both ways.</summary>
	[Endpoint("userfriendrequestaccept_")]
	JsonObject FriendAccept(Account account, Dictionary<string, string> form)
	{
		List<Account> asking = Asking(account, form);
		if (asking == null) return Failure(OPERATEDATADISABLE, "No such request.");
		if (FriendCount(account) + asking.Count > FRIENDMAX) return Failure(FRIENDCOUNTMAX, "The friend list is full.");
		foreach (Account friend in asking)
		{
			Relate(friend, account, FRIENDS);
			Relate(account, friend, FRIENDS);
		}
		return FriendReply(account);
	}

	/// <summary>The player turns down each asking user in friendname.</summary>
	[Endpoint("userfriendrequestrefusal_")]
	JsonObject FriendRefuse(Account account, Dictionary<string, string> form)
	{
		List<Account> asking = Asking(account, form);
		if (asking == null) return Failure(OPERATEDATADISABLE, "No such request.");
		foreach (Account friend in asking) Relate(friend, account, FRIENDREFUSED);
		return FriendReply(account);
	}

	/// <summary>The player and the friend in friendname are friends no more, both ways.</summary>
	[Endpoint("userfriendrelationsbreakoffservice_")]
	JsonObject FriendBreakOff(Account account, Dictionary<string, string> form)
	{
		List<Account> friends = FriendNames(form).Select(UserNamed).ToList();
		if (friends.Count == 0 || friends.Any(a => a == null || Relation(account, a)?.Respones != FRIENDS)) return Failure(OPERATEDATADISABLE, "Not a friend.");
		foreach (Account friend in friends)
		{
			Relate(account, friend, FRIENDBROKEN);
			Relate(friend, account, FRIENDBROKEN);
		}
		return FriendReply(account);
	}

	/// <summary>A gift to each friend in friendname, once a server day per friend (the relation's gifttime).</summary>
	[Endpoint("userfriendsendgiftservice_")]
	JsonObject FriendGift(Account account, Dictionary<string, string> form)
	{
		List<FriendRelation> relations = FriendNames(form).Select(name => Relation(account, UserNamed(name))).ToList();
		long now = Accounts.Now;
		if (relations.Count == 0 || relations.Any(r => r == null || r.Respones != FRIENDS || Accounts.Day(r.GiftTime) == Accounts.Day(now)))
			return Failure(OPERATEDATADISABLE, "No gift to that friend today.");
		foreach (FriendRelation relation in relations)
		{
			relation.GiftTime = now;
			relation.UpdateTime = now;
		}
		return FriendReply(account);
	}
}
