/*
 * Opens the profile screen in three stages: make sure the shared interlude exists, load the
 * profile background, then load ProfileWND and set up its listener before destroying the
 * interlude.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GamePack")]
public class GameProfile : BaseFlow
{
	public const string TARGETFLODER = "Profile";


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
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETFLODER, "ProfileBackground", delegate(GameObject received){
			// Once the background has loaded, the main frame is told to disappear before the stage
			// is reported done.
			MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(ProfileWND).Name, delegate(GameObject received){
			var profileWND = received.GetComponent<ProfileWND>();
			// The listener is set up before the interlude is removed and the flow is finished.
			profileWND.SetupListener();
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}
}
