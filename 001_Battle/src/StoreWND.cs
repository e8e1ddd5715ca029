/*
 * Runs the store window's tab bar. SetupListener labels each assigned tab button and wires it to
 * the mainType setter. That setter records the chosen tab in GameStore.g_RecordStoreFrame and
 * calls SetupStore, which enlarges the matching tween object and passes the selection to
 * Store_Frame. The static g_Self holds the newest instance: Awake destroys any earlier one, and
 * resetCallBack lets other code such as a purchase handler rebind the ParamsCallBack labels to the
 * current UserParams. OnEnable binds those labels and OnDisable unbinds them. LateUpdate builds
 * the rent-mercenary open-time text from the RequestFlowManager world-map times.
 */
using System;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Purchase;
using ObleFen.GameManager.User;
using ObleFen.InterfaceManager;


/// <summary>
/// 這類別是作為Store的設置頁面。
/// </summary>
[AddComponentMenu("ObleFen/Store/StoreWND")]
public class StoreWND : MonoBehaviour
{
    //頁面按鈕操控監聽
    public UIEventListener EixtButton;
    public UIEventListener ConverientBtn;
    public UIEventListener EquipBtn;
    public UIEventListener VIPPointBtn;
    public UIEventListener RentMercBtn;
    public UIEventListener m_WorldBattleStoreBtn = null;
    //頁面按鈕名稱
    public UILabel m_CovenientLabel;
    public UILabel m_EquipLabel;
    public UILabel m_VIPLabel;
    public UILabel m_RentMercLabel;
    public UILabel m_WorldBattleStoreLabel;
    public UILabel m_GoldStoreLabel;
    public Vector3 m_IABStoreButtonPos = Vector3.zero;
    public Vector3 m_IABStoreForSubsButtonPos = Vector3.zero;
    //tween的動畫
    public GameObject[] m_Tween = new GameObject[3];
    /// <summary>
    /// 在編輯器時需要適應購物中心要放置點券按鈕的位置
    /// </summary>
    public GameObject m_GoldStoreBtn = null;

    private Store_Frame.MAINTYPE m_MainType = Store_Frame.MAINTYPE.Convenient;

    private string m_RentMercenaryStoreOpenTimeLabel = string.Empty;
    /// <summary>
    /// 獲取現在的類型
    /// </summary>
    public Store_Frame.MAINTYPE mainType
    {
        set
        {
            // A value of zero is never stored, but SetupStore still runs, so assigning the zero
            // member only reapplies the current tab's scales and Store_Frame selection.
            if (value != 0)
            {
                m_MainType = value;
                // The static record keeps the last chosen tab outside this instance, which is
                // replaced whenever a new window wakes.
                GameStore.g_RecordStoreFrame = m_MainType;
            }
            SetupStore();
        }
        get { return m_MainType; }
    }

    /// <summary>
    /// Stays empty until LateUpdate finds a world-map start time, then holds either a countdown or
    /// a fixed open-close range.
    /// </summary>
    public string RentMercenaryStoreOpenTimeLabel
    {
        get
        {
            return m_RentMercenaryStoreOpenTimeLabel;
        }
    }

    /// <summary>
    /// 初始化設定按鈕
    /// </summary>
    public void SetupListener()
    {
        if (EixtButton != null)
        {
            EixtButton.onClick = delegate(GameObject go)
            {
                // Clears the handler at once, so a second tap during the close coroutine cannot
                // start another close.
                UIEventListener.Get(go).onClick = null;

                // Runs the close sound-effect coroutine on this object and passes
                // BaseFlow.BackToLastScenes as its callback.
                StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, BaseFlow.BackToLastScenes));
            };
        }
        if (ConverientBtn != null)
        {
            // Each label is written only when its button is assigned, so a button set in the
            // editor needs its label set as well, or this line throws.
            m_CovenientLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetString(13003);
            ConverientBtn.onClick = delegate(GameObject Mercenary)
            {
                mainType = Store_Frame.MAINTYPE.Convenient;
            };
        }
        if (EquipBtn != null)
        {
            m_EquipLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetString(13004);
            EquipBtn.onClick = delegate(GameObject Guild)
            {
                mainType = Store_Frame.MAINTYPE.Equip;
            };
        }
        if (VIPPointBtn != null)
        {
            m_VIPLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetString(13047);
            VIPPointBtn.onClick = delegate(GameObject Bonus)
            {
                mainType = Store_Frame.MAINTYPE.VIP;
            };

        }
        if (RentMercBtn != null)
        {
            m_RentMercLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetString(5181);
            RentMercBtn.onClick = delegate(GameObject go)
            {
                mainType = Store_Frame.MAINTYPE.RentMerc;
            };
        }
        if (m_WorldBattleStoreBtn != null)
        {
            m_WorldBattleStoreLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetString(5247);
            m_WorldBattleStoreBtn.onClick = delegate(GameObject go)
            {
                mainType = Store_Frame.MAINTYPE.WorldBattle;
            };
        }
        if (m_GoldStoreBtn != null)
        {
            m_GoldStoreLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetString(13066);
            // The gold button is a plain GameObject, so its listener is fetched or attached
            // through UIEventListener.Get.
            UIEventListener.Get(m_GoldStoreBtn).onClick = delegate(GameObject go)
            {
                mainType = Store_Frame.MAINTYPE.Gold;
            };
        }
        if (IAPStoreButton.OpenStore)
        {
            // Loads an IAPStoreButton prefab under this window. It is loaded a second time as the
            // subscription variant unless the connection type is KAOPU.
            DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.TOP_LAYER, "Store", typeof(IAPStoreButton).Name, gameObject, onIAPStoreButtonLoadFinish, null);

            if (InternetManager.currentPatchManage.connectType != InternetManager.SERVERTYPE.KAOPU)
				DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.TOP_LAYER, "Store", typeof(IAPStoreButton).Name, gameObject, onIAPStoreForSubsButtonLoadFinish, null);
        }
    }

    void onIAPStoreButtonLoadFinish(GameObject receivedActive)
    {
        IAPStoreButton tButton = receivedActive.GetComponent<IAPStoreButton>();
        tButton.transform.localPosition = m_IABStoreButtonPos;
        // Position is applied before UpdateData, and the standard button leaves m_bIsForSubs
        // untouched.
        tButton.UpdateData();
    }

	void onIAPStoreForSubsButtonLoadFinish(GameObject receivedActive)
	{
		IAPStoreButton tButton = receivedActive.GetComponent<IAPStoreButton>();
        // The flag is set before UpdateData so the refresh treats this copy as the subscription
        // button.
        tButton.m_bIsForSubs = true;
		tButton.transform.localPosition = m_IABStoreForSubsButtonPos;
		tButton.UpdateData();
	}

    /// <summary>
    /// 用來設定tween動畫和StoreItemBtn的圖示
    /// </summary>
    private void SetupStore()
    {
        for (int i = 0; i < m_Tween.Length; ++i)
        {
            if (m_Tween[i] != null)
            {
                // Compares the tab's numeric value with slot index plus one. If mainType has value
                // 2, m_Tween[1] becomes (2, 2, 1) and the other non-null slots return to
                // Vector3.one.
                if ((i + 1) == (byte)mainType)
                {
                    m_Tween[i].transform.localScale = new Vector3(2, 2, 1);
                }
                else
                {
                    m_Tween[i].transform.localScale = Vector3.one;
                }
            }
        }

        // Needs Store_Frame.self to exist whenever a tab is chosen.
        Store_Frame.self.storeSelect = m_MainType;
    }

    /// <summary>
    /// 決定StoreWnd要使用的回調
    /// </summary>
    static StoreWND g_Self = null;

    public static void resetCallBack()
    {
        // Does nothing while no window instance is alive.
        if (g_Self == null)
            return;

        g_Self.setCallBack();
    }

    private void setCallBack()
    {
        UserParams tUserParam = ObleFen.GameManager.GData.Instance.GetParam<UserParams>();
        //基於UserParams管理的callBack
        //會在子物件中根據UILable組件中名稱做相對設定回調
        ParamsCallBackInterface callerInterface = tUserParam;
        // Passing true also collects inactive children, so hidden labels are rebound too.
        ParamsCallBack[] callbackRecords = GetComponentsInChildren<ParamsCallBack>(true);
        foreach (ParamsCallBack recordParamsCallBack in callbackRecords)
        {
            // Removes the old delegate before pushing a new one, so repeated calls from OnEnable
            // and resetCallBack do not register the same label twice.
            recordParamsCallBack.callRemoveDelegate();
            recordParamsCallBack.callerInterface = callerInterface;
            // Writes each pushed value into the UILabel on the same object, so every
            // ParamsCallBack child needs a UILabel beside it.
            recordParamsCallBack.callBack = delegate(string pStrValue)
            {
                UILabel tUILabel = recordParamsCallBack.GetComponent<UILabel>();
                tUILabel.text = pStrValue;
            };
            recordParamsCallBack.callPushDelegate();
        }
    }

    void OnEnable()
    {
        setCallBack();
    }

    void OnDisable()
    {
        // Unregisters every label, including inactive ones, so UserParams stops pushing values
        // while the window is hidden.
        ParamsCallBack[] callbackRecords = GetComponentsInChildren<ParamsCallBack>(true);
        foreach (ParamsCallBack recordParamsCallBack in callbackRecords)
        {
            recordParamsCallBack.callRemoveDelegate();
        }
    }

    public static StoreWND self
    {
        get { return g_Self; }
    }

    void Awake()
    {
        // Destroys the previous instance's object before this one takes the static slot.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;

        // These strings are format patterns that LateUpdate fills with time parts. The rent
        // patterns take the mercenary text as {0} and the time text as {1}.
        pHour = ObleFen.GameData.SQLString._STRINGDATA_.GetString(3108);
        pMinute = ObleFen.GameData.SQLString._STRINGDATA_.GetString(3109);
        pSeconds = ObleFen.GameData.SQLString._STRINGDATA_.GetString(3110);

        pRentStart = ObleFen.GameData.SQLString._STRINGDATA_.GetString(5193);
        pRentLeft = ObleFen.GameData.SQLString._STRINGDATA_.GetString(5190);

        pRentMercenary = ObleFen.GameData.SQLString._STRINGDATA_.GetString(5194);
    }

    /// <summary>
    /// Turns false once the closed-window range has been formatted, so that text is built only
    /// once.
    /// </summary>
    private bool bSetUpdate = true;

    private string pStartTime = string.Empty;
    private string pEndTime = string.Empty;
    private string pHour = string.Empty;
    private string pMinute = string.Empty;
    private string pSeconds = string.Empty;

    private string pRentStart = string.Empty;
    private string pRentLeft = string.Empty;
    private string pRentMercenary = string.Empty;

    void LateUpdate()
    {
        if (!bSetUpdate)
            return;

        // 如果世界地圖還沒啟用.
        if (RequestFlowManager.WorldMapStartTime == System.DateTime.MinValue)
            return;
            
        // With no time left, shows the start and close clock times as a range and stops updating.
        // Otherwise it rebuilds the countdown every frame.
        if (RequestFlowManager.WorldMapLeftTime.TotalSeconds <= 0.0)
        {
            string tHour, tMinute, tSeconds;

            tHour = string.Format(pHour, RequestFlowManager.WorldMapStartTime.Hour.ToString());
            tMinute = string.Format(pMinute, RequestFlowManager.WorldMapStartTime.Minute.ToString());
            tSeconds = string.Format(pSeconds, RequestFlowManager.WorldMapStartTime.Second.ToString());

            // Concatenates the three formatted parts with no separator, so any spacing must come
            // from the patterns themselves.
            pStartTime = string.Format("{0}{1}{2}", tHour, tMinute, tSeconds);

            tHour = string.Format(pHour, RequestFlowManager.WorldMapCloseTime.Hour.ToString());
            tMinute = string.Format(pMinute, RequestFlowManager.WorldMapCloseTime.Minute.ToString());
            tSeconds = string.Format(pSeconds, RequestFlowManager.WorldMapCloseTime.Second.ToString());

            pEndTime = string.Format("{0}{1}{2}", tHour, tMinute, tSeconds);

            // The range goes on a new line, as "start  ~  end".
            string tInfo = string.Format("\n{0}  ~  {1}", pStartTime, pEndTime);

            this.m_RentMercenaryStoreOpenTimeLabel = string.Format(pRentStart, pRentMercenary, tInfo);

            bSetUpdate = false;
        }
        else
        {
            string tHour, tMinute, tSeconds;

            // Uses TimeSpan components, not totals. A remaining 1:05:03 gives Hours 1, Minutes 5
            // and Seconds 3, each placed in its own pattern and joined after a newline.
            tHour = string.Format(pHour, RequestFlowManager.WorldMapLeftTime.Hours.ToString());
            tMinute = string.Format(pMinute, RequestFlowManager.WorldMapLeftTime.Minutes.ToString());
            tSeconds = string.Format(pSeconds, RequestFlowManager.WorldMapLeftTime.Seconds.ToString());
            
            string tInfo = string.Format("\n{0}{1}{2}", tHour, tMinute, tSeconds);

            this.m_RentMercenaryStoreOpenTimeLabel = string.Format(pRentLeft, pRentMercenary, tInfo);
        }
    }
}
