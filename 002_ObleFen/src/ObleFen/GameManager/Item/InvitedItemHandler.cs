using Newtonsoft.Json.Linq;
using UnityEngine;
using ObleFen.Common.INVITECODE_DEFINE;
using ObleFen.GameManager.Client;

namespace ObleFen.GameManager.Item
{
	/// <summary>
	/// Asks once whether players entered this player's invite code since the last check; the
	/// items they earned are added to the bag. Removes itself when done.
	/// </summary>
	[AddComponentMenu("ObleFen/InviteCode/InvitedItemHandler")]
	public class InvitedItemHandler : MonoBehaviour
	{
		void Start()
		{
			RequestFlowManager.postRequest(InviteCodePostDomain.INVOTECODERECEIVEDBYINVITED, ClientParams.pushSID(), onCountCheckFinish, delegate { Destroy(this); });
		}

		void onCountCheckFinish(BaseParams receivedParams)
		{
			JToken items;
			AllItemsParams bag = GData.Instance.GetParam<AllItemsParams>();
			if (bag != null && receivedParams.tryGetValue(InviteCodePostKey.RECEIVEDITEMBYINVITED, out items))
				bag.Replace(new AllItemsParams(items));
			Destroy(this);
		}
	}
}
