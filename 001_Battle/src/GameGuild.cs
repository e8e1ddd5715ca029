/*
 * Opens the guild screen and picks a create view or a detail view from the server's answer.
 * Start-loading loads the background, clears any stored GuildCheckResponse, posts the session to
 * the server and stores the new response in GData. The finish stage reads that response back to
 * choose the window. The shared interlude is destroyed after either window loads.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Guild;
using ObleFen.Utilities.Common;
using ObleFen.GameData;

[AddComponentMenu(null)]
public class GameGuild : BaseFlow
{
	public const string TARGETFLODER = "Guild";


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
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETFLODER, "GuildBackground", onStartLoadingVirtualFunction);
	}

	private void onStartLoadingVirtualFunction(GameObject receivedActive){
		// Cleared first so that the finish stage sees only this visit's result, or none at all.
		GData.Instance.removeParam<GuildCheckResponse>();

		RequestFlowManager.postRequest("guildallreadyjoined_.php", ClientParams.pushSID(), delegate(BaseParams receivedParams){
			GuildCheckResponse receiveResponse = new GuildCheckResponse(receivedParams.jsonObject);
			GData.Instance.SetParam(receiveResponse);
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		var checkResponse = GData.Instance.GetParam<GuildCheckResponse>();
		// With no stored response or a null guildUnit, GuildCreate is loaded. Any response that
		// carries a guildUnit loads GuildDetailDisplay instead. Both branches call setupListener
		// before finishing.
		if (checkResponse == null || checkResponse.guildUnit == null){
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(GuildCreate).Name, delegate(GameObject received){
				var profileWND = received.GetComponent<GuildCreate>();
				profileWND.setupListener();
				Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
				FinishBaseFlows(BASEFLOWSTATUS.FINISH);
			});

		}else{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(GuildDetailDisplay).Name, delegate(GameObject received){
				var profileWND = received.GetComponent<GuildDetailDisplay>();
				profileWND.setupListener();
				Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
				FinishBaseFlows(BASEFLOWSTATUS.FINISH);
			});
		}
	}

}
