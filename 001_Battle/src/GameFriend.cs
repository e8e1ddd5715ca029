/*
 * Opens the friend screen in three stages: start background music and make sure the shared
 * interlude exists, load the friend background on the active layer, then load the FriendWND window
 * on the other-window layer. The interlude is destroyed only in that last callback, once the
 * window has arrived.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GameFriend")]
public class GameFriend : BaseFlow
{
	public const string TARGETPATH = "Friend";


	public override void initializeingVirtualFunction()
	{
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);

		if (BaseFlow.interLudeObject != null){
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
			return;
		};

		DownLoadManage.LoadUI(this, GLoader.TargetLayer.HideLayer, "Interlude", "Loading", delegate(GameObject received){
			BaseFlow.interLudeObject = received;
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		});

	}
	public override void startloadingVirtualFunction(){
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETPATH, "FriendBackGround", delegate(GameObject received){
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETPATH, typeof(FriendWND).Name, delegate(GameObject received){
			// Destroying it here rather than earlier keeps the interlude alive until both the
			// background and the window have loaded.
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}

}
