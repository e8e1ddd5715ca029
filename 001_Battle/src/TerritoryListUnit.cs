/*
 * Shows one world map territory as a row in a list, with its title, map type, level, occupation
 * time and mercenary military warnings. After CurrentWorldMapUnit is set, InitializeUnit fills the
 * labels and finds the mercenary activity package that targets the unit: RETURN state for OUTSIDE
 * units, OCCUPYTING for all others. It then refreshes the warning icons and wires the buttons.
 * LateUpdate copies the package's running time into the time label on every frame. The detail and
 * back buttons each set a flag on WorldMapManager, then either check the unit's UICheckbox or, if
 * it is already checked, call WorldMapUnitUI.Self.SetUpState.
 */
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;


using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameManager.Mercenary;

public class TerritoryListUnit : MonoBehaviour
{   
    public UILabel m_Title;
    public UILabel m_Map;
    public UILabel m_OccupyTime;

    public GameObject m_BtnDetail;
    public GameObject m_BtnBack;

    public UISprite m_IconMercMilitaryIsNotEnough;
    public UISprite m_IconMercNoMilitary;

    private WorldMapUnit m_CurrentWorldMapUnit;
    private ActivitiesManager.ActivitiesPackage m_CurrentActivityPackage;

    public WorldMapUnit CurrentWorldMapUnit { get { return m_CurrentWorldMapUnit; } set { m_CurrentWorldMapUnit = value; } }

    private void Start ()
    {
        
    }

    /// <summary>
    /// Call this only after CurrentWorldMapUnit is assigned; while it is null nothing is filled in.
    /// UpdateMilitaryState runs after the package lookup because the icons read the package it
    /// finds.
    /// </summary>
    public void InitializeUnit()
    {
        if (m_CurrentWorldMapUnit == null) return;

        if (m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.OUTSIDE)
        {
            m_Title.text = _STRINGDATA_.GetString(5220);

            m_CurrentActivityPackage = ActivitiesManager.getActivityPackageWithTargetIDAndState(m_CurrentWorldMapUnit.worldUnit.ID.ToString(), MercenariesActivities.MERCENARYSTATE.RETURN);

            // The back button stays hidden for OUTSIDE units, and SetListener also leaves its
            // click handler unset for them.
            Unity3DTools.SetGameObjectActive(m_BtnBack, false);
        }
        else
        {
            // The "D3" format pads the ID to three digits, so ID 7 becomes "007" after the
            // localized prefix.
            m_Title.text = string.Format("{0}{1}", _STRINGDATA_.GetString(5223), m_CurrentWorldMapUnit.worldUnit.ID.ToString("D3")); ;

            m_CurrentActivityPackage = ActivitiesManager.getActivityPackageWithTargetIDAndState(m_CurrentWorldMapUnit.worldUnit.ID.ToString(), MercenariesActivities.MERCENARYSTATE.OCCUPYTING);

            Unity3DTools.SetGameObjectActive(m_BtnBack, true);
        }

        UpdateMilitaryState();

        string _UnitPositionString = string.Empty;

        // Every listed type gives "<name>/Lv<level>", so Level 3 ends in "/Lv3". Any type not
        // listed leaves the map label empty.
        switch (m_CurrentWorldMapUnit.worldUnit.Type)
        {
            case WorldUnit.MAPTYPE.FRONTLINE:
                _UnitPositionString = string.Format("{0}/Lv{1}", _STRINGDATA_.GetString(5107), m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.RADIAL:
                _UnitPositionString = string.Format("{0}/Lv{1}", _STRINGDATA_.GetString(5103), m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.CORE:
                _UnitPositionString = string.Format("{0}/Lv{1}", _STRINGDATA_.GetString(5106), m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.OUTERLINE:
                _UnitPositionString = string.Format("{0}/Lv{1}", _STRINGDATA_.GetString(5104), m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.BACKLINE:
                _UnitPositionString = string.Format("{0}/Lv{1}", _STRINGDATA_.GetString(5105), m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            case WorldUnit.MAPTYPE.OUTSIDE:
                _UnitPositionString = string.Format("{0}/Lv{1}", _STRINGDATA_.GetString(5220), m_CurrentWorldMapUnit.worldUnit.Level.ToString());
                break;
            default:
                break;
        }

        m_Map.text = _UnitPositionString;

        SetListener();
    }

    private void LateUpdate()
    {
        // If no activity package was found, the time label is left as it was.
        if (m_CurrentActivityPackage == null) return;

        // OUTSIDE units always show a fixed placeholder instead of the package's time.
        m_OccupyTime.text = m_CurrentWorldMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.OUTSIDE ?
            "--:--:--" :m_CurrentActivityPackage.formatTimeContinue;

    }

    //===========================================================
    //EVENT

    private void SetListener()
    {
        if (m_BtnDetail != null) UIEventListener.Get(m_BtnDetail).onClick = OnBtnDetailClick;
        
        if (m_BtnBack != null && m_CurrentWorldMapUnit.worldUnit.Type != WorldUnit.MAPTYPE.OUTSIDE)  UIEventListener.Get(m_BtnBack).onClick = OnBtnBackClick;
    }

    /// <summary>
    /// Hides both icons first, so a warning from an earlier refresh does not stay on screen.
    /// </summary>
    private void CleanUpMilitaryState()
    {
        Unity3DTools.SetGameObjectActive(m_IconMercMilitaryIsNotEnough, false);
        Unity3DTools.SetGameObjectActive(m_IconMercNoMilitary, false);
    }

    public void UpdateMilitaryState()
    {
        CleanUpMilitaryState();

        if (m_CurrentActivityPackage == null) return;

        MercenariesParams _p = GData.Instance.GetParam<MercenariesParams>();

        if (_p == null) return;

        // Rented mercenaries are skipped. Any owned mercenary with zero military shows the
        // no-military icon, and that icon takes priority. Otherwise, one below its maximum shows
        // the not-enough icon. For example, 5/10 then 0/10 ends with the no-military icon, which
        // replaces the earlier one. The order 0/10 then 5/10 gives the same result, because the
        // check below is blocked once the no-military icon is active.
        foreach (uint _MercUniID in m_CurrentActivityPackage.activityMercenaries)
        {
            MercenaryUnit _Unit = _p.GetMercenary(_MercUniID);

            if (_Unit.mercenaryData.bIsRent) continue;

            if(_Unit.uMilitaryCount == 0)
            {
                Unity3DTools.SetGameObjectActive(m_IconMercMilitaryIsNotEnough, false);
                Unity3DTools.SetGameObjectActive(m_IconMercNoMilitary, true);
            }

            // The activeSelf test keeps a lower warning from overriding an icon that is already
            // showing the no-military state.
            if(_Unit.uMilitaryCount < _Unit.uMaxMilitaryCount && !m_IconMercNoMilitary.gameObject.activeSelf)
            {
                Unity3DTools.SetGameObjectActive(m_IconMercMilitaryIsNotEnough, true);
                Unity3DTools.SetGameObjectActive(m_IconMercNoMilitary, false);
            }
        }
    }

    private void OnBtnDetailClick(GameObject _receivedActive)
    {
        // Clicks are ignored while OpenTerritoryDetail is already set, so repeated presses do not
        // open the detail again.
        if (WorldMapManager.self.OpenTerritoryDetail) return;

        WorldMapManager.self.OpenTerritoryDetail = true;

        UICheckbox _UnitCheckboxScript = m_CurrentWorldMapUnit.GetComponent<UICheckbox>();

        // An unchecked unit checkbox is checked; an already checked one gets SetUpState called
        // directly, since setting the same value again would not change its state.
        if (!_UnitCheckboxScript.isChecked)
            _UnitCheckboxScript.isChecked = true;
        else
            WorldMapUnitUI.Self.SetUpState();
    }

    private void OnBtnBackClick(GameObject _receivedActive)
    {
        // Uses the same guard and checkbox pattern as the detail button, but with the
        // CallTerritoryBack flag.
        if (WorldMapManager.self.CallTerritoryBack) return;

        WorldMapManager.self.CallTerritoryBack = true;

        UICheckbox _UnitCheckboxScript = m_CurrentWorldMapUnit.GetComponent<UICheckbox>();

        if (!_UnitCheckboxScript.isChecked)
            _UnitCheckboxScript.isChecked = true;
        else
            WorldMapUnitUI.Self.SetUpState();
    }
}
