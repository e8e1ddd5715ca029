using UnityEngine;

#if UNITY_ANDROID
public class GarnorexAuthBinding_Android {
    static AndroidJavaObject Plugin;

    // Get Garnorex ID
    public static string getGarnorexId()
    {
        if (Plugin == null)
        {
            Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            return Plugin.CallStatic<string>("getGarnorexID");
        }
        else
        {
            return "";
        }
    }

	// Get Garnorex Token
    public static string getGarnorexToken()
    {
        if (Plugin == null)
        {
            Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            return Plugin.CallStatic<string>("getGarnorexToken");
        }
        else
        {
            return "";
        }
    }


    //初期化
    public static void Initialize(string langCode, string objName, string url, string resoucePath)
	{
		AndroidJavaClass javaClassUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = javaClassUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
		//Debug
		Plugin.Call("enableDebugOutput");
		//Test
		Plugin.Call("setTestServer");
		Plugin.Call("enableCrossPlatform");


		//セッション通知先オブジェクトの設定
		Plugin.Call("setCallbackTargetObjectName", objName);
        //[Call] Unity->JavaSDK
	 	Plugin.Call("Initialize", activity, langCode, url, resoucePath);
	 }

	//公式サイトURL設定
	public static void SetOfficialSiteUrl(string offcialSiteUrl)
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("SetOfficialSiteUrl", offcialSiteUrl);
	}

	//お問い合わせサイトURL設定
	public static void SetContactSiteUrl(string contactSiteUrl)
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("SetContactSiteUrl", contactSiteUrl);
	}

	//認証エラー画面有効設定
	public static void EnableGarnorexAuthErrorDialog()
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("EnableGarnorexAuthErrorDialog");
	}

	//認証
	public static void Login()
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("Login");
	}

	//認証完了しているならメニューを表示
	public static void ShowMenu()
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("ShowMenu");
	}

	//トークンの有効性チェック
	public static void CheckToken()
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("checkToken");
	}

	//トークン更新
	public static void RefreshToken()
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("refreshToken");
	}

	//ActivityをセットしなおすためのFunctionです。viewを閉じるときに呼び出してください。
	public static void ReSetActivity(AndroidJavaObject activity)
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("reSetActivity",activity);
	}

	//認証メニュー終了
	public static void ForceCloseMenu()
	{
		if (Plugin == null)
		{
			Plugin = new AndroidJavaObject("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity");
		}
	    Plugin.Call("forceCloseMenu");
	}
}
#endif
