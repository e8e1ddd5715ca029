/*
 * Static wrappers for third-party SDK calls. The Metaps methods pass their arguments straight to
 * MetapsAnalyticsScript, and the purchase call also writes a log line. Garnorex login initializes
 * the SDK, registers both callbacks and then logs in. Logout and Clear each destroy the SDK's own
 * component before logging out.
 */
using System;

using ObleFen.Communication.SDK;
using ObleFen.Utilities.Common;

using UnityEngine;
public class OblefenSDKTools
{
    public static void MetapsTraceEvent(string pCategory, string pName)
    {
        MetapsAnalyticsScript.TrackEvent(pCategory, pName);
    }

    /// <summary>
    /// Same event call as above, with an added integer value.
    /// </summary>
    public static void MetapsTraceEvent(string pCategory, string pName, int nVal)
    {
        MetapsAnalyticsScript.TrackEvent(pCategory, pName, nVal);
    }

    public static void MetapsTracePurchase(string pPruductID, double dPrice, string pCurrency)
    {
        MetapsAnalyticsScript.TrackPurchase(pPruductID, dPrice, pCurrency);
        Debug.Log("MetapsSDK: productID = " + pPruductID + ", price = " + dPrice + ", currency = " + pCurrency);
    }

    public static void MetapsTraceSpend(string pCategory, string pName, int nVal)
    {
        MetapsAnalyticsScript.TrackSpend(pCategory, pName, nVal);
    }

    /// <summary>
    /// Steps run in a fixed order: Init with the default iOS case, set the callbacks, then Login,
    /// so the callbacks are registered before login starts. One null callback is allowed as long as
    /// the other is set.
    /// </summary>
    public static void GarnorexLogin(GameObject receivedActive, Action<GarnorexSDK.AUTH_RESULT> authFinishFunc, Action loginFinishFun)
    {
        Debug.Log("GarnorexSDK: Login");
        // If both callbacks are null no login starts.
        if (null == authFinishFunc && null == loginFinishFun)
        {
            return;
        }
        GarnorexSDK.Init(receivedActive, default(GarnorexSDK.IOS_INIT_CASE));
        GarnorexSDK.SetAuthFinishFunction(authFinishFunc);
        GarnorexSDK.SetLoginFinishFunction(loginFinishFun);
        GarnorexSDK.Login(receivedActive);
    }

    public static void GarnorexLogin(GameObject receivedActive, string pPreferenceKey, string pBackFunc)
    {
    }

    public static void GarnorexLogout()
    {
        Debug.Log("GarnorexSDK: Logout");
        // Destroys the component held by GarnorexSDK.Self before calling LogOut.
        Unity3DTools.DestroyMonoBehaviour(GarnorexSDK.Self);
        GarnorexSDK.LogOut();
    }

    /// <summary>
    /// Runs exactly the same steps as GarnorexLogout; only the log text differs.
    /// </summary>
    public static void GarnorexClear()
    {
        Debug.Log("GarnorexSDK: Clear");
        Unity3DTools.DestroyMonoBehaviour(GarnorexSDK.Self);
        GarnorexSDK.LogOut();
    }

    public static void NoahEnableDebugMode()
    {
    }

    public static void NoahStart()
    {
    }

    public static void NoahOffer(string pGuid)
    {
    }

    public static void NoahSetIABStoreNoahButtonActive(GameObject btn)
    {
    }

    public static void SetNoahIABStoreNoahBtnFunction(UIEventListener btn, Action<GameObject> Func)
    {
    }

    public static void FiveRocksAddFiveRocksHandlerMonoBehavior()
    {
    }

    public static void FiveRocksDestroyFiveRocksHandlerMonoBehavior()
    {
    }

    public static void FiveRocksTrackPurchase(string pName, string pCurrency, double dCostCash)
    {
    }

    public static void PartyTrackStart()
    {
    }

    public static void PartyTrackSendPayment(string pName, int nAddPoint, string pCurrency, double dCostCash)
    {
    }

    public static void ArtSendConversion()
    {
    }
}
