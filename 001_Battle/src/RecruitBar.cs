/*
 * Drives the recruit screen: it checks the server's purchase data, loads the currency selection
 * panel, and builds one radio-style button for each offered currency. When a button is checked, it
 * loads that currency's event image and a buy panel with one button for each priced recruit mode.
 * Most UI arrives asynchronously through DownLoadManage, so each step continues in a load-finish
 * method, and the static callbacks reach the live bar through the static self reference set in
 * Awake. StartWithType must run first, and onAskToBuy and onAskToBuyFinish bracket a purchase by
 * disabling and then restoring the inputs.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Purchase;
using ObleFen.Utilities.Common;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public partial class RecruitBar : MonoBehaviour
{
    /// <summary>
    /// Prefix for the picture-font folder; TargetFloder appends the SQLite path version type to it.
    /// </summary>
    private const string g_Floder = "Recruit_";
    private const GLoader.TargetLayer DISPLAYLAYER = GLoader.TargetLayer.StaticLayer;
    private const GLoader.TargetLayer ACTIVELAYER = GLoader.TargetLayer.PunchLayer;
    /// <summary>
    /// Holds the name of the private connectToServerForIABStoreDetail method as a string.
    /// </summary>
    public const string CONNECTTOSERVERETHOD = "connectToServerForIABStoreDetail";

    /// <summary>
    /// Currency selection panel; its drag grid parents the RecruitButton clones.
    /// </summary>
    private RecruitActive m_RecruitActive;
    /// <summary>
    /// Buy panel, also a RecruitActive, whose grid holds the RecruitBuyButton clones; it stays null
    /// until the first currency is checked.
    /// </summary>
    private RecruitActive m_RecruitMercenary;
    /// <summary>
    /// Animated event image built in code by onRecruitDisplayLoadFinish and replaced on each
    /// selection.
    /// </summary>
    private GameObject m_RecruitEvent;
    private GameObject m_StoreButton;

    /// <summary>
    /// Positions set in the inspector or through the properties; the load callbacks apply them when
    /// the matching object arrives.
    /// </summary>
    [SerializeField]
    private Vector3 m_ActivePosition = Vector3.zero;
    [SerializeField]
    private Vector3 m_MercenaryPosition = Vector3.zero;
    [SerializeField]
    private Vector3 m_DisplayPosition = Vector3.zero;
    [SerializeField]
    private Vector3 m_StorePosition = Vector3.zero;

    [SerializeField]
    private UIEventListener m_ExitButton;
    [SerializeField]
    private UIEventListener m_ViewAllButton;
    [SerializeField]
    private UISprite m_ViewAllButtonFont;

    /// <summary>
    /// Selected currency. StartWithType and the checkbox callback write this field directly,
    /// bypassing the currentType setter.
    /// </summary>
    private CurrencyType m_CurrentType;

    private IABStore m_IAPStore;
    /// <summary>
    /// Live clones owned by the bar; the cleanup methods destroy them and empty the lists.
    /// </summary>
    private List<RecruitButton> m_CurrentRecruitButtonList = new List<RecruitButton>();
    private List<RecruitBuyButton> m_CurrentRecruitBuyButtonList = new List<RecruitBuyButton>();

    /// <summary>
    /// The single live bar, read by the static callbacks; Awake replaces any earlier one.
    /// </summary>
    private static RecruitBar g_Self = null;
    public static string TargetFloder
    {
        get { return g_Floder + SQLiteManager.self.m_PathVerisonType.ToString(); }
    }

    /// <summary>
    /// Atlas folder for the event image. With no bar, or with None, IABGem or FacebookCredit
    /// selected, it is plain RecruitEvent; otherwise the currency name is appended, so Gold gives
    /// RecruitEvent_Gold.
    /// </summary>
    private static string BARDISPLAYFOLDERNAME
    {
        get
        {
            string EventNameString = "RecruitEvent";
            
            if (g_Self != null
                && g_Self.currentType != CurrencyType.None
                && g_Self.currentType != CurrencyType.IABGem
                && g_Self.currentType != CurrencyType.FacebookCredit)
            {
                EventNameString = string.Format("RecruitEvent_{0}", g_Self.currentType.ToString());
            }
            return EventNameString;
        }
    }

    /// <summary>
    /// Each position property reads the live object once it is loaded and the stored value before
    /// that; the setter stores first, so a later load still picks the value up.
    /// </summary>
    public Vector3 activePosition
    {
        get { return m_RecruitActive == null ? m_ActivePosition : m_RecruitActive.transform.localPosition; }
        set
        {
            m_ActivePosition = value;
            if (m_RecruitActive != null)
            {
                m_RecruitActive.transform.localPosition = m_ActivePosition;
            }
        }
    }

    public Vector3 mercenaryPosition
    {
        get { return m_RecruitMercenary == null ? m_MercenaryPosition : m_RecruitMercenary.transform.localPosition; }
        set
        {
            m_MercenaryPosition = value;
            if (m_RecruitMercenary != null)
            {
                m_RecruitMercenary.transform.localPosition = m_MercenaryPosition;
            }
        }
    }

    public Vector3 displayPosition
    {
        get { return m_RecruitEvent == null ? m_DisplayPosition : m_RecruitEvent.transform.localPosition; }
        set
        {
            m_DisplayPosition = value;
            if (m_RecruitEvent != null)
            {
                m_RecruitEvent.transform.localPosition = m_DisplayPosition;
            }
        }
    }

    public Vector3 storePosition
    {
        get { return m_StoreButton == null ? m_StorePosition : m_StoreButton.transform.localPosition; }
        set
        {
            m_StorePosition = value;
            if (m_StoreButton != null)
            {
                m_StoreButton.transform.localPosition = m_StorePosition;
            }
        }
    }

    public UIEventListener exitButton
    {
        get { return m_ExitButton; }
        set { m_ExitButton = value; }
    }

    public UIEventListener viewAllButton
    {
        get { return m_ViewAllButton; }
        set { m_ViewAllButton = value; }
    }

    public UISprite viewAllButtonFont
    {
        get { return m_ViewAllButtonFont; }
        set { m_ViewAllButtonFont = value; }
    }

    public static RecruitBar self { get { return g_Self; } }

    public CurrencyType currentType
    {
        get { return m_CurrentType; }
        set 
        {
            // The value is also published to GameBar. Nothing more happens before the panel is
            // loaded, or for the three currencies that have no selection button.
            m_CurrentType = value;
            GameBar.g_RecordCurrencyType = m_CurrentType;

            if (m_RecruitActive == null) { return; }

            if (m_CurrentType == CurrencyType.None) { return; }
            if (m_CurrentType == CurrencyType.IABGem) { return; }
            if (m_CurrentType == CurrencyType.FacebookCredit) { return; }

            // Checks the first button for the new currency; all buttons share one radio root, so
            // checking it is what moves the selection.
            foreach (RecruitButton Tmp in m_CurrentRecruitButtonList)
            {
                if (Tmp.currentRecruit.buttonType != m_CurrentType) { continue; }
                
                //check the check box
                Tmp.CurrentCheckBox.isChecked = true;
                break;
            }
        }
    }

    private void Awake()
    {
        // Destroys any earlier bar before taking over the static reference, so only this instance
        // answers the static callbacks.
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    /// <summary>
    /// Entry point. A non-None start type is stored in the field only, because no buttons exist yet
    /// for the setter to check. The screen is built when bit 8 of storeOpened is set and at least
    /// one recruitable offer exists: storeOpened 12 gives 12 &amp; 8 = 8 and opens, while 4 gives
    /// 0. Otherwise it shows error string 17015 and, once that is dismissed, plays the decline
    /// sound and returns to the previous scene.
    /// </summary>
    public void StartWithType(CurrencyType startType)
    {
        if (startType != CurrencyType.None) { m_CurrentType = startType; }
        PurchaseableResponse ReceivePurchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();

        //Check for server messages here
        const int Recruit_Bar_open_bit = 8;
        int ServerReceiveStordOpend =  ReceivePurchaseableResponse.storeOpened;

        //Gather data
        ArrayParams<PurchaseableBarDetails> RecruitableMercenariesBuyData = ReceivePurchaseableResponse.mercenariesRecruitable;

        //Decide whether or not to show or open the store
        if ((ServerReceiveStordOpend & Recruit_Bar_open_bit) != 0
            && RecruitableMercenariesBuyData != null
            && RecruitableMercenariesBuyData.Count > 0)
        {
            tryToSetupButtons();
            return;
        }

        //Cue message
        Message.ErrorMessage(this, SQLString._STRINGDATA_.GetString(17015), () =>
        {
            StartCoroutine(DownLoadManage.CloseUISoundEffect(DownLoadManage.SoundEffect.Decline,
                              gameObject,
                              delegate { BaseFlow.BackToLastScenes(); }
                              ));
        });
    }

    /// <summary>
    /// Opens the IAB store only when IAPStoreButton.OpenStore allows it.
    /// </summary>
    private void connectToServerForIABStoreDetail()
    {
        if (!IAPStoreButton.OpenStore) { return; }
        DownLoadManage.LoadUI(this,
                              GLoader.TargetLayer.DelayBuildLayer,
                              "Store",
                              typeof(IABStore).Name,
                              onIABStoreLoadFinish
                              );
    }

    /// <summary>
    /// Replaces any earlier store and registers onAskToBuyFinish as its close callback, so closing
    /// the store restores the inputs that onAskToBuy disabled.
    /// </summary>
    private void onIABStoreLoadFinish(GameObject receivedAvtive)
    {
        Unity3DTools.DestroyGameObject(m_IAPStore);
        m_IAPStore = receivedAvtive.GetComponent<IABStore>();
        m_IAPStore.m_OnCloseOutSideActive = onAskToBuyFinish;
        m_IAPStore.startLoading();
    }

    /// <summary>
    /// Starts the chain: the panel load continues in onRecruitBarLoadFinish and the view-all label
    /// in onViewAllLoadFinish. Handlers are attached and the current message is dismissed without
    /// waiting for either load.
    /// </summary>
    private void tryToSetupButtons()
    {
        Unity3DTools.DestroyGameObject(m_RecruitActive);
        DownLoadManage.LoadUI(this,
                              GLoader.TargetLayer.PunchLayer,
                              "Recruit",
                              typeof(RecruitActive).Name,
                              onRecruitBarLoadFinish
                              );
        DownLoadManage.LoadUnit(m_ViewAllButtonFont,
                                true,
                                DownLoadManage.ResourceType.Atlas,
                                "PictureFont",
                                TargetFloder,
                                "Word",
                                onViewAllLoadFinish
                                );

        createIabStoreButton();
        onButtonSetup();
        Message.destroyCurrent();
    }

    private void createIabStoreButton()
    {
        // Any old store button is removed even when the store is closed, so none stays visible.
        Unity3DTools.DestroyGameObject(m_StoreButton);
        if (!IAPStoreButton.OpenStore) { return; }
        DownLoadManage.LoadUI(this,
                              GLoader.TargetLayer.StaticLayer,
                              "Store",
                              typeof(IAPStoreButton).Name,
                              gameObject,
                              onIAPStoreButtonLoadFinish, null
                              );
    }

    private void onIAPStoreButtonLoadFinish(GameObject receivedActive)
    {
        // Kept so that the next createIabStoreButton or onAskToBuy can remove it.
        m_StoreButton = receivedActive;
        IAPStoreButton Tmp = m_StoreButton.GetComponent<IAPStoreButton>();

        Tmp.transform.localPosition = m_StorePosition;
        Tmp.UpdateData();
    }

    private void onViewAllLoadFinish(GameObject receivedActive)
    {
        UIAtlas currentAtlas = receivedActive.GetComponent<UIAtlas>();
        m_ViewAllButtonFont.atlas = currentAtlas;
        m_ViewAllButtonFont.spriteName = "viewAll";
        m_ViewAllButtonFont.MakePixelPerfect();
    }

    /// <summary>
    /// Detaches the exit and view-all handlers; onButtonSetup attaches them again. This blocks
    /// further taps while closing or buying.
    /// </summary>
    private void onButtonClick()
    {
        m_ExitButton.onClick = null;
        m_ViewAllButton.onClick = null;
    }

    private void onButtonSetup()
    {
        m_ExitButton.onClick = onExitButtonClick;
        m_ViewAllButton.onClick = onViewAllButtonClick;
    }

    private void onViewAllButtonClick(GameObject receivedActive)
    {
        // Hides this bar and loads the full list with the patch manager as owner, because this
        // object has just been deactivated; the list opens on the current currency.
        Unity3DTools.SetGameObjectActive(this, false);
        InternetManager Tmp = InternetManager.currentPatchManage;
        DownLoadManage.LoadUI(Tmp,
                              GLoader.TargetLayer.StaticLayer,
                              "Recruit",
                              typeof(RecruitAbleMercenaries).Name,
                              onRecruitAbleMercenariesLoadFinish
                              );
    }

    private void onRecruitAbleMercenariesLoadFinish(GameObject receivedActive)
    {
        RecruitAbleMercenaries Tmp = receivedActive.GetComponent<RecruitAbleMercenaries>();
        Tmp.openWith(m_CurrentType);
    }

    /// <summary>
    /// The loaded panels and the event image are destroyed whenever the bar is disabled, including
    /// when the view-all button hides it.
    /// </summary>
    void OnDisable()
    {
        Unity3DTools.DestroyGameObject(m_RecruitActive);
        Unity3DTools.DestroyGameObject(m_RecruitMercenary);
        Unity3DTools.DestroyGameObject(m_RecruitEvent);
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        // Handlers are detached first so a second tap cannot start a second close; the previous
        // level loads after the close effect.
        onButtonClick();
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, delegate
        {
            GLoader.startAfterLoadLevel(GLoader.g_LastSceneLevel, GLoader.clearLastLoad);
        }));
    }

    /// <summary>
    /// Destroys every selection button and empties the list, so rebuilding does not duplicate them.
    /// </summary>
    private void CleanUpCurrentRecruitButton()
    {
        foreach (RecruitButton Tmp in m_CurrentRecruitButtonList)
        {
            Unity3DTools.DestroyGameObjectImmediate(Tmp);
        }
        m_CurrentRecruitButtonList.Clear();
    }

    private void CleanUpCurrentRecruitBuyButton()
    {
        foreach (RecruitBuyButton Tmp in m_CurrentRecruitBuyButtonList)
        {
            Unity3DTools.DestroyGameObjectImmediate(Tmp);
        }
        m_CurrentRecruitBuyButtonList.Clear();
    }

    #region Fuction
    /// <summary>
    /// Places the panel, drops old selection buttons, then loads the button template, which
    /// onRecruitButtonLoadFinish handles.
    /// </summary>
    private void onRecruitBarLoadFinish(GameObject receivedActive)
    {
        m_RecruitActive = receivedActive.GetComponent<RecruitActive>();

        m_RecruitActive.transform.localPosition = m_ActivePosition;

        CleanUpCurrentRecruitButton();
        DownLoadManage.LoadUI(this,
                              GLoader.TargetLayer.PunchLayer,
                              "Recruit",
                              typeof(RecruitButton).Name,
                              onRecruitButtonLoadFinish
                              );
    }

    private void onRecruitButtonLoadFinish(GameObject receivedActive)
    {
        // The template is deactivated before cloning, so each clone starts inactive until it has
        // been parented and placed.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        string ButtonName = typeof(RecruitButton).Name;

        PurchaseableResponse ReceivePurchaseableResponse = GData.Instance.GetParam<PurchaseableResponse>();

        //Gather data
        ArrayParams<PurchaseableBarDetails> RecruitableMercenariesBuyData = ReceivePurchaseableResponse.mercenariesRecruitable;

        // With no offers left in the response, only the template is removed.
        if (RecruitableMercenariesBuyData == null || RecruitableMercenariesBuyData.Count <= 0)
        {
            Unity3DTools.DestroyGameObjectImmediate(receivedActive);
            return;
        }

        foreach (PurchaseableBarDetails RecruitToGenerate in RecruitableMercenariesBuyData.GetAll())
        {
            // None, FacebookCredit and IABGem offers get no button, matching the currencies the
            // currentType setter ignores.
            if (RecruitToGenerate.buttonType == CurrencyType.None) { continue; }
            if (RecruitToGenerate.buttonType == CurrencyType.FacebookCredit) { continue; }
            if (RecruitToGenerate.buttonType == CurrencyType.IABGem) { continue; }

            //create button
            RecruitButton CurrentRecruitButton = (Instantiate(receivedActive) as GameObject).GetComponent<RecruitButton>();
            m_CurrentRecruitButtonList.Add(CurrentRecruitButton);

            //start create button
            CurrentRecruitButton.name = string.Format(ButtonName + "_{0:D2}", GetRecruitButtonNameOrder(RecruitToGenerate.buttonType));
            CurrentRecruitButton.transform.parent = m_RecruitActive.m_DragPanelGrid.transform;
            // Parked far off-screen until the grid repositions it below.
            CurrentRecruitButton.transform.localPosition = new Vector3(0, 2000, 0);
            CurrentRecruitButton.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = m_RecruitActive.m_DragPanel;

            //create active start
            Unity3DTools.SetGameObjectActive(CurrentRecruitButton, true);

            // Assigning the offer loads the button's sprites. The checkbox is added afterwards
            // with optionCanBeNone false, so one currency always stays selected.
            CurrentRecruitButton.currentRecruit = RecruitToGenerate;
            CurrentRecruitButton.CurrentCheckBox = CurrentRecruitButton.gameObject.AddComponent<UICheckbox>();
            CurrentRecruitButton.CurrentCheckBox.optionCanBeNone = false;
            CurrentRecruitButton.CurrentCheckBox.onStateChange = onSelectRecruitCheck;
            CurrentRecruitButton.CurrentCheckBox.radioButtonRoot = m_RecruitActive.m_DragPanel.transform;
            // With no currency chosen, Crystal starts checked; otherwise the button for the chosen
            // currency does.
            CurrentRecruitButton.CurrentCheckBox.startsChecked = (m_CurrentType == CurrencyType.None ? RecruitToGenerate.buttonType == CurrencyType.Crystal : RecruitToGenerate.buttonType == m_CurrentType);
        }
        m_RecruitActive.m_DragPanelGrid.repositionNow = true;
        Unity3DTools.DestroyGameObjectImmediate(receivedActive);
    }

    /// <summary>
    /// Gold and Goldex get the fixed orders 5 and 6; other currencies use their enum value.
    /// </summary>
    private int GetRecruitButtonNameOrder(CurrencyType c)
    {
        if (c == CurrencyType.Gold) { return 5; }
        if (c == CurrencyType.Goldex) { return 6; }        
        return (int)c;
    }

    /// <summary>
    /// Shared checkbox callback; UICheckbox.current identifies which button changed. A checked
    /// button tweens to scale 1.1 in 0.1 seconds and gets a yellow label; an unchecked one returns
    /// to scale 1 and white.
    /// </summary>
    private static void onSelectRecruitCheck(bool bReceivedStates)
    {
        UICheckbox Tmp = UICheckbox.current;
        if (Tmp == null) { return; }
        
        //Label Animation start
        if (bReceivedStates)
        {
            TweenScale.Begin(Tmp.gameObject, 0.1f, new Vector3(1.1f, 1.1f, 1.1f));
        }
        else
        {
            TweenScale.Begin(Tmp.gameObject, 0.1f, Vector3.one);
        }
        //Label Animation end

        RecruitButton Tmp_Components = Tmp.GetComponent<RecruitButton>();
        Tmp_Components.m_SelectFontSprite.color = bReceivedStates ? Color.yellow : Color.white;

        if (Tmp_Components != null
            && Tmp_Components.currentRecruit != null
            && Tmp_Components.currentRecruit.buttonType != CurrencyType.None)
        {
            onSelectRecruitCheckWithType(bReceivedStates, Tmp_Components.currentRecruit.buttonType);
        }
    }

    /// <summary>
    /// Only the newly checked button acts. The field is set before the event image loads because
    /// BARDISPLAYFOLDERNAME reads the current type. The buy panel is loaded once; after that only
    /// its buttons are rebuilt.
    /// </summary>
    private static void onSelectRecruitCheckWithType(bool bCheckState, CurrencyType receivedType)
    {
        RecruitBar Tmp = RecruitBar.self;
        if (Tmp == null) { return; }

        if (!bCheckState) { return; }

        Tmp.m_CurrentType = receivedType;

        Tmp.m_RecruitActive.m_SelectMessage.text = Recruit.RecruitAble(receivedType);

        DownLoadManage.LoadUnit(
            Tmp,
            DownLoadManage.ResourceType.Atlas,
            "Events",
            BARDISPLAYFOLDERNAME,
            "Images",
            onRecruitDisplayLoadFinish
            );

        if (Tmp.m_RecruitMercenary != null)
        {
            resetButtons();
        }
        else
        {
            DownLoadManage.LoadUI(Tmp,
                                  GLoader.TargetLayer.PunchLayer,
                                  "Recruit",
                                  "RecruitMercenariesBuy",
                                  onRecruitMercenaryLoadFinish
                                  );
        }
    }

    /// <summary>
    /// Builds a fresh event object under the bar, on its layer and at the stored display position.
    /// It animates frames prefixed Event at one frame per second, starting from Event_001. The
    /// UISprite is read right after the animation component is added, so it is expected to come
    /// with it.
    /// </summary>
    private static void onRecruitDisplayLoadFinish(GameObject receivedActive)
    {
        RecruitBar Tmp = RecruitBar.self;
        if (Tmp == null) { return; }

        Unity3DTools.DestroyGameObject(Tmp.m_RecruitEvent);
        Tmp.m_RecruitEvent = new GameObject("RecruitEvent");

        Tmp.m_RecruitEvent.transform.parent = Tmp.transform;
        Tmp.m_RecruitEvent.layer = Tmp.gameObject.layer;
        Tmp.m_RecruitEvent.transform.localPosition = Tmp.m_DisplayPosition;

        UISpriteAnimation Tmp_Animation = Tmp.m_RecruitEvent.AddComponent<UISpriteAnimation>();
        Tmp_Animation.framesPerSecond = 1;
        Tmp_Animation.SpeedTime = 3;
        Tmp_Animation.namePrefix = "Event";

        UISprite Tmp_Sprite = Tmp.m_RecruitEvent.GetComponent<UISprite>();
        Tmp_Sprite.atlas = receivedActive.GetComponent<UIAtlas>();
        Tmp_Sprite.spriteName = "Event_001";
        Tmp_Sprite.MakePixelPerfect();
    }

    #region fanpage

    /// <summary>
    /// Keeps the buy panel's RecruitActive, places it, then builds its buttons.
    /// </summary>
    private static void onRecruitMercenaryLoadFinish(GameObject receivedActive)
    {
        RecruitBar Tmp = RecruitBar.self;
        if (Tmp == null) { return; }

        Unity3DTools.DestroyGameObject(Tmp.m_RecruitMercenary);

        Tmp.m_RecruitMercenary = receivedActive.GetComponent<RecruitActive>();
        Tmp.m_RecruitMercenary.transform.localPosition = Tmp.m_MercenaryPosition;

        resetButtons();
    }

    /// <summary>
    /// Clears old buy buttons and reloads the template; onRecruitBuyButtonLoadFinish builds the new
    /// ones for m_CurrentType.
    /// </summary>
    private static void resetButtons()
    {
        if (self == null) { return; }
        self.CleanUpCurrentRecruitBuyButton();
        DownLoadManage.LoadUI(self,
                              GLoader.TargetLayer.PunchLayer,
                              "Recruit",
                              typeof(RecruitBuyButton).Name,
                              onRecruitBuyButtonLoadFinish
                              );
    }


    /// <summary>
    /// One buy button per way to recruit (once, ten times, ten plus one) that the selected
    /// currency's offer prices: the offer holds each price under the way's name in lower case
    /// ("once", "tentimes", "tenaddtimes"). The loaded button is the template and is destroyed.
    /// </summary>
    private static void onRecruitBuyButtonLoadFinish(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        RecruitBar Tmp = RecruitBar.self;
        PurchaseableResponse purchaseable = GData.Instance.GetParam<PurchaseableResponse>();
        // Null when the bar, the buy panel or the offer data is missing, or when no offer matches
        // the current currency; then only the template is destroyed.
        PurchaseableBarDetails offer = Tmp == null || Tmp.m_RecruitMercenary == null || purchaseable == null || purchaseable.mercenariesRecruitable == null ? null
            : purchaseable.mercenariesRecruitable.Find(each => each.buttonType == Tmp.m_CurrentType);
        if (offer != null)
        {
            foreach (RecruitSellType sellType in new[] { RecruitSellType.Once, RecruitSellType.TenTimes, RecruitSellType.TenAddTimes })
            {
                Newtonsoft.Json.Linq.JToken cost;
                // Modes with no price in the offer are skipped, so zero to three buttons appear;
                // TenTimes, for example, looks up tentimes.
                if (!offer.tryGetValue(sellType.ToString().ToLowerInvariant(), out cost)) continue;
                GameObject buyObject = Instantiate(receivedActive) as GameObject;
                // The suffix is the mode's enum value.
                buyObject.name = typeof(RecruitBuyButton).Name + "_" + (int)sellType;
                buyObject.transform.parent = Tmp.m_RecruitMercenary.m_DragPanelGrid.transform;
                buyObject.transform.localPosition = Vector3.zero;
                buyObject.AddComponent<UIDragPanelContents>().draggablePanel = Tmp.m_RecruitMercenary.m_DragPanel;
                Unity3DTools.SetGameObjectActive(buyObject, true);
                RecruitBuyButton buyButton = buyObject.GetComponent<RecruitBuyButton>();
                Tmp.m_CurrentRecruitBuyButtonList.Add(buyButton);
                // The price token is cast to int, and an empty discount list is passed.
                buyButton.setupActive((int)cost, Tmp.m_CurrentType, sellType, new List<PurchaseableDiscount>());
            }
            Tmp.m_RecruitMercenary.m_DragPanelGrid.repositionNow = true;
        }
        Unity3DTools.DestroyGameObjectImmediate(receivedActive);
    }

    /// <summary>
    /// Locks the screen for a purchase: no exit or view-all, no store button, no currency changes
    /// and no buy clicks until onAskToBuyFinish runs.
    /// </summary>
    public void onAskToBuy()
    {
        onButtonClick();
        Unity3DTools.DestroyGameObject(m_StoreButton);
        foreach (RecruitButton Tmp in m_CurrentRecruitButtonList)
        {
            Unity3DTools.SetMonoBehaviourActive(Tmp.CurrentCheckBox, false);
        }
        foreach (RecruitBuyButton Tmp in m_CurrentRecruitBuyButtonList)
        {
            Tmp.clearClick();
        }
    }

    /// <summary>
    /// Undoes onAskToBuy, recreating the store button only if the store is open.
    /// </summary>
    public void onAskToBuyFinish()
    {
        onButtonSetup();
        createIabStoreButton();
        foreach (RecruitButton Tmp in m_CurrentRecruitButtonList)
        {
            Unity3DTools.SetMonoBehaviourActive(Tmp.CurrentCheckBox, true);
        }
        foreach (RecruitBuyButton Tmp in m_CurrentRecruitBuyButtonList)
        {
            Tmp.resetClick();
        }
    }
    #endregion


    /// <summary>
    /// Also detaches the button handlers so they no longer call into the destroyed bar.
    /// </summary>
    private void OnDestroy()
    {
        Unity3DTools.DestroyGameObject(m_RecruitActive);
        Unity3DTools.DestroyGameObject(m_RecruitMercenary);
        Unity3DTools.DestroyGameObject(m_RecruitEvent);

        onButtonClick();
    }
    #endregion
}
