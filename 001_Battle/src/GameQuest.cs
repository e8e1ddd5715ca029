/*
 * Opens the quest screen. The finish stage loads QuestWND, then posts the session to the server
 * for quest records. On success the stored GameRecordsParams are replaced with the returned
 * records. Success and failure both set up the listener on QuestWND.self and run
 * FinishQuestWndLoading, so the flow finishes either way.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.GameRecord;

[AddComponentMenu("ObleFen/BaseFlow/GameQuest")]
public class GameQuest : BaseFlow
{
	public const string TARGETFLODER = "QuestPrefab";
	public override void initializeingVirtualFunction()
	{
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);
		if (BaseFlow.interLudeObject != null){
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
			return;
		};
		DownLoadManage.LoadUI (this, GLoader.TargetLayer.HideLayer, "Interlude", "Loading", delegate(GameObject received) {
			BaseFlow.interLudeObject = received;
			FinishBaseFlows (BASEFLOWSTATUS.INITIALIZEING);
		});
	}
	public override void startloadingVirtualFunction(){
		DownLoadManage.LoadUI (this, 
			GLoader.TargetLayer.ActiveLayer, 
			TARGETFLODER, 
			"QuestBackGround",
			delegate(GameObject received) {
				FinishBaseFlows (BASEFLOWSTATUS.STARTLOADING);
			});


	}
	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI (this, 
			GLoader.TargetLayer.OtherWNDLayer, 
			TARGETFLODER, typeof (QuestWND).Name,
			delegate(GameObject received) {
				// The request is sent only after the window exists, and both handlers then reach
				// it through QuestWND.self.
				PostForQuestRecord ();
			});
	}

	void PostForQuestRecord()
	{
		var tempParamDic = ClientParams.pushSID();
		RequestFlowManager.postRequest ("getRecordForQuest_.php", tempParamDic, OnGetQuestCheckSuccess, OnGetQuestCheckFailed);
	}

	void OnGetQuestCheckSuccess(BaseParams receivedParams){
		var gameRecordsResponseParams = new GameRecordsResponseParams (receivedParams.jsonObject);
		var theGameRecordsParams = GData.Instance.GetParam<GameRecordsParams> ();
		// replace swaps in effectGameRecords from the response. A failed request leaves the stored
		// records as they were.
		theGameRecordsParams.replace (gameRecordsResponseParams.effectGameRecords);

		QuestWND.self.setupListener ();

		FinishQuestWndLoading ();
	}

	void OnGetQuestCheckFailed(){

		QuestWND.self.setupListener ();
		FinishQuestWndLoading ();
	}

    void FinishQuestWndLoading()
    {
        // The interlude is only deactivated, not destroyed, so BaseFlow.interLudeObject still
        // refers to an object and a later initialization stage skips loading a new one.
        Unity3DTools.SetGameObjectActive(BaseFlow.interLudeObject, false);

        Unity3DTools.DestroyGameObject(this);

        FinishBaseFlows(BASEFLOWSTATUS.FINISH);
    }
}
