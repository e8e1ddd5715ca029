using ObleFen;
using ObleFen.GameManager.User;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static ObleFen.GameManager.GLoader;

namespace ObleFen.GameManager.Friend
{
	/// <summary>
	/// None is zero and the page kinds count up from one in declaration order.
	/// </summary>
	public enum FriendPageType{
		None = 0,
		askForConfirm,
		asConfirm,
		searchForNew,
	}

	/// <summary>
	/// Values run from -2 upward, so askForConfirm is 0 and asConfirm is 1; reordering changes what
	/// each number means.
	/// </summary>
	public enum ResponesType
	{
		askBreakOff = -2,
		askRefusal,
		askForConfirm,
		asConfirm,
		// Other names the chat window uses: ignored, accepted, still waiting.
		Ignore = askRefusal, Accept = asConfirm, None = askForConfirm,
	}
}
