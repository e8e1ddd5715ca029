/*
 * Hosts a web view on this object. SetURL stores the page address, which only matters before the
 * view component exists. loadWebView wires the exit button, adds the view once, routes its
 * messages to the given target method, then loads the stored address and shows it with
 * screen-scaled margins.
 */
using UnityEngine;
using Valtatra.WebView;

using ObleFen.GameManager;

[AddComponentMenu(null)]
public class WebViewManager : MonoBehaviour
{
    public const string WEBVIEWFLODER = "WebView";

    //exit btn is UIBtn
    //exit btn should control the kind of webview,for use the message chain..
    public GameObject m_ExitBtn;
    public GameObject m_ExitBtnUI;

    [HideInInspector]
    private WebViewCallback m_Callback;
    [HideInInspector]
    private WebViewBehavior m_Webview;
    [HideInInspector]
    private string m_Http = string.Empty;

    public string mHttp
    {
        get { return m_Http; }
    }

    public void loadWebView(GameObject messageTarget, string messageTargetMethod)
    {
        // The exit click clears this object's own click listener, then closes it through the
        // sound-effect coroutine.
        UIEventListener.Get(m_ExitBtn).onClick = (delegate(GameObject x)
        {
            UIEventListener.Get(this.gameObject).onClick = null;
            StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject));
        });

        m_Callback = new WebViewCallback();

        if (m_Webview == null)
        {
            m_Webview = this.gameObject.AddComponent<WebViewBehavior>();
        }

        m_Webview.m_Target = messageTarget;
        m_Webview.m_TargetMethod = messageTargetMethod;
        m_Webview.LoadURL(m_Http);
        m_Webview.SetVisibility(true);

        // Margins are scaled from a 1280×800 layout. At 1920×1080 this gives L=225, B=256, R=225
        // and T=148 in integer math.
        int L = Screen.width * 150 / 1280;
        int B = Screen.height * 190 / 800;
        int R = Screen.width * 150 / 1280;
        int T = Screen.height * 110 / 800;

        // Extra side margin for screens wider than 16:10. At 1920×1080 it is (1422-1280)/2 = 71,
        // so L and R become 296. At 1280×800 it is 0.
        int margin = (Screen.width * 800 / Screen.height - 1280) / 2;

        L += margin;
        R += margin;

        m_Webview.SetMargins(L, B, R, T);

        // コールバックを WebView コンポーネントに設定する
        m_Webview.setCallback(m_Callback);
    }

    /// <summary>
    /// Once the view exists this does nothing, so the URL must be set before the first loadWebView.
    /// </summary>
    public void SetURL(string urlOther)
    {
        if (m_Webview == null)
        {
            m_Http = urlOther;
        }
    }
}
