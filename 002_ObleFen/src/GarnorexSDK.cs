/*
 * Wraps a native Android sign-in binding behind static calls that work through one component
 * instance. Init adds the component to a GameObject and keeps it in a static field, and every
 * other static call returns silently until that has happened. Login configures the binding and
 * starts sign-in. Results arrive as strings in the private On… methods, which are not called
 * anywhere in this class. Those methods copy the ID and token into statics, set the login flag and
 * forward to whichever callbacks were registered through the Set…Function methods.
 */
using System;
using UnityEngine;

public class GarnorexSDK : MonoBehaviour
{
	/// <summary>
	/// OnAuthFinish matches result strings against these member names through ToString, so renaming
	/// a member changes which incoming string it accepts.
	/// </summary>
	public enum AUTH_RESULT
	{
		SUCCESS = 0,
		ERROR_NETWORK,
		ERROR_GARNOREX_ID,
		ERROR_GARNOREX_TOKEN,
		ERROR_PERMISSION_CANCELLED,
		ERROR_CANT_FIND_GOOGLE_ACCOUNT,
		INTENT_ACCESS_PERMISSION
	}

	public enum IOS_INIT_CASE
	{
		None = 0,
		Normal = 1,
		Debug = 2,
		Access_ReleaseAccessGroup = 3,
	}
	
	/// <summary>
	/// Null until Init runs and null again after LogOut; every static entry point checks this
	/// first.
	/// </summary>
	static GarnorexSDK m_Self = null;
	public static GarnorexSDK Self {
		get {
			return m_Self;
		}
	}
	
	/// <summary>
	/// Static and written only when sign-in succeeds, so LogOut leaves the last ID and token
	/// readable.
	/// </summary>
	static string m_GarnorexID = String.Empty;
	public static string GarnorexID {
		get {
			return m_GarnorexID;
		}
	}
	
	static string m_GarnorexToken = String.Empty;
	public static string GarnorexToken {
		get {
			return m_GarnorexToken;
		}
	}
	
	/// <summary>
	/// This class only ever sets this to true; nothing here resets it.
	/// </summary>
	bool m_IsLogin = false;
	public bool IsLogin {
		get {
			return m_IsLogin;
		}
	}
	
	IOS_INIT_CASE m_IosInitCase = IOS_INIT_CASE.None;
	
	/// <summary>
	/// One slot per event. A later setter call replaces the earlier handler, and passing null stops
	/// the event from being forwarded.
	/// </summary>
	Action<AUTH_RESULT> m_AuthFinishFunction = null;
	Action m_LoginFinishFunction = null;
	Action m_OnCheckTokenFunction = null;
	Action<bool> m_OnRefreshTokenFunction = null;
	Action m_OnCloseMenuFunction = null;
	
	/// <summary>
	/// A handler set before Init is silently dropped, so Init must come first.
	/// </summary>
	public static void SetAuthFinishFunction(Action<AUTH_RESULT> func)
	{
		if (GarnorexSDK.Self == null) {
			return;
		} 
		GarnorexSDK.Self.m_AuthFinishFunction = func;
	}
	
	public static void SetLoginFinishFunction(Action func)
	{
		if (GarnorexSDK.Self == null) {
			return;
		} 
		GarnorexSDK.Self.m_LoginFinishFunction = func;
	}
	
	public static void SetOnCheckTokenFunction(Action func)
	{
		if (GarnorexSDK.Self == null) {
			return;
		} 
		GarnorexSDK.Self.m_OnCheckTokenFunction = func;
	}
	
	public static void SetOnRefreshTokenFunction(Action<bool> func)
	{
		if (GarnorexSDK.Self == null) {
			return;
		} 
		GarnorexSDK.Self.m_OnRefreshTokenFunction = func;
	}
	
	public static void SetOnCloseMenuFunction(Action func)
	{
		if (GarnorexSDK.Self == null) {
			return;
		} 
		GarnorexSDK.Self.m_OnCloseMenuFunction = func;
	}
	
	
	/// <summary>
	/// A second call is ignored even if it passes another object or init case. A null
	/// receivedActive throws on AddComponent.
	/// </summary>
	public static void Init(GameObject receivedActive, IOS_INIT_CASE initCase)
	{
		if (GarnorexSDK.Self != null) {
			return;
		}
		
		m_Self = receivedActive.AddComponent<GarnorexSDK>();
		m_Self.m_IosInitCase = initCase;
	}
	
	/// <summary>
	/// Only the static reference is cleared. The added component, the ID, the token and the login
	/// flag stay as they were, and a later Init adds another component.
	/// </summary>
	public static void LogOut()
	{
		m_Self = null;
	}

	/// <summary>
	/// receivedActive here can differ from the object given to Init; only its name is handed to the
	/// binding. The last argument is a relative path ending in the platform separator, e.g. "Auth/"
	/// where the separator is '/'.
	/// </summary>
	static public void Login(GameObject receivedActive)
	{
		if (GarnorexSDK.Self == null) {
			return;
		}
		GarnorexAuthBinding_Android.Initialize("ja",receivedActive.name,"http://account.garnorex.com/other/ja/","Auth" + System.IO.Path.DirectorySeparatorChar);
		GarnorexAuthBinding_Android.SetOfficialSiteUrl("http://official-site.example/index");
		GarnorexAuthBinding_Android.SetContactSiteUrl("http://official-site.example/contact/");
		GarnorexAuthBinding_Android.EnableGarnorexAuthErrorDialog();
		// Runs after the configuration calls above, so the binding is set up before sign-in
		// starts.
		GarnorexAuthBinding_Android.Login();
	}

	public static void ShowMenu()
	{
		if (m_Self == null) {
			return;
		} 
		GarnorexAuthBinding_Android.ShowMenu();
	}

	public static void CheckToken()
	{
		if (m_Self == null) {
			return;
		} 
		GarnorexAuthBinding_Android.CheckToken();
	}

	public static void RefreshToken()
	{
		if (m_Self == null) {
			return;
		} 
		GarnorexAuthBinding_Android.RefreshToken();
	}
	
	/// <summary>
	/// The comparison is exact and case-sensitive. The ID and token are read before the callback
	/// runs, so the handler can use them. A failure string that matches no member, or an
	/// unregistered handler, means no callback is made.
	/// </summary>
	void OnAuthFinish(string pResult) { // 完了時の処理(pResultには処理の結果が入っている。)
		Debug.Log("Garnorex SDK: Auth Result = " + pResult);
		if (String.Equals(pResult, AUTH_RESULT.SUCCESS.ToString())) {
			m_GarnorexID = GarnorexAuthBinding_Android.getGarnorexId();
			m_GarnorexToken = GarnorexAuthBinding_Android.getGarnorexToken();
			m_IsLogin = true;
			if (GarnorexSDK.Self.m_AuthFinishFunction != null) {
				GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.SUCCESS);
			} 
		} else {
			if (m_AuthFinishFunction != null) {
				// Each branch maps the string to the member with the same name, e.g.
				// "ERROR_NETWORK" becomes AUTH_RESULT.ERROR_NETWORK.
				if (String.Equals(pResult, AUTH_RESULT.ERROR_CANT_FIND_GOOGLE_ACCOUNT.ToString())) {
					//Google アカウントをもつアドレスが取得できませんでした。
					GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.ERROR_CANT_FIND_GOOGLE_ACCOUNT);
				} else if (String.Equals(pResult, AUTH_RESULT.ERROR_PERMISSION_CANCELLED.ToString())) {
					//Google アカウントのログインが取消しされました。
					GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.ERROR_PERMISSION_CANCELLED);
				} else if (String.Equals(pResult, AUTH_RESULT.INTENT_ACCESS_PERMISSION.ToString())) {
					//Google アカウントの認証が必要です。
					GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.INTENT_ACCESS_PERMISSION);
				} else if (String.Equals(pResult, AUTH_RESULT.ERROR_NETWORK.ToString())) {
					//ネットワーク通信時にエラーが発生しました。
					GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.ERROR_NETWORK);
				} else if (String.Equals(pResult, AUTH_RESULT.ERROR_GARNOREX_ID.ToString())) {
					GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.ERROR_GARNOREX_ID);
				} else if (String.Equals(pResult, AUTH_RESULT.ERROR_GARNOREX_TOKEN.ToString())) {
					GarnorexSDK.Self.m_AuthFinishFunction(AUTH_RESULT.ERROR_GARNOREX_TOKEN);
				}
			}
		}
	}

	/// <summary>
	/// Updates the state in the same way as a successful OnAuthFinish, but takes no result string
	/// and always treats the login as done.
	/// </summary>
	void OnLoginFinish() { // メニューのログイン処理の完了した処理を記述。
		Debug.Log("Garnorex SDK: OnLoginFinish");
		m_GarnorexID = GarnorexAuthBinding_Android.getGarnorexId();
		m_GarnorexToken = GarnorexAuthBinding_Android.getGarnorexToken();
		m_IsLogin = true;
		if (m_LoginFinishFunction != null) {
			m_LoginFinishFunction();
		}
	}

	/// <summary>
	/// The validity string is only logged; the handler gets no argument and cannot tell a valid
	/// token from an invalid one.
	/// </summary>
	void OnCheckToken(string pIsValid) { // TOKENチェック後の処理(pIsValidにはtrue/falseが入っている。)
		Debug.Log("Garnorex SDK: OnCheckToken, isValid = " + pIsValid);
		if (m_OnCheckTokenFunction != null) {
			m_OnCheckTokenFunction();
		}
	}

	/// <summary>
	/// Only the exact text "true" counts as success; "True", an empty string or null all pass
	/// false.
	/// </summary>
	void OnRefreshToken(string pIsSuccess) { // Token更新後の処理(pIsSuccessにはtrue/falseが入っている。)
		Debug.Log("Garnorex SDK: OnRefreshToken, isSuccess = " + pIsSuccess);
		if (String.Equals(pIsSuccess, "true")) {
			if (m_OnRefreshTokenFunction != null) {
				m_OnRefreshTokenFunction(true);
			}
		} else {
			if (m_OnRefreshTokenFunction != null) {
				m_OnRefreshTokenFunction(false);
			}
		}
	}

	void OnCloseMenu() { // メニュー閉じた後の処理
		Debug.Log("Garnorex SDK: OnCloseMenu");
		if (m_OnCloseMenuFunction != null) {
			m_OnCloseMenuFunction();
		}
	}
}
