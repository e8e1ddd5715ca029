/*
 * Opens the bag screen. Initialization starts background music and loads the shared interlude if
 * no earlier flow left one, start-loading loads the bag background, and finish loads BagWND on the
 * other-window layer.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GamePack")]
public class GamePack : BaseFlow
{
	public const string TARGETFLODER = "Bag";

	public override void initializeingVirtualFunction()
	{
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);

		// The static interlude is shared across flows. When it is present, nothing is loaded and
		// initialization completes immediately.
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
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETFLODER, "BagBackground", delegate(GameObject received){
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(BagWND).Name, delegate(GameObject received){
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}
}
