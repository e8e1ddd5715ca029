// Stands in for the game server's mail between players: each account's received mail (MailUnit), kept
// in memory beside the accounts; sent by user name, read, deleted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

internal sealed partial class Account
{
	public readonly List<JsonObject> Mails = new List<JsonObject>();   // received mail (MailUnit), oldest first
}

internal sealed partial class GameSide
{
	// MAILSTATE: UnReader 1, Reader 2.
	const int MAILUNREAD = 1, MAILREAD = 2;
	// The text SendMailWND answers with its own prompt (a reply of success, as it reads it).
	const string NORECEIVER = "Receiver do not exist.";
	int m_NextMailId = 1;

	Account UserNamed(string name)
	{
		name = name?.Trim();
		return string.IsNullOrEmpty(name) ? null : m_Accounts.All.FirstOrDefault(a => a.User != null && string.Equals((string)a.User["name"], name, StringComparison.OrdinalIgnoreCase));
	}

	JsonObject MailNamed(Account account, Dictionary<string, string> form)
	{
		return account.Mails.FirstOrDefault(m => ((int)m["mailid"]).ToString() == Field(form, "mailid"));
	}

	/// <summary>GetMailParams: the player's mail (datamail), newest first.</summary>
	[Endpoint("mailget_")]
	JsonObject MailGet(Account account, Dictionary<string, string> form)
	{
		JsonObject reply = Success();
		reply["datamail"] = new JsonArray(Enumerable.Reverse(account.Mails).Select(m => (JsonNode)m.DeepClone()).ToArray());
		return reply;
	}

	/// <summary>A mail (subject, content, face) to the user named receiver, unread in their mail.</summary>
	[Endpoint("mailsend_")]
	JsonObject MailSend(Account account, Dictionary<string, string> form)
	{
		string subject = Field(form, "subject"), content = Field(form, "content");
		if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(content)) return Failure(OPERATEDATAERROR, "Subject or content missing.");
		Account receiver = UserNamed(Field(form, "receiver"));
		if (receiver == null)
		{
			JsonObject none = Success();
			none["resultMessage"] = NORECEIVER;
			return none;
		}
		receiver.Mails.Add(new JsonObject
		{
			["mailid"] = m_NextMailId++, ["subject"] = subject, ["content"] = content, ["face"] = Field(form, "face") ?? "",
			["state"] = MAILUNREAD, ["sender"] = account.User["name"].DeepClone(), ["senderid"] = account.User["id"].DeepClone(),
			["sendtime"] = Accounts.Now, ["itemnumber"] = 0,
		});
		return Success();
	}

	/// <summary>The mail mailid of the player's is read (state 2) or unread (1).</summary>
	[Endpoint("mailstateupdate_")]
	JsonObject MailState(Account account, Dictionary<string, string> form)
	{
		JsonObject mail = MailNamed(account, form);
		int state;
		if (mail == null || !Number(form, "state", MAILUNREAD, MAILREAD, out state)) return Failure(OPERATEDATAERROR, "No such mail.");
		mail["state"] = state;
		return Success();
	}

	/// <summary>The mail mailid leaves the player's mail.</summary>
	[Endpoint("maildelete_")]
	JsonObject MailDelete(Account account, Dictionary<string, string> form)
	{
		JsonObject mail = MailNamed(account, form);
		if (mail == null) return Failure(OPERATEDATAERROR, "No such mail.");
		account.Mails.Remove(mail);
		return Success();
	}
}
