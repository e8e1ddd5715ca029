/*
 * Opens the purchase store from a button. A click removes the button's own handler, runs the open
 * callback and loads CALNERODetail, which gets this object, a method name to call back and a close
 * callback that restores the click. When connectToServerForIABStoreDetail runs, it loads an
 * IABStore, destroys any earlier one and passes it the close callback. It sets subscription mode
 * when needed, starts loading and restores the click. Destroying the button also destroys its
 * store.
 */
using UnityEngine;
using ObleFen.Common;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Guild;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Purchase;

/// <summary>
/// 開啟商店按鈕
/// </summary>
[AddComponentMenu(null)]
public class IAPStoreButton : MonoBehaviour {

    /// <summary>
    /// CALNERODetail calls this method by name once it finishes; it has to match the method below.
    /// </summary>
    const string CONNECTTOSERVERETHOD = "connectToServerForIABStoreDetail";   //連結至FPCEnter後的後續動作

    /// <summary>
    /// 是否為訂閱選項
    /// </summary>
    public bool m_bIsForSubs;

    public UISprite m_BackgroundSprite;
    public UISprite m_FontSprite;

    [HideInInspector]
    public GLoader.voidListener m_OnIAPStoreOpenActive;
    [HideInInspector]
    public GLoader.voidListener m_OnIAPStoreCloseActive;
    [HideInInspector]
    public IABStore m_IAPStore;

    /// <summary>
    /// Starts true; nothing in this class assigns it, and OpenStore only reads it.
    /// </summary>
    private static bool m_OpenStore = true;

    public static bool OpenStore {
        get {
            return m_OpenStore;
        }
    }

    /// <summary>
    /// 更新資料
    /// </summary>
    public void UpdateData() {
        //搜尋NewFontDeco Prefab 使用 PictureFont 這張圖
        DownLoadManage.LoadUnit(m_FontSprite, true, DownLoadManage.ResourceType.UI, "PictureFont", RecruitBar.TargetFloder, "Word", onFontSpriteLoadFinish);
        //幫按鈕上監聽
        UIEventListener.Get(this.gameObject).onClick = onButtonClick;

    }

    /// <summary>
    /// 載入畫面完成
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onFontSpriteLoadFinish(GameObject receivedActive){
        //設置父層
        m_FontSprite.atlas = receivedActive.GetComponent<UIAtlas>();
        //設置該圖片
        m_FontSprite.spriteName = m_bIsForSubs ? "storemonth" : "store";
        //作用：圖片檔案實際長寬
        m_FontSprite.MakePixelPerfect();
    }

    /// <summary>
    /// 按下按鈕
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onButtonClick(GameObject receivedActive) {
        //鎖住點擊按鈕
        UIEventListener.Get(this.gameObject).onClick = null;

        // The button's own handler was removed just before, so repeated taps cannot start a second
        // load while this one runs.
        if (m_OnIAPStoreOpenActive != null) {
            m_OnIAPStoreOpenActive();
        }

        startCALNERODetail();
    }

    /// <summary>
    /// 連結JOGADetail
    /// </summary>
    private void startCALNERODetail() {
        DownLoadManage.LoadUI(this, TargetLayer.nowLevel, "Store", typeof(CALNERODetail).Name, onCALNERODetailLoadFinish);
    }

    /// <summary>
    /// CALNERO 讀取完成
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onCALNERODetailLoadFinish(GameObject receivedActive) {
        CALNERODetail tempCALNERODetail = receivedActive.GetComponent<CALNERODetail>();
        tempCALNERODetail.m_Target = this.gameObject;
        // The detail view is given this object and a method name to call later, so the constant
        // must match a method name on this class.
        tempCALNERODetail.m_TargetMethod = CONNECTTOSERVERETHOD;
        // If the detail view closes, the button becomes clickable again.
        tempCALNERODetail.m_OnCloseOutSideActive = () => { UIEventListener.Get(this.gameObject).onClick = onButtonClick; };
        tempCALNERODetail.startCALNERO();
    }
    /// <summary>
    /// 代表IAP-Store的連結至伺服器取得商品清單的功能
    /// </summary>
    private void connectToServerForIABStoreDetail() {
        DownLoadManage.LoadUI(this, TargetLayer.nowLevel, "Store", typeof(IABStore).Name, onIABStoreLoadFinish);
    }

    /// <summary>
    /// IAP-Store的連結至伺服器取得商品清單的功能讀取完畢
    /// </summary>
    private void onIABStoreLoadFinish(GameObject receivedAvtive) {
        // Any store opened earlier is destroyed before the reference is replaced.
        Unity3DTools.DestroyGameObject(m_IAPStore);
        m_IAPStore = receivedAvtive.GetComponent<IABStore>();

        m_IAPStore.m_OnCloseOutSideActive = m_OnIAPStoreCloseActive;
        //修改為訂閱商品
        if (m_bIsForSubs)
        {
            // Only subscription buttons change the type; other stores keep the inapp default.
            m_IAPStore.CurrentIABStoreType = IABStore.IABStoreType.subs;
        }

        // The type is set before loading because the button list is filtered by it once the
        // products arrive.
        m_IAPStore.startLoading();

        //啟動按鈕
        UIEventListener.Get(this.gameObject).onClick = onButtonClick;
    }

    private void OnDestroy()
    {
        Unity3DTools.DestroyGameObject(m_IAPStore);
    }

}
