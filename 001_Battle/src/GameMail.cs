/*
 * Opens the mail screen in three stages: start background music and make sure the shared interlude
 * exists, load the mail background on the active layer, then load MailWND on the other-window
 * layer. Each stage reports completion only from inside its load callback, never before the load
 * returns.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GameMail")]
public class GameMail : BaseFlow
{
	public const string TARGETPATH = "Mail";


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
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETPATH, "MailBackGround", delegate(GameObject received){
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETPATH, typeof(MailWND).Name, delegate(GameObject received){
			// The interlude is kept through both loads and destroyed only once MailWND exists.
			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}

}
