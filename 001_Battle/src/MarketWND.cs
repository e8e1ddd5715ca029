/*
 * Lets the player trade one town resource for another at the calling building's rate. Picking a
 * source (food, water, wood or material) zeroes both amounts and refills three radio checkboxes
 * with the other resources. The checked target, and every keypad or max press, goes through
 * setContribute, which clamps the source amount to what the town holds and to the room left under
 * the town's resource cap. Confirm clears all handlers and shows a confirmation message; its
 * callback posts the exchange. The response updates game records and the town, then setListener
 * re-binds the controls and resets the amounts. Start links child ParamsCallBack labels to the
 * town unit, and OnDestroy unlinks them.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameData;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Town;
using ObleFen.Utilities.Common;
using ObleFen.InterfaceManager;
using System;
using System.Collections.Generic;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;

[RequireComponent(typeof(FuncBase))]
[AddComponentMenu(null)]
public partial class MarketWND : MonoBehaviour
{
    /// <summary>
    /// Source resource, starting as food; setListener reassigns it through the property so the
    /// first state goes through the same reset as a button press.
    /// </summary>
    private RESOURCE m_FromResourcesType = RESOURCE.food;
    private RESOURCE m_toResourcesType;
    /// <summary>
    /// Target choices, filled by setToResourcesBtn with the resources other than the source; four
    /// resources minus the source leaves three.
    /// </summary>
    public UICheckbox[] resourcesBtn = new UICheckbox[3];
    public UIEventListener EseBtn;
    public UIEventListener EnterBtn;
    public GameObject FromResources;
    public GameObject ToResources;
    public GameObject NumberDrag;
    public UIEventListener foodBtn;
    public UIEventListener waterBtn;
    public UIEventListener woodBtn;
    public UIEventListener materialBtn;
    /// <summary>
    /// Keypad: indices 0 to 9 append that digit, and index 10 removes the last digit, because
    /// setContribute treats any value of 10 or more as backspace.
    /// </summary>
    public UIEventListener[] NumberBtn = new UIEventListener[11];
    public UILabel exchangRatio;
    public UILabel fromResLabel;
    public UILabel toResLabel;

    public UILabel titleLabel;
    public UILabel resourceLabel;
    public UILabel swapLabel;

    public UIEventListener maxBtn;

    /// <summary>
    /// Amount of the source resource to give, built digit by digit; of the two amounts, only this
    /// one is sent to the server.
    /// </summary>
    private int m_FromNumber;
    /// <summary>
    /// Preview of the target amount received, kept within the room left under the town's cap.
    /// </summary>
    private int m_ToNumber;

    public UISprite m_CurrentResourcePic;
    public UISprite m_ReplaceResourcePic;

    #region 属性
    public RESOURCE fromResourcesType
    {
        get
        {
            return m_FromResourcesType;
        }
        set
        {
            m_FromResourcesType = value;
            // Amounts are zeroed before the targets are rebuilt, because setToResourcesBtn ends in
            // setContribute(-2), which keeps amounts that fit and would otherwise carry over a
            // value counted in the old source resource.
            fromNumber = 0;
            toNumber = 0;
            setToResourcesBtn();
        }
    }

    public RESOURCE toResourcesType
    {
        get
        {
            return m_toResourcesType;
        }
        set
        {
            m_toResourcesType = value;
            // -2 re-clamps the current amounts against the new target's free room and leaves them
            // unchanged when they already fit.
            setContribute(-2);
        }
    }

    private int fromNumber
    {
        get
        {
            return m_FromNumber;
        }
        set
        {
            m_FromNumber = value;
            // The label is refreshed inside the setter, so every assignment through fromNumber
            // shows on screen, while direct writes to m_FromNumber do not.
            fromResLabel.text = m_FromNumber.ToString();
        }
    }

    private int toNumber
    {
        get
        {
            return m_ToNumber;
        }
        set
        {
            m_ToNumber = value;
            toResLabel.text = m_ToNumber.ToString();
        }
    }

    /// <summary>
    /// Units of target resource per unit of source, read from the calling building's data; 0 when
    /// there is no calling building or record. The building and its record are cached and refreshed
    /// only when FuncBase points at a different unit, and onProcessStart relies on this cache.
    /// </summary>
    private double exchangRatioNumber
    {
        get
        {
            FuncBase mFuncBase = GetComponent<FuncBase>();
            if (mFuncBase.calledBuildingUnit != null)
            {
                if (m_CalledBuildingUnit != mFuncBase.calledBuildingUnit)
                {
                    m_CalledBuildingUnit = mFuncBase.calledBuildingUnit;
                    m_CalledBuildingData = m_CalledBuildingUnit.recordBuildUnit;
                }
                return m_CalledBuildingData != null ? m_CalledBuildingData.buildingData.fPercentage : 0;
            }
            return 0;
        }
    }

    [HideInInspector]
    private BuildingUnit m_CalledBuildingUnit;
    [HideInInspector]
    private BuildUnit m_CalledBuildingData;

    #endregion
    #region LIFE CYCLE
    void OnEnable()
    {
        // Fills the three fixed labels from the string table each time the window is enabled; a
        // missing entry leaves its label empty.
        uint nTitleID = 13501;
        SQLString._STRINGDATA_ titleString = SQLString._STRINGDATA_.GetData(nTitleID);
        titleLabel.text = titleString == null ? string.Empty : titleString.pString;

        nTitleID = 13502;
        titleString = SQLString._STRINGDATA_.GetData(nTitleID);
        resourceLabel.text = titleString == null ? string.Empty : titleString.pString;

        nTitleID = 13503;
        titleString = SQLString._STRINGDATA_.GetData(nTitleID);
        swapLabel.text = titleString == null ? string.Empty : titleString.pString;
    }

    public void setListener()
    {
        // Closing clears every handler first so no further clicks are handled, shows the main
        // frame again, then starts the close coroutine on this window.
        EseBtn.onClick = delegate(GameObject click)
        {
            onButtonClick();
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
            StartCoroutine(DownLoadManage.CloseUISoundEffect(DownLoadManage.SoundEffect.UI_CLOSE, this.gameObject, null));
        };
        EnterBtn.onClick = onConfirmButtonClick;
        // Each source button reassigns fromResourcesType, whose setter resets the amounts and
        // target buttons, then shows the source icon at its sprite's native size.
        foodBtn.onClick = delegate(GameObject click)
        {
            fromResourcesType = RESOURCE.food;
            m_CurrentResourcePic.spriteName = m_FromResourcesType.ToString();
            m_CurrentResourcePic.MakePixelPerfect();
        };
        waterBtn.onClick = delegate(GameObject click)
        {
            fromResourcesType = RESOURCE.water;
            m_CurrentResourcePic.spriteName = m_FromResourcesType.ToString();
            m_CurrentResourcePic.MakePixelPerfect();
        };
        woodBtn.onClick = delegate(GameObject click)
        {
            fromResourcesType = RESOURCE.wood;
            m_CurrentResourcePic.spriteName = m_FromResourcesType.ToString();
            m_CurrentResourcePic.MakePixelPerfect();
        };
        materialBtn.onClick = delegate(GameObject click)
        {
            fromResourcesType = RESOURCE.material;
            m_CurrentResourcePic.spriteName = m_FromResourcesType.ToString();
            m_CurrentResourcePic.MakePixelPerfect();
        };

        // Digit keys pass their own index as the digit.
        NumberBtn[0].onClick = delegate(GameObject Key)
        {
            setContribute(0);
        };
        NumberBtn[1].onClick = delegate(GameObject Key)
        {
            setContribute(1);
        };
        NumberBtn[2].onClick = delegate(GameObject Key)
        {
            setContribute(2);
        };
        NumberBtn[3].onClick = delegate(GameObject Key)
        {
            setContribute(3);
        };
        NumberBtn[4].onClick = delegate(GameObject Key)
        {
            setContribute(4);
        };
        NumberBtn[5].onClick = delegate(GameObject Key)
        {
            setContribute(5);
        };
        NumberBtn[6].onClick = delegate(GameObject Key)
        {
            setContribute(6);
        };
        NumberBtn[7].onClick = delegate(GameObject Key)
        {
            setContribute(7);
        };
        NumberBtn[8].onClick = delegate(GameObject Key)
        {
            setContribute(8);
        };
        NumberBtn[9].onClick = delegate(GameObject Key)
        {
            setContribute(9);
        };
        // Index 10 is the backspace key.
        NumberBtn[10].onClick = delegate(GameObject Key)
        {
            setContribute(10);
        };

        // -1 asks setContribute for the largest exchange the town can both pay for and store.
        maxBtn.onClick = delegate(GameObject Key)
        {
            setContribute(-1);
        };

        // Re-enables the target checkboxes and restores their state handler, both removed by
        // onButtonClick.
        setToResourcesBtn();

        // Assigning the field's own value through the property runs the setter: amounts go to
        // zero, the target buttons are rebuilt and the target is read back.
        fromResourcesType = m_FromResourcesType;
        m_CurrentResourcePic.spriteName = m_FromResourcesType.ToString();
        m_CurrentResourcePic.MakePixelPerfect();
    }

    private void onConfirmButtonClick(GameObject receivedActive)
    {
        // Locks the window before the prompt appears, so amounts and resource types cannot change
        // before the request; setListener unlocks it after the server replies.
        onButtonClick();

        uint msgID = 259;
        SQLString._STRINGDATA_ stringData;
        stringData = SQLString._STRINGDATA_.GetData(msgID);
        // onProcessStart runs as the message's callback; the message text is empty if the string
        // entry is missing.
        Message.processMessage(this, stringData == null ? string.Empty : stringData.pString, onProcessStart);
    }

    private void onProcessStart()
    {
        FuncBase mFuncBase = GetComponent<FuncBase>();
        // Starts from the building record's request parameters for this town; m_CalledBuildingUnit
        // is the one cached by exchangRatioNumber, which setContribute reads during setListener.
        Dictionary<string, string> mDic = m_CalledBuildingUnit.recordBuildUnit.createParams(mFuncBase.calledTownUnit);
        // Resource types are sent as their enum integer values together with the source amount;
        // the target amount shown on screen is not added here.
        mDic.Add("exchangetype", ((int)m_FromResourcesType).ToString());
        mDic.Add("exchangevalue", fromNumber.ToString());
        mDic.Add("exchangetargettype", ((int)m_toResourcesType).ToString());
        // pushSID adds the session to the parameters; setListener is handed to the request as
        // well, giving the flow a way to restore the controls.
        RequestFlowManager.postRequest("marketexchange_.php", ClientParams.pushSID(mDic), onConnectServerFinish, setListener);
    }

    private void onConnectServerFinish(BaseParams receivedParams)
    {
        MarketExchangeResponseParams mParams = new MarketExchangeResponseParams(receivedParams.jsonObject);
        GameRecordsParams mRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        // Records changed by the exchange replace the stored copies, then the town's values are
        // updated from the same response.
        mRecordsParams.replace(mParams.effectGameRecords);
        FuncBase mFuncBase = GetComponent<FuncBase>();
        mParams.updateAboutTownParams(mFuncBase.calledTownUnit);

        // Re-binding also resets both amounts to zero through the fromResourcesType setter.
        setListener();
        Message.destroyCurrent();
    }

    /// <summary>
    /// Removes every click and state handler and disables the target checkboxes; setListener is the
    /// counterpart that makes the window usable again.
    /// </summary>
    private void onButtonClick()
    {
        EseBtn.onClick = null;
        EnterBtn.onClick = null;
        foodBtn.onClick = null;
        waterBtn.onClick = null;
        woodBtn.onClick = null;
        materialBtn.onClick = null;
        foreach (UIEventListener Key in NumberBtn)
        {
            Key.onClick = null;
        }
        maxBtn.onClick = null;
        foreach (UICheckbox mButton in resourcesBtn)
        {
            mButton.SetMonoBehaviourActive(false);
            mButton.onStateChange = null;
        }
    }
    #endregion
    #region Function
    /// <summary>
    /// 計算資源轉換
    /// </summary>
    /// <param name="Number">放大縮小</param>
    private void setContribute(int Number)
    {
        // Number selects the action: 0 to 9 append a digit, 10 or more is backspace, -1 fills the
        // maximum, -2 re-clamps after a target change; other negative values only update the
        // confirm button. Without FuncBase, confirm is hidden and nothing is computed.
        FuncBase mFuncBase = GetComponent<FuncBase>();
        if (mFuncBase == null)
        {
            EnterBtn.SetGameObjectActive(false);
            return;
        }

        TownUnit mTownUnit = mFuncBase.calledTownUnit;
        int ToHaveResource = 0;
        switch (m_toResourcesType)
        {
            case RESOURCE.food:
                ToHaveResource = mTownUnit.nFood;
                break;
            case RESOURCE.water:
                ToHaveResource = mTownUnit.nWater;
                break;
            case RESOURCE.wood:
                ToHaveResource = mTownUnit.nWood;
                break;
            case RESOURCE.material:
                ToHaveResource = mTownUnit.nMaterial;
                break;
        }
        double mExchangeRatio = exchangRatioNumber;
        int mMaxResource = mTownUnit.nMaxResource;
        // Confirm is offered only while the target is below the town cap; at or above the cap the
        // amounts keep their previous values.
        EnterBtn.SetGameObjectActive(ToHaveResource < mMaxResource);

        // Largest source amount whose converted value still fits under the cap. Example: cap 1000,
        // target held 700, ratio 2.0 gives floor(300 / 2) = 150.
        int AvailableResource = mMaxResource < ToHaveResource ? 0 : Convert.ToInt32(Math.Floor((mMaxResource - ToHaveResource) / mExchangeRatio));

        int FromHaveResource = 0;
        switch (m_FromResourcesType)
        {
            case RESOURCE.food:
                FromHaveResource = mTownUnit.nFood;
                break;
            case RESOURCE.water:
                FromHaveResource = mTownUnit.nWater;
                break;
            case RESOURCE.wood:
                FromHaveResource = mTownUnit.nWood;
                break;
            case RESOURCE.material:
                FromHaveResource = mTownUnit.nMaterial;
                break;
        }

        if (ToHaveResource < mMaxResource)
        {
            if (Number == -2)//計算
            {
                // If the shown target amount exceeds the room, both amounts snap to the limit; in
                // the example, a previous target of 400 becomes source 150 and target 300.
                fromNumber = (m_ToNumber > (mMaxResource - ToHaveResource)) ? AvailableResource : m_FromNumber;
                toNumber = (m_ToNumber > (mMaxResource - ToHaveResource)) ? (mMaxResource - ToHaveResource) : m_ToNumber;
            }
            else if (Number == -1)//自動
            {
                // Takes the smaller of what the town holds and what fits. Holding 100 with 150
                // fitting gives source 100 and target 200; holding 500 gives source 150 and a
                // target equal to the full room, 300.
                fromNumber = AvailableResource > FromHaveResource ? FromHaveResource : AvailableResource;
                // m_FromNumber here is the value just assigned on the line above.
                toNumber = AvailableResource > FromHaveResource ? Convert.ToInt32(m_FromNumber * mExchangeRatio) : (mMaxResource - ToHaveResource);
            }
            else if (Number >= 0 && Number < 10)//按鈕
            {
                // Appends the digit, then clamps to what the town holds and to what fits. From 12,
                // pressing 3 gives 123 and target 246 at ratio 2; pressing 4 next gives 1234,
                // clamped to 500 held and then to 150, so the target becomes the full room of 300.
                int temp = m_FromNumber * 10 + Number;
                temp = temp > FromHaveResource ? FromHaveResource : temp;
                fromNumber = temp > AvailableResource ? AvailableResource : temp;
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // value.
                toNumber = temp > AvailableResource ? (mMaxResource - ToHaveResource) : Convert.ToInt32(temp * mExchangeRatio);
            }
            else if (Number >= 10)//倒退按紐
            {
                // Drops the last digit; the setter has already updated m_FromNumber, so the target
                // comes from the new amount and is rounded down. Example: 123 becomes 12, target
                // floor(12 × 2) = 24.
                fromNumber = m_FromNumber / 10;
                toNumber = Convert.ToInt32(Math.Floor(m_FromNumber * mExchangeRatio));
            }
        }
    }
    #endregion

    void Start()
    {
        // Each ParamsCallBack under this window, inactive ones included, is re-pointed at the town
        // unit. Its previous registration is removed, the callback writes the pushed value into
        // the UILabel on the same object, and the delegate is registered again. The loop copies
        // the callback into a local so each closure keeps its own label.
        FuncBase mFuncBase = GetComponent<FuncBase>();
        if (mFuncBase != null)
        {
            ParamsCallBackInterface mTownUnit = mFuncBase.calledTownUnit;
            foreach (ParamsCallBack mCallBack in GetComponentsInChildren<ParamsCallBack>(true))
            {
                ParamsCallBack recordParamsCallBack = mCallBack;
                recordParamsCallBack.callRemoveDelegate();
                recordParamsCallBack.callerInterface = mTownUnit;
                recordParamsCallBack.callBack = delegate(string pStrValue)
                {
                    UILabel mLabel = recordParamsCallBack.GetComponent<UILabel>();
                    mLabel.text = pStrValue;
                };
                recordParamsCallBack.callPushDelegate();
            }
        }
        // setListener also performs the first reset of source, target and amounts.
        setListener();
    }

    /// <summary>
    /// The three target buttons take the three resources other than the one given, in one radio
    /// group; the first starts checked, so a target is always chosen.
    /// </summary>
    private void setToResourcesBtn()
    {
        int nIndex = 0;
        foreach (RESOURCE mResource in new RESOURCE[] { RESOURCE.food, RESOURCE.water, RESOURCE.wood, RESOURCE.material })
        {
            // The source is skipped, and the index check stops filling once the button array is
            // full.
            if (mResource == m_FromResourcesType || nIndex >= resourcesBtn.Length) continue;
            UICheckbox mButton = resourcesBtn[nIndex++];
            // The tag component is added on first use and reused later; setting its resourceType
            // also updates its mask sprite.
            ResourcesBtnManager mResourcesBtnManager = mButton.gameObject.GetComponent<ResourcesBtnManager>() ?? mButton.gameObject.AddComponent<ResourcesBtnManager>();
            mResourcesBtnManager.resourceType = mResource;
            // Giving the boxes the same ToResources root makes them one radio group.
            mButton.radioButtonRoot = ToResources == null ? null : ToResources.transform;
            mButton.onStateChange = onStateChangeListener;
            mButton.SetMonoBehaviourActive(true);
            // nIndex has already been incremented, so 1 means the first box filled.
            mButton.isChecked = nIndex == 1;
        }
        // Reads the checked box back into toResourcesType, whose setter runs setContribute(-2).
        checkBoxChecked();
        m_ReplaceResourcePic.spriteName = m_toResourcesType.ToString();
        m_ReplaceResourcePic.MakePixelPerfect();
    }

    private void checkBoxChecked()
    {
        // If more than one box were checked, the last in array order would win; with none checked,
        // the target is left unchanged.
        foreach (UICheckbox Key in resourcesBtn)
        {
            if (!Key.isChecked)
                continue;

            ResourcesBtnManager mButton = Key.gameObject.GetComponent<ResourcesBtnManager>();
            toResourcesType = mButton.resourceType;
        }
    }

    private void onStateChangeListener(bool receivedbStatus)
    {
        // Calls with false come from a box being unchecked and are ignored.
        if (!receivedbStatus)
            return;

        // One handler serves all three boxes, so UICheckbox.current identifies the one that raised
        // the event.
        UICheckbox mButton = UICheckbox.current;
        ResourcesBtnManager mResourcesBtnManager = mButton.gameObject.GetComponent<ResourcesBtnManager>();
        toResourcesType = mResourcesBtnManager.resourceType;

        m_ReplaceResourcePic.spriteName = m_toResourcesType.ToString();
        m_ReplaceResourcePic.MakePixelPerfect();
    }

    void OnDestroy()
    {
        // Removes the registrations made in Start, including those on inactive children.
        foreach (ParamsCallBack mCallBack in GetComponentsInChildren<ParamsCallBack>(true))
        {
            mCallBack.callRemoveDelegate();
        }
    }
}
