// Stands in for the game server's chat: the lines said on the world, guild and race channels (ChatUnit),
// kept in memory; a player reads the lines of the channels it may hear since its last reading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public int ChatsFetched;   // the id the next line takes when the account last fetched the chat (chatget_, chatsend_)
}

internal sealed partial class GameSide
{
	// CHANNELFLAG: WORLD 1, GUILD 2, RACE 3.
	const int CHATWORLD = 1, CHATGUILD = 2, CHATRACE = 3;
	const int CHATLENGTH = 60, CHATKEPT = 100;
	const int NOTALLOWEDCHAT = 90;   // kFailureCode_NotAllowedChat: ChatTalking shows string 2007 with the message
	readonly List<JsonObject> m_Chats = new List<JsonObject>();   // oldest first
	int m_NextChatId = 1;

	// Whether the player hears the line: the world, its guild's, its race's.
	static bool Hears(Account account, JsonObject line)
	{
		switch ((int)line["channel"])
		{
			case CHATGUILD: return InGuild(account) && account.Guild.Id == (int)line["guildid"];
			case CHATRACE: return (int)account.User["race"] == (int)line["race"];
			default: return true;
		}
	}

	// The lines the player hears said at or after chatupdatetime (the client keeps each id once).
	IEnumerable<JsonObject> HeardSince(Account account, Dictionary<string, string> form)
	{
		long since;
		if (!long.TryParse(Field(form, "chatupdatetime"), out since)) since = 0;
		return m_Chats.Where(line => (long)line["time"] >= since && Hears(account, line));
	}

	/// <summary>ChatsSetParams: the lines heard since chatupdatetime (datachats), and the time to ask from next.</summary>
	JsonObject ChatReply(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["datachats"] = new JsonArray(HeardSince(account, form).Select(line => (JsonNode)line.DeepClone()).ToArray());
		reply["chatupdatetime"] = Accounts.Now;
		account.ChatsFetched = m_NextChatId;
		return reply;
	}

	[Endpoint("chatget_")]
	JsonObject ChatGet(Account account, Dictionary<string, string> form) { return ChatReply(account, form); }

	/// <summary>needupdate: whether a line was said since chatupdatetime, and since the account last fetched the chat,
	/// that the player hears (a start's first check carries the client's default time, not that of a read).</summary>
	[Endpoint("chatcheck_")]
	JsonObject ChatCheck(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["needupdate"] = HeardSince(account, form).Any(line => (int)line["id"] >= account.ChatsFetched);
		return reply;
	}

	/// <summary>The player says content on channel (the guild's only in a guild); the reply as chatget_'s.</summary>
	[Endpoint("chatsend_")]
	JsonObject ChatSend(Account account, Dictionary<string, string> form)
	{
		string content = (Field(form, "content") ?? "").Trim();
		int channel;
		if (content == "" || content.Length > CHATLENGTH) return Failure(NOTALLOWEDCHAT, "A line of 1 to " + CHATLENGTH + " letters.");
		if (!Number(form, "channel", CHATWORLD, CHATRACE, out channel)) return Failure(NOTALLOWEDCHAT, "No such channel.");
		if (channel == CHATGUILD && !InGuild(account)) return Failure(NOTALLOWEDCHAT, "Not in a guild.");
		m_Chats.Add(new JsonObject
		{
			["id"] = m_NextChatId++, ["channel"] = channel, ["content"] = content, ["speaker"] = account.User["name"].DeepClone(),
			["time"] = Accounts.Now, ["guildid"] = InGuild(account) ? account.Guild.Id : 0, ["race"] = account.User["race"].DeepClone(),
		});
		if (m_Chats.Count > CHATKEPT) m_Chats.RemoveAt(0);
		return ChatReply(account, form);
	}
}
