/*
 * Opens the lieutenant screen. Unlike its siblings, start-loading chains both loads: first the
 * background, then the LieutenantWND window with its listener set up, and only then does it report
 * the stage done. The finish stage just destroys the shared interlude and defers to the base
 * implementation.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GameLieutenant")]
public class GameLieutenant : BaseFlow
{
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
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, "Lieutenant", "LieutenantBackground", loadLieutenantBackgroundFinish);
	}

	/// <summary>
	/// Runs as the background's load callback, so the window is always requested after the
	/// background exists.
	/// </summary>
	private void loadLieutenantBackgroundFinish(GameObject receivedActive){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, "Lieutenant", typeof(LieutenantWND).Name, delegate(GameObject received){
			var chatGUI = received.GetComponent<LieutenantWND>();
			chatGUI.setupListener();
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
		base.finishVirtualFunction();
	}
}
