/*
 * Shows a scrollable list of mercenary cards from which the player picks a material mercenary for
 * a Combination. Assigning combin starts a chain of two UI loads: first the drag panel goes to
 * LoadCard, then the card template goes to InstantiateCard, which clones one card per eligible
 * mercenary. Clicking a card writes that mercenary into the Combination's operateFromMercenary and
 * destroys this panel. The excluded mercenaries are read when the cards are built, so
 * operateMercenary and operateFromMercenary need to be set by then. On destroy, an optional
 * SendMessage callback fires and the separately loaded drag panel is removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData;

[AddComponentMenu("ObleFen/Mercenary/SelectCompoundMerc")]
public class SelectCompoundMerc : MonoBehaviour {

    private UIDraggablePanel m_DragPlan;
    public UIEventListener ExitBtn;
    private bool m_IsOnClick = false;
    [HideInInspector]public GameObject m_TargetObject;
    [HideInInspector]public string m_TargetMethod = string.Empty;
    [HideInInspector]private MercenaryUnit m_OperateMercenary = null;
    [HideInInspector]private MercenaryUnit m_OperateFromMercenary = null;
    [HideInInspector]private Combination m_Combin = null;
    public ObleFen.GameManager.GLoader.TargetLayer targetLayer;

    public MercenaryUnit operateMercenary
    {
        get { return m_OperateMercenary; }
        set { m_OperateMercenary = value;}
    }

    public MercenaryUnit operateFromMercenary
    {
        get { return m_OperateFromMercenary; }
        set { m_OperateFromMercenary = value;}
    }

    public Combination combin
    {
        get{ return m_Combin; }
        // Assigning a Combination immediately starts loading the card list, so this setter is the
        // panel's entry point.
        set{ m_Combin = value; setDarg();}
    }

    private void SetListener()
    {
        // Closing only destroys this object; OnDestroy then runs the callback and removes the drag
        // panel.
        ExitBtn.onClick = delegate(GameObject Esc)
        {
            Unity3DTools.DestroyGameObject(gameObject);
        };
    }

    private void setDarg(){
        // The card template load is chained from LoadCard so that m_DragPlan and its grid exist
        // before any card is placed.
        DownLoadManage.LoadUI(this, targetLayer, "MercenaryPrefab","MercenaryCardDrag", LoadCard,null);
    }

    private void LoadCard(GameObject receivedDarg)
    {
        m_DragPlan = receivedDarg.GetComponent<UIDraggablePanel>();
        receivedDarg.name = "MercenaryCardDrag_SelectCompoundMerc";
        DownLoadManage.LoadUI(this, targetLayer, "MercenaryPrefab", typeof(MercenaryCard).Name, InstantiateCard, null);
    }
    
	private void InstantiateCard(GameObject receivedCardObject)
	{
		var grid = m_DragPlan.GetComponentInChildren<UIGrid>();
        Unity3DTools.SetGameObjectActive(receivedCardObject, false);
        var arrayParam = 0;

        MercenariesParams MercenariesParamsData = GData.Instance.GetParam<MercenariesParams>();
        List<MercenaryUnit> Frames = MercenariesParamsData.getMercenariesNotLock();
        foreach(MercenaryUnit pMercUnit in Frames){
            // Skips the mercenary being operated on, the one already chosen as material, and
            // rented mercenaries; && binds tighter than ||, so each null check guards only its own
            // uId comparison.
            if (m_OperateMercenary != null && pMercUnit.uId == m_OperateMercenary.uId ||
            m_OperateFromMercenary != null && pMercUnit.uId == m_OperateFromMercenary.uId ||
            pMercUnit.mercenaryData.bIsRent == true)
            continue;

            // Mercenaries attached to an activity package are also left out of the list.
            ActivitiesManager.ActivitiesPackage pActivitiesPackage = ActivitiesManager.getActivityPackageWithMercenaryID(pMercUnit.uId);
            if (pActivitiesPackage != null) 
                continue;
            var tempObj = Instantiate(receivedCardObject) as GameObject;
            // arrayParam counts only placed cards, so names stay consecutive: if the first
            // mercenary is skipped, the second one still gets index 0.
            tempObj.name = SQLMercenary._MERCENARYDATA_.getCardFormatName(arrayParam) ;
            tempObj.transform.parent = grid.transform;
            tempObj.transform.localPosition = Vector3.zero;


            var listen = tempObj.AddComponent<UIEventListener>();
            listen.onClick = onSelectToCompound;
            var dragContent = tempObj.AddComponent<UIDragPanelContents>();
            dragContent.draggablePanel = m_DragPlan;
            Unity3DTools.SetGameObjectActive(tempObj, true);
            var obj = tempObj.GetComponent<MercenaryCard>();
            obj.currentMercUnit = pMercUnit;
            grid.repositionNow = true;
            arrayParam++;
        }
        
        Unity3DTools.DestroyGameObject(receivedCardObject);
        // The exit listener is wired only after the cards are built.
        SetListener();
    }

    private void onSelectToCompound(GameObject receivedActive)
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.Select, MercenaryDetails.self.gameObject);
        MercenaryCard card = receivedActive.GetComponent<MercenaryCard>();
        // Requires m_Combin to be non-null; destroying the panel afterwards also triggers the
        // OnDestroy callback.
        m_Combin.operateFromMercenary = card.currentMercUnit;/*设置材料*/
        Unity3DTools.DestroyGameObject(gameObject);
    }

    IEnumerator OnSelect()
    {
        // m_IsOnClick makes repeat calls exit at once, so the sound plays once and the 0.1 second
        // delayed destroy is scheduled once.
        if (m_IsOnClick) { yield break; }
        m_IsOnClick = true;
        SoundManage.LoadSE(DownLoadManage.SoundEffect.Select, MercenaryDetails.self.gameObject);
        yield return new WaitForSeconds(0.1f);
        Unity3DTools.DestroyGameObject(gameObject);
    }

    void OnDestroy()
    {
        // Runs only when both a target and a method name were given; DontRequireReceiver avoids an
        // error if the target has no such method.
        if (m_TargetObject != null && !string.IsNullOrEmpty(m_TargetMethod))
        {
            m_TargetObject.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
        // The drag panel is a separately loaded object, so it is destroyed here along with this
        // panel.
        Unity3DTools.DestroyGameObject(m_DragPlan);
    }
}
