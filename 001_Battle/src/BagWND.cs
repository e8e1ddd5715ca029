/*
 * Runs the inventory window: it builds pages of item slots sized to the package capacity, fills
 * the slots with the held items in order, shows details for the selected slot, and sends use,
 * unequip, rename and delete requests to the server. Start begins a chain of callbacks: the page
 * template loads first, then the slot and page-button templates, which are cloned into those
 * pages. The selected slot is kept in m_CurrentSelectItemSlot, and the action handlers read it.
 * Action buttons are detached while a dialog or request is pending, and UpdateItemInfo attaches
 * them again. Server replies update the shared GData params before the slots are refilled. If the
 * package capacity changes, ResetLoadPage tears the pages down and rebuilds them.
 */
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.CreateUserChk;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.User;
using ObleFen.GameManager.NewRequest;

[AddComponentMenu(null)]
public class BagWND : MonoBehaviour
{
    /// <summary>
    /// The selected slot, or null when nothing is selected. onButtonClick sets it. UpdateItemInfo
    /// clears it when the slot holds no item, and DeleteItem clears it after a deletion succeeds.
    /// </summary>
    private BagItemBtn m_CurrentSelectItemSlot;

    public UIEventListener EquipBtn;

    public UIEventListener DeleteEquipBtn;

    public UIEventListener DeleteItemBtn;

    public UIEventListener RelieveBtn;

    public UIDraggablePanel m_PageDarg;

    public UIGrid m_PageGrid;

    public UIDraggablePanel m_PageBtnDarg;

    public UIScrollBar scrollBar;

    public GameObject ControllButtons;

    public UILabel ItemName;

    public UILabel ItemExplain;

    public UILabel EquipMercName;

    public UILabel SlotsDescription;

    public UILabel EquipBtnTitle;

    public UISprite Pic;

    /// <summary>
    /// Page objects in creation order. setSolt indexes this list by slot number divided by 25, so
    /// it must be filled before any slot is placed.
    /// </summary>
    private List<GameObject> pageList = new List<GameObject>();

    /// <summary>
    /// The page buttons built by setPageBtn. setPageBtnStatus walks this list to highlight one
    /// button.
    /// </summary>
    private List<PageBtn> pageBtnList = new List<PageBtn>();

    /// <summary>
    /// The page now shown, counted from 1. It stays 0 until setPageBtn calls setPageBtnStatus(1).
    /// </summary>
    private int m_nCurrentPage = 0;

    /// <summary>
    /// Each page holds 25 slots, so the page count rounds up. Example: a capacity of 60 gives 60 /
    /// 25 = 2.4, so 3 pages; a capacity of 50 gives 2 pages; a capacity of 0 gives 0 pages.
    /// </summary>
    private int maxPage { get { return (int)Math.Ceiling(GData.Instance.GetParam<GameRecordsParams>().maxItemPackageSlot / 25.0f); } }

    /// <summary>
    /// Attaches only the drag snap, so the action buttons stay detached. UpdateItemInfo uses this
    /// when no item is selected.
    /// </summary>
    private void SetListener()
    {
        m_PageDarg.onDragFinished = onDragFinishActive;
    }

    /// <summary>
    /// Attaches every action listener again. Both delete buttons share the same confirmation
    /// handler.
    /// </summary>
    private void onFinishButtonActive()
    {
        EquipBtn.onClick = onEquipButtonClick;
        RelieveBtn.onClick = onRelieveBtnClick;
        DeleteItemBtn.onClick = onDeleteButtonClick;
        DeleteEquipBtn.onClick = onDeleteButtonClick;
        m_PageDarg.onDragFinished = onDragFinishActive;
    }

    /// <summary>
    /// Detaches every action listener and the drag snap, so no second action can start while a
    /// dialog or server request from the first is still open. UpdateItemInfo attaches them again.
    /// </summary>
    private void onButtonClock()
    {
        EquipBtn.onClick = null;
        RelieveBtn.onClick = null;
        DeleteItemBtn.onClick = null;
        DeleteEquipBtn.onClick = null;
        m_PageDarg.onDragFinished = null;
    }

    /// <summary>
    /// Decides by item type whether the selected item can be used, and opens the matching dialog or
    /// the mercenary picker. Buttons are detached first. Dialogs that close through onAskFinish, as
    /// well as the refresh after a reply, attach them again.
    /// </summary>
    private void onUseItemCheck(ItemUnit theUsedItemUnit)
    {
        onButtonClock();
        switch (theUsedItemUnit.ItemData.type)
        {
            case SQLItem._ITEMDATA_.ITEMTYPE.EQUIPMENT:
            case SQLItem._ITEMDATA_.ITEMTYPE.INIT_EQUIPMENT:
            case SQLItem._ITEMDATA_.ITEMTYPE.CHANGESKILL:
            case SQLItem._ITEMDATA_.ITEMTYPE.INTERNAL_EQUIPMENT:
                // Initial equipment needs free population. It is refused when the town maximum is
                // no more than the people count plus military plus commanded activity people.
                // Example: a maximum of 100 with 90 people, 5 military and 5 commanded gives 100
                // <= 100, so it is refused.
                if (theUsedItemUnit.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.INIT_EQUIPMENT)
                {
                    TownParams _TownParams = GData.Instance.GetParam<TownParams>();
                    TownUnit _TownUnit = _TownParams.GetDefaultTown();
                    uint nAllPeople = _TownUnit.uAllPeople;
                    uint nMaxPeople = _TownUnit.uMaxPeople;
                    GameRecordsParams _GameRecordsParams1 = GData.Instance.GetParam<GameRecordsParams>();
                    // A missing game-record param counts as zero military.
                    uint uMilitaryCount = (uint)(_GameRecordsParams1 == null ? 0 : _GameRecordsParams1.getMilitaryCount());
                    MercenariesActivitiesParams _ActivitiesParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
                    uint uActivitiesCount = 0;
                    if (_ActivitiesParams != null)
                    {
                        // Only COMMAND activities add to the count, each by its uParam1.
                        foreach (MercenaryActivityParams _ActivityParams in _ActivitiesParams.GetAll())
                        {
                            if (_ActivityParams.type == MERCENARYSTATE.COMMAND)
                            {
                                uActivitiesCount += _ActivityParams.uParam1;
                            }
                        }
                    }
                    if (nMaxPeople <= nAllPeople + uMilitaryCount + uActivitiesCount)
                    {
                        Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(3306), onAskFinish);
                        return;
                    }
                }
                else if (theUsedItemUnit.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.CHANGESKILL)
                {
                    // Counts skill entries per mercenary id. nFullCount goes up for each entry
                    // that brings its id's tally to three or more. The item is refused when
                    // nFullCount equals the number of distinct ids. Example: ids A and B with
                    // three entries each give two ids and nFullCount 2, so it is refused. If there
                    // are no skills at all, both counts are 0 and it is also refused.
                    MercenarySkillsParams _MercenarySkillsParams = GData.Instance.GetParam<MercenarySkillsParams>();
                    Dictionary<uint, int> _MidToCount = new Dictionary<uint, int>();
                    int nFullCount = 0;
                    foreach (MercenarySkill _MercenarySkill in _MercenarySkillsParams.GetAll())
                    {
                        int nCount = 0;
                        // The out value is not used. The tally is read again from the dictionary
                        // after it is incremented.
                        if (!_MidToCount.TryGetValue(_MercenarySkill.uMid, out nCount))
                        {
                            _MidToCount.Add(_MercenarySkill.uMid, 1);
                        }
                        else
                        {
                            _MidToCount[_MercenarySkill.uMid]++;
                        }
                        if (_MidToCount[_MercenarySkill.uMid] >= 3)
                        {
                            nFullCount++;
                        }
                    }
                    if (_MidToCount.Count == nFullCount)
                    {
                        Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(6040), onAskFinish);
                        return;
                    }
                }
                // Hides this window and opens the mercenary picker with the item and a
                // back-reference to this window. The public connectToServerForUseItem overload
                // takes the chosen mercenary.
                DownLoadManage.LoadUI(this, GLoader.TargetLayer.WND, "Bag", typeof(SelectEquipMerc).Name, (WND) =>
                {

                    this.SetGameObjectActive(false);
                    SelectEquipMerc _SelectEquipMerc = WND.GetComponent<SelectEquipMerc>();
                    _SelectEquipMerc.operateItem = theUsedItemUnit;
                    _SelectEquipMerc.getBagWND = this;
                    _SelectEquipMerc.StartCode();
                });
                break;
            //消耗性道具直接使用
            case SQLItem._ITEMDATA_.ITEMTYPE.HPRESTORE:
            case SQLItem._ITEMDATA_.ITEMTYPE.SPRESTORE:
            case SQLItem._ITEMDATA_.ITEMTYPE.CLEARSKILL:
            case SQLItem._ITEMDATA_.ITEMTYPE.QUEST:
            case SQLItem._ITEMDATA_.ITEMTYPE.TOWN_COMMAND:
            case SQLItem._ITEMDATA_.ITEMTYPE.ITEM_PRODUCTION:
                // Direct-use items go straight to the confirm dialog. Confirming posts the use
                // with no target mercenary.
                onEnableToUse(this, 6009, theUsedItemUnit.ItemData);
                break;
            //銷耗性道具要檢查對英雄使用的可能性
            case SQLItem._ITEMDATA_.ITEMTYPE.JEWELRY:
            case SQLItem._ITEMDATA_.ITEMTYPE.ENHANCED_JEWELRY:
                // For enhanced jewelry, the store entry is looked up by uV1. A missing entry
                // refuses the item. A mercenary-effect entry opens the picker, and any other entry
                // goes to the direct confirm.
                if (theUsedItemUnit.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.ENHANCED_JEWELRY)
                {
                    SQLStore._STOREDATA_ _Data = SQLStore._STOREDATA_.GetData(theUsedItemUnit.ItemData.uV1);
                    if (_Data == null)
                    {
                        onDisableToUse(this, 6023);
                    }
                    else if (_Data.Type == SQLStore.EFFECTTYPE.MERCENARY)
                    {
                        DownLoadManage.LoadUI(this, GLoader.TargetLayer.WND, "Bag", typeof(SelectEquipMerc).Name, (WND) =>
                        {

                            this.SetGameObjectActive(false);
                            SelectEquipMerc _SelectEquipMerc = WND.GetComponent<SelectEquipMerc>();
                            _SelectEquipMerc.operateItem = theUsedItemUnit;
                            _SelectEquipMerc.getBagWND = this;
                            _SelectEquipMerc.StartCode();
                        });
                    }
                    else
                    {
                        onEnableToUse(this, 6009, theUsedItemUnit.ItemData);
                    }
                }
                else
                {
                    onEnableToUse(this, 6009, theUsedItemUnit.ItemData);
                }
                break;
            //新建武将
            case SQLItem._ITEMDATA_.ITEMTYPE.CREATE_MERCENARY:
                // When a redirect to the post screen is needed, the status message's close
                // callback switches to the main post menu and hides the frame, instead of using
                // the item.
                if (StoreItemBase.CheckIfNeedGoToPostForMerc())
                {
                    Message.StatusMessage(this, string.Format(SQLString._STRINGDATA_.GetString(17011), SQLString._STRINGDATA_.GetString(17009), 0), () =>
                    {
                        MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainPost);
                        GLoader.startBeforeLoadLevel(MenuButton.MainPost.ToString());
                        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                    });
                    break;
                }
                PostParams _PostParams = GData.Instance.GetParam<PostParams>();
                List<PostUnit> _MySelfPosts = _PostParams.allPosts.GetPostWithPostExistType(POSTTYPE.MYSELF);
                GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
                MercenariesParams _MercenariesParams = GData.Instance.GetParam<MercenariesParams>();
                // Allowed if either a mercenary slot is free or the count of own posts is below
                // uMaxNormalCount. Example: 10 of 10 mercenary slots used but 3 of 5 posts is
                // still allowed.
                if (_GameRecordsParams.maxMercenariesSlot > _MercenariesParams.Count || _PostParams.uMaxNormalCount > _MySelfPosts.Count)
                {
                    onEnableToUse(this, 6009, theUsedItemUnit.ItemData);
                }
                else
                {
                    onDisableToUse(this, 9009);
                }
                break;
            //新建道具
            case SQLItem._ITEMDATA_.ITEMTYPE.CREATE_ITEM:
                if (StoreItemBase.CheckIfNeedGoToPostForItem())
                {
                    Message.StatusMessage(this, string.Format(SQLString._STRINGDATA_.GetString(17011), SQLString._STRINGDATA_.GetString(17009), 0), () =>
                    {
                        MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainPost);
                        GLoader.startBeforeLoadLevel(MenuButton.MainPost.ToString());
                        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                    });
                    break;
                }
                GameRecordsParams _GameRecordsParams2 = GData.Instance.GetParam<GameRecordsParams>();
                AllItemsParams _ItemsParams = GData.Instance.GetParam<AllItemsParams>();
                // Every item the created bundle yields must fit, while the item being used is
                // still counted. Example: a capacity of 60 with 58 held and an item count of 3
                // gives 61 > 60, so it is refused.
                if (_GameRecordsParams2.maxItemPackageSlot >= _ItemsParams.Count + theUsedItemUnit.ItemData.GetItemCount())
                {
                    onEnableToUse(this, 6009, theUsedItemUnit.ItemData);
                }
                else
                {
                    onDisableToUse(this, 6016);
                }
                break;
            //新建道具加上自己
            case SQLItem._ITEMDATA_.ITEMTYPE.CREATE_ITEM_WITH_MYSELF:
                if (StoreItemBase.CheckIfNeedGoToPostForItem())
                {
                    Message.StatusMessage(this, string.Format(SQLString._STRINGDATA_.GetString(17011), SQLString._STRINGDATA_.GetString(17009), 0), () =>
                    {
                        MainControll_MenuUnit.onButtonClickCheckForNew(MenuButton.MainPost);
                        GLoader.startBeforeLoadLevel(MenuButton.MainPost.ToString());
                        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
                    });
                    break;
                }
                GameRecordsParams _GameRecordsParams3 = GData.Instance.GetParam<GameRecordsParams>();
                AllItemsParams _ItemsParams2 = GData.Instance.GetParam<AllItemsParams>();
                PostParams _PostParams2 = GData.Instance.GetParam<PostParams>();
                List<PostUnit> _MySelfPosts2 = _PostParams2.allPosts.GetPostWithPostExistType(POSTTYPE.MYSELF);
                // Allows the use if one more item fits in the package, or one more own post stays
                // below the normal limit.
                if (_GameRecordsParams3.maxItemPackageSlot >= _ItemsParams2.Count + 1 || _PostParams2.uMaxNormalCount > _MySelfPosts2.Count + 1)
                {
                    onEnableToUse(this, 6009, theUsedItemUnit.ItemData);
                }
                else
                {
                    onDisableToUse(this, 6016);
                }
                break;
            //名片
            case SQLItem._ITEMDATA_.ITEMTYPE.NAME_CARD:
                // Name cards run in mode 0 or mode 1, chosen by uV1 of the selected slot's item.
                // Any other value is refused.
                if (m_CurrentSelectItemSlot.operateItem.ItemData.uV1 != 0 && m_CurrentSelectItemSlot.operateItem.ItemData.uV1 != 1)
                {
                    onDisableToUse(this, 6023);
                    break;
                }
                // The prompt text follows the mode: string 6025 for mode 0 and 6026 for mode 1.
                string sStringContent = m_CurrentSelectItemSlot.operateItem.ItemData.uV1 == 0 ? SQLString._STRINGDATA_.GetString(6025) : SQLString._STRINGDATA_.GetString(6026);
                // Opens a text-input dialog. Confirm leads to OnNameCardUseConfirm. Cancel closes
                // the dialog, refreshes the slots and shows the frame again.
                Message.MessageInviteCode(this, sStringContent, GLoader.TargetLayer.MESSAGE, OnNameCardUseConfirm, () =>
                {
                    Message.destroyCurrent();
                    UpdateSlot();
                    MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
                }, false, 0, 240);
                break;
            default:
                onDisableToUse(this, 6023);
                break;
        }
    }

    /// <summary>
    /// Formats the chosen string with the item name, or shows an empty text if the string id is
    /// missing. Confirm posts the use with no mercenary, and cancel goes to onAskFinish. It is
    /// static and receives the window explicitly.
    /// </summary>
    private static void onEnableToUse(BagWND target, uint uStringID, SQLItem._ITEMDATA_ theUsedTargetData)
    {
        SQLString._STRINGDATA_ _ShowString = SQLString._STRINGDATA_.GetData(uStringID);
        Message.ChooseMessage(target, _ShowString == null ? string.Empty : string.Format(_ShowString.pString, theUsedTargetData.pName), target.connectToServerForUseItem, target.onAskFinish, false);
    }

    /// <summary>
    /// Shows a refusal message. Closing it runs onAskFinish, which attaches the buttons again.
    /// </summary>
    private static void onDisableToUse(BagWND target, uint uStringID)
    {
        SQLString._STRINGDATA_ _ShowString = SQLString._STRINGDATA_.GetData(uStringID);
        Message.StatusMessage(target, _ShowString == null ? string.Empty : _ShowString.pString, target.onAskFinish);
    }

    /// <summary>
    /// This listener is attached only by UpdateItemInfo when the selected slot holds an item. The
    /// frame is hidden before the type checks open their dialogs.
    /// </summary>
    private void onEquipButtonClick(GameObject receivedActive)
    {
        ItemUnit _ItemUnit = m_CurrentSelectItemSlot.operateItem;
        if (_ItemUnit == null)
        {
            return;
        }
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
        onUseItemCheck(_ItemUnit);
    }

    private void OnNameCardUseConfirm()
    {
        // The typed text must be read before destroyCurrent closes the dialog that holds it.
        string sTitle = Message.currentExist.FilledText.text.Trim();
        Message.destroyCurrent();
        string sStringContent = string.Empty;
        // An empty name shows error string 6029 together with the mode-specific hint, then goes
        // back to the bag without sending anything.
        if (string.IsNullOrEmpty(sTitle))
        {
            if (m_CurrentSelectItemSlot.operateItem.ItemData.uV1 == 0)
            {
                sStringContent = string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6029), SQLString._STRINGDATA_.GetString(6027));
            }
            else if (m_CurrentSelectItemSlot.operateItem.ItemData.uV1 == 1)
            {
                sStringContent = string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6029), SQLString._STRINGDATA_.GetString(6028));
            }
            Message.StatusMessage(this, sStringContent, UpdateSlot);
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
            return;
        }
        // Every character must pass CheckUnicode. The first character that fails shows the same
        // error as an empty name and stops, so the request is sent only when all characters pass.
        foreach (char ch in sTitle)
        {
            if (SQLFilterString._FILTERSTRINGDATA_.CheckUnicode((int)ch))
            {
                continue;
            }
            if (m_CurrentSelectItemSlot.operateItem.ItemData.uV1 == 0)
            {
                sStringContent = string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6029), SQLString._STRINGDATA_.GetString(6027));
            }
            else if (m_CurrentSelectItemSlot.operateItem.ItemData.uV1 == 1)
            {
                sStringContent = string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6029), SQLString._STRINGDATA_.GetString(6028));
            }
            Message.StatusMessage(this, sStringContent, UpdateSlot);
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
            return;
        }
        // Posts the session id, item id and new name. A failure goes to CallFaileWarning.
        Dictionary<string, string> _RequestParams = ClientParams.pushSID();
        _RequestParams.Add("itemid", m_CurrentSelectItemSlot.operateItem.nId.ToString());
        _RequestParams.Add("name", sTitle);
        RequestFlowManager.postRequest("changename_.php", _RequestParams, ResponseChangeName, CallFaileWarning);
    }

    private void ResponseChangeName(BaseParams receivedParams)
    {
        // The reply carries ban and repeat flags. Only one message is chosen, in this priority: a
        // repeated user name, then a repeated town name, then any ban.
        CreateUserChkParams _Params = new CreateUserChkParams(receivedParams.ToString());
        if (_Params.townNameBan || _Params.townNameRpt || _Params.userNameBan || _Params.userNameRpt)
        {
            string sReceivedResultString = string.Empty;
            if (_Params.userNameRpt)
            {
                sReceivedResultString += SQLString._STRINGDATA_.GetData(110).pString;
            }
            else if (_Params.townNameRpt)
            {
                sReceivedResultString += SQLString._STRINGDATA_.GetData(111).pString;
            }
            else if (_Params.townNameBan || _Params.userNameBan)
            {
                sReceivedResultString += SQLString._STRINGDATA_.GetData(30).pString;
            }
            Message.StatusMessage(this, sReceivedResultString);
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
            UpdateSlot();
            return;
        }
        // On success, the consumed items are removed, the user and town names are updated from the
        // reply, and the slots are refilled.
        ItemUsedResponse _RequestResponse = new ItemUsedResponse(receivedParams.jsonObject);
        AllItemsParams _DeleteItems = _RequestResponse.allItemsNeedToDelete;
        AllItemsParams _ItemParams = GData.Instance.GetParam<AllItemsParams>();
        if (_DeleteItems != null)
        {
            _ItemParams.RemoveArray(_DeleteItems);
        }
        _RequestResponse.UpdateUserName();
        _RequestResponse.UpdateTown();
        UpdateSlot();
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
    }

    /// <summary>
    /// Posts an item use with the item's default parameters and no target mercenary. The reply is
    /// handled by AfterUseItem.
    /// </summary>
    private void onRelieveBtnClick(GameObject receivedActive)
    {
        ItemUnit _ItemUnit = m_CurrentSelectItemSlot.operateItem;
        if (_ItemUnit == null)
        {
            return;
        }
        Dictionary<string, string> _RequestParams = _ItemUnit.getParams();
        // The parameters pass through ClientParams.pushSID and then PostsSetParams.pushNewTime
        // before they are posted.
        RequestFlowManager.postRequest("itemuse_.php", PostsSetParams.pushNewTime(ClientParams.pushSID(_RequestParams)), AfterUseItem);
    }

    /// <summary>
    /// The confirmation names the item by the label shown, and confirming calls DeleteItem.
    /// </summary>
    private void onDeleteButtonClick(GameObject receivedActive)
    {
        Message.ChooseMessage(this, string.Format(SQLString._STRINGDATA_.GetData(6004).pString, ItemName.text), DeleteItem);
    }

    private void onDragFinishActive()
    {
        // The panel's clip x offset divided by the clip width gives the page reached, counted from
        // 0. Example: x 480 and width 240 give round(2) + 1 = page 3. The result is clamped to
        // 1..maxPage, then the panel snaps to that page.
        Vector4 _DragClipRange = m_PageDarg.panel.clipRange;
        int nPage = (int)Math.Round(_DragClipRange.x / _DragClipRange.z) + 1;
        if (nPage <= 1)
        {
            nPage = 1;
        }
        else if (nPage >= maxPage)
        {
            nPage = maxPage;
        }
        moveToPage(nPage);
    }

    /// <summary>
    /// Shared close path for dialogs: closes the dialog, refreshes the details (which attaches the
    /// buttons again) and shows the frame.
    /// </summary>
    private void onAskFinish()
    {
        Message.destroyCurrent();
        UpdateItemInfo();
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
    }

    private void DeleteItem()
    {
        // The item is captured here, so the success callback acts on it rather than on whatever is
        // selected when the reply arrives.
        ItemUnit theOperateItem = m_CurrentSelectItemSlot.operateItem;
        if (theOperateItem == null)
        {
            return;
        }
        Dictionary<string, string> _RequestParams = theOperateItem.getParams();
        // On success the item is unlinked from the mercenary equipping it and removed from the
        // item params. The selected checkbox is unticked, the selection is cleared and the slots
        // are refilled.
        RequestFlowManager.postRequest("itemdel_.php", ClientParams.pushSID(_RequestParams), (BaseParams receivedParams) =>
        {
            SoundManage.LoadSE(DownLoadManage.SoundEffect.TEAROFF, this.gameObject);
            MercenaryUnit _EquipMercenaryUnit = theOperateItem.EquipMercenaryUnit;
            if (_EquipMercenaryUnit != null)
            {
                _EquipMercenaryUnit.EquipItemUnit = null;
            }
            AllItemsParams _ItemParams = GData.Instance.GetParam<AllItemsParams>();
            _ItemParams.Remove(theOperateItem);
            m_CurrentSelectItemSlot.m_CheckBox.isChecked = false;
            m_CurrentSelectItemSlot = null;
            UpdateSlot();
        });
    }

    /// <summary>
    /// Parameterless form used as a dialog confirm callback. It uses no target mercenary.
    /// </summary>
    private void connectToServerForUseItem()
    {
        connectToServerForUseItem(null);
    }

    public void connectToServerForUseItem(MercenaryUnit targetMercenary)
    {
        SQLString._STRINGDATA_ _ConnectingUI = SQLString._STRINGDATA_.GetData(259);
        // Replaces the open dialog's text with the connecting message while the request runs.
        Message.resetContexts(_ConnectingUI == null ? string.Empty : _ConnectingUI.pString);
        ItemUnit _ItemUnit = m_CurrentSelectItemSlot.operateItem;
        if (_ItemUnit != null)
        {
            // getParams receives the target mercenary's id, or 0 when there is no target.
            Dictionary<string, string> _RequestParams = _ItemUnit.getParams(targetMercenary == null ? 0 : targetMercenary.uId);
            RequestFlowManager.postRequest("itemuse_.php", PostsSetParams.pushNewTime(ClientParams.pushSID(_RequestParams)), AfterUseItem, CallFaileWarning);
        }
        else
        {
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        }
    }

    private void CallFaileWarning()
    {
        Message.destroyCurrent();
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        UpdateSlot();
    }

    /// <summary>
    /// Applies an item-use reply to the shared params in a fixed order: items updated, items
    /// deleted, mercenaries, skills, posts, new requests, user, town, then game records. After that
    /// the slots are refreshed or rebuilt. Nothing is applied if the selected slot no longer holds
    /// an item.
    /// </summary>
    private void AfterUseItem(BaseParams receivedParams)
    {
        Message.destroyCurrent();
        SoundManage.LoadSE(DownLoadManage.SoundEffect.OKITEM, this.gameObject);
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        ItemUnit _ItemUnit = m_CurrentSelectItemSlot.operateItem;
        if (_ItemUnit == null)
        {
            return;
        }
        ItemUsedResponse _RequestResponse = new ItemUsedResponse(receivedParams.jsonObject);
        AllItemsParams _ItemParams = GData.Instance.GetParam<AllItemsParams>();
        AllItemsParams _UpdateItems = _RequestResponse.allItemsNeedToUpdate;
        if (_UpdateItems != null)
        {
            // Changed items are replaced before deleted ones are removed.
            _ItemParams.Replace(_UpdateItems);
        }
        AllItemsParams _DeleteItems = _RequestResponse.allItemsNeedToDelete;
        if (_DeleteItems != null)
        {
            _ItemParams.RemoveArray(_DeleteItems);
        }
        MercenariesParams _ReceivedMercenariesParams = _RequestResponse.allMercenariesNeedToUpdate;
        if (_ReceivedMercenariesParams != null)
        {
            MercenariesParams _MecenariesParams = GData.Instance.GetParam<MercenariesParams>();
            _MecenariesParams.replace(_ReceivedMercenariesParams);
        }
        MercenarySkillsParams _MercenarySkillsParams = _RequestResponse.mercenariesSkills;
        if (_MercenarySkillsParams != null)
        {
            MercenarySkillsParams _MercenarySkillsParams2 = GData.Instance.GetParam<MercenarySkillsParams>();
            // New skills are appended to the existing skill params.
            _MercenarySkillsParams2.addArray(_MercenarySkillsParams.GetLinkedListAll());
        }
        PostsSetParams _PostSetParams = _RequestResponse.receivedLastPost;
        PostParams _ReceivedPostParams = _PostSetParams.receivedPosts;
        if (_ReceivedPostParams != null)
        {
            PostParams _PostParams = GData.Instance.GetParam<PostParams>();
            // The post list is replaced only when the reply carries posts.
            _PostParams.allPosts.Replace(_ReceivedPostParams.allPosts);
        }
        NewRequestesParams _ReceivedRequestesParams = _RequestResponse.receivedLastNewRequestes;
        AllNewRequestParams _DataNewRequest = _ReceivedRequestesParams.dataAllNewRequest;
        // New requests are replaced only when the reply has at least one.
        if (_DataNewRequest != null && _DataNewRequest.Count > 0)
        {
            AllNewRequestParams _MecenariesParams = GData.Instance.GetParam<AllNewRequestParams>();
            _MecenariesParams.replace(_DataNewRequest);
        }
        UserParams _UserParams = GData.Instance.GetParam<UserParams>();
        _RequestResponse.updateAboutUserParams(_UserParams);
        TownParams _TownParams = GData.Instance.GetParam<TownParams>();
        _RequestResponse.updateAboutTownParams(_TownParams.GetDefaultTown());
        GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        // The capacity is taken before the records are replaced. If it changed, page and slot
        // counts are stale, so a full rebuild is needed instead of a refill.
        uint nItemMaxSlot = _GameRecordsParams.maxItemPackageSlot;
        _GameRecordsParams.replace(_RequestResponse.effectGameRecords);
        if (nItemMaxSlot == _GameRecordsParams.maxItemPackageSlot)
        {
            UpdateSlot();
        }
        else
        {
            ResetLoadPage();
        }
        // The same reply may hold a compound-skill result. Removing that skill by uMsid before
        // adding it keeps it from being listed twice.
        CompoundSkillResult _Result = new CompoundSkillResult(receivedParams.jsonObject);
        MercenarySkillsParams _SkillsParams = GData.Instance.GetParam<MercenarySkillsParams>();
        if (_Result.addSkill != null)
        {
            _SkillsParams.Remove(_Result.addSkill.uMsid);
            _SkillsParams.Add(_Result.addSkill);
        }
    }

    private void loadSlot()
    {
        // Loads one slot template. setSolt clones it once for each unit of capacity.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.SLOT_LAYER, "Bag", typeof(BagItemBtn).Name, setSolt);
    }

    /// <summary>
    /// Builds one slot for each unit of capacity. Slot i goes on page i / 25 rounded down, so slots
    /// 0 to 24 land on page 0 and slot 25 starts page 1. The template is deactivated first so
    /// clones start inactive until they are parented. The template is then destroyed.
    /// </summary>
    private void setSolt(GameObject receivedSlot)
    {
        string sSlotName = typeof(BagItemBtn).Name;
        receivedSlot.SetGameObjectActive(false);
        GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        for (int i = 0; i < _GameRecordsParams.maxItemPackageSlot; i++)
        {
            GameObject _Page = pageList[(int)Math.Floor(i / 25.0f)];
            UIGrid _UIGrid = _Page.GetComponentInChildren<UIGrid>();
            GameObject _Instance = Instantiate(receivedSlot) as GameObject;
            // The three-digit zero-padded number makes name order match creation order, which
            // UpdateSlot relies on. For example, _007 sorts before _012.
            _Instance.name = sSlotName + string.Format("_{0:000}", i);
            _Instance.transform.parent = _UIGrid.transform;
            _Instance.transform.localPosition = Vector3.zero;
            _Instance.SetGameObjectActive(true);
            BagItemBtn _BagItemBtn = _Instance.GetComponent<BagItemBtn>();
            _BagItemBtn.draggablePanel = m_PageDarg;
            UICheckbox _UICheckbox = _BagItemBtn.m_CheckBox;
            // All checkboxes share one radio root across every page, so only one slot can be
            // checked at a time. optionCanBeNone allows unticking it.
            _UICheckbox.radioButtonRoot = m_PageGrid.transform;
            _UICheckbox.optionCanBeNone = true;
            _UICheckbox.startsChecked = false;
            _UICheckbox.onStateChange = onButtonClick;
            // Checkboxes stay disabled until UpdateSlot has given each slot its item.
            _UICheckbox.SetMonoBehaviourActive(false);
            _UIGrid.sorted = true;
            _UIGrid.repositionNow = true;
        }
        Unity3DTools.DestroyGameObject(receivedSlot);
        UpdateSlot();
    }

    private void loadPage()
    {
        // Loads the page template. Its callback, setPage, starts the slot and page-button loads.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.SLOT_LAYER, "Bag", "ItemPage", setPage);
    }

    private void setPage(GameObject Page)
    {
        Page.SetGameObjectActive(false);
        // Creates maxPage pages, each dragged by the shared page panel.
        for (int i = 0; i < maxPage; i++)
        {

            GameObject _Instance = Instantiate(Page) as GameObject;
            _Instance.name = string.Format("ItemPage_{0:000}", i);
            _Instance.transform.parent = m_PageGrid.transform;
            _Instance.transform.localPosition = Vector3.zero;
            UIDragPanelContents _PageContents = _Instance.AddComponent<UIDragPanelContents>();
            _PageContents.draggablePanel = m_PageDarg;
            _Instance.SetGameObjectActive(true);
            pageList.Add(_Instance);
        }
        Unity3DTools.DestroyGameObject(Page);
        m_PageGrid.sorted = true;
        m_PageGrid.repositionNow = true;
        // Slots load only after pageList is filled, because setSolt indexes it.
        loadSlot();
        loadPageBtn();
    }

    private void loadPageBtn()
    {
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.SLOT_LAYER, "Bag", "PageBtn", setPageBtn);
    }

    private void setPageBtn(GameObject receivedActive)
    {
        UIGrid _PageBtnGrid = m_PageBtnDarg.GetComponentInChildren<UIGrid>();
        receivedActive.SetGameObjectActive(false);
        // Page buttons are numbered from 1 to match moveToPage.
        for (int i = 1; i <= maxPage; i++)
        {
            GameObject _Instance = Instantiate(receivedActive) as GameObject;
            _Instance.transform.parent = _PageBtnGrid.transform;
            _Instance.transform.localPosition = Vector3.zero;
            UIDragPanelContents _BtnContents = _Instance.AddComponent<UIDragPanelContents>();
            _BtnContents.draggablePanel = m_PageBtnDarg;
            UIEventListener _UIEventListener = _Instance.AddComponent<UIEventListener>();
            _UIEventListener.onClick = pageBtnClick;
            _Instance.SetGameObjectActive(true);
            PageBtn _PageBtn = _Instance.GetComponent<PageBtn>();
            _PageBtn.page = i;
            pageBtnList.Add(_PageBtn);
        }
        Unity3DTools.DestroyGameObject(receivedActive);
        // The button grid is shifted left by 17.5 for each page beyond the first. Example: 3 pages
        // give x = -35.
        _PageBtnGrid.transform.localPosition = new Vector3(-((maxPage - 1) * 17.5f), 0, -10);
        _PageBtnGrid.repositionNow = true;
        setPageBtnStatus(1);
    }

    private void pageBtnClick(GameObject click)
    {
        PageBtn _PageBtn = click.GetComponent<PageBtn>();
        // Clicking the page already shown does nothing.
        if (m_nCurrentPage == _PageBtn.page)
        {
            return;
        }
        moveToPage(_PageBtn.page);
    }

    private void moveToPage(int nPageTarget)
    {
        Vector4 _DragClipRange = m_PageDarg.panel.clipRange;
        Vector3 _MovedTargetPosition = Vector3.zero;
        // Moves left one clip width, plus grid spacing when it is enabled, for each page after the
        // first. Example: width 240, spacing off, page 3 gives x = -480. With spacing off, this
        // matches the page calculation in onDragFinishActive. SpringPanel then eases the panel
        // there with strength 13.
        _MovedTargetPosition.x = -(_DragClipRange.z + (m_PageGrid.bSpacing ? m_PageGrid.Spacing : 0f)) * (nPageTarget - 1);
        SpringPanel.Begin(m_PageDarg.gameObject, _MovedTargetPosition, 13f);
        setPageBtnStatus(nPageTarget);
    }

    private void setPageBtnStatus(int page)
    {
        // Highlights only the button whose page matches, and records that page as current.
        foreach (PageBtn _PageBtn in pageBtnList)
        {
            _PageBtn.isClick = _PageBtn.page == page ? true : false;
        }
        m_nCurrentPage = page;
    }

    /// <summary>
    /// Refills every slot from the item params. It also shows the count against capacity, then
    /// refreshes the detail panel.
    /// </summary>
    public void UpdateSlot()
    {
        AllItemsParams _AllItemsParams = GData.Instance.GetParam<AllItemsParams>();
        GameRecordsParams _GameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        string sSlotCount = string.Format("{0}/{1}", _AllItemsParams.Count, _GameRecordsParams.maxItemPackageSlot);
        SlotsDescription.text = string.Format(SQLString._STRINGDATA_.GetData(6001).pString, sSlotCount, string.Empty);
        List<BagItemBtn> _OriginalItemSlotList = new List<BagItemBtn>(m_PageDarg.GetComponentsInChildren<BagItemBtn>());
        // Sorting by the zero-padded name puts the slots in creation order, so item n lands in
        // slot n.
        _OriginalItemSlotList.Sort((BagItemBtn itemA, BagItemBtn itemB) =>
        {
            return (itemA.name).CompareTo(itemB.name);
        });
        // Items are handed out in GetAll order. Slots left over get null. Example: 58 items and 60
        // slots leave the last two empty.
        Queue<ItemUnit> _ItemsQueue = new Queue<ItemUnit>(_AllItemsParams.GetAll());
        foreach (BagItemBtn itemSlot in _OriginalItemSlotList)
        {
            ItemUnit _ItemUnit = null;
            if (_ItemsQueue.Count > 0)
            {
                _ItemUnit = _ItemsQueue.Dequeue();
            }
            itemSlot.operateItem = _ItemUnit;
            itemSlot.m_CheckBox.SetMonoBehaviourActive(true);
        }
        _ItemsQueue.Clear();
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
        UpdateItemInfo();
    }

    private void onButtonClick(bool bReceivedStates)
    {
        UICheckbox _UICheckbox = UICheckbox.current;
        // Events from other checkboxes are ignored while a different slot is selected. A new
        // selection therefore takes effect only once the previous slot's uncheck has cleared it.
        if (m_CurrentSelectItemSlot == null || m_CurrentSelectItemSlot.m_CheckBox == _UICheckbox)
        {
            m_CurrentSelectItemSlot = bReceivedStates ? _UICheckbox.GetComponent<BagItemBtn>() : null;
            UpdateItemInfo();
        }
    }

    /// <summary>
    /// Detaches the buttons, then fills the detail panel for the selected item and attaches them
    /// again. With no item, it clears the panel and the selection and keeps only the drag snap.
    /// </summary>
    public void UpdateItemInfo()
    {
        onButtonClock();
        SQLItem._ITEMDATA_ _ItemData = m_CurrentSelectItemSlot == null || m_CurrentSelectItemSlot.operateItem == null ? null : m_CurrentSelectItemSlot.operateItem.ItemData;
        if (_ItemData != null)
        {
            ItemName.text = _ItemData.pName;
            ItemExplain.text = _ItemData.pExplain;
            // The icon loads asynchronously. The callback sets the atlas and uses pColor as the
            // sprite name.
            DownLoadManage.LoadUnit(Pic, true, DownLoadManage.ResourceType.ICON, "Item", _ItemData.pAtlasName, "icon", (atlas) =>
            {
                Pic.atlas = atlas.GetComponent<UIAtlas>();
                Pic.spriteName = _ItemData.pColor;
                Pic.MakePixelPerfect();
            });
            if (_ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.EQUIPMENT)
            {
                // Equipment worn by a mercenary offers only the unequip button and names the
                // wearer. Unworn equipment offers the use buttons.
                MercenaryUnit _EquipMercUnit = m_CurrentSelectItemSlot.operateItem.EquipMercenaryUnit;
                if (_EquipMercUnit != null)
                {
                    RelieveBtn.SetGameObjectActive(true);
                    DeleteItemBtn.SetGameObjectActive(false);
                    ControllButtons.SetGameObjectActive(false);
                    EquipMercName.text = string.Format(SQLString._STRINGDATA_.GetData(6006).pString, _EquipMercUnit.mercenaryData.pName);
                }
                else
                {
                    RelieveBtn.SetGameObjectActive(false);
                    DeleteItemBtn.SetGameObjectActive(false);
                    ControllButtons.SetGameObjectActive(true);
                    EquipBtnTitle.text = SQLString._STRINGDATA_.GetData(6017).pString;
                    EquipMercName.text = SQLString._STRINGDATA_.GetData(6007).pString;
                }
            }
            else if (_ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.MATERIAL)
            {
                ItemUnit _ItemUnit = m_CurrentSelectItemSlot.operateItem;
                RelieveBtn.SetGameObjectActive(false);
                DeleteItemBtn.SetGameObjectActive(true);
                ControllButtons.SetGameObjectActive(false);
                // Material shows fragment progress, for example 3/10, and can only be deleted.
                string sFragmentNumber = string.Format("{0}/{1}", _ItemUnit.nFragment, _ItemUnit.nMaxFragment);
                EquipMercName.text = string.Format(SQLString._STRINGDATA_.GetData(6005).pString, sFragmentNumber, (string.Empty));
            }
            else if (_ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.MATERIAL_FOR_CHANGE_SKILL)
            {
                ItemUnit _ItemUnit = m_CurrentSelectItemSlot.operateItem;
                RelieveBtn.SetGameObjectActive(false);
                DeleteItemBtn.SetGameObjectActive(true);
                ControllButtons.SetGameObjectActive(false);

                // The first five characters of string 6005 are reused as a label before the
                // fragment count.
                string sFragmentString = SQLString._STRINGDATA_.GetString(6005).Substring(0, 5);
                EquipMercName.text = string.Format("{0}{1}", sFragmentString, _ItemUnit.nFragment.ToString());
            }
            else
            {
                RelieveBtn.SetGameObjectActive(false);
                DeleteItemBtn.SetGameObjectActive(false);
                ControllButtons.SetGameObjectActive(true);
                EquipBtnTitle.text = SQLString._STRINGDATA_.GetData(6018).pString;
                EquipMercName.text = SQLString._STRINGDATA_.GetData(6008).pString;
            }
            onFinishButtonActive();
        }
        else
        {
            ItemName.text = string.Empty;
            ItemExplain.text = string.Empty;
            Pic.spriteName = string.Empty;
            Pic.atlas = null;
            // Stops any coroutines still running on the icon sprite, so none can set an image
            // after the panel has been cleared.
            Pic.StopAllCoroutines();
            m_CurrentSelectItemSlot = null;
            RelieveBtn.SetGameObjectActive(false);
            DeleteItemBtn.SetGameObjectActive(false);
            ControllButtons.SetGameObjectActive(false);
            EquipMercName.text = string.Empty;
            SetListener();
        }
    }

    private void Start()
    {
        // Starts the load chain: pages first, then slots and page buttons.
        loadPage();
    }

    public void ResetLoadPage()
    {
        // Slots are children of the page grids, so destroying the pages removes them too.
        foreach (GameObject page in pageList)
        {
            page.DestroyGameObject();
        }
        foreach (PageBtn pageBtn in pageBtnList)
        {
            pageBtn.gameObject.DestroyGameObject();
        }
        Resources.UnloadUnusedAssets();
        pageList.Clear();
        pageBtnList.Clear();
        // Rebuilds everything for the current capacity through the same chain Start uses.
        loadPage();
    }

}
