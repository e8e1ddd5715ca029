/*
 * Opens the post screen, and during initialization it may first offer a movie. When the interlude
 * has to be loaded, ShowPostMovie checks the tutorial step and a one-time setting. If both allow
 * it, the player is asked, and either answer ends in FinishShowMovie, which records the movie as
 * played and completes initialization. The later stages load the background and PostWND.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;

[AddComponentMenu("ObleFen/BaseFlow/GamePost")]
public class GamePost : BaseFlow 
{
	public const string TARGETFLODER = "Post";
	private const string FINISHSHOWMOVIE = "FinishShowMovie";

	public override void initializeingVirtualFunction()
	{
		SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);

		// With an interlude already present, the movie check is skipped entirely.
		if (BaseFlow.interLudeObject != null){
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
			return;
		};
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.HideLayer, "Interlude", "Loading", delegate(GameObject received){
			BaseFlow.interLudeObject = received;
			ShowPostMovie();
		});
	}

	private void ShowPostMovie() 
	{
		var theGameRecordParams = GData.Instance.GetParam<GameRecordParams>();

		// Below step 59, or when the setting says the movie need not play first, initialization
		// finishes with no prompt. Example: step 60 with the setting true shows the prompt.
		if ((theGameRecordParams.theTutorialsSteps < 59) || (NoviceSetting.IsPlayPostMovieFirst == false)){
			FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
			return;
		}

		Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
		Message.ChooseMessage(this, ObleFen.GameData.SQLString._STRINGDATA_.GetString(19010), delegate(){
			string context = ObleFen.GameData.SQLString._STRINGDATA_.GetString(19003);
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.HideLayer, "WebView", typeof(WebViewManager).Name, delegate(GameObject GUIReceived){
					var theWebView = GUIReceived.GetComponent<WebViewManager>();
					theWebView.SetURL(context);
					// FINISHSHOWMOVIE holds the name of the FinishShowMovie method, and it is
					// passed to the web view together with this gameObject.
					theWebView.loadWebView(this.gameObject, FINISHSHOWMOVIE);
				});

		}, delegate(){
			Message.StatusMessage(this, ObleFen.GameData.SQLString._STRINGDATA_.GetString(19012), delegate(){
				FinishShowMovie();
			});
		}, true);
	}

	private void FinishShowMovie() {
		NoviceSetting.SetHasPlayPostMovie();
		this.FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
	}

	public override void startloadingVirtualFunction(){
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.ActiveLayer, TARGETFLODER, "PostBackground", delegate(GameObject received){
			FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
		});
	}

	public override void finishVirtualFunction(){
		//self GUI
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.OtherWNDLayer, TARGETFLODER, typeof(PostWND).Name, delegate(GameObject received){
			var postWND = received.GetComponent<PostWND>();
			postWND.startPost();

			Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
			FinishBaseFlows(BASEFLOWSTATUS.FINISH);
		});
	}
}
