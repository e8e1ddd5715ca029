/*
 * Lets the player choose which mercenary an item from the bag window is used on. StartCode wires
 * the exit button and loads the drag panel into LoadCard, which loads the card template into
 * InstantiateCard. InstantiateCard filters mercenaries according to the item's type, so
 * operateItem must be set before StartCode. Clicking a card hides the list and opens a confirm
 * dialog. Confirming asks getBagWND to use the item on the chosen mercenary, while cancelling
 * shows the list again. Closing destroys this panel, reactivates and refreshes the bag window, and
 * OnDestroy sets the main frame back to SHOW.
 */
using UnityEngine;
using System.Linq;
using ObleFen.GameData;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class SelectEquipMerc : MonoBehaviour {
    public UIDraggablePanel DragPlan;
    public UIEventListener ExitBtn;
    [HideInInspector]
    private ObleFen.GameManager.Item.ItemUnit m_OperateItem;

    private UIDraggablePanel m_RecordDraggablePanel;

    public BagWND getBagWND;
    private MercenaryUnit m_TargetMercenaryUnit;
    
    public ItemUnit operateItem
    {
        get { return m_OperateItem; }
        set { m_OperateItem = value;}
    }
    
    void SetListener()
    {
        ExitBtn.onClick = onExitButtonClickActive;
    }

    void onExitButtonClickActive(GameObject recievedActive)
    {
        // Clearing the listener first stops repeated clicks from starting a second close
        // coroutine.
        UIEventListener.Get(recievedActive).onClick = null;
        // The close sound effect plays first, and onFinishActive runs when the coroutine finishes.
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, onFinishActive));
    }

    void onFinishActive()
    {
        m_TargetMercenaryUnit = null;
        Unity3DTools.DestroyGameObject(gameObject);
        // The bag window is reactivated and refreshed after this panel is destroyed.
        Unity3DTools.SetGameObjectActive(getBagWND, true);
        //RefreshItemInfo
        if (getBagWND != null)
        {
            getBagWND.UpdateItemInfo();
            return; 
        }
    }
    
    public void LoadCard(GameObject receivedPlane)
    {
        // Any earlier list panel is destroyed before a new one is recorded, so repeated loads do
        // not stack lists.
        Unity3DTools.DestroyGameObject(m_RecordDraggablePanel);
        m_RecordDraggablePanel = receivedPlane.GetComponent<UIDraggablePanel>();
        // Places the list 20 units below this panel.
        receivedPlane.transform.localPosition = gameObject.transform.localPosition + Vector3.up * -20F;
        DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.FadeBackTop, "MercenaryPrefab", typeof(MercenaryCard).Name, InstantiateCard, null);
    }

    private void InstantiateCard(GameObject receivedCardObject)
    {
        Unity3DTools.SetGameObjectActive(receivedCardObject, false);
        var grid = m_RecordDraggablePanel.GetComponentInChildren<UIGrid>();
        var pMercenariesParams = GData.Instance.GetParam<MercenariesParams>();
        var pMercUnitList = pMercenariesParams.GetAll();
        // A store row is looked up through uV1 only for STORE items; for other types it stays null
        // and filter 3 is skipped.
        var currentItemStoreData = (operateItem.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.STORE ?
            SQLStore._STOREDATA_.GetData(operateItem.ItemData.uV1) : null);
        var pMercenarySkillsParams = GData.Instance.GetParam<MercenarySkillsParams>();
        
        var arrayParam = 0;
        foreach(MercenaryUnit pMercUnit in pMercUnitList)
        {
            //過濾排除不給玩家用的傭兵
            var pActivitiesPackage = ActivitiesManager.getActivityPackageWithMercenaryID(pMercUnit.uId);
            if (pActivitiesPackage != null)
                continue;

            //filter 1 - 戰技的情況
            if(operateItem.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.STRENGTH
                && pMercUnit.uMaxMilitaryCount == pMercUnit.uMilitaryCount)
                continue;
            //filter 2 - 技能卷的情況
            if( operateItem.ItemData.type == SQLItem._ITEMDATA_.ITEMTYPE.USELESSSKILL)
            {
                var pListSkills = pMercenarySkillsParams.getTargetMercenarySkills(pMercUnit.uId).ToList();
                // With a USELESSSKILL item, a mercenary with 3 skills is hidden, while one with 2
                // is shown.
                if( pListSkills.Count >= 3)
                    continue;
            }
            //filter 3 - 使用bufff治癒、生命的情況
            if (currentItemStoreData != null && currentItemStoreData.Type == SQLStore.EFFECTTYPE.USE)
            {
                // A HP-recover store item hides mercenaries whose nHP is 100 or more.
                if (currentItemStoreData.EffectCode == SQLStore.EFFECTCODE.HPRECOVER && pMercUnit.nHP>=100)
                    continue;
            }

            var tempObj = Instantiate(receivedCardObject) as GameObject;
            tempObj.name = SQLMercenary._MERCENARYDATA_.getCardFormatName(arrayParam);
            tempObj.transform.parent = grid.transform;
            tempObj.transform.localPosition = Vector3.zero;
            
            var listen = tempObj.AddComponent<UIEventListener>();
            listen.onClick = onCardClick;
            var dragContent = tempObj.AddComponent<UIDragPanelContents>();
            dragContent.draggablePanel = DragPlan;
            Unity3DTools.SetGameObjectActive(tempObj, true);
            MercenaryCard card = tempObj.GetComponent<MercenaryCard>();
            card.currentMercUnit = pMercUnit;
            
            arrayParam++;
        }
        
        // Repositioning runs once, after all cards are parented to the grid.
        grid.repositionNow = true;
        Unity3DTools.DestroyGameObject(receivedCardObject);
    }

    private void onCardClick(GameObject receivedActive)
    {
        MercenaryCard card = receivedActive.GetComponent<MercenaryCard>();      
        // The list stays hidden while the confirm dialog is open; onCancelToUseClick shows it
        // again.
        Unity3DTools.SetGameObjectActive(m_RecordDraggablePanel, false);
        SoundManage.LoadSE(DownLoadManage.SoundEffect.Select, gameObject);

        m_TargetMercenaryUnit = card.currentMercUnit;
        if (m_TargetMercenaryUnit == null)
            return;

        SQLMercenary._MERCENARYDATA_ mercPrefabData = m_TargetMercenaryUnit.mercenaryData;
        SQLItem._ITEMDATA_ itemData = m_OperateItem.ItemData;
        SQLString._STRINGDATA_ popMessageFormat = null;

        // CARD uses string record 6021, and the other listed types use 6022; any other type leaves
        // the format null, so the dialog text is empty. The format receives the mercenary name as
        // {0} and the item name as {1}.
        switch(itemData.type)
        {
            case SQLItem._ITEMDATA_.ITEMTYPE.CARD:
                    popMessageFormat = SQLString._STRINGDATA_.GetData(6021);
                break;

            case SQLItem._ITEMDATA_.ITEMTYPE.STRENGTH:
            case SQLItem._ITEMDATA_.ITEMTYPE.STORE:
            case SQLItem._ITEMDATA_.ITEMTYPE.SKILLSTUFF:
            case SQLItem._ITEMDATA_.ITEMTYPE.USELESSSKILL:
                popMessageFormat = SQLString._STRINGDATA_.GetData(6022);
                break;
        }
        Message.ChooseMessage(this, (popMessageFormat == null ? string.Empty :
            string.Format(popMessageFormat.pString, mercPrefabData.pName, itemData.pName)), onConfirmToUseClick, onCancelToUseClick);
    }

    void onConfirmToUseClick()
    {
        if (getBagWND != null)
        {
            // After sending the request, the panel closes the same way the exit button does, but
            // without the close sound coroutine.
            getBagWND.connectToServerForUseItem(m_TargetMercenaryUnit);
        }
        onFinishActive();
    }

    void onCancelToUseClick()
    {
        // Clearing the choice means a later confirm can only act on the next clicked card.
        m_TargetMercenaryUnit = null;
        Unity3DTools.SetGameObjectActive(m_RecordDraggablePanel, true);
    }
    
    void OnDestroy()
    {
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        // The list panel is a separately loaded object, so it is destroyed together with this
        // panel.
        Unity3DTools.DestroyGameObject(m_RecordDraggablePanel);
    }

    public void StartCode()
    {
        SetListener();
		DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.FadeBackTop, "MercenaryPrefab","MercenaryCardDrag", LoadCard, null);
    }
}
