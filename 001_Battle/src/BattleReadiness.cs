/*
 * Shows the mercenary cards a player may send into a battle or garrison, as one live panel reached
 * through the static self. Start wires the exit button and loads a drag panel asynchronously. Once
 * the panel arrives, LoadCard requests a card template. InstantiateCard then filters the player's
 * mercenaries and either shows a message offering a return to the main town or clones one card per
 * eligible mercenary into the panel's grid. Clicking a card hands it to the assault-force
 * controller, and closing plays a close effect, destroys the component and then runs
 * finishCallBack.
 */
using UnityEngine;
using ObleFen;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using System.Collections.Generic;
using System.Linq;
using System;

[AddComponentMenu(null)]
public class BattleReadiness : MonoBehaviour
{
    /// <summary>
    /// Selects how the confirm button reloads the main town, and whether idle mercenaries are
    /// listed and preselected for garrison.
    /// </summary>
    public BattleReadiness.WARTYPE WarType;
    public BoxCollider Box;
    public UIEventListener exitButton;
    public GameObject titleSpritesRoot;
    [HideInInspector]
    global::UIDraggablePanel m_DragPanel;
    [HideInInspector]
    public GLoader.voidListener finishCallBack;
    UIGrid m_CurrentGrid;
    /// <summary>
    /// Local position given to the drag panel once it is loaded.
    /// </summary>
    public Vector3 m_DragOffset = Vector3.zero;
    /// <summary>
    /// Cards preselected because their mercenary is idle in garrison mode; cleared and refilled
    /// each time cards are built.
    /// </summary>
    public List<MercenaryCard> m_GarrisonList = new List<MercenaryCard>();

    public UIDraggablePanel dragPanel
    {
        get { return m_DragPanel; }
    }
    public UIGrid CurrentGrid
    {
        get { return m_CurrentGrid; }
    }
    
    [HideInInspector]
    static BattleReadiness g_Self = null;
    public static BattleReadiness self
    {
        get { return g_Self; }
    }


    /// <summary>
    /// Any earlier instance is destroyed before this one takes its place, so self refers to the
    /// newest panel.
    /// </summary>
    void Awake()
    {
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    public UISprite m_TitlePic;

    SQLMap._MAPDATA_ m_MapData;
    public SQLMap._MAPDATA_ mapData
    {
        get { return m_MapData; }
        set { m_MapData = value; }
    }

    [HideInInspector]
    WorldMapUnit m_CurrentSelectMapUnit;
    public WorldMapUnit currentSelect
    {
        get { return m_CurrentSelectMapUnit; }
        set { m_CurrentSelectMapUnit = value; }
    }
    /// <summary>
    /// LoadCard is called from the load callback because it does nothing until m_DragPanel has been
    /// set.
    /// </summary>
    void Start()
    {
        exitButton.onClick = DestroySelfWithGameObject;
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.MERCENARYCARD_DRAG, "MercenaryPrefab", "MercenaryCardDrag", delegate(GameObject Darg)
        {
            m_DragPanel = Darg.GetComponent<global::UIDraggablePanel>() as global::UIDraggablePanel;
            Darg.name = "MercenaryCardDrag_Mercenary";
            m_DragPanel.transform.localPosition = m_DragOffset;
            LoadCard();
        }
        , null);
        // Child mercenary lists reset their backgrounds at once, without waiting for the panel
        // load.
        foreach (BattleMercenaryList mercList in gameObject.GetComponentsInChildren<BattleMercenaryList>())
        {
            mercList.backgroundReset(true);
        }
    }
    /// <summary>
    /// Stopping the panel's coroutines and removing existing cards before requesting a new template
    /// means a second call rebuilds the list rather than appending to it.
    /// </summary>
    public void LoadCard()
    {
        if (m_DragPanel == null)
        {
            return;
        }
        /// 先遣送，再建立
        m_DragPanel.StopAllCoroutines();
        clearAllMercCards();
        DownLoadManage.LoadUI(m_DragPanel, GLoader.TargetLayer.MERCENARYCARD_DRAG,
            "MercenaryPrefab", typeof(MercenaryCard).Name, InstantiateCard, null);
    }
    void InstantiateCard(GameObject receivedCardObject)
    {
        // The received template is hidden and only cloned; it is destroyed at the end on every
        // path.
        Unity3DTools.SetGameObjectActive(receivedCardObject, false);
        MercenariesParams nMercenariesParams = GData.Instance.GetParam<MercenariesParams>();
        List<MercenaryUnit> nMercenaryList = nMercenariesParams.getMercenariesMilitariesEnough();
        List<MercenaryUnit> nAvailableMercenaryList = new List<MercenaryUnit>();
        // Rented mercenaries are kept only when no ArmyWND is open and the server time lies
        // strictly between the world map start and close times; otherwise they are filtered out.
        if (ArmyWND.self == null
            && RequestFlowManager.WorldMapCloseTime > Client.ClientParams.NOWSERVERUTCTIME
            && RequestFlowManager.WorldMapStartTime < Client.ClientParams.NOWSERVERUTCTIME)
        {
            nAvailableMercenaryList = nMercenaryList.FindAll(delegate(MercenaryUnit Match)
            {
                return Match.nHP > 0;
            });
        }
        else
        {
            nAvailableMercenaryList = nMercenaryList.FindAll(delegate(MercenaryUnit Match)
            {
                return Match.nHP > 0 && !Match.mercenaryData.bIsRent;
            });
        }
        // Keeps mercenaries with no activity, and idle ones only when WarType is ArmyGarrison; any
        // other activity excludes them.
        List<MercenaryUnit> nGarissonMerc = nAvailableMercenaryList.FindAll(delegate(MercenaryUnit Match)
        {
            ActivitiesManager.ActivitiesPackage localPackage = ActivitiesManager.getActivityPackageWithMercenaryID(Match.uId);
            return (localPackage == null)
                || (localPackage.type == MercenariesActivities.MERCENARYSTATE.IDILESTATE &&
                WarType == WARTYPE.ArmyGarrison);
        });
        // With a WorldMapManager present, any empty list gives one shared message; otherwise the
        // first empty list picks the text. For example, three mercenaries all at 0 HP leave the
        // available list empty, so string 4202 is formatted into 4204. Confirm returns to the main
        // town and cancel closes the panel.
        if (WorldMapManager.self != null
            && (nMercenaryList.Count <= 0 || nAvailableMercenaryList.Count <= 0 || nGarissonMerc.Count <= 0))
        {
            Message.ChooseMessage(this, SQLString._STRINGDATA_.GetString(8541), onConfirmButtonClick, DestroySelf);
        }
        else if (nMercenaryList.Count <= 0)
        {
            SQLString._STRINGDATA_ nStringT_1 = SQLString._STRINGDATA_.GetData(4203);
            SQLString._STRINGDATA_ nStringT_2 = SQLString._STRINGDATA_.GetData(4204);
            Message.ChooseMessage(this, String.Format(nStringT_2.pString, nStringT_1.pString), onConfirmButtonClick, DestroySelf);
        }
        else if (nAvailableMercenaryList.Count <= 0)
        {
            SQLString._STRINGDATA_ nStringT_1 = SQLString._STRINGDATA_.GetData(4202);
            SQLString._STRINGDATA_ nStringT_2 = SQLString._STRINGDATA_.GetData(4204);
            Message.ChooseMessage(this, String.Format(nStringT_2.pString, nStringT_1.pString), onConfirmButtonClick, DestroySelf);
        }
        else if (nGarissonMerc.Count <= 0)
        {
            SQLString._STRINGDATA_ nStringT_1 = SQLString._STRINGDATA_.GetData(4205);
            SQLString._STRINGDATA_ nStringT_2 = SQLString._STRINGDATA_.GetData(4204);
            Message.ChooseMessage(this, String.Format(nStringT_2.pString, nStringT_1.pString), onConfirmButtonClick, DestroySelf);
        }
        else
        {
            // Counts only cards actually created, so card names run 0, 1, 2 without gaps.
            int nMercenaryIndex = 0;
            m_CurrentGrid = m_DragPanel.GetComponentInChildren<UIGrid>();
            m_GarrisonList.Clear();
            foreach (MercenaryUnit merc in nGarissonMerc)
            {
                ActivitiesManager.ActivitiesPackage localPackage = ActivitiesManager.getActivityPackageWithMercenaryID(merc.uId);
                if (localPackage != null 
                    && localPackage.type != MercenariesActivities.MERCENARYSTATE.IDILESTATE)
                {
                }
                else
                {
                    GameObject currentCardObj = GameObject.Instantiate(receivedCardObject) as GameObject;
                    currentCardObj.name = SQLMercenary._MERCENARYDATA_.getCardFormatName(nMercenaryIndex);
                    // Cards start at the grid origin; setting repositionNow lets the grid lay them
                    // out.
                    currentCardObj.transform.parent = CurrentGrid.transform;
                    currentCardObj.transform.localPosition = Vector3.zero;
                    // Click and drag components are added at runtime so each card reacts to clicks
                    // and scrolls the shared panel.
                    UIEventListener clickListen = currentCardObj.AddComponent<UIEventListener>() as global::UIEventListener;
                    clickListen.onClick = prepareToStrike;
                    UIDragPanelContents panelCont = currentCardObj.AddComponent<UIDragPanelContents>() as global::UIDragPanelContents;
                    panelCont.draggablePanel = m_DragPanel;
                    Unity3DTools.SetGameObjectActive(currentCardObj, true);
                    MercenaryCard mercCard = currentCardObj.GetComponent<MercenaryCard>() as MercenaryCard;
                
                    mercCard.currentMercUnit = merc;
                    nMercenaryIndex++;
                    CurrentGrid.repositionNow = true;
                    // Garrison mode preselects idle mercenaries; those with no activity are listed
                    // but left unselected.
                    if (WarType == WARTYPE.ArmyGarrison && localPackage != null 
                        && localPackage.type == MercenariesActivities.MERCENARYSTATE.IDILESTATE)
                    {
                        m_GarrisonList.Add(mercCard);
                        mercCard.isSelect = true;
                    }
                }
            }
            // Reached only when cards were built, this shows the assault-force control.
            MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.AssaultForce, MainControll_Frame.STATUS.SHOW);
        }
        Unity3DTools.DestroyGameObject(receivedCardObject);
    }

    void onConfirmButtonClick()
    {
        // Garrison and both map war types load the town through startBeforeLoadLevel, while None
        // and the army map wars use startAfterLoadLevel; both paths pass DestroySelf.
        if (WarType == WARTYPE.ArmyGarrison || WarType == WARTYPE.OccupyMapWar || WarType == WARTYPE.WorldMapWar)
        {
            GLoader.startBeforeLoadLevel(LevelFlows.MainTown, DestroySelf);
        }
        else
        {
            GLoader.startAfterLoadLevel(LevelFlows.MainTown, DestroySelf);
        }

    }

    /// <summary>
    /// The selection sound plays before any check. It sounds even when the card is not passed on
    /// because the frame, its controller, the card script or the assault-force component is
    /// missing.
    /// </summary>
    void prepareToStrike(GameObject receivedStrikeMercenary)
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.SE_CHOOSE_2, receivedStrikeMercenary, null);
        MercenaryCard nMercenaryCardScript = receivedStrikeMercenary.GetComponent<MercenaryCard>();
        if (MainControll_Frame.self == null || MainControll_Frame.self.mainControll == null
            || nMercenaryCardScript == null)
        {
            return;
        }
        MainControll_AssaultForce nMainControll_AssaultForce = MainControll_Frame.self.mainControll.GetComponent<MainControll_AssaultForce>();
        if (nMainControll_AssaultForce == null)
        {
            return;
        }
        nMainControll_AssaultForce.pushAssaultForce(nMercenaryCardScript);
    }
    /// <summary>
    /// Clearing the click handler first stops the button from starting a second close while the
    /// close effect runs; DestroySelf follows once the coroutine ends.
    /// </summary>
    public void DestroySelfWithGameObject(GameObject receivedActive)
    {
        UIEventListener.Get(receivedActive).onClick = null;
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, DestroySelf));
    }
    /// <summary>
    /// finishCallBack runs after the destroy request, so the opener continues once this panel is
    /// going away.
    /// </summary>
    void DestroySelf()
    {
        Unity3DTools.DestroyGameObject(this);
        if (finishCallBack != null)
        {
            finishCallBack();
        }
    }
    /// <summary>
    /// Cards are removed before the drag panel is destroyed, because clearAllMercCards finds them
    /// through that panel.
    /// </summary>
    void OnDestroy()
    {
        clearAllMercCards();
        Unity3DTools.DestroyGameObject(m_DragPanel);
    }
    /// <summary>
    /// Without a loaded panel or a grid inside it, nothing is removed; otherwise each MercenaryCard
    /// under the grid is passed to DestroyGameObject.
    /// </summary>
    void clearAllMercCards()
    {
        if (m_DragPanel == null)
        {
            return;
        }
        UIGrid currentGrid = m_DragPanel.GetComponentInChildren<UIGrid>();
        if (currentGrid == null)
        {
            return;
        }
        foreach (MercenaryCard child in currentGrid.GetComponentsInChildren<MercenaryCard>())
        {
            Unity3DTools.DestroyGameObject(child);
        }
    }

    /// <summary>
    /// Values follow on from None = 0, so WorldMapWar is 1 and ArmyGarrison is 5.
    /// </summary>
    public enum WARTYPE
    {
        None = 0,
        WorldMapWar,
        OccupyMapWar,
        ArmyNormalMapWar,
        ArmyEventMapWar,
        ArmyGarrison,
    };
}
