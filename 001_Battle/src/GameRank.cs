/*
 * Opens the ranking screen. Initialization makes sure the shared interlude exists, start-loading
 * loads the rank background, and finish loads RankWND. It then picks which ranking page the window
 * starts on, sets up its listener and destroys the interlude.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using ObleFen.GameData;

[AddComponentMenu(null)]
public class GameRank : BaseFlow
{
	public const string TARGETFLODER = "Rank";
	public GameRank(){}
	//---------------------------------------------------
	public static Ranking_Frame.MAINTYPE g_RecordLastRankPage = 0;
	//---------------------------------------------------
	public override void initializeingVirtualFunction(){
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
	//---------------------------------------------------
	public override void startloadingVirtualFunction(){
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETFLODER, "RankBackground", delegate(GameObject received){
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}
	//---------------------------------------------------
	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(RankWND).Name, delegate(GameObject received){
			var postWND = received.GetComponent<RankWND>();
			// g_RecordLastRankPage is static, so its value persists across instances of this flow.
			// Its default of 0 means no page is recorded, and the Force page is used. Example: 0
			// opens Force, while any other stored page is reopened. mainType is assigned before
			// SetupListener in both branches.
			if(g_RecordLastRankPage != 0)
			{
				postWND.mainType = g_RecordLastRankPage;
				postWND.SetupListener();
			}
			else
			{
				postWND.mainType = Ranking_Frame.MAINTYPE.Force;
				postWND.SetupListener();
			}

			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}
}
