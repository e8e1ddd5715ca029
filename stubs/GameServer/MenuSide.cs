// Stands in for the game server's menu services: the world map's open hours that every reply tells
// (allowedWorldMap, worldmapstarttime, worldmapclosetime: the menu's world map button opens only
// between them), and the invite codes (InviteCodeWnd, INVITECODE_DEFINE): each user's own code, how
// many players entered it, and a friend's code entered once.
using System.Collections.Generic;
using System.Text.Json.Nodes;

/// <summary>The world map's open hours of each day in the region's zone (Accounts.Day): from Opens to Closes
/// o'clock, all day unless a test's own call sets them.</summary>
public static class WorldMapHours
{
	public static int Opens = 0, Closes = 24;

	/// <summary>Today's open window (unix seconds, as the client reads times) and whether it is open now.</summary>
	internal static JsonObject Tell(JsonObject reply)
	{
		long now = Accounts.Now;
		reply["allowedWorldMap"] = Open(now);
		reply["worldmapstarttime"] = DayStart(now) + Opens * 3600L;
		reply["worldmapclosetime"] = DayStart(now) + Closes * 3600L;
		return reply;
	}

	/// <summary>Whether the map is open at that time: outside its hours the map's actions are refused.</summary>
	internal static bool Open(long now) { return DayStart(now) + Opens * 3600L <= now && now < DayStart(now) + Closes * 3600L; }

	static long DayStart(long now) { return Accounts.Day(now) * 86400 - Accounts.REGIONHOURS * 3600; }
}

internal sealed partial class Account
{
	public bool InviteCodeEntered;   // this player entered a friend's code
	public int InvitedCount;         // players who entered this player's code
}

internal sealed partial class GameSide
{
	const int INVITEMAX = 5;   // invited players that earn the inviter a reward
	// ServerResultCode the client shows for a code entered already or not valid (VItemCodeHasBeenInputed 73,
	// VItemCodeInValid 74: strings 13043, 13044); DisabledInviteCode (57) has no message in BaseFlow.
	const int CODEUSED = 73, CODEINVALID = 74;

	// A user's own code: its user id, in letters and digits.
	static string InviteCode(Account account) { return "F" + ((int)account.User["id"] * 7919 + 100003).ToString(); }

	/// <summary>The player's code, how many entered it (of INVITEMAX) and whether the player entered one.</summary>
	[Endpoint("invitecodeget_")]
	JsonObject InviteCodeGet(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["datainvitecode"] = InviteCode(account);
		reply["beInputCount"] = account.InvitedCount;
		reply["beInputMax"] = INVITEMAX;
		reply["inputInviteCodeCheck"] = account.InviteCodeEntered;
		return reply;
	}

	/// <summary>friendcode: another user's code, once per player.</summary>
	[Endpoint("invitecodeinput_")]
	JsonObject InviteCodeInput(Account account, Dictionary<string, string> form)
	{
		if (account.InviteCodeEntered) return Failure(CODEUSED, "An invite code was entered already.");
		string code = (Field(form, "friendcode") ?? "").Trim().ToUpperInvariant();
		foreach (Account friend in m_Accounts.All)
			if (friend != account && friend.User != null && InviteCode(friend) == code)
			{
				account.InviteCodeEntered = true;
				friend.InvitedCount++;
				return Success();
			}
		return Failure(CODEINVALID, "No such invite code.");
	}
}
