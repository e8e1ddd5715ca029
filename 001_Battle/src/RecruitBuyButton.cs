/*
 * Drives one recruit purchase button: setupActive records the price, currency, sell type and the
 * candidate discount list, starts loading the button's atlas and font, and arms a one-shot
 * LateUpdate that picks a live discount and draws the price. While a discount is tracked,
 * LateUpdate re-arms itself every frame so expiry or daily use is noticed; otherwise it falls
 * through to the free-recruit-item check. A click runs onRecruitBuyButtonClick, which checks funds
 * and opens a confirm dialog; onConfirmCheck then either posts the recruit request or offers the
 * store. onConnectServerFinish merges the server result into the shared GData parameters and opens
 * the recruit animation or result window. The RecruitBar.self singleton is expected to exist; most
 * handlers quietly return without it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData;
using ObleFen.GameManager.Purchase;

[AddComponentMenu(null)]
public class RecruitBuyButton : MonoBehaviour 
{
    public GameObject m_Discount;
    public UISprite m_TheBackground;
    public UISprite m_TheFontSprite;
    public UILabel m_MainLabel;
    public UISprite m_MoneyPic;
    public UILabel m_DiscoountValue;
    /// <summary>
    /// Currency paid with; its enum name is also used as the money icon sprite name.
    /// </summary>
    private CurrencyType m_RecordRecruitType = CurrencyType.None;
    /// <summary>
    /// Which recruit option this button sells; also selects the background sprite and the word
    /// sprite.
    /// </summary>
    private RecruitSellType m_RecordButtonActive = RecruitSellType.None;
    /// <summary>
    /// Undiscounted price passed to setupActive.
    /// </summary>
    private int m_nRecordCost = 0;
    /// <summary>
    /// Effective price after any active discount, not the discount amount; zero makes the label
    /// show the free-price string.
    /// </summary>
    private int m_nCurrentDiscount = 0;

    /// <summary>
    /// Discount currently applied, or null when none is live.
    /// </summary>
    private PurchaseableDiscount m_CurrentUpdate = null;
    /// <summary>
    /// Stored by reference, so removing expired or used entries in LateUpdate also removes them
    /// from the list the caller passed in.
    /// </summary>
    private List<PurchaseableDiscount> m_RecordDiscount = null;

    /// <summary>
    /// Set by setupActive and kept set by LateUpdate only while a discount is tracked.
    /// </summary>
    private bool m_bNeedLateUpdate = false;

    /// <summary>
    /// Per-option counts of the top matching free recruit item; only the field for the current sell
    /// type is written on a match.
    /// </summary>
    private int m_OneRecruitFreeItemCount = 0;
    private int m_TenRecruitFreeItemCount = 0;
    private int m_TenAddRecruitFreeItemCount = 0;
    /// <summary>
    /// Non-empty when a free recruit item can pay for this option; it then bypasses the funds check
    /// and is appended to the confirm text.
    /// </summary>
    private string m_CurrentFreeRecruitMessage = string.Empty;

    private GameRecordParams m_CurrentGameReocrdParams;

    private ConvenienceType m_CurrentConvenienceType = ConvenienceType.Invalid;
    public ConvenienceType CurrentConvenienceType 
    { get { return m_CurrentConvenienceType; } set { m_CurrentConvenienceType = value; } }

    /// <summary>
    /// Silently ignores the call when there are no user params or either enum value is undefined,
    /// leaving the previous setup in place. Otherwise it clears the chosen discount so the next
    /// LateUpdate searches the new list again.
    /// </summary>
    public void setupActive(int nCost, CurrencyType setType, RecruitSellType setActive, List<PurchaseableDiscount> discountData)
    {
        UserParams user = GData.Instance.GetParam<UserParams>();

        if (user == null || !Enum.IsDefined(typeof(CurrencyType), setType) || !Enum.IsDefined(typeof(RecruitSellType), setActive))
        {
            return;
        }

        m_CurrentGameReocrdParams = GData.Instance.GetParam<GameRecordParams>();

        m_RecordRecruitType = setType;
        m_RecordButtonActive = setActive;
        m_nRecordCost = nCost;
        m_nCurrentDiscount = 0;

        m_CurrentUpdate = null;
        m_RecordDiscount = discountData;

		// Starts the asynchronous sprite loads; their callbacks read m_RecordButtonActive, so the
		// fields must be set first.
		setListener();
		
        m_bNeedLateUpdate = true;

		// Reinstalls the click handler, which clearClick may have removed.
		resetClick();
    }

    /// <summary>
    /// Runs once per arming. It first picks the first discount in the list whose window contains
    /// the server time and that is not a daily discount already used today, then updates the label,
    /// discount badge and icon.
    /// </summary>
    private void LateUpdate()
    {
        if (!m_bNeedLateUpdate)
        {
            return;
        }

        m_bNeedLateUpdate = false;
        DateTime currentTime = ObleFen.GameManager.Client.ClientParams.NOWSERVERUTCTIME;

        // Starts from the full price; the branches below lower it or set it to zero.
        m_nCurrentDiscount = m_nRecordCost;

        GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();

        // The search runs only when no discount is held, so a held discount stays until it expires
        // or is used up.
        if (m_CurrentUpdate == null)
        {
            foreach (PurchaseableDiscount dis in m_RecordDiscount)
            {
                if (m_CurrentUpdate != null)
                {
                    break;
                }

                if (dis.startTime <= currentTime && dis.endTime >= currentTime)
                {
                    GameRecordUnit recordType = gameRecordParams.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.PURCHASE_DISCOUNT, dis.rowID);


                    if (dis.isDaily && GameRecordUnit.isDailyUsed(currentTime, recordType))
                    {
                        continue;
                    }

                    m_CurrentUpdate = dis;
                }
            }
        }


        // Below step 59 the discount badge is hidden; if a free recruit item covers this option,
        // the free text set by CheckAndSetFreeItemInformation is kept and the price drawing below
        // is skipped, with no re-arm.
        if (m_CurrentGameReocrdParams.theTutorialsSteps < 59)
        {
            Unity3DTools.SetGameObjectActive(m_Discount, false);
            m_DiscoountValue.text = string.Empty;
            CheckAndSetFreeItemInformation();

            if (!string.IsNullOrEmpty(m_CurrentFreeRecruitMessage))
            {
                return;
            }
        }

        if (m_CurrentUpdate != null)
        {
            if (m_CurrentUpdate.startTime <= currentTime && m_CurrentUpdate.endTime >= currentTime)
            {
                GameRecordUnit recordType = gameRecordParams.findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS.PURCHASE_DISCOUNT, m_CurrentUpdate.rowID);

                // A daily discount used since it was chosen is dropped, making the price zero for
                // this frame; the re-arm below lets the next frame search the remaining list.
                if (m_CurrentUpdate.isDaily && GameRecordUnit.isDailyUsed(currentTime, recordType))
                {
                    m_RecordDiscount.Remove(m_CurrentUpdate);
                    m_CurrentUpdate = null;
                    m_nCurrentDiscount = 0;
                }
                else
                {
                    // Price is rounded up: cost 301 with discount 0.5 gives CeilToInt(150.5) =
                    // 151. Green text marks a real reduction, factors strictly between 0 and 1.
                    m_nCurrentDiscount = Mathf.CeilToInt(m_nRecordCost * m_CurrentUpdate.discount);
                    m_MainLabel.color = m_CurrentUpdate.discount > 0.0f && m_CurrentUpdate.discount < 1.0f ? Color.green : Color.white;
                }
            }
            else if(m_CurrentUpdate.endTime < currentTime)
            {
                m_RecordDiscount.Remove(m_CurrentUpdate);
                m_CurrentUpdate = null;
                m_nCurrentDiscount = 0;
                m_MainLabel.color = Color.white;
            }

            // Re-arms every frame while a discount is held so its end is detected without another
            // setupActive call.
            m_bNeedLateUpdate = true;
        }
        else
        {
            m_MainLabel.color = Color.white;
        }

        m_MainLabel.text = m_nCurrentDiscount != 0 ? Recruit.RecruitCostButtonString(m_nCurrentDiscount, string.Empty) : PurchaseableDiscount.GetPriceFreeString();
        // Shows the reduction as a percentage: discount 0.5 gives "-" + 50 + "%", that is "-50%".
        m_DiscoountValue.text = m_nCurrentDiscount <= 0 || m_CurrentUpdate == null ? string.Empty : "-" + (1 - m_CurrentUpdate.discount) * 100 + "%";

        if (m_nCurrentDiscount != 0)
        {
            m_MoneyPic.spriteName = m_RecordRecruitType.ToString();
        }
        Unity3DTools.SetGameObjectActive(m_Discount, m_nCurrentDiscount > 0 && m_CurrentUpdate != null);
        Unity3DTools.SetGameObjectActive(m_MoneyPic.gameObject, m_nCurrentDiscount != 0);

        // Only when no discount is being tracked does the free-item check run, and it may
        // overwrite the label with the free text.
        if (!m_bNeedLateUpdate)
        {
            CheckAndSetFreeItemInformation();
        }
    }

    /// <summary>
    /// Requests the button background from the Common atlas and the word sprite from the picture
    /// font; each callback applies its atlas when the load completes.
    /// </summary>
    private void setListener()
    {
        DownLoadManage.LoadUnit(m_TheBackground
                            , true
                            , DownLoadManage.ResourceType.Atlas
                            , "Common"
                            , "ActiveButton", onBackgroundLoadFinish);

        DownLoadManage.LoadUnit(m_TheFontSprite
                            , true
                            , DownLoadManage.ResourceType.Font
                            , "PictureFont"
                            , RecruitBar.TargetFloder
                            , "Word", onFontSpriteLoadFinish);
    }
    private void onBackgroundLoadFinish(GameObject receivedActive)
    {
        UIAtlas _atlas = receivedActive.GetComponent<UIAtlas>();

        m_TheBackground.atlas = _atlas;
        // The single-recruit option uses the "Negative" background; every other option uses
        // "Positive".
        m_TheBackground.spriteName = (m_RecordButtonActive == RecruitSellType.Once ? "Negative" : "Positive");
        m_TheBackground.MakePixelPerfect();
    }
    private void onFontSpriteLoadFinish(GameObject receivedActive)
    {
        UIAtlas _atlas = receivedActive.GetComponent<UIAtlas>();

        m_TheFontSprite.atlas = _atlas;
        // The word sprite is named after the sell type enum value, so the atlas must hold one
        // sprite per option name.
        m_TheFontSprite.spriteName = Enum.GetName(typeof(RecruitSellType), m_RecordButtonActive);
        m_TheFontSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Closes any open message and detaches the click handler so the button stops responding until
    /// resetClick is called.
    /// </summary>
    public void clearClick()
    {
        Message.destroyCurrent();
        UIEventListener _listener = this.gameObject.GetComponent<UIEventListener>();
        if (_listener != null)
        {
            _listener.onClick = null;
        }
    }

    /// <summary>
    /// Replaces any previous click handler. If a mercenary must first go to a post, a status
    /// message is shown and closing it navigates to the post menu and hides the main frame;
    /// otherwise the normal purchase flow runs.
    /// </summary>
    public void resetClick()
    {
        UIEventListener.Get(this.gameObject).onClick = (GameObject x) =>
        {
            if (StoreItemBase.CheckIfNeedGoToPostForMerc())
            {
                Message.StatusMessage(this, string.Format(SQLString._STRINGDATA_.GetString(17011), SQLString._STRINGDATA_.GetString(17009), 0), () =>
                {
                    MainControll_MenuUnit.onButtonClickCheckForNew(ObleFen.GameManager.GameRecord.MenuButton.MainPost);
                    GLoader.startBeforeLoadLevel(ObleFen.GameManager.GameRecord.MenuButton.MainPost.ToString(), null);
                    MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                });
            }
            else
            {
                onRecruitBuyButtonClick(x);
            }
        };    
    }

    /// <summary>
    /// Confirm callback of the purchase dialog. It repeats the user and type checks, aborts for
    /// Military and Energy currencies, then recruits when the balance covers the effective price or
    /// a free item applies.
    /// </summary>
    private void onConfirmCheck()
    {
        RecruitBar Set = RecruitBar.self;

        if (Set == null)
        {
            return;
        }

        UserParams user = GData.Instance.GetParam<UserParams>();

        if (user == null || m_RecordRecruitType == CurrencyType.None || m_RecordButtonActive == RecruitSellType.None)
        {
            Set.onAskToBuyFinish();
            return;
        }

        int _value = user.getPointWithType(m_RecordRecruitType);

        if (m_RecordRecruitType == CurrencyType.None || m_RecordRecruitType == CurrencyType.Military || m_RecordRecruitType == CurrencyType.Energy)
        {
            Set.onAskToBuyFinish();
            return;
        }

        if (_value >= m_nCurrentDiscount)
        {
            onAskToRecruit();
        }
        else
        {
            if (!string.IsNullOrEmpty(m_CurrentFreeRecruitMessage))
            {
                onAskToRecruit();
            }
            else
            {
                string _message = Recruit.RecruitCostNotEnough(m_nCurrentDiscount, _value, m_RecordRecruitType, m_RecordButtonActive) + "\n"
                                        + Recruit.RecruitDisableString(m_RecordRecruitType);

                // When short of funds, Crystal, VipPoint, GoldA and Gold offer a choice that can
                // open the store; Goldex, Reward and GoldB only show a status message. Other
                // currencies reach no case here.
                switch (m_RecordRecruitType)
                {
                    case CurrencyType.Crystal:
                    case CurrencyType.VipPoint:
                    case CurrencyType.GoldA:
                    case CurrencyType.Gold:
                        Message.MessageBigChoose(this, _message, onConfirmToIABStore, Set.onAskToBuyFinish, false);
                        break;
                    case CurrencyType.Goldex:
                    case CurrencyType.Reward:
                    case CurrencyType.GoldB:
                        Message.StatusMessage(this, GLoader.TargetLayer.Bottom, _message, Set.onAskToBuyFinish);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Opens the store detail window only when the in-app store is enabled.
    /// </summary>
    public void onConfirmToIABStore()
    {
        if (IAPStoreButton.OpenStore == false)
            return;

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "Store", typeof(CALNERODetail).Name, onCALNERODetailLoadFinish);
    }
    #region OnRecruitComfirmStore
    /// <summary>
    /// Checks the store flag again because it may change while the UI loads. The loaded detail is
    /// pointed at RecruitBar's connectToServerForIABStoreDetail by method name, and closing it ends
    /// the buy state.
    /// </summary>
    private void onCALNERODetailLoadFinish(GameObject receivedActive)
    {
        if (IAPStoreButton.OpenStore == false)
            return;

        Message.destroyCurrent();

        RecruitBar Set = RecruitBar.self;

        if (Set == null)
        {
            return;
        }

        CALNERODetail _detail = receivedActive.GetComponent<CALNERODetail>();
        _detail.m_Target = Set.gameObject;
        _detail.m_TargetMethod = "connectToServerForIABStoreDetail";
        _detail.m_OnCloseOutSideActive = Set.onAskToBuyFinish;
        _detail.startCALNERO();
    }
    #endregion

    /// <summary>
    /// Builds the request from the session fields, adds the currency and recruit type as unsigned
    /// enum values, stamps it with pushNewTime and posts it; the reply arrives in
    /// onConnectServerFinish.
    /// </summary>
    private void onAskToRecruit()
    {
        Message.resetContexts(SQLString._STRINGDATA_.GetString(331));

        Dictionary<string, string> _detail = ObleFen.GameManager.Client.ClientParams.pushSID();
        _detail.Add("currencytype", ((uint)m_RecordRecruitType).ToString());
        _detail.Add("recruittype", ((uint)m_RecordButtonActive).ToString());

        RequestFlowManager.postRequest("merccomplexrecruit_.php"
                                     , ObleFen.GameManager.Post.PostsSetParams.pushNewTime(_detail)
                                     , onConnectServerFinish);
    }

    private void onConnectServerFinish(BaseParams receivedParams)
    {
        // Parses the reply; when it holds no mercenaries, posts, special mercenaries or special
        // posts, a message is shown and nothing is merged.
        RecruitComplexMercenary _comPlexParams = new RecruitComplexMercenary(receivedParams.jsonObject);

        ObleFen.GameManager.NewRequest.AllNewRequestParams _globalNew = GData.Instance.GetParam<ObleFen.GameManager.NewRequest.AllNewRequestParams>();
        ObleFen.GameManager.NewRequest.AllNewRequestParams _updateNew = _comPlexParams.newRequest.dataAllNewRequest;

        if (_comPlexParams.allMerc == null || _comPlexParams.allMerc.Count <= 0)
        {
            if (_comPlexParams.allPost == null || _comPlexParams.allPost.Count <= 0)
            {
                if (_comPlexParams.allSpMerc == null || _comPlexParams.allSpMerc.Count <= 0)
                {
                    if (_comPlexParams.allSpPost == null || _comPlexParams.allSpPost.Count <= 0)
                    {
                        Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(9072)
					                    			, RecruitBar.self.onAskToBuyFinish);

                        return;
                    }
                }
            }
        }
        

        // Each returned new-request entry replaces the matching global entry.
        foreach (var NewRequest in _updateNew.GetAll())
        {
            _globalNew.replace(NewRequest);
        }

        MercenariesParams _mercenary = GData.Instance.GetParam<MercenariesParams>();
        ObleFen.GameManager.MercenarySkills.MercenarySkillsParams _skills = GData.Instance.GetParam<ObleFen.GameManager.MercenarySkills.MercenarySkillsParams>();

        var newMercenaries = new List<ObleFen.GameManager.Mercenary.MercenaryUnit>();
		// Each recruited mercenary is added to the shared roster and its skills to the skill
		// params; the returned units are collected for the result window.
		foreach (RecruitUnit _mercUnit in _comPlexParams.allMerc.GetAll())
        {
            newMercenaries.Add(_mercenary.Add(_mercUnit.recruitMercenary));
            _skills.addArray(_mercUnit.recruitMercenarySkills.GetLinkedListAll());
        }

        var newSpMercenaries = new List<ObleFen.GameManager.Mercenary.MercenaryUnit>();
        foreach (RecruitUnit _spMercUnit in _comPlexParams.allSpMerc.GetAll())
        {
            newSpMercenaries.Add(_mercenary.Add(_spMercUnit.recruitMercenary));
            _skills.addArray(_spMercUnit.recruitMercenarySkills.GetLinkedListAll());
        }

        ObleFen.GameManager.Post.PostParams _post = GData.Instance.GetParam<ObleFen.GameManager.Post.PostParams>();

		ObleFen.GameManager.Post.PostArrayParams _allPosts = _post.allPosts;

        // Special posts are replaced first, then normal posts, then item posts; only the first two
        // results go to the result window.
        var newSpPosts = _allPosts.Replace(_comPlexParams.allSpPost);
        var newPosts = _allPosts.Replace(_comPlexParams.allPost);
        _allPosts.Replace(_comPlexParams.itemaAllPost);

        AllItemsParams _item = GData.Instance.GetParam<AllItemsParams>();
        // Items are merged in order: returned items, then the update list, then removals, so a
        // later step overrides an earlier one for the same item.
        _item.Replace(_comPlexParams.itemaAllParams);

        AllItemsParams _updateItems = _comPlexParams.allItemsNeedToUpdate;

        if (_updateItems != null)
        {
            _item.Replace(_updateItems);
        }

        AllItemsParams _delItems = _comPlexParams.allItemsNeedToDelete;

        if (_delItems != null)
        {
            _item.RemoveArray(_delItems);
        }

        UserParams _userParams = GData.Instance.GetParam<UserParams>();
        // Applies the reply's user changes, such as currency spent, to the shared user params.
        _comPlexParams.updateAboutUserParams(_userParams);


        GameRecordsParams _record = GData.Instance.GetParam<GameRecordsParams>();
        _record.replace(_comPlexParams.effectGameRecords);

        #region cProcessData
        InternetManager _flowManager = InternetManager.currentPatchManage;

        GameRecordParams gameRecordsParams = GData.Instance.GetParam<GameRecordParams>();
        // From step 59 on, the animation window is used, preceded by an atlas preload with an
        // interlude screen when AtlasPreLoader.bUse is set; before that step the RecruitedBox
        // window is used instead.
        if (gameRecordsParams.theTutorialsSteps >= 59)
        {
            if (AtlasPreLoader.bUse)
            {
                DownLoadManage.LoadUI(this, GLoader.TargetLayer.Bottom, "Interlude", "Loading", (x) =>
                {
                    BaseFlow.interLudeObject = x;
                    x.transform.localPosition = Vector3.zero;
                    StartCoroutine(PreaLoadAtlasMerc(newMercenaries, newPosts, newSpMercenaries, newSpPosts));
                });
            }
            else
            {
                DownLoadManage.LoadUI(_flowManager, GLoader.TargetLayer.UI, "RecruitAnime", typeof(RecruitAnimeWnd).Name, (x) =>
                {
                    RecruitAnimeWnd _box = x.GetComponent<RecruitAnimeWnd>();

                    if (_box != null)
                    {
                        // Closes the waiting message and hides the recruit bar before handing the
                        // results to the window; a window without the component is destroyed.
                        Message.destroyCurrent();
                        Unity3DTools.SetGameObjectActive(RecruitBar.self, false);
                        _box.SetRecruitBoxData(newMercenaries, newPosts, newSpMercenaries, newSpPosts, m_RecordRecruitType, m_RecordButtonActive);
                        _box.SetDataInformation(m_RecordRecruitType);
                    }
                    else
                    {
                        Unity3DTools.DestroyGameObject(x);
                    }
                });
            }
        }
        else
        {
            DownLoadManage.LoadUI(_flowManager, GLoader.TargetLayer.MovieMid, "Recruit", typeof(RecruitedBox).Name, (x) =>
            {
                Message.destroyCurrent();
                Unity3DTools.SetGameObjectActive(RecruitBar.self, false);
                RecruitedBox _box = x.GetComponent<RecruitedBox>();
                _box.startBoxProcess(newMercenaries, newPosts, newSpMercenaries, newSpPosts
                                    , m_RecordRecruitType, m_RecordButtonActive);
            });
        }
        #endregion
    }

    /// <summary>
    /// Collects one "source,folder,atlas" path per distinct mercenary image folder across normal
    /// and special recruits, adds the two bar animation atlases, and starts loading them.
    /// </summary>
    IEnumerator PreaLoadAtlasMerc(List<ObleFen.GameManager.Mercenary.MercenaryUnit> newMercenaries
    , List<ObleFen.GameManager.Post.PostUnit> newPosts
    , List<ObleFen.GameManager.Mercenary.MercenaryUnit> newSpMercenaries
    , List<ObleFen.GameManager.Post.PostUnit> newSpPosts)
    {

        #region PreLoadNewMerc
        List<string> pathList = new List<string>();
        #region PreLoadNewMerc
        foreach (var merc in newMercenaries)
        {
            string pSorce = "Mercenaries";
            string pFolder = merc.mercenaryData.MercenariesImageFloader;
            string pAtlas = "image";

            string pPath = string.Format("{0},{1},{2}", pSorce, pFolder, pAtlas);

            // Two recruits sharing an image folder yield one path, so each atlas is requested
            // once.
            if (!pathList.Contains(pPath))
            {
                pathList.Add(pPath);
            }
        }
        foreach (var merc in newSpMercenaries)
        {
            string pSorce = "Mercenaries";
            string pFolder = merc.mercenaryData.MercenariesImageFloader;
            string pAtlas = "image";

            string pPath = string.Format("{0},{1},{2}", pSorce, pFolder, pAtlas);

            if (!pathList.Contains(pPath))
            {
                pathList.Add(pPath);
            }
        }
        #endregion

        #region Preload Anime

        string pAnimeSource = "BarAnime";
        string pAnimeFolder01 = "BarAnime01";
        string pAnimeFolder02 = "BarAnime02";

        string pAnimePath01 = string.Format("{0},{1},{2}", pAnimeSource, pAnimeFolder01, pAnimeFolder01);
        string pAnimePath02 = string.Format("{0},{1},{2}", pAnimeSource, pAnimeFolder02, pAnimeFolder02);

        pathList.Add(pAnimePath01);
        pathList.Add(pAnimePath02);

        #endregion

        AtlasPreLoader.LoadMercAtlasList(pathList, this, null);

        // Polls once per second; totalCost counts seconds, so the wait ends on load completion or
        // after about 301 seconds, whichever is first.
        float totalCost = 0;
        while (!AtlasPreLoader.IsCheckAtlasLoadFinish && totalCost <= 300)
        {
            yield return new WaitForSeconds(1);
            totalCost++;
        }
        #endregion


        #region cProcessData
        // The animation window is opened even if the preload timed out.
        DownLoadManage.LoadUI(InternetManager.currentPatchManage, GLoader.TargetLayer.UI, "RecruitAnime", typeof(RecruitAnimeWnd).Name, (x) =>
        {
            RecruitAnimeWnd _box = x.GetComponent<RecruitAnimeWnd>();

            Message.destroyCurrent();
            if (_box != null)
            {

                Unity3DTools.SetGameObjectActive(RecruitBar.self, false);
                _box.SetRecruitBoxData(newMercenaries, newPosts, newSpMercenaries, newSpPosts, m_RecordRecruitType, m_RecordButtonActive);
                _box.SetDataInformation(m_RecordRecruitType);
            }
            else
            {
                Unity3DTools.DestroyGameObject(x);
            }
        });
        #endregion
    }
    #region clickRecuritButton
    /// <summary>
    /// Static so the handler can resolve the button from the clicked object. It puts RecruitBar in
    /// its buying state, then either reports lack of funds or opens a confirm dialog whose confirm
    /// leads to onConfirmCheck.
    /// </summary>
    private static void onRecruitBuyButtonClick(GameObject receivedActive)
    {
        RecruitBar Set = RecruitBar.self;

        if (Set == null)
        {
            return;
        }

        RecruitBuyButton _recruitButton = receivedActive.GetComponent<RecruitBuyButton>();
        UserParams user = GData.Instance.GetParam<UserParams>();

        if (_recruitButton == null) return;

        if (user == null || _recruitButton.m_RecordRecruitType == CurrencyType.None || _recruitButton.m_RecordButtonActive == RecruitSellType.None)
        {
            return;
        }

        Set.onAskToBuy();

        CurrencyType _recordMoneyType = _recruitButton.m_RecordRecruitType;
        RecruitSellType _recordSell = _recruitButton.m_RecordButtonActive;
        // Uses the effective price, so the funds check and message reflect any active discount.
        int _recordCost = _recruitButton.m_nCurrentDiscount;
        int _point = user.getPointWithType(_recordMoneyType);

        if (_recordMoneyType == CurrencyType.None || _recordMoneyType == CurrencyType.Military || _recordMoneyType == CurrencyType.Energy)
        {
            Set.onAskToBuyFinish();
            return;
        }

        string _message = string.Empty;

        GameRecordParams _gameRecord = GData.Instance.GetParam<GameRecordParams>();
        // A shortage blocks the purchase here only without a free item and from step 59 on.
        if (_point < _recordCost && string.IsNullOrEmpty(_recruitButton.m_CurrentFreeRecruitMessage) && _gameRecord.theTutorialsSteps >= 59)
        {
            _message = Recruit.RecruitCostNotEnough(_recordCost, _point, _recordMoneyType, _recordSell) + "\n" + Recruit.RecruitDisableString(_recordMoneyType);
            Message.StatusMessage(_recruitButton, _message, Set.onAskToBuyFinish);
            return;
        }
        else
        {
            // The free-item text, when present, is appended to the normal cost message.
            _message = string.IsNullOrEmpty(_recruitButton.m_CurrentFreeRecruitMessage) ? Recruit.RecruitCostMessageString(_recordCost, _recordMoneyType, _recordSell) 
            : string.Format("{0}{1}", Recruit.RecruitCostMessageString(_recordCost, _recordMoneyType, _recordSell), _recruitButton.m_CurrentFreeRecruitMessage);

            // Reachable with a shortage only below step 59 and without a free item; a status
            // message is shown instead of a confirm.
            if (_point < _recordCost && string.IsNullOrEmpty(_recruitButton.m_CurrentFreeRecruitMessage))
            {
                Message.StatusMessage(_recruitButton, GLoader.TargetLayer.Bottom, _message, Set.onAskToBuyFinish);
            }
            else
            {
                Message.MessageBigChoose(_recruitButton, _message, _recruitButton.onConfirmCheck, Set.onAskToBuyFinish, false);
            }
        }  
    }

    #endregion

    private void TutorialPass()
    {
        DownLoadManage.LoadUI(RequestFlowManager.staticInstance, GLoader.TargetLayer.MovieMid, "Recruit", typeof(RecruitedBox).Name, (x) =>
        {
            Message.destroyCurrent();
            Unity3DTools.SetGameObjectActive(RecruitBar.self, false);
            MercenariesParams mercenary = GData.Instance.GetParam<MercenariesParams>();
            List<MercenaryUnit> mercenaryList = mercenary.getMercenariesMilitariesNotEnough();
            RecruitedBox.startBoxTutorialProcess(mercenaryList
                                        , new List<ObleFen.GameManager.Post.PostUnit>()
                                        , new List<MercenaryUnit>()
                                        , new List<ObleFen.GameManager.Post.PostUnit>()
                                        , this.m_RecordRecruitType
                                        , this.m_RecordButtonActive);
        });
    }

    /// <summary>
    /// Finds daily free recruit items for this button's currency group (uV1 1 for Crystal,
    /// VipPoint, GoldA and Gold; 2 Goldex; 3 Reward; 4 GoldB), with uV2 equal to 2 and uV3List
    /// holding the current convenience type. The first after sorting sets the count and free text.
    /// </summary>
    private void CheckAndSetFreeItemInformation()
    {
        List<ItemUnit> DailyItemList = GData.Instance.GetParam<AllItemsParams>().FindAll(x => x.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.DAILYFREERECRUIT);
        string productName = string.Empty;

        // Leaves the previous free text unchanged when the sell type or convenience type is unset.
        if (m_RecordButtonActive == RecruitSellType.None)
        {
            return;
        }

        if (m_CurrentConvenienceType == ConvenienceType.Invalid)
        {
            return;
        }

        List<ItemUnit> selfSelectItemList = new List<ItemUnit>();

        if (m_RecordRecruitType == CurrencyType.Crystal ||
            m_RecordRecruitType == CurrencyType.VipPoint ||
            m_RecordRecruitType == CurrencyType.GoldA ||
            m_RecordRecruitType == CurrencyType.Gold)
        {
            selfSelectItemList = DailyItemList.FindAll(x => x.ItemData.uV1 == 1);
        }
        else if (m_RecordRecruitType == CurrencyType.Goldex)
        {
            selfSelectItemList = DailyItemList.FindAll(x => x.ItemData.uV1 == 2);
        }
        else if (m_RecordRecruitType == CurrencyType.Reward)
        {
            selfSelectItemList = DailyItemList.FindAll(x => x.ItemData.uV1 == 3);
        }
        else if (m_RecordRecruitType == CurrencyType.GoldB)
        {
            selfSelectItemList = DailyItemList.FindAll(x => x.ItemData.uV1 == 4);
        }

        selfSelectItemList = selfSelectItemList.FindAll(x => x.ItemData.uV2 == 2 && x.ItemData.uV3List.Contains((uint)m_CurrentConvenienceType));
        // Sorts by uV8 descending, then uId ascending: items with uV8 5 and 3 put 5 first; equal
        // uV8 puts the smaller uId first.
        selfSelectItemList.Sort((x, y) =>
        {
            int result = - x.ItemData.uV8.CompareTo(y.ItemData.uV8);
            result = result == 0 ? x.ItemData.uId.CompareTo(y.ItemData.uId) : result;

            return result;

        });

        if (selfSelectItemList.Count > 0)
        {
            if (m_RecordButtonActive == RecruitSellType.Once)
            {
                m_OneRecruitFreeItemCount = selfSelectItemList[0].nFragment;
            }
            else if (m_RecordButtonActive == RecruitSellType.TenTimes)
            {
                m_TenRecruitFreeItemCount = selfSelectItemList[0].nFragment;
            }
            else if (m_RecordButtonActive == RecruitSellType.TenAddTimes)
            {
                m_TenAddRecruitFreeItemCount = selfSelectItemList[0].nFragment;
            }

            productName = selfSelectItemList[0].ItemData.pName;
        }
        else
        {
            m_OneRecruitFreeItemCount = 0;
            m_TenRecruitFreeItemCount = 0;
            m_TenAddRecruitFreeItemCount = 0;
        }

        // Cleared before the count checks so an option with no free item ends with an empty
        // message.
        m_CurrentFreeRecruitMessage = string.Empty;

        if (m_RecordButtonActive == RecruitSellType.Once && m_OneRecruitFreeItemCount <= 0)
        {
            return;
        }

        if (m_RecordButtonActive == RecruitSellType.TenTimes && m_TenRecruitFreeItemCount <= 0)
        {
            return;
        }

        if (m_RecordButtonActive == RecruitSellType.TenAddTimes && m_TenAddRecruitFreeItemCount <= 0)
        {
            return;
        }

        string Message = SQLString._STRINGDATA_.GetString(9071);

        // A usable free item hides the money icon and replaces the price label with the free text.
        Unity3DTools.SetGameObjectActive(m_MoneyPic, false);

        if (m_MainLabel != null)
        {
            m_MainLabel.text = SQLString._STRINGDATA_.GetString(9070);
        }

        if (m_RecordButtonActive == RecruitSellType.Once)
        {
            // The message reads on a new line as "(name text count)" and is appended to the
            // confirm dialog text.
            m_CurrentFreeRecruitMessage = m_OneRecruitFreeItemCount > 0 ? string.Format("\n({0} {1} {2})", productName, Message, m_OneRecruitFreeItemCount.ToString()) : string.Empty;
        }

        if (m_RecordButtonActive == RecruitSellType.TenTimes)
        {
            m_CurrentFreeRecruitMessage = m_TenRecruitFreeItemCount > 0 ? string.Format("\n({0} {1} {2})", productName, Message, m_TenRecruitFreeItemCount.ToString()) : string.Empty;
        }

        if (m_RecordButtonActive == RecruitSellType.TenAddTimes)
        {
            m_CurrentFreeRecruitMessage = m_TenAddRecruitFreeItemCount > 0 ? string.Format("\n({0} {1} {2})", productName, Message, m_TenAddRecruitFreeItemCount.ToString()) : string.Empty;
        }
    }
}
