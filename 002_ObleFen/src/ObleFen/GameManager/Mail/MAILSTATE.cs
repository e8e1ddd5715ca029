using ObleFen;
using UnityEngine;
using static ObleFen.GameManager.GLoader;

namespace ObleFen.GameManager.Mail
{
	/// <summary>
	/// None is zero, so a default value means no state.
	/// </summary>
	public enum MAILSTATE
	{
		None,
		UnReader,
		Reader,
		// 已領取 (a mail whose attachment was taken)
		Claimed,
		// Other names the mail buttons use.
		UNREAD = UnReader, READ = Reader
	}
}
