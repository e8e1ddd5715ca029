// Stands in for the game server's tutorial service: the step a tutorial talk line reports
// (LieutenantTalkWND, lieutenantTalk_.php with tutorialSteps), kept in the account's game record,
// answered with the record's flags under the GAMERECORDPARAMS names GameActiveFlags reads.
using System.Collections.Generic;
using System.Text.Json.Nodes;

internal sealed partial class GameSide
{
	const int TUTORIALTALK = 5;   // LieutenantTalkType.Tutorials

	/// <summary>
	/// tutorialSteps: a step the account's lieutenant's tutorial lines report (a Tutorials row of the
	/// lieutenantTalk table sent to the server, col_49, whose rank col_3 is the step), not below the
	/// step reached.
	/// </summary>
	[Endpoint("lieutenantTalk_")]
	JsonObject LieutenantTalk(Account account, Dictionary<string, string> form)
	{
		int step;
		if (!Number(form, "tutorialSteps", 1, Accounts.TUTORIALDONE, out step) || !IsTutorialStep(account, step))
			return Failure(OPERATEDATAERROR, "No such tutorial step.");
		if (step < (int)account.Record["tutorialsSteps"]) return Failure(OPERATEDATADISABLE, "This tutorial step is done already.");
		m_Accounts.TutorialStep(account, step);
		JsonObject reply = Success();
		foreach (string key in new[] { "tutorialsSteps", "controlPanel", "buildingPanel" }) reply[key] = account.Record[key].DeepClone();
		reply["systemPanel"] = 0;
		return reply;
	}

	bool IsTutorialStep(Account account, int step)
	{
		foreach (var row in m_Accounts.Data.Rows("lieutenantTalk", "col_5", account.User["lieutenant"].ToString()))
		{
			string type, rank, send;
			if (row.TryGetValue("col_7", out type) && type == TUTORIALTALK.ToString() && row.TryGetValue("col_3", out rank) && rank == step.ToString()
				&& row.TryGetValue("col_49", out send) && int.TryParse(send, out int sent) && sent > 0) return true;
		}
		return false;
	}
}
