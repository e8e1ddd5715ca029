/*
 * Offers three buttons that each open a WebView page whose URL comes from a string-table entry,
 * plus an exit button. Each open loads the WebView UI and hands it this object and the method name
 * ResetMainControllFrame. It hides the main control frame right after requesting the load, without
 * waiting for the load to finish.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameData;

public class NoviceMovieListWnd : UIBase<NoviceMovieListWnd>
{
    public GameObject m_ShowPlayELDSFisrtBtn;

    public GameObject m_ShowWorlMapBattleMovieBtn;

    public GameObject m_ShowPostMovieBtn;

    public GameObject m_ExitBtn;

    void Start()
    {
        SetListener();
    }

    void SetListener()
    {
        UIEventListener.Get(m_ShowPlayELDSFisrtBtn).onClick = delegate(GameObject x)
        {
            OpenPlayELDSFirstMovie();
        };

        UIEventListener.Get(m_ShowWorlMapBattleMovieBtn).onClick = delegate(GameObject x)
        {
            OpenWorldMapBattleMovie();
        };

        UIEventListener.Get(m_ShowPostMovieBtn).onClick = delegate(GameObject x)
        {
            OpenPostMovie();
        };

        UIEventListener.Get(m_ExitBtn).onClick = delegate(GameObject x)
        {
            // Exit closes this window through the sound-effect close coroutine, with no callback.
            StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, null));
        };
    }

    void OpenPlayELDSFirstMovie ()
    {
        // The URL is read before the load, so the load callback captures it.
        string url = SQLString._STRINGDATA_.GetString(19001);

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Default, "WebView", typeof(WebViewManager).Name, GUIReceived =>
        {
            var webView = GUIReceived.GetComponent<WebViewManager>();
            webView.SetURL(url);
            // The method is passed by name, so renaming ResetMainControllFrame means changing all
            // three calls.
            webView.loadWebView(gameObject, "ResetMainControllFrame");
            
        }, null);

        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
    }

    void OpenWorldMapBattleMovie ()
    {
        string url = SQLString._STRINGDATA_.GetString(19002);

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Default, "WebView", typeof(WebViewManager).Name, GUIReceived =>
        {
            var webView = GUIReceived.GetComponent<WebViewManager>();
            webView.SetURL(url); 
            webView.loadWebView(gameObject, "ResetMainControllFrame");
        }, null);

        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
    }

    void OpenPostMovie ()
    {
		string url = SQLString._STRINGDATA_.GetString(19003);

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Default, "WebView", typeof(WebViewManager).Name, GUIReceived =>
        {
            var webView = GUIReceived.GetComponent<WebViewManager>();
            webView.SetURL(url);
            webView.loadWebView(gameObject, "ResetMainControllFrame");

        }, null);

        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
    }
	
	/// <summary>
	/// Shows the main control frame again, undoing the DISAPPEAR set when a movie opens; nothing in
	/// this class calls it directly.
	/// </summary>
	void ResetMainControllFrame()
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);	
	}
}
