/*
 * Runs the mail window: on start it loads the received-mail list panel and binds the exit and
 * write buttons, and each time it is enabled it loads the player's lieutenant portrait. Writing a
 * mail unbinds both buttons and loads SendMailWND, which is told to call setListener on this
 * object when it is destroyed. The buttons therefore come back only after the compose window
 * closes.
 */
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using UnityEngine;
using ObleFen.GameData;

[AddComponentMenu("ObleFen/Mail/WND")]
public class MailWND : MonoBehaviour
{
    public UIEventListener ExitBtn;                     // 按鈕：結束
    public UIEventListener WriteMailBtn;                // 按鈕：撰寫信件
    public UIEventListener GetMailBtn;                  // 按鈕：寄送信件
    public UIEventListener SaveSendMailBtn;             // 按鈕：保存寄件匣
    public UIEventListener SaveMailBtn;                 // 按鈕：保存收件匣
    public GameObject[] m_Tween = new GameObject[3];    // 介面動畫
	public UISprite LieutenantFace;                     // 本人圖樣

	/// <summary>
	/// Unbinds exit and write and hides the exit button, so a second click cannot start another
	/// action while one is running; setListener undoes this.
	/// </summary>
	private void onButtonClick ()
	{
        // 關閉功能按鈕
        Unity3DTools.SetGameObjectActive(ExitBtn, false);
		ExitBtn.onClick = null;
        WriteMailBtn.onClick = null;
    }

	// 建立監聽事件
	private void setListener ()
	{
		// 開啟功能按鈕
        Unity3DTools.SetGameObjectActive(ExitBtn, true);
		ExitBtn.onClick = onExitButtonClick;
        WriteMailBtn.onClick = onWriteMailButtonClick;
    }

	// 退出時，載入指定關卡
	private void onExitButtonClick (GameObject receivedActive)
	{
        onButtonClick();
        // The level load starts only after the close sound coroutine finishes and runs the
        // delegate.
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, delegate
        {
            GLoader.startBeforeLoadLevel(LevelFlows.MainTown);
        }));
    }

    // 寫信
    private void onWriteMailButtonClick(GameObject receivedActive)
    {
        onButtonClick();
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Secondary, "Mail", typeof(SendMailWND).Name, onSendMailWNDLoadFinish);
    }

    private void onSendMailWNDLoadFinish(GameObject receivedActive)
    {
        SendMailWND tSendMailData = receivedActive.GetComponent<SendMailWND>();
        tSendMailData.m_TargetGameObject = gameObject;
        // Given as a string because it is private; SendMailWND passes it to SendMessage in its
        // OnDestroy, which can reach private methods.
        tSendMailData.m_TargetMethod = "setListener";
    }

	private void getMail()
	{
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Augur, "Mail", typeof(Mail_GetMail).Name, null);
	}

	void Start ()
	{
		getMail();
		setListener();
	}

	void OnEnable ()
	{
		UserParams tUserData = GData.Instance.GetParam<UserParams>();

        byte lieutenantIndex = (byte)tUserData.lieutenant;
        // Unity calls OnEnable before the first Start, so the portrait load begins before the
        // buttons are bound; a lieutenant value of 3 selects the resource named Lieutenant_3.
        DownLoadManage.LoadUnit(LieutenantFace, DownLoadManage.ResourceType.Resource, typeof(FrameCreateUser.CreateUser).Name, string.Format("Lieutenant_{0}", lieutenantIndex.ToString()), "select", delegate(GameObject receivedAtlas)
        {
            LieutenantFace.atlas = receivedAtlas.GetComponent<UIAtlas>();
            LieutenantFace.spriteName = "0";
            LieutenantFace.MakePixelPerfect();
        });
	}
}
