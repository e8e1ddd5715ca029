/*
 * Opens the report screen in three stages: start background music and make sure the shared
 * interlude exists, load the report background on the active layer, then load ReportWND on the
 * other-window layer.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Report;

[AddComponentMenu("ObleFen/BaseFlow/GameReport")]
public class GameReport : BaseFlow
{
	public const string TARGETFLODER = "Report";
	public override void initializeingVirtualFunction(){
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);
		// An interlude left by an earlier flow is reused, and initialization completes without a
		// load.
		if (BaseFlow.interLudeObject != null){
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
			return;
		};
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.HideLayer, "Interlude", "Loading", delegate(GameObject received){
			BaseFlow.interLudeObject = received;
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
		});

	}

	//---------------------------------------------------
	public override void startloadingVirtualFunction(){
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETFLODER, "ReportBackGround", delegate(GameObject received){
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}
	//---------------------------------------------------
	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(ReportWND).Name, delegate(GameObject received){
			// The interlude is destroyed only after ReportWND has loaded, and then the finish
			// stage is reported.
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}
}
