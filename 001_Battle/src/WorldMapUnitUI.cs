/*
 * Drives the popup for the world-map tile that WorldMapManager currently has selected. SetUpState
 * reads the tile, the player's id, the game records and any activity aimed at the tile, and sorts
 * the tile into a WorldMapUnitState. StartUpdate then fills the labels, picks the visible action
 * buttons and wires their handlers. Opening the detail panel gets the garrison from the server
 * (the own or the enemy endpoint), or falls back to the tile's monster data, builds one
 * GarrisonUnit row per entry and starts a coroutine that refreshes the buff labels. Action buttons
 * confirm through Message and post requests; the speed-up, cancel and call-back replies update the
 * shared GData params and ActivitiesManager, rerun SetUpState and end in WorldMapCheckBackToTown.
 * Unchecking the tile's UICheckbox makes LateUpdate close and destroy the popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.RentMercenaries;
using ObleFen.GameManager.EnemyGarrison;
using ObleFen.GameManager.UserBattle;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLStore;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;

public class WorldMapUnitUI : MonoBehaviour
{
    /// <summary>
    /// Minimum time left before an occupy battle can be sped up, in DateTime ticks of 100 ns:
    /// 50,000,000 ticks is 5 seconds. OnSpeedUpBtnClick refuses when the finish time is nearer than
    /// this.
    /// </summary>
    private const long m_SpeedUpLimitTime = 50000000;
    /// <summary>
    /// Detail panel that holds the garrison grid and the buff icons. OpenCloseDetailUI and
    /// OnConscriptAllBtnClick test its activeSelf to decide whether the panel is open.
    /// </summary>
    public GameObject m_WorldMapUnitDetail;
    public GameObject m_DetailUI;
    public GameObject m_BtnConscriptAll;
    public GameObject m_BtnOccupy;
    public GameObject m_BtnSpeedUp;
    public GameObject m_BtnCancelSpeedUp;
    public GameObject m_BtnBack;
    public GameObject m_BtnGarrison;
    public GameObject m_BtnAttackOther;
    public GameObject m_BtnExit;
    public GameObject m_BtnDetail;
    public GameObject m_BtnCloseDetail;
    public GameObject m_SelfBuffAttack;
    public GameObject m_SelfBuffDefence;
    public GameObject m_SelfBuffStigmataProtect;
    public GameObject m_SelfBuffAttackContinueRate;
    public GameObject m_EnemyBuffAttack;
    public GameObject m_EnemyBuffDefence;
    public GameObject m_EnemyBuffStigmataProtect;
    public GameObject m_EnemyBuffTerritoryDefence;
    public GameObject m_StigmataCountInformation;
    /// <summary>
    /// Parent of the instantiated GarrisonUnit rows. Reposition has to be called after rows are
    /// added or removed so the grid lays them out again.
    /// </summary>
    public UIGrid m_GarrisonGrid;
    /// <summary>
    /// Grid of action buttons, repositioned after CheckWorldMapUnitState toggles them so hidden
    /// buttons leave no gaps.
    /// </summary>
    public UIGrid m_BtnGrid;
    public UIGrid m_SelfBuffGrid;
    public UIGrid m_EnemyBuffGrid;

    public UISprite m_IconEnemyBuffAttack;
    public UISprite m_IconEnemyBuffDefence;
    public UISprite m_IconEnemyBuffStigmataProtect;
    public UISprite m_IconBuffAttack;
    public UISprite m_IconBuffDefence;
    public UISprite m_IconBuffStigmataProtect;
    public UISprite m_TerritoryIcon;

    public UILabel m_BuffEnemyAttackDetail;
    public UILabel m_BuffEnemyDefenceDetail;
    public UILabel m_BuffEnemyStigmataProtectDetail;
    public UILabel m_BuffAttackDetail;
    public UILabel m_BuffDefenceDetail;
    public UILabel m_BuffStigmataProtect;
    public UILabel m_LableTerritoryDefence;
    public UILabel m_LabelAttackContiueRate;
    public UILabel m_UserName;
    public UILabel m_MoveTime;
    public UILabel m_StigmataCount;
    public UILabel m_Country;
    public UILabel m_MapInformation;
    public UILabel m_SimpleTerritoryPoision;
    public UILabel m_SimpleUITerritoryName;
    public UILabel m_SimpleUITerritoryLevel;

    /// <summary>
    /// Player id copied from UserParams in SetUpState and compared with worldUnit.uTargetID to tell
    /// the player's own territory from other tiles. It is zero until SetUpState runs.
    /// </summary>
    private uint m_UID = 0;
    /// <summary>
    /// Set while a BattleReadiness window is loading, so repeated clicks on occupy, garrison or
    /// attack do not start a second load. The load callback in OnLoadBattleReadnies clears it.
    /// </summary>
    private bool m_OnLoadSelectMercList = false;
    /// <summary>
    /// Classification of the tile made by SetUpState. CheckWorldMapUnitState uses it to choose the
    /// visible buttons, and OnConscriptAllBtnClick uses it to choose the conscript prompt.
    /// </summary>
    private WorldMapUnitState m_WorldMapUnitCurrentState = WorldMapUnitState.None;
    private WorldMapUnit m_CurrentWorldMapUnit = null;
    /// <summary>
    /// Activity aimed at this tile, if any. SetUpState looks it up by the tile's id and, for the
    /// player's occupied tiles, swaps in the OCCUPY activity. The speed-up, cancel and call-back
    /// handlers use it without a null check, so their buttons must only be reachable while it is
    /// set.
    /// </summary>
    private ActivitiesManager.ActivitiesPackage m_CurrentActivityPackage = null;
    /// <summary>
    /// Enemy garrison data from the last getenemygarrison_ reply. It is null for own, neutral or
    /// not yet loaded tiles. While it is set, StigmataCount, CheckDetail and CheckBuffState show
    /// the enemy's values.
    /// </summary>
    private EnemyGarrisonParams m_CurrentEnemyGarrisonParams = null;
    private GameRecordsParams m_CurrentGameRecord = null;
    /// <summary>
    /// Mercenaries from the last garrison reply. OnLoadGarrisonUnitFinish builds its rows from this
    /// list.
    /// </summary>
    private List<MercenaryUnit> m_CurrentGarrisonList = new List<MercenaryUnit>();
    /// <summary>
    /// GarrisonUnit rows instantiated into m_GarrisonGrid. This object owns them, and
    /// CleanUpCurrentGarrisonUnitList destroys them before each rebuild.
    /// </summary>
    private List<GarrisonUnit> m_CurrentGarrisonUnitList = new List<GarrisonUnit>();
    /// <summary>
    /// UICheckbox on the selected tile's GameObject, which LateUpdate watches to close the popup.
    /// </summary>
    private UICheckbox m_CurrentCheckBox = null;
    /// <summary>
    /// Defence multiplier from GetTerritoryDefenceRate: 1.0 plus 0.03 for each adjacent tile of the
    /// same country.
    /// </summary>
    private float m_CurrentTerritoryDefenceRate = 1.0f;
    /// <summary>
    /// Number of stigmata units owned by m_UID, counted again on each SetUpState.
    /// </summary>
    private uint m_CurrentSelfStigmataCount = 0;
    /// <summary>
    /// Localized captions, loaded from string data in SetTerritoryInformation before any label uses
    /// them.
    /// </summary>
    private string pTerritoryEmpty = string.Empty;
    private string pTerritoryFarm = string.Empty;
    private string pTerritoryLake = string.Empty;
    private string pTerritoryForest = string.Empty;
    private string pTerritoryMountain = string.Empty;
    private string pTerritoryTown = string.Empty;
    private string pTerritoryMap = string.Empty;
    /// <summary>
    /// Localized country names, loaded again from string data on each read of CountryName.
    /// </summary>
    private string m_CountrySaint = string.Empty;
    private string m_CountryBeast = string.Empty;
    private string m_CountryNight = string.Empty;
    private string m_CountryMonster = string.Empty;
    private string pMoveTime = string.Empty;



    public uint UID { get { return m_UID; } }
    public UICheckbox CurrentCheckBox { get { return m_CurrentCheckBox; } }
    public ActivitiesManager.ActivitiesPackage CurrentActivityPackage 
    {
        get { return m_CurrentActivityPackage; }
        set { m_CurrentActivityPackage = value; }
    }
    public EnemyGarrisonParams CurrentEnemyGarrisonParams { get { return m_CurrentEnemyGarrisonParams; } }
    public GameRecordsParams CurrentGameRecordsParams { get { return m_CurrentGameRecord; } }

    /// <summary>
    /// Static handle to the first instance that ran SetUpState. Later instances do not replace it
    /// while it is non-null.
    /// </summary>
    private static WorldMapUnitUI g_Self = null;
    public static WorldMapUnitUI Self
    {
        get { return g_Self; }
        set { g_Self = value; }
    }

    /// <summary>
    /// Value computed at the last StartUpdate, exposed for other components.
    /// </summary>
    public float CurrentTerritoryDefenceRate { get { return m_CurrentTerritoryDefenceRate; } }
    /// <summary>
    /// Maps the tile's uCountry codes 1 to 4 onto four localized names, which are fetched from
    /// string data on each read. Any other code gives the literal "None", and no selected tile
    /// gives an empty string. For example, uCountry 3 returns m_CountryNight.
    /// </summary>
    private string CountryName 
    {
        get
        {
            string result = string.Empty;
            if (m_CurrentWorldMapUnit != null)
            {
                m_CountrySaint = _STRINGDATA_.GetString(10016, m_CountrySaint);
                m_CountryBeast = _STRINGDATA_.GetString(10019, m_CountryBeast);
                m_CountryNight = _STRINGDATA_.GetString(10018, m_CountryNight);
                m_CountryMonster = _STRINGDATA_.GetString(10017, m_CountryMonster);
                switch (m_CurrentWorldMapUnit.worldUnit.uCountry)
                {
                    case 1:
                        result = m_CountrySaint;
                        break;
                    case 2:
                        result = m_CountryBeast;
                        break;
                    case 3:
                        result = m_CountryNight;
                        break;
                    case 4:
                        result = m_CountryMonster;
                        break;
                    default:
                        result = "None";
                        break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Text for the stigmata count label, filled only for towns. It is the player's own count while
    /// no enemy garrison data is loaded, and the enemy's StigmataProtectCount once it is. Other
    /// tile types give an empty string. CheckBuffState later overwrites the label with the enemy's
    /// StigmataCount.
    /// </summary>
    private string StigmataCount
    {
        get
        {
            string result = string.Empty;
            if (m_CurrentWorldMapUnit != null)
            {
                if (m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.Town)
                {
                    if (m_CurrentEnemyGarrisonParams == null)
                    {
                        result = m_CurrentSelfStigmataCount.ToString();
                    }
                    else
                    {
                        result = m_CurrentEnemyGarrisonParams.StigmataProtectCount.ToString();
                    }
                }
            }
            return result;
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Closes the popup when the tile's checkbox is unchecked from elsewhere. OnExitBtnClick
    /// destroys this object, so the check fires only once after the uncheck. Before SetUpState
    /// assigns the checkbox it does nothing.
    /// </summary>
    private void LateUpdate()
    {
        if (m_CurrentCheckBox == null)
            return;

        if (!m_CurrentCheckBox.isChecked)
        {
            OnExitBtnClick(null);
        }
    }

    /// <summary>
    /// Entry point, and it runs again after every speed-up, cancel or call-back reply. It clears
    /// the old garrison rows, hides the detail panel and re-reads the tile, checkbox, activity,
    /// player id and game records before it classifies the tile. m_UID has to be set before
    /// UpdateStigmataCount, which compares against it.
    /// </summary>
    public void SetUpState()
    {
        if (g_Self == null)
            g_Self = this;

        CleanUpCurrentGarrisonUnitList();
        Unity3DTools.SetGameObjectActive(m_WorldMapUnitDetail, false);
        m_WorldMapUnitCurrentState = WorldMapUnitState.None;
        m_CurrentWorldMapUnit = WorldMapManager.self.currentMapUnit;
        m_CurrentCheckBox = m_CurrentWorldMapUnit.gameObject.GetComponent<UICheckbox>();
        // Activities are looked up by the tile's world id converted to a string.
        m_CurrentActivityPackage = ActivitiesManager.getActivityPackageWithWorldActiveTargetID(m_CurrentWorldMapUnit.worldUnit.ID.ToString());
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        m_UID = (uint)userParams.nId;
        m_CurrentGameRecord = GData.Instance.GetParam<GameRecordsParams>();
        UpdateStigmataCount();
        if (m_CurrentActivityPackage != null)
        {
            // Any of these four types means troops are travelling to or from the tile, which makes
            // the state Move. Any other activity type leaves None and goes on to the ownership
            // checks below.
            if (m_CurrentActivityPackage.type == MERCENARYSTATE.WorldBattleMove ||
                m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ||
                m_CurrentActivityPackage.type == MERCENARYSTATE.TOWN2BATTLE ||
                m_CurrentActivityPackage.type == MERCENARYSTATE.BATTLE2TOWN)
            {
                m_WorldMapUnitCurrentState = WorldMapUnitState.Move;
            }
            else
            {
                m_WorldMapUnitCurrentState = WorldMapUnitState.None;
            }
        }

        // Move returns straight after StartUpdate, so ownership never overrides it.
        if (m_WorldMapUnitCurrentState == WorldMapUnitState.Move)
        {
            StartUpdate();
            return;
        }

        // An owned tile has both a target id and a country. For a town whose uCountry equals the
        // player's CurrentCountry, a uTargetID equal to m_UID gives SelfGarrison and any other
        // owner gives SameCountryGarrison. A town of another country is EnemyGarrison.
        if (m_CurrentWorldMapUnit.worldUnit.uTargetID > 0 && m_CurrentWorldMapUnit.worldUnit.uCountry > 0)
        {
            if (m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.Town)
            {
                if (m_CurrentWorldMapUnit.worldUnit.uCountry == WorldMapManager.self.CurrentCountry &&
                    m_CurrentWorldMapUnit.worldUnit.uTargetID == m_UID)
                {
                    m_WorldMapUnitCurrentState = WorldMapUnitState.SelfGarrison;
                }
                else if (m_CurrentWorldMapUnit.worldUnit.uCountry == WorldMapManager.self.CurrentCountry &&
                        m_CurrentWorldMapUnit.worldUnit.uTargetID != m_UID)
                {
                    m_WorldMapUnitCurrentState = WorldMapUnitState.SameCountryGarrison;
                }
                else
                {
                    m_WorldMapUnitCurrentState = WorldMapUnitState.EnemyGarrison;
                }
            }
            else
            {
                // Non-town tiles split the same way into SelfOccupy, SameCountryGarrison or
                // EnemyOccupy. SelfOccupy also fetches the tile's OCCUPY activity, which the
                // call-back and single-conscript handlers read.
                if (m_CurrentWorldMapUnit.worldUnit.uCountry == WorldMapManager.self.CurrentCountry &&
                    m_CurrentWorldMapUnit.worldUnit.uTargetID == m_UID)
                {
                    m_WorldMapUnitCurrentState = WorldMapUnitState.SelfOccupy;
                    m_CurrentActivityPackage = ActivitiesManager.getActivityPackageWithTargetIDAndState(m_CurrentWorldMapUnit.worldUnit.ID.ToString(), MERCENARYSTATE.OCCUPY);
                }
                else if (m_CurrentWorldMapUnit.worldUnit.uCountry == WorldMapManager.self.CurrentCountry &&
                        m_CurrentWorldMapUnit.worldUnit.uTargetID != m_UID)
                {
                    m_WorldMapUnitCurrentState = WorldMapUnitState.SameCountryGarrison;
                }
                else 
                {
                    m_WorldMapUnitCurrentState = WorldMapUnitState.EnemyOccupy;
                }
            }
        }
        else if (m_CurrentWorldMapUnit.worldUnit.uTargetID > 0)
        {
            m_WorldMapUnitCurrentState = WorldMapUnitState.UnAttack;
        }
        else
        {
            m_WorldMapUnitCurrentState = WorldMapUnitState.None;
        }

            // Reached by every state except Move, which returned above.
            StartUpdate();
    }

    /// <summary>
    /// Scans every StigmataParams entry and counts those whose uUID equals m_UID. The counter is
    /// reset first, so repeated SetUpState calls do not add up.
    /// </summary>
    private void UpdateStigmataCount()
    {
        StigmataParams stigmataParams = GData.Instance.GetParam<StigmataParams>();
        m_CurrentSelfStigmataCount = 0;
        foreach (StigmataUnit stigmataUnit in stigmataParams.GetAll())
        {
            if (stigmataUnit.uUID == m_UID)
                m_CurrentSelfStigmataCount++;
        }
    }

    /// <summary>
    /// Fills the popup in a fixed order: defence rate, labels, button visibility, then click
    /// handlers. The two flags on WorldMapManager act once: each is cleared before acting, so a
    /// later SetUpState does not repeat the action. A pending call-back is honoured only when the
    /// tile is SelfOccupy.
    /// </summary>
    private void StartUpdate()
    {
        GetTerritoryDefenceRate();
        SetTerritoryInformation();
        CheckWorldMapUnitState();
        SetListner();
        if (WorldMapManager.self.OpenTerritoryDetail)
        {
            WorldMapManager.self.OpenTerritoryDetail = false;
            OpenCloseDetailUI();
        }
        if (WorldMapManager.self.CallTerritoryBack)
        {
            WorldMapManager.self.CallTerritoryBack = false;
            if (m_WorldMapUnitCurrentState == WorldMapUnitState.SelfOccupy)
                OnBackBtnClick(null);
        }
    }

    /// <summary>
    /// Starts from 1.0 and scans all world units of the selected tile's country, adding 0.03 for
    /// each one exactly one tile to the left, right, above or below. Example: at (10,5) with
    /// same-country units at (9,5) and (10,6), the rate is 1.0 + 0.03 + 0.03 = 1.06. The tile
    /// itself never matches, because every checked offset is non-zero.
    /// </summary>
    private void GetTerritoryDefenceRate()
    {
        WorldParams worldParams = GData.Instance.GetParam<WorldParams>();
        WorldUnit myUnit = WorldMapManager.self.currentMapUnit.worldUnit;
        float addRate = 1.0f;
        foreach (WorldUnit worldUnit in worldParams.GetAll())
        {
            if (worldUnit.uCountry != m_CurrentWorldMapUnit.worldUnit.uCountry)
                continue;  

            if (myUnit.TileX - 1 == worldUnit.TileX &&
                myUnit.TileY == worldUnit.TileY &&
                myUnit.TileX - 1 == worldUnit.TileX)
            {
                addRate += 0.03f;
            }
            if (myUnit.TileX + 1 == worldUnit.TileX &&
                myUnit.TileY == worldUnit.TileY)
            {
                addRate += 0.03f;
            }
            if (myUnit.TileY - 1 == worldUnit.TileY &&
                myUnit.TileX == worldUnit.TileX &&
                myUnit.TileY - 1 == worldUnit.TileY)
            {
                addRate += 0.03f;
            }
            if (myUnit.TileY + 1 == worldUnit.TileY &&
                myUnit.TileX == worldUnit.TileX)
            {
                addRate += 0.03f;
            }
        }
        m_CurrentTerritoryDefenceRate = addRate;
    }

    /// <summary>
    /// Fills the summary labels and the attack and defence tooltips. With no selected tile it
    /// returns at once.
    /// </summary>
    private void SetTerritoryInformation()
    {
        if (m_CurrentWorldMapUnit == null)
            return;

        pTerritoryMap =_STRINGDATA_.GetString(5219, pTerritoryMap);
        pTerritoryEmpty = _STRINGDATA_.GetString(5107, pTerritoryEmpty);
        pTerritoryFarm = _STRINGDATA_.GetString(5103, pTerritoryFarm);
        pTerritoryForest = _STRINGDATA_.GetString(5106, pTerritoryForest);
        pTerritoryLake = _STRINGDATA_.GetString(5104, pTerritoryLake);
        pTerritoryMountain = _STRINGDATA_.GetString(5105, pTerritoryMountain);
        pTerritoryTown = _STRINGDATA_.GetString(5220, pTerritoryTown);

        // The name falls back to the generic map caption when no display unit is attached.
        m_SimpleUITerritoryName.text = m_CurrentWorldMapUnit.worldUnit.displayUnit != null ? m_CurrentWorldMapUnit.worldUnit.displayUnit.ownerName : pTerritoryMap;
        m_SimpleUITerritoryLevel.text = m_CurrentWorldMapUnit.worldUnit.Level.ToString();
        m_SimpleTerritoryPoision.text = string.Format("({0},{1})", m_CurrentWorldMapUnit.worldUnit.TileX.ToString(), m_CurrentWorldMapUnit.worldUnit.TileY.ToString());
        // The map caption is the localized type name followed by "Lv" and the level; a level 3
        // farm gives the farm caption then "Lv3". An unrecognised type clears the caption.
        switch (m_CurrentWorldMapUnit.worldUnit.Type)
        {
            case WorldUnit.MAPTYPE.Empty:
                m_MapInformation.text = string.Format("{0}Lv{1}", pTerritoryEmpty, m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.Farm:
                m_MapInformation.text = string.Format("{0}Lv{1}", pTerritoryFarm, m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.Forest:
                m_MapInformation.text = string.Format("{0}Lv{1}", pTerritoryForest, m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.Lake:
                m_MapInformation.text = string.Format("{0}Lv{1}", pTerritoryLake, m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.Mountain:
                m_MapInformation.text = string.Format("{0}Lv{1}", pTerritoryMountain, m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.Town:
                m_MapInformation.text = string.Format("{0}Lv{1}", pTerritoryTown, m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            default:
                m_MapInformation.text = string.Empty;
                break;
        }

        // Towns read displayUnit.ownerName without a null check, so a town tile must carry a
        // display unit. Other types fall back to an empty name.
        if (m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.Town)
        {
            m_UserName.text = m_CurrentWorldMapUnit.worldUnit.displayUnit.ownerName;
        }
        else
        {
            m_UserName.text = m_CurrentWorldMapUnit.worldUnit.displayUnit != null ? m_CurrentWorldMapUnit.worldUnit.displayUnit.ownerName : string.Empty;    
        }
        // Shows the country name for towns and for tiles with a country, and the generic map
        // caption for the rest.
        m_Country.text = m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.Town || m_CurrentWorldMapUnit.worldUnit.uCountry > 0 ? CountryName : pTerritoryMap;
        // fRange is scaled at 300,000,000 ticks per unit, which is 30 seconds per unit. fRange 2.5
        // gives 750,000,000 ticks, or 75 seconds, printed after the prefix as 00:01:15. Only the
        // hour, minute and second parts of the span are printed.
        TimeSpan waitTime = new TimeSpan((long)(m_CurrentWorldMapUnit.worldUnit.fRange * 300000000));
        m_MoveTime.text = string.Format("{0}:{1}:{2}:{3}", pMoveTime, waitTime.Hours.ToString("D2"), waitTime.Minutes.ToString("D2"), waitTime.Seconds.ToString("D2"));
        m_StigmataCount.text = StigmataCount;
        // Store entry 7003 feeds the attack tooltips and entry 7004 the defence tooltips. Each
        // shows its uParam2 with a percent sign on both the self and the enemy icon. A missing
        // entry leaves that pair without a tooltip.
        _STOREDATA_ storeData = ObleFen.GameData.SQLStore._STOREDATA_.GetData(7003);
        if (storeData != null)
        {
            CommonTooltip.Create(m_SelfBuffAttack, string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetString(5163), storeData.uParam2.ToString() + "%"));
            CommonTooltip.Create(m_EnemyBuffAttack, string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetString(5163), storeData.uParam2.ToString() + "%"));
        }
        storeData = ObleFen.GameData.SQLStore._STOREDATA_.GetData(7004);
        if (storeData != null)
        {
            CommonTooltip.Create(m_SelfBuffDefence, string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetString(5164), storeData.uParam2.ToString() + "%"));
            CommonTooltip.Create(m_EnemyBuffDefence, string.Format(ObleFen.GameData.SQLString._STRINGDATA_.GetString(5164), storeData.uParam2.ToString() + "%"));
        }
    }

    /// <summary>
    /// Clears and then assigns the button handlers. Assigning onClick replaces any earlier
    /// delegate, so repeated StartUpdate calls leave each button with a single handler.
    /// </summary>
    private void SetListner()
    {
        CleanUpListener();
        UIEventListener.Get(m_BtnConscriptAll).onClick = OnConscriptAllBtnClick;
        UIEventListener.Get(m_BtnOccupy).onClick = OnOccupyBtnClick;
        UIEventListener.Get(m_BtnSpeedUp).onClick = OnSpeedUpBtnClick;
        UIEventListener.Get(m_BtnBack).onClick = OnBackBtnClick;
        UIEventListener.Get(m_BtnGarrison).onClick = OnGarrisonBtnClick;
        UIEventListener.Get(m_BtnAttackOther).onClick = OnAttackOtherBtnClick;
        UIEventListener.Get(m_BtnExit).onClick = OnExitBtnClick;
        UIEventListener.Get(m_BtnDetail).onClick = OnOpenDetailUI;
        UIEventListener.Get(m_BtnCancelSpeedUp).onClick = OnCancelMoveBtnClick;
        UIEventListener.Get(m_BtnCloseDetail).onClick = OnCloseDetailBtnClick;
    }

    /// <summary>
    /// Detaches the action-button handlers. It is called before the handlers are reassigned and
    /// when the popup exits.
    /// </summary>
    private void CleanUpListener()
    {
        UIEventListener.Get(m_BtnConscriptAll).onClick = null;
        UIEventListener.Get(m_BtnOccupy).onClick = null;
        UIEventListener.Get(m_BtnSpeedUp).onClick = null;
        UIEventListener.Get(m_BtnBack).onClick = null;
        UIEventListener.Get(m_BtnGarrison).onClick = null;
        UIEventListener.Get(m_BtnAttackOther).onClick = null;
        UIEventListener.Get(m_BtnCancelSpeedUp).onClick = null;
    }

    /// <summary>
    /// Sets each action button's visibility from the current state, then repositions the button
    /// grid. The detail button shows for neutral tiles (country 0) and for the player's own
    /// country, and UnAttack hides it in any case. The cancel button is hidden first and shown only
    /// in Move.
    /// </summary>
    private void CheckWorldMapUnitState()
    {
        Unity3DTools.SetGameObjectActive(m_BtnDetail, m_CurrentWorldMapUnit.worldUnit.uCountry == 0 || m_CurrentWorldMapUnit.worldUnit.uCountry == WorldMapManager.self.CurrentCountry);
        Unity3DTools.SetGameObjectActive(m_BtnCancelSpeedUp, false);
        switch (m_WorldMapUnitCurrentState)
        {
            // Free tile: only occupy is offered.
            case WorldMapUnitState.None:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, false);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, true);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, false);
                break;
            case WorldMapUnitState.Move:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, false);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, true);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, false);
                // In Move, cancel is offered only for WorldBattleMove and OCCUPYBATTLE. The two
                // town transfers can only be sped up.
                Unity3DTools.SetGameObjectActive(m_BtnCancelSpeedUp, m_CurrentActivityPackage.type != MERCENARYSTATE.BATTLE2TOWN && m_CurrentActivityPackage.type != MERCENARYSTATE.TOWN2BATTLE);
                break;
            // Own occupied tile: conscript-all and call-back.
            case WorldMapUnitState.SelfOccupy:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, true);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, true);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, false);
                break;
            // Another country's occupied tile: attack only.
            case WorldMapUnitState.EnemyOccupy:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, false);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, true);
                break;
            // Own town garrison: conscript-all and garrison.
            case WorldMapUnitState.SelfGarrison:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, true);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, true);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, false);
                break;
            // A same-country tile owned by another player gets no action button.
            case WorldMapUnitState.SameCountryGarrison:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, false);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, false);
                break;
            case WorldMapUnitState.EnemyGarrison:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, false);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, true);
                break;
            case WorldMapUnitState.UnAttack:
                Unity3DTools.SetGameObjectActive(m_BtnConscriptAll, false);
                Unity3DTools.SetGameObjectActive(m_BtnOccupy, false);
                Unity3DTools.SetGameObjectActive(m_BtnSpeedUp, false);
                Unity3DTools.SetGameObjectActive(m_BtnBack, false);
                Unity3DTools.SetGameObjectActive(m_BtnGarrison, false);
                Unity3DTools.SetGameObjectActive(m_BtnAttackOther, false);
                Unity3DTools.SetGameObjectActive(m_BtnDetail, false);
                break;
            default:
                break;
        }
        m_BtnGrid.Reposition();
    }

    /// <summary>
    /// Dismisses the main control frame only when it exists and currently shows the assault-force
    /// panel. Otherwise the frame is left as it is.
    /// </summary>
    private void CleanUpMainControlAssaultForce()
    {
        if (MainControll_Frame.self == null)
            return;

        if (MainControll_Frame.self.mainControll == null)
            return;

        if (MainControll_Frame.self.currentSelect != MainControll_Frame.MAINTYPE.AssaultForce)
            return;
        
        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.None, MainControll_Frame.STATUS.DISAPPEAR);
    }

    /// <summary>
    /// Town sprites sit in a separate atlas that is loaded asynchronously, so their sprite is set
    /// in the callback. Other types use the atlas the map unit already holds and are set at once.
    /// MakePixelPerfect resizes the sprite to its native size after each change.
    /// </summary>
    private void LoadTerritoryIcon()
    {
        if (m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.Town)
        {
            DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.LANGTYPE_UI, "World_Common", "WorldCity", atlas =>
            {
                m_TerritoryIcon.atlas = atlas.GetComponent<UIAtlas>();
                m_TerritoryIcon.spriteName = m_CurrentWorldMapUnit.worldUnit.PicName;
                m_TerritoryIcon.MakePixelPerfect();
            });
        }
        else
        {
            m_TerritoryIcon.atlas = m_CurrentWorldMapUnit.worldUnitAtlas;
            m_TerritoryIcon.spriteName = m_CurrentWorldMapUnit.worldUnit.PicName;
            m_TerritoryIcon.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Chooses where the garrison comes from by owner. With no owner, the rows are built at once,
    /// falling back to the tile's monster data. The player's own tile asks getselfgarrison_, and
    /// any other owner asks getenemygarrison_. Enemy params are reset first so the panel shows no
    /// data from a previous tile while a request is pending.
    /// </summary>
    private void GetCurrentGarrisonList()
    {
        // m_UID is unsigned, so this stops only when the player id is zero.
        if (m_UID <= 0)
            return;
    
        CleanUpDetail();
        m_CurrentEnemyGarrisonParams = null;
        if(m_CurrentWorldMapUnit.worldUnit.uTargetID <= 0)
        {
             LoadGarrisonUnit();
        }
        else if (m_CurrentWorldMapUnit.worldUnit.uTargetID == m_UID)
        {
            GetSelfGarrisonInformation();
        }
        else
        {
            GetEnemyGarrisonInformation();
        }

        LoadTerritoryIcon();
    }

    /// <summary>
    /// Hides all eight buff icons. CheckDetail then turns back on only those that have a value.
    /// </summary>
    private void CleanUpDetail()
    {
        Unity3DTools.SetGameObjectActive(m_SelfBuffAttack, false);
        Unity3DTools.SetGameObjectActive(m_SelfBuffDefence, false);
        Unity3DTools.SetGameObjectActive(m_SelfBuffStigmataProtect, false);
        Unity3DTools.SetGameObjectActive(m_SelfBuffAttackContinueRate, false);
        Unity3DTools.SetGameObjectActive(m_EnemyBuffAttack, false);
        Unity3DTools.SetGameObjectActive(m_EnemyBuffDefence, false);
        Unity3DTools.SetGameObjectActive(m_EnemyBuffStigmataProtect, false);
        Unity3DTools.SetGameObjectActive(m_EnemyBuffTerritoryDefence, false);
    }

    /// <summary>
    /// Enemy icons show for non-zero enemy buffs. Self attack and defence icons show while the
    /// matching buff is unfinished, and the other self icons show for non-zero values. Both buff
    /// grids are laid out again, then the coroutine fills the labels.
    /// </summary>
    private void CheckDetail()
    {
        CleanUpDetail();
        if (m_CurrentEnemyGarrisonParams != null)
        {
            Unity3DTools.SetGameObjectActive(m_EnemyBuffAttack, m_CurrentEnemyGarrisonParams.EnemyAttackBuff != 0 ? true : false);
            Unity3DTools.SetGameObjectActive(m_EnemyBuffDefence, m_CurrentEnemyGarrisonParams.EnemyDefenceBuff != 0 ? true : false);
            Unity3DTools.SetGameObjectActive(m_EnemyBuffStigmataProtect, m_CurrentEnemyGarrisonParams.StigmataProtectCount != 0 ? true : false);
            Unity3DTools.SetGameObjectActive(m_EnemyBuffTerritoryDefence, m_CurrentEnemyGarrisonParams.TerritoryDefenceBuff != 0 ? true : false);
        }

        if (m_CurrentGameRecord != null)
        {
            Unity3DTools.SetGameObjectActive(m_SelfBuffAttack, !m_CurrentGameRecord.territoryBattleAtkUpBuffFinished);
            Unity3DTools.SetGameObjectActive(m_SelfBuffDefence, !m_CurrentGameRecord.territoryBattleDefUpBuffFinished);
            Unity3DTools.SetGameObjectActive(m_SelfBuffStigmataProtect, m_CurrentGameRecord.stigmataProtector != 0 ? true : false);
            Unity3DTools.SetGameObjectActive(m_SelfBuffAttackContinueRate, m_CurrentGameRecord.TerritoryContinueWinRate != 0 ? true : false);
        }

        m_EnemyBuffGrid.Reposition();
        m_SelfBuffGrid.Reposition();
        StartCoroutine(CheckBuffState());
    }

    /// <summary>
    /// Starts from ClientParams.pushSID and adds the selected country and the tile id.
    /// OnGetSelfGarrisonResponseSuccess handles the reply.
    /// </summary>
    private void GetSelfGarrisonInformation()
    {
        Dictionary<string, string> sendData = ClientParams.pushSID();
        GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams>();
        sendData.Add("countryparams", gameRecords.countrySelect.ToString());
        sendData.Add("worldtargetparams", m_CurrentWorldMapUnit.worldUnit.ID.ToString());
        RequestFlowManager.postRequest("getselfgarrison_.php", sendData, OnGetSelfGarrisonResponseSuccess);    
    }

    /// <summary>
    /// Same payload as the self request, sent to the enemy endpoint. Enemy params are cleared here
    /// too, so an earlier tile's values never survive until the reply arrives.
    /// </summary>
    private void GetEnemyGarrisonInformation()
    {
        m_CurrentEnemyGarrisonParams = null;
        Dictionary<string, string> sendData = ClientParams.pushSID();
        GameRecordsParams gameRecords = GData.Instance.GetParam<GameRecordsParams>();
        sendData.Add("countryparams", gameRecords.countrySelect.ToString());
        sendData.Add("worldtargetparams", m_CurrentWorldMapUnit.worldUnit.ID.ToString());
        RequestFlowManager.postRequest("getenemygarrison_.php", sendData, OnGetEnemyGarrisonResponseSuccess);
    }

    /// <summary>
    /// Parses the reply as a battle result, refreshes the cached mercenaries and activities, then
    /// rebuilds the garrison rows from its datamerc list.
    /// </summary>
    private void OnGetSelfGarrisonResponseSuccess(BaseParams receivedParams)
    {
        BattleResultParams battleResultParams = new BattleResultParams(receivedParams.ToString());

        if (battleResultParams.allMercenaries != null)
        {
            MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
            mercenariesParams.replace(battleResultParams.allMercenaries);
        }

        if (battleResultParams.allActivities != null)
        {
            MercenariesActivitiesParams mercenariesActivitiesParams = GData.Instance.GetParam<MercenariesActivitiesParams>();
            // Each received activity replaces the cached one with the same uMid: the old entry is
            // removed, then the new one is added.
            foreach (MercenaryActivityParams mercenaryActivityParams in battleResultParams.allActivities.GetAll())
            {
                MercenaryActivityParams finded = mercenariesActivitiesParams.getMercenaryActivitysWithID(mercenaryActivityParams.uMid);
                mercenariesActivitiesParams.Remove(finded);
                mercenariesActivitiesParams.Add(mercenaryActivityParams);
            }

            // The merged activities are stored back, and the activity views reset, only when
            // ActivitiesManager exists.
            if (ActivitiesManager.self != null)
            {
                GData.Instance.SetParam<MercenariesActivitiesParams>(mercenariesActivitiesParams);
                ActivitiesManager.self.CleanUpAndResetActivities();
                ActivitiesManager.self.setNeedLateUpdate();
                ActivitiesManager.clearAndDestroyCurrentWnd();
            }
        }

        // The reply's datamerc entries replace the whole garrison list.
        m_CurrentGarrisonList.Clear();
        Newtonsoft.Json.Linq.JToken receivedValue = null;
        receivedParams.jsonObject.TryGetValue("datamerc", out receivedValue);
        MercenariesParams datamerc = new MercenariesParams(receivedValue);
        foreach (MercenaryUnit mercenaryUnit in datamerc.GetAll())
        {
            m_CurrentGarrisonList.Add(mercenaryUnit);
        }
        LoadGarrisonUnit();
    }

    /// <summary>
    /// Stores the rental-enemy params globally and keeps the enemy garrison params for the buff and
    /// stigmata display. The rows are then rebuilt from datamerc.
    /// </summary>
    private void OnGetEnemyGarrisonResponseSuccess(BaseParams receivedParams)
    {
        m_CurrentGarrisonList.Clear();
        Newtonsoft.Json.Linq.JToken receivedValue = null;

        RentEnemyMercenarisParams rentEnemyMercenarisParams = new RentEnemyMercenarisParams(receivedParams.jsonObject);
        GData.Instance.SetParam<RentEnemyMercenarisParams>(rentEnemyMercenarisParams);

        receivedParams.jsonObject.TryGetValue("datamerc", out receivedValue);
        MercenariesParams datamerc = new MercenariesParams(receivedValue);
        m_CurrentEnemyGarrisonParams = new EnemyGarrisonParams(receivedParams.jsonObject);
        foreach (MercenaryUnit mercenaryUnit in datamerc.GetAll())
        {
            m_CurrentGarrisonList.Add(mercenaryUnit);
        }
        LoadGarrisonUnit();
    }

    /// <summary>
    /// Starts loading the GarrisonUnit prefab; the rows themselves are built in
    /// OnLoadGarrisonUnitFinish. CheckDetail runs at once without waiting for the prefab, so the
    /// buff icons update before the rows appear.
    /// </summary>
    private void LoadGarrisonUnit()
    {
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.LayerWnd, "WorldMap",
            typeof(GarrisonUnit).Name, OnLoadGarrisonUnitFinish);
        CheckDetail();
    }

    /// <summary>
    /// Uses the loaded prefab as a template. It is hidden, cloned once per entry under the garrison
    /// grid, and destroyed at the end, so only the clones remain. A clone without a GarrisonUnit
    /// component is destroyed and skipped.
    /// </summary>
    private void OnLoadGarrisonUnitFinish(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        // The detail panel becomes visible here, once the prefab has arrived.
        Unity3DTools.SetGameObjectActive(m_WorldMapUnitDetail, true);
        foreach (MercenaryUnit mercenaryUnit in m_CurrentGarrisonList)
        {
            GameObject mercUnit = Instantiate(receivedActive) as GameObject;
            mercUnit.transform.parent = m_GarrisonGrid.transform;
            mercUnit.transform.localPosition = Vector3.zero;
            mercUnit.name = string.Format("{0}_{1}", mercenaryUnit.mercenaryData.pName, mercenaryUnit.uId.ToString());
            GarrisonUnit garrisonUnit = mercUnit.GetComponent<GarrisonUnit>();
            if (garrisonUnit == null)
            {
                Unity3DTools.DestroyGameObject(mercUnit);
                continue;
            }
            garrisonUnit.CurrentMercUnit = mercenaryUnit;
            m_CurrentGarrisonUnitList.Add(garrisonUnit);
        }

        // With no mercenary rows, the tile's own enemy data fills the grid instead, which is the
        // path an unowned tile takes.
        if (m_CurrentGarrisonUnitList.Count <= 0)
        {
            int i = 1;
            foreach (EnemyMercenaryUnit enemyMercenaryUnit in m_CurrentWorldMapUnit.worldData.enemyMercenaryDatas)
            {
                GameObject mercUnit = Instantiate(receivedActive) as GameObject;
                mercUnit.transform.parent = m_GarrisonGrid.transform;
                mercUnit.transform.localPosition = Vector3.zero;
                mercUnit.name = string.Format("{0}_{1}", enemyMercenaryUnit.Enemy.pName, i.ToString());
                GarrisonUnit garrisonUnit = mercUnit.GetComponent<GarrisonUnit>();
                if (garrisonUnit == null)
                {
                    Unity3DTools.DestroyGameObject(mercUnit);
                    continue;
                }
                garrisonUnit.CurrentMonster = enemyMercenaryUnit;
                m_CurrentGarrisonUnitList.Add(garrisonUnit);
            }
        }

        // Only the player's own mercenaries on a tile the player owns get the single-conscript
        // handler. Monster rows and other players' mercenaries get none.
        foreach (GarrisonUnit garrisonUnit in m_CurrentGarrisonUnitList)
        {
            Unity3DTools.SetGameObjectActive(garrisonUnit, true);
            garrisonUnit.CurrentWorldMapUnitUI = this;
            garrisonUnit.UpdateDataWithGarrison();
            if (garrisonUnit.CurrentMercUnit != null && m_CurrentWorldMapUnit.worldUnit.uTargetID == m_UID)
            {
                garrisonUnit.CurrentClickFunction = OnConscriptOneBtnClick;
            }
            else
            {
                garrisonUnit.CurrentClickFunction = null;
            }
        }
        // All three grids are laid out again now that the rows exist.
        m_GarrisonGrid.Reposition();
        m_EnemyBuffGrid.Reposition();
        m_SelfBuffGrid.Reposition();
        Unity3DTools.DestroyGameObject(receivedActive);
    }

    /// <summary>
    /// Destroys the row objects and empties both lists. It runs before every rebuild so rows never
    /// pile up in the grid.
    /// </summary>
    private void CleanUpCurrentGarrisonUnitList()
    {
        foreach (GarrisonUnit mercenaryUnit in m_CurrentGarrisonUnitList)
        {
            Unity3DTools.DestroyGameObject(mercenaryUnit);
        }

        m_CurrentGarrisonUnitList.Clear();
        m_CurrentGarrisonList.Clear();
    }

    /// <summary>
    /// Shows the territory conscription price from ConvenienceParams in a confirmation, first
    /// closing the detail panel if it is open. Both branches post the same
    /// occupymercconscriptterritory_ request for every mercenary on the tile. They differ only in
    /// the ChooseMessage overload used.
    /// </summary>
    private void OnConscriptAllBtnClick(GameObject receivedActive)
    {
        ConvenienceParams convenienceParams = GData.Instance.GetParam<ConvenienceParams>();
        int price = ConvenienceParams.GetPrice(ConvenienceType.CONSCRIPT_TERRITORY, convenienceParams.currentConvenienceParams);
        string warningInformation = string.Format(_STRINGDATA_.GetString(5153), price.ToString());
        if (m_WorldMapUnitDetail.gameObject.activeSelf)
            OpenCloseDetailUI();

        if (m_WorldMapUnitCurrentState == WorldMapUnitState.SelfGarrison)
        {
            Message.ChooseMessage(this, warningInformation,
            delegate
            {
                Dictionary<string, string> sendData = ClientParams.pushSID();
                sendData.Add("conscriptall", "all");
                sendData.Add("targetparams", m_CurrentWorldMapUnit.worldUnit.ID.ToString());
                RequestFlowManager.postRequest("occupymercconscriptterritory_.php", sendData, OnTryConscriptAllSuccess);
            });
        }
        else
        {
            Message.ChooseMessage(this, warningInformation, OnOverrideConscriptAll, null, false);
        }
    }

    /// <summary>
    /// Confirmation callback for the non-garrison branch. It sends the same payload as the inline
    /// delegate.
    /// </summary>
    private void OnOverrideConscriptAll()
    {
        Dictionary<string, string> sendData = ClientParams.pushSID();
        sendData.Add("conscriptall", "all");
        sendData.Add("targetparams", m_CurrentWorldMapUnit.worldUnit.ID.ToString());
        RequestFlowManager.postRequest("occupymercconscriptterritory_.php", sendData, OnTryConscriptAllSuccess);
    }

    /// <summary>
    /// Handles a click on one of the player's own garrison rows, and only works while an activity
    /// package is set. Rented mercenaries are refused. The activity's param1 for that mercenary
    /// decides the rest: zero, with troops below the maximum, opens the conscription popup; a
    /// non-zero value shows one message; a full mercenary with zero shows another. Example: 80 of
    /// 100 troops with param1 0 opens the popup.
    /// </summary>
    private void OnConscriptOneBtnClick(GameObject receivedActive)
    {
        RequestFlowManager currentManager = RequestFlowManager.currentPatchManage;
        GarrisonUnit currentConscriptMercenary = receivedActive.GetComponent<GarrisonUnit>();
        if (currentConscriptMercenary == null || m_CurrentActivityPackage == null)
            return;

        // CurrentMercUnit is read directly, because rows get this handler only when they carry a
        // mercenary.
        if (currentConscriptMercenary.CurrentMercUnit.mercenaryData.bIsRent)
        {
            Message.StatusMessage(this, _STRINGDATA_.GetString(5189));
            return;
        }

        if (currentConscriptMercenary != null)
        {
            uint locationPowerState = m_CurrentActivityPackage.GetParam1ByMercenaryUID(currentConscriptMercenary.CurrentMercUnit.uId);
            if (currentConscriptMercenary.CurrentMercUnit.uMaxMilitaryCount > currentConscriptMercenary.CurrentMercUnit.uMilitaryCount &&
                locationPowerState <= 0)
            {
                // The click comes from inside the open detail panel, so this toggle closes it
                // before the popup loads.
                OpenCloseDetailUI();
                // The popup is set up for conscription only: rank-up is hidden and disabled, and
                // the clicked mercenary is handed over.
                DownLoadManage.LoadUI(currentManager, true, GLoader.TargetLayer.LayerPopup, "MercenaryPrefab", typeof(ConscriptionDetail).Name, receivedOpen =>
                {
                    ConscriptionDetail currentConscriptionDetail = receivedOpen.GetComponent<ConscriptionDetail>();
                    Unity3DTools.SetGameObjectActive(currentConscriptionDetail.rankUpBtn, false);
                    currentConscriptionDetail.rankUpBtn.onClick = null;
                    currentConscriptionDetail.bAllowedRandkUp = false;
                    currentConscriptionDetail.operateMercenary = currentConscriptMercenary.CurrentMercUnit;
                });
            }
            else if (locationPowerState > 0)
            {
                Message.StatusMessage(this, _STRINGDATA_.GetString(5149));
            }
            else
            {
                Message.StatusMessage(this, _STRINGDATA_.GetString(5152));
            }
        }
    }

    /// <summary>
    /// Opens battle readiness for an occupy war. The flag blocks repeated clicks until the window
    /// has loaded.
    /// </summary>
    private void OnOccupyBtnClick(GameObject receivedActive)
    {
        if (m_OnLoadSelectMercList)
            return;
        m_OnLoadSelectMercList = true;
        OnLoadBattleReadnies(BattleReadiness.WARTYPE.OccupyMapWar);
    }

    /// <summary>
    /// Checks run before the prompt: too little time left, too few points, or an already finished
    /// activity ends without a request. The confirmation then posts through SpeedUpRequestPost.
    /// </summary>
    private void OnSpeedUpBtnClick(GameObject receivedActive)
    {
        string speedUpMessage = string.Empty;
        if (m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE)
        {
            // Occupy battles ending within 5 seconds (m_SpeedUpLimitTime) cannot be sped up.
            // Example: 30,000,000 ticks left is 3 seconds, which is refused.
            if (m_CurrentActivityPackage.finishTime.Ticks - ClientParams.NOWSERVERUTCTIME.Ticks < m_SpeedUpLimitTime)
            {
                Message.destroyCurrent();
                Message.StatusMessage(ActivitiesManager.self, _STRINGDATA_.GetString(8540));
                return;
            }
        }

        // For the two battle types, the player's POINTS must cover the matching speed-up price;
        // otherwise a message is shown and nothing is posted.
        if (m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ||
            m_CurrentActivityPackage.type == MERCENARYSTATE.WorldBattleMove)
        {
            AccountParams accountParams = GData.Instance.GetParam<AccountParams>();
            ConvenienceParams convenienceParams = GData.Instance.GetParam<ConvenienceParams>();
            ConvenienceType convenType = m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ?
                ConvenienceType.OCCUP_TERRITORY_SPEED_UP : ConvenienceType.WORLD_BATTLE_SPEED_UP;
            if (accountParams.POINTS < ConvenienceParams.GetPrice(convenType, convenienceParams.currentConvenienceParams))
            {
                Message.StatusMessage(this, _STRINGDATA_.GetString(4327));
                return;
            }
        }

        Message.destroyCurrent();
        if (m_CurrentActivityPackage.finished)
        {
            return;
        }

        // Only occupy battles and returns to town get a prompt with the price. For the other types
        // the prompt text stays empty.
        if (m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ||
            m_CurrentActivityPackage.type == MERCENARYSTATE.BATTLE2TOWN)
        {
            ConvenienceParams convenienceParams = GData.Instance.GetParam<ConvenienceParams>();
            if (convenienceParams != null &&
                 m_CurrentWorldMapUnit != null &&
                 m_CurrentWorldMapUnit.worldUnit != null)
            {
                int price = m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ?
                    ConvenienceParams.GetPrice(ConvenienceType.OCCUP_BATTLE_SPEED_UP, convenienceParams.currentConvenienceParams) :
                    ConvenienceParams.GetPrice(ConvenienceType.BACK_TOWN_SPEED_UP, convenienceParams.currentConvenienceParams);
                speedUpMessage = m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ?
                    string.Format(_STRINGDATA_.GetString(8538), price) : string.Format(_STRINGDATA_.GetString(8537), price);
            }
        }
        Message.ChooseMessage(this, speedUpMessage, SpeedUpRequestPost, false);
    }

    /// <summary>
    /// Checks finished again, because time passes between the prompt and the confirmation. Battle
    /// types post occupybattlespeedup_ or worldbattlespeedup_, and town transfers post
    /// backtownspeedup_. Each call also passes WorldMapCheckBackToTown as a second callback.
    /// </summary>
    private void SpeedUpRequestPost()
    {
        
        if (m_CurrentActivityPackage.type == MERCENARYSTATE.OCCUPYBATTLE ||
            m_CurrentActivityPackage.type == MERCENARYSTATE.WorldBattleMove)
        {
            if (!m_CurrentActivityPackage.finished)
            {
                Dictionary<string, string> sendData = ClientParams.pushSID();
                m_CurrentActivityPackage.battleRequestParams(ref sendData);
                string apiName = m_CurrentActivityPackage.type == 
                    MERCENARYSTATE.OCCUPYBATTLE ? 
                    "occupybattlespeedup_.php" : "worldbattlespeedup_.php";
                RequestFlowManager.postRequest(apiName, sendData, OnTrySpeedUpSuccess, WorldMapCheckBackToTown);
            }
        }
        else if (m_CurrentActivityPackage.type == MERCENARYSTATE.BATTLE2TOWN ||
                    m_CurrentActivityPackage.type == MERCENARYSTATE.TOWN2BATTLE)
        {
            if (!m_CurrentActivityPackage.finished)
            {
                Dictionary<string, string> sendData = ClientParams.pushSID();
                m_CurrentActivityPackage.battleRequestParams(ref sendData);
                RequestFlowManager.postRequest("backtownspeedup_.php", sendData, OnTryBackToTownSpeedUpSuccess, WorldMapCheckBackToTown);
            }
        }
    }

    /// <summary>
    /// Asks for confirmation before a move is cancelled. A finished activity is ignored without a
    /// prompt.
    /// </summary>
    private void OnCancelMoveBtnClick(GameObject receivedActive)
    {
        Message.destroyCurrent();
        if (m_CurrentActivityPackage.finished)
        {
            return;
        }

        string cancelMessage = _STRINGDATA_.GetString(8532);
        Message.ChooseMessage(this, cancelMessage, CancelMoveRequest, false);
    }

    /// <summary>
    /// Checks finished again at confirm time. It then posts occupybattlecancel_ for occupy battles
    /// and worldbattlecancel_ for any other type. The reply is handled by the back-to-town speed-up
    /// handler.
    /// </summary>
    private void CancelMoveRequest()
    {
        if (m_CurrentActivityPackage.finished)
        {
            return;
        }

        Dictionary<string, string> sendData = ClientParams.pushSID();
        m_CurrentActivityPackage.battleRequestParams(ref sendData);
        string apiName = m_CurrentActivityPackage.type ==
                MERCENARYSTATE.OCCUPYBATTLE ?
                "occupybattlecancel_.php" : "worldbattlecancel_.php";
        RequestFlowManager.postRequest(apiName, sendData, OnTryBackToTownSpeedUpSuccess, WorldMapCheckBackToTown);
    }

    /// <summary>
    /// Uses the activity's status text as the confirmation for calling the troops back. StartUpdate
    /// also calls this with null when WorldMapManager has asked for a call-back.
    /// </summary>
    private void OnBackBtnClick(GameObject receivedActive)
    {
        Message.destroyCurrent();
        Message.ChooseMessage(this, m_CurrentActivityPackage.activityStatusContents(false), CallMercenariesBackRequest, false);
    }

    /// <summary>
    /// Closes the other user-info details, then posts occupychk_ with the activity's battle params.
    /// OnTryCallBalckMercenariesSuccess applies the result.
    /// </summary>
    private void CallMercenariesBackRequest()
    {
        if (WorldMapManager.self.UserInfoUI != null)
        {
            WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
            WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
        }
        Dictionary<string, string> sendData = ClientParams.pushSID();
        m_CurrentActivityPackage.battleRequestParams(ref sendData);
        RequestFlowManager.postRequest("occupychk_.php", sendData, OnTryCallBalckMercenariesSuccess, WorldMapCheckBackToTown);
    }

    /// <summary>
    /// Opens battle readiness in garrison mode. It is also ignored while no tile is selected.
    /// </summary>
    private void OnGarrisonBtnClick(GameObject receivedActive)
    {
        if (m_OnLoadSelectMercList || m_CurrentWorldMapUnit == null)
            return;
        m_OnLoadSelectMercList = true;
        OnLoadBattleReadnies(BattleReadiness.WARTYPE.ArmyGarrison);    
    }
    
    /// <summary>
    /// Attacking another player's tile uses the same war type as occupying a free tile.
    /// </summary>
    private void OnAttackOtherBtnClick(GameObject receivedActive)
    {
        if (m_OnLoadSelectMercList)
            return;
        m_OnLoadSelectMercList = true;
        OnLoadBattleReadnies(BattleReadiness.WARTYPE.OccupyMapWar);
    }

    /// <summary>
    /// Closes the popup. It detaches the handlers, unchecks the tile's checkbox, resets the
    /// user-info panel, plays the button sound and destroys this GameObject. LateUpdate calls it
    /// with null as well as the exit button.
    /// </summary>
    public void OnExitBtnClick(GameObject receivedActive)
    {
        CleanUpListener();
        m_CurrentGarrisonList.Clear();
        UICheckbox currentCheckBox = m_CurrentWorldMapUnit.gameObject.GetComponent<UICheckbox>();
        currentCheckBox.isChecked = false;
        WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
        WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
        SoundManage.LoadSE(DownLoadManage.SoundEffect.SE_Button1Clip, WorldMapManager.self.UserInfoUI.gameObject, null);
        Unity3DTools.DestroyGameObject(gameObject);
    }

    /// <summary>
    /// Hides only the detail panel and stops the buff coroutine; the popup itself stays open.
    /// </summary>
    private void OnCloseDetailBtnClick(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(m_WorldMapUnitDetail, false);
        StopAllCoroutines();
        WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
    }

    /// <summary>
    /// Hides this popup and the user-info panel, dismisses the assault-force control, then loads
    /// BattleReadiness under the tile. The load callback clears the reentry flag and sets the war
    /// type and target.
    /// </summary>
    private void OnLoadBattleReadnies(BattleReadiness.WARTYPE selectType)
    {
        HideWorldMapUnitUI();
        CleanUpMainControlAssaultForce();
        DownLoadManage.LoadUI(m_CurrentWorldMapUnit, GLoader.TargetLayer.LayerWnd, "BattleGUI",
            typeof(BattleReadiness).Name, received =>
            {
                m_OnLoadSelectMercList = false;
                BattleReadiness battleReadiness = received.GetComponent<BattleReadiness>();
                battleReadiness.WarType = selectType;
                battleReadiness.currentSelect = m_CurrentWorldMapUnit;
                // Run by BattleReadiness when it finishes. It hides the main control and shows the
                // user-info panel and this popup again.
                battleReadiness.finishCallBack = () =>
                {
                    MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.None, MainControll_Frame.STATUS.DISAPPEAR);
                    Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, true);
                    WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
                    WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
                    Unity3DTools.SetGameObjectActive(this, true);
                };
     
            });
    }

    private void OnOpenDetailUI(GameObject receivedActive)
    {
        OpenCloseDetailUI();
    }

    /// <summary>
    /// Toggles the detail panel. Closing stops the buff coroutine. Opening marks the detail as the
    /// open user-info view and rebuilds the garrison from scratch, so each open fetches fresh data.
    /// </summary>
    private void OpenCloseDetailUI()
    {
        if (m_WorldMapUnitDetail.gameObject.activeSelf)
        {
            Unity3DTools.SetGameObjectActive(m_WorldMapUnitDetail, false);
            StopAllCoroutines();
            WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.none);
        }
        else
        {
            WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
            WorldMapManager.self.UserInfoUI.CheckOpenOtherDetailByState(UserTownPos.UIOpenState.worldmapunitdetail);
            CleanUpCurrentGarrisonUnitList();
            GetCurrentGarrisonList();
        }
    }

    /// <summary>
    /// Applies the conscription reply to the account, game records and default town. Activities and
    /// mercenaries are replaced only when the reply carries them. With a conscriptCost, the cost
    /// message is shown with WorldMapCheckBackToTown as its callback; otherwise the check runs at
    /// once.
    /// </summary>
    private void OnTryConscriptAllSuccess(BaseParams receivedParams)
    {
        Message.destroyCurrent();
        BaseAccountPointResponseParams accountResponseData = new BaseAccountPointResponseParams(receivedParams.jsonObject);
        MercenaryConscriptionResponse consriptResponseData = new MercenaryConscriptionResponse(receivedParams.jsonObject);
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        accountResponseData.updateAboutUserParams(userParams);
        GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        gameRecordsParams.replace(consriptResponseData.effectGameRecords);
        TownParams townParams = GData.Instance.GetParam<TownParams>();
        TownUnit defTown = townParams.GetDefaultTown();
        consriptResponseData.updateAboutTownParams(defTown);
        Newtonsoft.Json.Linq.JToken conscriptCost = null;
        Newtonsoft.Json.Linq.JToken datamercActivities = null;
        Newtonsoft.Json.Linq.JToken datamerc = null;
        if (receivedParams.jsonObject.TryGetValue("datamercactivities", out datamercActivities))
        {
            MercenariesActivitiesParams mercActivities = new MercenariesActivitiesParams(datamercActivities);
            GData.Instance.SetParam<MercenariesActivitiesParams>(mercActivities);
            if (ActivitiesManager.self != null)
            {
                ActivitiesManager.self.CleanUpAndResetActivities();
            }
        }
        
        if (receivedParams.jsonObject.TryGetValue("datamerc", out datamerc))
        {
            MercenariesParams mercParams = new MercenariesParams(datamerc);
            GData.Instance.SetParam<MercenariesParams>(mercParams);
        }

        if (receivedParams.jsonObject.TryGetValue("conscriptCost", out conscriptCost))
        {
            string consriptMessage = string.Format(_STRINGDATA_.GetString(5155), conscriptCost.ToString());
            Message.StatusMessage(ActivitiesManager.self, consriptMessage, WorldMapCheckBackToTown);
        }
        else
        {
            WorldMapCheckBackToTown();
        }
    }

    /// <summary>
    /// Applies a battle speed-up reply to the user and the game records, then swaps the old
    /// activity for the one in the reply.
    /// </summary>
    private void OnTrySpeedUpSuccess(BaseParams receivedParams)
    {
        WorldBattleChangeResponseParams worldBattleChangeResponseParams = new WorldBattleChangeResponseParams(receivedParams.jsonObject);
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        worldBattleChangeResponseParams.updateAboutUserParams(userParams);
        GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        gameRecordsParams.replace(worldBattleChangeResponseParams.effectGameRecords);
        Message.destroyCurrent();
        // The tile id is read from the old activity before it is removed, so the map unit can be
        // flagged for a late update afterwards.
        uint unitID = Convert.ToUInt32(m_CurrentActivityPackage.targetID);
        ActivitiesManager.removeActivityPackage(m_CurrentActivityPackage);
        ActivitiesManager.pushActivityPackageWith(worldBattleChangeResponseParams.activitiesParams);
        ActivitiesManager.clear();
        if (WorldMapManager.self != null)
        {
            WorldMapUnit worldMapUnit = null;
            if (WorldMapManager.self.WorldMapUnitList.TryGetValue(unitID, out worldMapUnit))
            {
                worldMapUnit.setNeedToLateUpdate();
            }
        }

        // A message is shown when the reply says no battle started.
        if (!worldBattleChangeResponseParams.startBattle)
        {
            Message.StatusMessage(ActivitiesManager.self, _STRINGDATA_.GetString(5121));
        }
        // Rebuilds the popup from the updated activities, which usually moves it out of Move.
        SetUpState();
        WorldMapCheckBackToTown();
    }

    /// <summary>
    /// Handles back-to-town speed-ups and cancellations. It updates account points, removes the
    /// activity without adding a replacement, flags the map unit and rebuilds the popup.
    /// </summary>
    private void OnTryBackToTownSpeedUpSuccess(BaseParams receivedParams)
    {
        BaseAccountPointResponseParams accountResponseData = new BaseAccountPointResponseParams(receivedParams.jsonObject);
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        accountResponseData.updateAboutUserParams(userParams);
        Message.destroyCurrent();
        uint unitID = Convert.ToUInt32(m_CurrentActivityPackage.targetID);
        ActivitiesManager.removeActivityPackage(m_CurrentActivityPackage);
        ActivitiesManager.clear();
        if (WorldMapManager.self != null)
        {
            WorldMapUnit worldMapUnit = null;
            if (WorldMapManager.self.WorldMapUnitList.TryGetValue(unitID, out worldMapUnit))
            {
                worldMapUnit.setNeedToLateUpdate();
            }
        }
        SetUpState();
        WorldMapCheckBackToTown();
    }

    /// <summary>
    /// Works like the speed-up handler, but without account changes or a new activity. It also asks
    /// ActivitiesManager for the latest world data before rebuilding.
    /// </summary>
    private void OnTryCancelMoveSuccess(BaseParams receivedParams)
    {
        WorldBattleChangeResponseParams worldBattleChangeResponseParams = new WorldBattleChangeResponseParams(receivedParams.jsonObject);
        GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        gameRecordsParams.replace(worldBattleChangeResponseParams.effectGameRecords);
        Message.destroyCurrent();
        uint unitID = Convert.ToUInt32(m_CurrentActivityPackage.targetID);
        ActivitiesManager.removeActivityPackage(m_CurrentActivityPackage);
        ActivitiesManager.clear();
        if (WorldMapManager.self != null)
        {
            WorldMapUnit worldMapUnit = null;
            if (WorldMapManager.self.WorldMapUnitList.TryGetValue(unitID, out worldMapUnit))
            {
                worldMapUnit.setNeedToLateUpdate();
            }
        }

        if (ActivitiesManager.self != null)
        {
            ActivitiesManager.self.RequestLatestWorldData();
        }
        SetUpState();
        WorldMapCheckBackToTown();
    }

    /// <summary>
    /// Applies the call-back result to the default town, the user, the mercenaries, the game
    /// records and the processed world unit. The old activity is replaced by the reply's
    /// activities. The user-info panel is shown again with a refreshed area count, then the popup
    /// is rebuilt.
    /// </summary>
    private void OnTryCallBalckMercenariesSuccess(BaseParams receivedParams)
    {
        OccupyResultParams occupyResult = new OccupyResultParams(receivedParams.jsonObject);
        TownParams townParams  = GData.Instance.GetParam<TownParams>();
        TownUnit defTown = townParams.GetDefaultTown();
        occupyResult.updateAboutTownParams(defTown);
        UserParams userParams = GData.Instance.GetParam<UserParams>();
        occupyResult.updateAboutUserParams(userParams);
        if (occupyResult.effectMercs != null)
        {
            MercenariesParams mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
            mercenariesParams.replace(occupyResult.effectMercs);
        }
        GameRecordsParams gameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
        gameRecordsParams.replace(occupyResult.effectGameRecords);
        WorldParams worldParams = GData.Instance.GetParam<WorldParams>();
        if (worldParams != null)
        {
            worldParams.replaceOne(occupyResult.processWorldUnit);
        }
        ActivitiesManager.removeActivityPackage(m_CurrentActivityPackage);
        ActivitiesManager.pushActivityPackageWith(occupyResult.allActivities);
        ActivitiesManager.clearAndDestroyCurrentWnd();
        if (WorldMapManager.self != null && worldParams != null)
        {
            WorldMapUnit worldMapUnit = null;
            // The matching map unit takes the new world unit and has its mercenary list cleared
            // before the late update. The lookup runs only when WorldParams exists.
            if (WorldMapManager.self.WorldMapUnitList.TryGetValue(occupyResult.processWorldUnit.ID, out worldMapUnit))
            {
                worldMapUnit.worldUnit = occupyResult.processWorldUnit;
                worldMapUnit.m_CurrentMercenaryList.Clear();
                worldMapUnit.setNeedToLateUpdate();
            }
        }

        if (WorldMapManager.self != null &&
            WorldMapManager.self.UserInfoUI != null)
        {
            Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, true);
            WorldMapManager.self.UserInfoUI.UpdateAreaCount();
        }
        SetUpState();
        WorldMapCheckBackToTown();
    }

    /// <summary>
    /// Clears any message. When the world map is no longer allowed, it shows a warning whose
    /// callback loads the town. It ends the conscript, speed-up, cancel and call-back flows.
    /// </summary>
    private void WorldMapCheckBackToTown()
    {
        Message.destroyCurrent();
        if (!RequestFlowManager.bAllowedOpenWorldMap && WorldMapManager.self != null)
        {
            string warningMessage = _STRINGDATA_.GetString(5138);
            Message.StatusMessage(WorldMapManager.self, warningMessage , LoadTown);
        }
    }

    /// <summary>
    /// Starts loading MainTown and hides the main control frame, unless MainTown is already the
    /// current scene.
    /// </summary>
    private void LoadTown()
    {
        if (GLoader.g_CurrentSceneLevel != ObleFen.GameManager.LevelFlows.MainTown)
        {
            GLoader.startBeforeLoadLevel("MainTown");
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
        }
    }
        

    /// <summary>
    /// Fills the buff labels once. Then, on the player's own tile only, it polls every 0.5 seconds
    /// until both self buffs have finished. In the last minute of a buff its label shows the
    /// seconds left; a finished buff hides its icon and lays out the grid again. OpenCloseDetailUI
    /// and OnCloseDetailBtnClick stop it with StopAllCoroutines.
    /// </summary>
    private IEnumerator CheckBuffState()
    {
        if (m_CurrentGameRecord == null)
            yield break;

        string pAtkBuffString = _STRINGDATA_.GetString(5190);
        string pDefBuffString = _STRINGDATA_.GetString(5190);
        if (m_CurrentGameRecord != null)
        {
            // Self labels: the stigmata protect count gets text and a tooltip, the win-rate label
            // is formatted, and the labels of unfinished attack and defence buffs start blank.
            if (m_CurrentGameRecord.stigmataProtector > 0)
            {
                m_BuffStigmataProtect.text = m_CurrentGameRecord.stigmataProtector.ToString();
                CommonTooltip.Create(m_SelfBuffStigmataProtect, string.Format(_STRINGDATA_.GetString(5162), m_CurrentGameRecord.stigmataProtector.ToString()));
            }
            
            if (m_CurrentGameRecord.TerritoryContinueWinRate > 0)
            {
                m_LabelAttackContiueRate.text = string.Format(_STRINGDATA_.GetString(5197), m_CurrentGameRecord.TerritoryContinueWinRate.ToString());
            }

            if (!m_CurrentGameRecord.territoryBattleAtkUpBuffFinished)
            {
                m_BuffAttackDetail.text = string.Empty;
            }

            if (!m_CurrentGameRecord.territoryBattleDefUpBuffFinished)
            {
                m_BuffDefenceDetail.text = string.Empty;
            }
        }

        // Enemy labels: the attack and defence details are cleared, and the stigmata protect count
        // gets text and a tooltip. The stigmata and territory defence labels always take the enemy
        // values.
        if (m_CurrentEnemyGarrisonParams != null)
        {
            if (m_CurrentEnemyGarrisonParams.EnemyAttackBuff > 0)
            {
                m_BuffEnemyAttackDetail.text = string.Empty;
            }

            if (m_CurrentEnemyGarrisonParams.EnemyDefenceBuff > 0)
            {
                m_BuffEnemyDefenceDetail.text = string.Empty;
            }

            if (m_CurrentEnemyGarrisonParams.StigmataProtectCount > 0)
            {
                m_BuffEnemyStigmataProtectDetail.text = m_CurrentEnemyGarrisonParams.StigmataProtectCount.ToString();
                CommonTooltip.Create(m_EnemyBuffStigmataProtect, string.Format(_STRINGDATA_.GetString(5162), m_CurrentEnemyGarrisonParams.StigmataProtectCount.ToString()));
            }
            m_StigmataCount.text = m_CurrentEnemyGarrisonParams.StigmataCount.ToString();
            m_LableTerritoryDefence.text = string.Format(_STRINGDATA_.GetString(5198), m_CurrentEnemyGarrisonParams.TerritoryDefenceBuff.ToString());
        }

        // Countdowns apply only to the player's own territory; on any other tile the coroutine
        // ends here.
        if(m_CurrentWorldMapUnit.worldUnit.uTargetID != UID)
        {
            yield break;
        }
        while (!m_CurrentGameRecord.territoryBattleAtkUpBuffFinished || 
            !m_CurrentGameRecord.territoryBattleDefUpBuffFinished)
        {
            if (!m_CurrentGameRecord.territoryBattleAtkUpBuffFinished)
            {
                // Example: an end time 42.7 seconds away gives TotalSeconds 42.7, inside the 0 to
                // 60 window, so Seconds 42 goes into the label. At 90 seconds the label is blank.
                TimeSpan testData = m_CurrentGameRecord.territoryBattleAtkUpBuffEndTime - ClientParams.NOWSERVERUTCTIME;
                if (testData.TotalSeconds < 60 && testData.TotalSeconds > 0)
                {
                    m_BuffAttackDetail.text = string.Format(pAtkBuffString, testData.Seconds.ToString());
                }
                else if (testData.TotalSeconds > 0)
                {
                    m_BuffAttackDetail.text = string.Empty;                    
                }
            }
            else
            {
                Unity3DTools.SetGameObjectActive(m_SelfBuffAttack, false);
                m_SelfBuffGrid.Reposition();
            }

            if (!m_CurrentGameRecord.territoryBattleDefUpBuffFinished)
            {
                TimeSpan testData = m_CurrentGameRecord.territoryBattleDefUpBuffEndTime - ClientParams.NOWSERVERUTCTIME;
                if (testData.TotalSeconds < 60 && testData.TotalSeconds > 0)
                {
                    m_BuffDefenceDetail.text = string.Format(pDefBuffString, testData.Seconds.ToString());
                }
                else
                {
                    m_BuffDefenceDetail.text = string.Empty;
                }
            }
            else
            {
                Unity3DTools.SetGameObjectActive(m_SelfBuffDefence, false);
                m_SelfBuffGrid.Reposition();
            }
            // Half-second polling keeps the whole-second countdown current without running every
            // frame.
            yield return new WaitForSeconds(0.5f); 
        }
    }

    /// <summary>
    /// Hides the user-info panel and this popup while another window is in front, and resets
    /// WaitForOpenUI to none. The BattleReadiness finishCallBack shows both again.
    /// </summary>
    public void HideWorldMapUnitUI()
    {
        WorldMapManager.self.UserInfoUI.CheckCloseOtherDetail();
        WorldMapManager.self.UserInfoUI.WaitForOpenUI = UserTownPos.UIOpenState.none;
        Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, false);
        Unity3DTools.SetGameObjectActive(this, false);
    }

    /// <summary>
    /// Classification chosen by SetUpState. Each value maps to a fixed set of visible buttons in
    /// CheckWorldMapUnitState.
    /// </summary>
    public enum WorldMapUnitState
    {
        None = 0,
        Move = 1,
        SelfOccupy = 2,
        EnemyOccupy = 3,
        SelfGarrison = 4,
        EnemyGarrison = 5,
        SameCountryGarrison = 6,
        UnAttack = 7,
    }
}
