/*
 * Shows the equipment items available to one mercenary as a paged grid of slot buttons, shows
 * details for the selected slot, and sends equip or unequip requests. StartCode drives the setup:
 * searchItems fills a queue with the mercenary's current item first and then every equipable item
 * from GData. loadPage and loadSlot then load prefabs asynchronously, and each load callback
 * starts the next step. UpdateSlot hands the queued items to the slots in slot-name order. After a
 * request returns, AfterUseItem merges the server response into the shared GData parameters and
 * rebuilds the queue and the slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using ObleFen.Utilities.Common;

using ObleFen.GameData;

using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Post;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Town;


[AddComponentMenu("")]
public class EquipmentWND : MonoBehaviour
{
    // ＵＩ表示用変数
    public UIEventListener ExitBtn;
    public UIEventListener EquipBtn;
    public UIEventListener RelieveBtn;
    public UIDraggablePanel m_Darg;
    public GameObject ControllButtons;
    // 装备名称
    public UILabel ItemName;
    // 装备说明
    public UILabel ItemExplain;
    // 装备雇佣兵名字
    public UILabel EquipMercName;
    // 装备图片
    public UISprite Pic;

    // 持有装备的最大数量
    int maxItemCount;
    // 所持装备的页数
    private List<GameObject> pageList = new List<GameObject>();
    // 每页最大行数
    int MaxAline;

    // 可装备物的顺列
    Queue<ItemUnit> m_EquipItemList = new Queue<ItemUnit>();

    // 可装备物的页数
	int maxPage { get { return (int) Math.Ceiling( maxItemCount / 25.0F );} }
    

    // 当前操作的装备列表
    BagItemBtn m_CurrentSelectItemSlot = null;

    // 操作的雇佣兵
    [HideInInspector]
    private MercenaryDetails m_OperateMercenaryDetails;
    /// <summary>
    /// Must be set before StartCode runs, because searchItems reads its mercenaryUnit to put the
    /// currently equipped item at the front of the queue.
    /// </summary>
    public MercenaryDetails operateMercenaryDetails
    {
        set { m_OperateMercenaryDetails = value; }
        get { return m_OperateMercenaryDetails; }
    }

    // 装备页读取完毕调用代理
    void onItemPageLoadFinish(GameObject receivedActive)
    {
        // The loaded "ItemPage" prefab is used only as a template: one clone per page, with
        // maxPage = ceil(maxItemCount / 25). For example, 26 items give 2 pages and 0 items give
        // none.
        UIGrid mUIGrid = m_Darg.GetComponentInChildren<UIGrid>();

        // 隐藏预制对象
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        // 生成Grid子对象
        for (int i = 0; i < maxPage; i++)
        {
            GameObject mGameObject = Instantiate(receivedActive) as GameObject;
            // Three-digit zero padding makes name order match creation order (ItemPage_009 sorts
            // before ItemPage_010), so the sorted grid lays pages out in index order.
            mGameObject.name = string.Format("ItemPage_{0:000}", i);
            mGameObject.transform.parent = mUIGrid.transform;
            mGameObject.transform.localPosition = Vector3.zero;

            // 生成拖拽控制。因为Grid已生成，故只能在此进行绑定。
            UIDragPanelContents mDragPanel = mGameObject.AddComponent<UIDragPanelContents>();
            mDragPanel.draggablePanel = m_Darg;

            Unity3DTools.SetGameObjectActive(mGameObject, true);

            // onBagItemBtnLoadFinish looks pages up by position in this list, so pages must be
            // added in index order.
            pageList.Add(mGameObject);
        }

        Unity3DTools.DestroyGameObject(receivedActive);

        // 重排排序
        mUIGrid.sorted = true;
        mUIGrid.repositionNow = true;

        // 加载装备槽
        loadSlot();
    }

    /// <summary>
    /// 加载特殊装备槽
    /// </summary>
    void loadSlot()
    {
        // Slots are loaded only after the pages exist, because each slot is parented under a
        // page's grid.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.NGUI, "Bag", typeof(BagItemBtn).Name, onBagItemBtnLoadFinish);
    }


    /// <summary>
    /// 装备槽加载完毕后
    /// </summary>
    /// <param name="receivedActive"></param>
    void onBagItemBtnLoadFinish(GameObject receivedActive)
    {
        string lSlotName = typeof(BagItemBtn).Name;

        // 隐藏预制对象
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        UIGrid mUIGridParent = m_Darg.GetComponentInChildren<UIGrid>();
        // 加载按钮
        for (int i = 0; i < maxItemCount; i++)
        {
            // 获取当前Grid页
            GameObject mGameObject = pageList[(int)Math.Floor(i / 25.0F)];
            // Slot i goes to page floor(i / 25): slots 0 to 24 go on page 0 and slot 25 on page 1.
            // That page must already be in pageList.
            UIGrid mUIGridChildren = mGameObject.GetComponentInChildren<UIGrid>();

            // 生成Grid的子对象
            GameObject newActive = Instantiate(receivedActive) as GameObject;

            // The padded index in the name is what UpdateSlot sorts by to match slots with queue
            // positions.
            newActive.name = lSlotName + string.Format("_{0:000}", i);
            newActive.transform.parent = mUIGridChildren.transform;
            newActive.transform.localPosition = Vector3.zero;

            // 显示槽ＵＩ
            Unity3DTools.SetGameObjectActive(newActive, true);

            // 生成拖拽控制。因为Grid已生成，故只能在此进行绑定。
            BagItemBtn mItemSlot = newActive.GetComponent<BagItemBtn>();
            mItemSlot.draggablePanel = m_Darg;

            // 绑定复选框
            UICheckbox mCheckBox = mItemSlot.m_CheckBox;
            // Every checkbox shares the outer grid as its radio root, so slots on all pages form
            // one selection group. optionCanBeNone lets that group return to having nothing
            // selected.
            mCheckBox.radioButtonRoot = mUIGridParent.transform;
            mCheckBox.optionCanBeNone = true;
            mCheckBox.startsChecked = false;
            // Checkboxes stay disabled until UpdateSlot has given each slot its item, so no click
            // can select a slot before its data is set.
            mCheckBox.onStateChange = onButtonClick;

            // 暂且全部不可操作
            Unity3DTools.SetMonoBehaviourActive(mCheckBox, false);

            mUIGridChildren.sorted = true;
            mUIGridChildren.repositionNow = true;
        }

        // 删除参照模型Cell
        Unity3DTools.DestroyGameObject(receivedActive);

        // 更新装备槽
        UpdateSlot();
    }
    // 更新ＵＩ信息
    public void UpdateSlot()
    {
        // 可装备道具数量/最大数量
        string lCapacity = string.Format("{0}/{1}", m_EquipItemList.Count, maxItemCount);

        // 显示容量
        ItemExplain.text = string.Format(SQLString._STRINGDATA_.GetData(6001).pString, lCapacity, string.Empty);

        // 从Grid子对象中找到所有显示用预制体,并使用List进行排序.
        List<BagItemBtn> mItemSlotList = new List<BagItemBtn>(m_Darg.GetComponentsInChildren<BagItemBtn>());
        // Because the names are zero-padded, sorting by name gives index order. Slot 0 therefore
        // receives the first queued item, which is the mercenary's current equipment if there is
        // any.
        mItemSlotList.Sort((BagItemBtn itemA, BagItemBtn itemB) => { return itemA.name.CompareTo(itemB.name); });

        // 复制出一个临时队列使用, 因为更新的时候会从现有使用中弹出元素.
        Queue<ItemUnit> mEquipItemList = new Queue<ItemUnit>(m_EquipItemList.ToArray());

        // Each slot takes the next item from the copied queue. Slots left over after the queue
        // runs out get null and show as empty.
        foreach (BagItemBtn slot in mItemSlotList)
        {
            ItemUnit item = null;
            // 依次取出可装备道具
            if (mEquipItemList.Count > 0)
            {
                item = mEquipItemList.Dequeue();
            }

            // 更新对象数据
            slot.operateItem = item;
            // 将该对象选择框解除锁定，准备更新单击操作。
            Unity3DTools.SetMonoBehaviourActive(slot.m_CheckBox, true);
        }

        // 清理
        mEquipItemList.Clear();
        // 隐藏遮挡UI
        Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
        // Refreshes the detail panel for whatever slot is still selected, so it matches the new
        // slot contents.
        UpdateItemInfo();
    }

    // 更新装备道具信息
    void onButtonClick(bool bReceivedStates)
    {
        // The checkbox that raised this event.
        UICheckbox mCheckBox = UICheckbox.current;

        // A state change is acted on only when nothing is selected yet or it comes from the
        // selected slot's own checkbox. Events from other checkboxes are ignored while a selection
        // is held. A false state clears the selection.
        if (m_CurrentSelectItemSlot == null || m_CurrentSelectItemSlot.m_CheckBox == mCheckBox)
        {
            m_CurrentSelectItemSlot = bReceivedStates ? mCheckBox.GetComponent<BagItemBtn>() : null;
            UpdateItemInfo();
        }
    }

    // 改变道具情报
    private void UpdateItemInfo()
    {
        // 获取道具信息
        SQLItem._ITEMDATA_ lItemData = m_CurrentSelectItemSlot == null || (m_CurrentSelectItemSlot.operateItem == null) ? null : m_CurrentSelectItemSlot.operateItem.ItemData;
        // Both values are null when no slot is selected or the selected slot holds no item. That
        // sends the method into the branch that clears the panel.
        MercenaryUnit lEquipMercenaryUnit = m_CurrentSelectItemSlot == null || (m_CurrentSelectItemSlot.operateItem == null) ? null : m_CurrentSelectItemSlot.operateItem.EquipMercenaryUnit;

        // 有可操作道具
        if (lItemData != null)
        {
            // 更新装备名称
            ItemName.text = lItemData.pName;
            // 更新装备描述
            ItemExplain.text = lItemData.pExplain;

            // 加载装备图片
            DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.Equipment, "Item", lItemData.pAtlasName, "icon", delegate(GameObject atlas)
            {
                // Runs when the asynchronous atlas load completes. The sprite name is taken from
                // the item's pColor field.
                Pic.atlas = atlas.GetComponent<UIAtlas>();
                Pic.spriteName = lItemData.pColor;
                Pic.MakePixelPerfect();
            });

            // 检查当前道具是否已装备,true为装备后变化
            if (lEquipMercenaryUnit != null)
            {
                // An item worn by a mercenary shows the unequip button and that mercenary's name,
                // and hides the control button group.
                Unity3DTools.SetGameObjectActive(RelieveBtn, true);
                Unity3DTools.SetGameObjectActive(ControllButtons, false);

                EquipMercName.text = lEquipMercenaryUnit.mercenaryData.pName;
            }
            else
            {
                // 检查是否可装备
                Unity3DTools.SetGameObjectActive(EquipBtn, true);
                Unity3DTools.SetGameObjectActive(RelieveBtn, false);
                Unity3DTools.SetGameObjectActive(ControllButtons, true);

                EquipMercName.text = string.Empty;
            }
        }
        // 无可操作道具
        else
        {
            // 装备名称
            ItemName.text = string.Empty;
            // 装备描述
            ItemExplain.text = string.Empty;
            // 装备图片
            Pic.spriteName = string.Empty;
            Pic.atlas = null;
            // 装备雇佣兵
            EquipMercName.text = string.Empty;
            // 装备按钮
            Unity3DTools.SetGameObjectActive(EquipBtn, false);
            Unity3DTools.SetGameObjectActive(RelieveBtn, false);
            Unity3DTools.SetGameObjectActive(ControllButtons, false);
        }
    }

    // 设置动画和单击的监听事件
    private void SetListener()
    {
        // Called again after every request finishes or is skipped. CleanUpListener removes these
        // handlers while a request is in flight, so repeated clicks send nothing.
        EquipBtn.onClick = onEquipBtnClick;
        RelieveBtn.onClick = onRelieveBtnClick;
        ExitBtn.onClick = onExitButtonClick;
    }

    // 去除动画和单击的监听 , 防止预制体销毁后成为空对象，让AfterClickEffect有机会报空
    private void CleanUpListener()
    {
        EquipBtn.onClick = null;
        RelieveBtn.onClick = null;
        ExitBtn.onClick = null;
    }

    // 退出按钮的响应
    private void onExitButtonClick(GameObject receivedActive)
    {
        // Besides closing the window, this is called with null after a successful equip. The null
        // check below covers that call.
        CleanUpListener();
        m_CurrentSelectItemSlot = null;
        // Shows the mercenary details view again before the window's close sound plays.
        Unity3DTools.SetGameObjectActive(m_OperateMercenaryDetails, true);

        if (receivedActive != null)
        {
            UIEventListener.Get(receivedActive).onClick = null;
        }

        // 播放预制声音，播放完毕后卸载资源。
        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject));
    }

    // 点击装备按钮后的处理
    private void onEquipBtnClick(GameObject receivedActive)
    {
        CleanUpListener();

        // 检查是否选中
        ItemUnit operateItem = m_CurrentSelectItemSlot.operateItem;
        // With no item or no target mercenary there is nothing to send, so the handlers are
        // restored immediately.
        if (operateItem == null || m_OperateMercenaryDetails == null)
        {
            SetListener();
            return;
        }

        Dictionary<string, string> params_ = operateItem.getParams(m_OperateMercenaryDetails.mercenaryUnit.uId);
        // On a reply, AfterUseItem must run before onExitButtonClick, because onExitButtonClick
        // sets m_CurrentSelectItemSlot to null and AfterUseItem reads it. SetListener is passed as
        // the other callback so the handlers come back on that path too.
        RequestFlowManager.postRequest("itemuse_.php", PostsSetParams.pushNewTime(ClientParams.pushSID(params_)),
           delegate(BaseParams receivedParams)
           {
               AfterUseItem(receivedParams);
               onExitButtonClick(null);
           },
          SetListener
          );
    }

    // 使用道具后的处理
    private void AfterUseItem(BaseParams receivedParams)
    {
        // Restores the button handlers first, so they are back even if the method returns early
        // below.
        SetListener();

        Message.destroyCurrent();

        // 检查是否选中
        ItemUnit operateItem = m_CurrentSelectItemSlot.operateItem;
        if (operateItem == null)
        {
            return;
        }

        // Each part of the response is merged into the matching GData parameter object. The client
        // state then matches the server without a full reload.
        ItemUsedResponse responseItemUsed = new ItemUsedResponse(receivedParams.jsonObject);

        // 更新道具，不能让道具数量文本不变化。
        AllItemsParams params_ = GData.Instance.GetParam<AllItemsParams>();
        AllItemsParams paramsItems = responseItemUsed.allItemsNeedToUpdate;
        if (paramsItems != null)
        {
            params_.Replace(paramsItems);
        }

        // 删除道具（数据库）
        AllItemsParams paramsNeedDelete = responseItemUsed.allItemsNeedToDelete;
        if (paramsNeedDelete != null)
        {
            params_.RemoveArray(paramsNeedDelete);
        }

        MercenariesParams paramsMercs = responseItemUsed.allMercenariesNeedToUpdate;
        if (paramsMercs != null)
        {
            MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
            mercenariesParams.replace(paramsMercs);
        }

        MercenarySkillsParams paramsMercSkills = responseItemUsed.mercenariesSkills;
        if (paramsMercSkills != null)
        {
            MercenarySkillsParams mercenarySkillsParams = GData.Instance.GetParam<MercenarySkillsParams>();
            mercenarySkillsParams.addArray(paramsMercSkills.GetLinkedListAll()) ;
        }

        PostsSetParams paramsPosts = responseItemUsed.receivedLastPost;
        PostParams paramsPost = paramsPosts.receivedPosts;
        if (paramsPost != null)
        {
            PostParams postParams = GData.Instance.GetParam<PostParams>();

            postParams.allPosts.Replace(paramsPost.allPosts);
        }

        GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        // Game records are replaced every time. New requests are replaced only when the response
        // holds at least one.
        gameRecordsParams.replace(responseItemUsed.effectGameRecords);

        NewRequestesParams paramsNewRequestes = responseItemUsed.receivedLastNewRequestes;
        AllNewRequestParams allNewRequestParams = paramsNewRequestes.dataAllNewRequest;

        if (allNewRequestParams != null && allNewRequestParams.Count > 0)
        {
            AllNewRequestParams mAllNewRequestParams = GData.Instance.GetParam<AllNewRequestParams>();
            mAllNewRequestParams.replace(allNewRequestParams);
        }

        // 获取全游戏用户唯一的数据源
        UserParams mUserParmas = GData.Instance.GetParam<UserParams>();
        // 更新金钱等
        responseItemUsed.updateAboutUserParams(mUserParmas);

        // 更新当前城镇情报
        TownParams mTownParmas = GData.Instance.GetParam<TownParams>();
        // 更新城镇信息(只有默认城镇被刷新，最大HP，MP等并没有被刷新)
        responseItemUsed.updateAboutTownParams(mTownParmas.GetDefaultTown());

        // 更新雇佣兵详情
        MercenaryDetails.updateMercenaryUnit(m_OperateMercenaryDetails);

        // Rebuilds the queue from the updated GData and refills the existing slots. maxItemCount
        // changes, but no slots are created or removed here.
        searchItems();

        // 更新装备Slot
        UpdateSlot();
    }

    // 点击卸下按钮后的处理
    private void onRelieveBtnClick(GameObject receivedActive)
    {
        CleanUpListener();

        // 检查是否选中
        ItemUnit operateItem = m_CurrentSelectItemSlot.operateItem;
        if (operateItem == null || m_OperateMercenaryDetails == null)
        {
            SetListener();
            return;
        }

        Dictionary<string, string> params_ = operateItem.getParams(m_OperateMercenaryDetails.mercenaryUnit.uId);
        // Sends the same request as equipping, built from the item's own parameters. Unlike
        // equipping, the window stays open afterwards, with the slots refreshed by AfterUseItem.
        RequestFlowManager.postRequest("itemuse_.php", PostsSetParams.pushNewTime(ClientParams.pushSID(params_)), AfterUseItem, SetListener);
    }

    // 唯一调用
    public void StartCode()
    {
        // 查找玩家身上可装备的物品
        searchItems();
        // searchItems must run first, because the page and slot counts come from the maxItemCount
        // it sets.
        loadPage();
        SetListener();
    }

    private void searchItems()
    {
        // The queue is cleared so that calling this again after a request does not duplicate
        // items.
        m_EquipItemList.Clear();
        ItemUnit itemU = m_OperateMercenaryDetails.mercenaryUnit.EquipItemUnit;
        if (itemU != null)
        {
            m_EquipItemList.Enqueue(itemU);
        }

        // 查找的道具从数据中取得
        AllItemsParams allItemsParam = GData.Instance.GetParam<AllItemsParams>();
        foreach (var allItem in allItemsParam.GetAllEquipableItems())
        {
            m_EquipItemList.Enqueue(allItem);
        }

        // This count is the number of slots created and the basis for the page count.
        maxItemCount = m_EquipItemList.Count;
    }

    private void loadPage()
    {
        // 加载Pad
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.NGUI, "Bag", "ItemPage", onItemPageLoadFinish);
    }
}
