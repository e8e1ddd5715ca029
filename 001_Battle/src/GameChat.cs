/*
 * Opens the chat window in two stages: initialization makes sure the shared interlude object
 * exists, then start-loading loads the chat window and destroys that interlude. Unlike the other
 * flows here, it starts no background music.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GameChat")]
public class GameChat : BaseFlow
{
	public const string TARGETOBJECT = "ChatWND"; 
	public const string TARGETLODER = "Chat";

	public override void initializeingVirtualFunction()
	{
		// A non-null interlude left by an earlier flow is reused, so this stage completes at once
		// without loading another.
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
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETOBJECT, delegate(GameObject received){
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}
}
