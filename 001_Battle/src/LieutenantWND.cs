/*
 * Runs the lieutenant screen's two buttons: talking opens the lieutenant talk with the current
 * user, game record and server time, and exit plays the close effect and then goes back to the
 * last scene. The buttons do nothing until setupListener has run.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.GameData.SQLLieutenantTalk;

/// <summary>
/// The lieutenant (adjutant) screen: talk to the lieutenant, or leave to the last scene.
/// </summary>
[AddComponentMenu("ObleFen/Lieutenant/LieutenantWND")]
public class LieutenantWND : MonoBehaviour
{
	public UIEventListener m_TalkBtn;
	public UIEventListener m_ExitBtn;

	public void setupListener()
	{
		// Each button is checked for null, so a layout without one of them still gets the other
		// bound.
		if (m_TalkBtn != null) m_TalkBtn.onClick = onTalkClick;
		if (m_ExitBtn != null) m_ExitBtn.onClick = onExitClick;
	}

	void onTalkClick(GameObject receivedActive)
	{
		LieutenantTalkWND.startlieutenantTalk(LieutenantTalkType.TalkManage, GData.Instance.GetParam<UserParams>(),
			GData.Instance.GetParam<GameRecordParams>(), ClientParams.NOWSERVERUTCTIME, false, null, null);
	}

	void onExitClick(GameObject receivedActive)
	{
		// The exit handler is cleared first, so a second tap during the close effect does nothing.
		m_ExitBtn.onClick = null;
		StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, BaseFlow.BackToLastScenes));
	}
}
