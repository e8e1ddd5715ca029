// Stands in for the game server's account transfer and push registration: cutoverinput_ issues a
// transfer code with the player's password for the account of the device's sign-in id, cutoveruse_
// moves the account of a code and password to the sign-in id of the device that enters them (its
// next login is that account), as CutoverDataResponse reads the reply (cutoverresult, a
// ValidCutoverResult; datacutover, a ValidCutover: account, password, validtime); both come without
// a session (SQLiteManager.loginParams). androidnotifytokenchk_ keeps the device's push
// registration id (NotifyRegistration) for the account.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public string CutoverCode, CutoverPassword;   // the transfer code issued last and its password
	public long CutoverUntil;                     // unix seconds the code is good until
	public string RegistrationId;                 // the device's push registration id
}

internal sealed partial class GameSide
{
	#region ValidCutoverResult
	const int CUTOVERISSUED = -2, CUTOVERDONE = -1, CUTOVERHASACCOUNT = 0, CUTOVEREMPTY = 1, CUTOVERWRONG = 2,
		CUTOVERNOACCOUNT = 3, CUTOVERNOPASSWORD = 4;
	#endregion
	const int CUTOVERDAYS = 7, CUTOVERCODELENGTH = 10;
	const string CUTOVERLETTERS = "abcdefghjkmnpqrstuvwxyz23456789";   // lower case: the client lowers what is typed

	static JsonObject CutoverReply(int result)
	{
		JsonObject reply = Success();
		reply["cutoverresult"] = result;
		return reply;
	}

	/// <summary>password: a new code for the signed-in device's account (one with a character), replacing any earlier one.</summary>
	JsonObject CutoverInput(Dictionary<string, string> form)
	{
		Account account = SignedIn(form) ? m_Accounts.Find(Field(form, "garnorexauthaccid")) : null;
		if (account == null || account.User == null) return CutoverReply(CUTOVERNOACCOUNT);
		string password = Field(form, "password");
		if (string.IsNullOrEmpty(password)) return CutoverReply(CUTOVERNOPASSWORD);

		string code;
		do
		{
			var letters = new char[CUTOVERCODELENGTH];
			for (int i = 0; i < letters.Length; i++) letters[i] = CUTOVERLETTERS[Random.Shared.Next(CUTOVERLETTERS.Length)];
			code = new string(letters);
		} while (CutoverAccount(code) != null);
		account.CutoverCode = code;
		account.CutoverPassword = password;
		account.CutoverUntil = Accounts.Now + CUTOVERDAYS * 86400L;

		JsonObject reply = CutoverReply(CUTOVERISSUED);
		reply["datacutover"] = new JsonObject { ["account"] = code, ["password"] = password, ["validtime"] = account.CutoverUntil };
		return reply;
	}

	/// <summary>account, password: a code still good and its password; the signed-in device must have no character of its own.</summary>
	JsonObject CutoverUse(Dictionary<string, string> form)
	{
		if (!SignedIn(form)) return Failure(NONE, "Not signed in.");
		string code = Field(form, "account"), password = Field(form, "password");
		if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(password)) return CutoverReply(CUTOVEREMPTY);
		Account account = CutoverAccount(code);
		if (account == null || account.CutoverPassword != password) return CutoverReply(CUTOVERWRONG);
		string device = Field(form, "garnorexauthaccid");
		Account own = m_Accounts.Find(device);
		if (own != null && own != account && own.User != null) return CutoverReply(CUTOVERHASACCOUNT);

		account.CutoverCode = account.CutoverPassword = null;
		m_Accounts.MoveTo(account, device);
		return CutoverReply(CUTOVERDONE);
	}

	// The account whose code this is, while the code is good.
	Account CutoverAccount(string code)
	{
		foreach (Account each in m_Accounts.All)
			if (each.CutoverCode == code && each.CutoverUntil > Accounts.Now) return each;
		return null;
	}

	/// <summary>registrationid: the device's push registration id, kept for the account (also before it has a character).</summary>
	JsonObject NotifyToken(Account account, Dictionary<string, string> form)
	{
		string id = Field(form, "registrationid");
		if (string.IsNullOrEmpty(id)) return Failure(OPERATEDATAERROR, "No registration id.");
		account.RegistrationId = id;
		return Success();
	}
}

/// <summary>What the running server holds for a sign-in id (the tests read it).</summary>
public static class ServerAccounts
{
	internal static Accounts Live;

	/// <summary>The push registration id kept for the account of accId, or null.</summary>
	public static string RegistrationId(string accId)
	{
		Account account = Live == null ? null : Live.Find(accId);
		return account == null ? null : account.RegistrationId;
	}
}
