/*
 * Lets callers register, remove and invoke voidListenerByString delegates, each kept under a
 * string ID given with every call.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface ParamsCallBackInterface
	{
			void PushDelegate (string stringID, GameManager.GLoader.voidListenerByString receivedDelegate);
			void RemoveDelegate (string stringID, GameManager.GLoader.voidListenerByString removeCallBack);
			void CallDelegate (string stringID);
	}
}
