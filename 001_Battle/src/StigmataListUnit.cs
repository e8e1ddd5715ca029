/*
 * Shows one row of a stigmata list: the stigmata ID, its map position coloured by owning country,
 * the type and level of the map unit it sits on, and a button that scrolls the world map to that
 * unit. SetStigmataInformation is the entry point. It stores the stigmata, looks up its
 * WorldMapUnit by uWID, reads the latest collectable-stigmata record, and then runs
 * RefreshInformation and SetListener in that order. bNearestStigmata combines the stored stigmata
 * with that record on each read.
 */
using UnityEngine;

using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.Utilities.Text;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using static ObleFen.GameManager.GData;
using ObleFen.GameManager.GameRecord;

/*
 * Desc:    聖痕情報表示.
*/

public class StigmataListUnit : MonoBehaviour
{
    public UILabel m_Title;
    public UILabel m_Pos;
    public UILabel m_WorldMapUnitInformation;

    public GameObject m_BtnMark;

    /// <summary>
    /// These three fields are filled only by SetStigmataInformation; until it runs they are null,
    /// and the row shows nothing useful.
    /// </summary>
    StigmataUnit m_StigmataUnit = null;
    WorldMapUnit m_WorldUnit = null;
    GameRecordUnit m_RecordLatestStigmataCanGet = null;

    public StigmataUnit CurrentStigmata { get { return m_StigmataUnit; } }
    public WorldMapUnit worldUnitStigmata { get { return m_WorldUnit; } }
    /// <summary>
    /// Returns false while the record or the stigmata is missing; otherwise it passes the record's
    /// uParam1 and its time in ticks to the stigmata.
    /// </summary>
    public bool bNearestStigmata
    {
        get
        {
            if (m_RecordLatestStigmataCanGet == null || m_StigmataUnit == null)
                return false;
            return m_StigmataUnit.getIsStigmataNearestAndCouldBeGotAndHadGotInfor(m_RecordLatestStigmataCanGet.uParam1, m_RecordLatestStigmataCanGet.time.Ticks);
        }
    }
    public void SetStigmataInformation(StigmataUnit stigmataUnit)
    {
        m_StigmataUnit = stigmataUnit;
        // Dictionary.TryGetValue sets m_WorldUnit to null when uWID is not on the map. When the
        // manager is absent, the field keeps whatever value it had before.
        if (WorldMapManager.self != null)
            WorldMapManager.self.WorldMapUnitList.TryGetValue(m_StigmataUnit.uWID, out m_WorldUnit);
        m_RecordLatestStigmataCanGet = GData.Instance.GetParam<GameRecordsParams>().LatestStigmataCouldBeGotRecord;

        RefreshInformation();
        SetListener();
    }

    /// <summary>
    /// The position is built in two steps: "( x, y )" first, which is then inserted into the
    /// localized location template.
    /// </summary>
    void RefreshInformation()
    {
        // m_Title is null-checked here and again where its colour is set further down.
        if (m_Title != null)
            m_Title.text = string.Format(SQLString._STRINGDATA_.GetString((uint)TEXTLIST.StigmataNameWithIDAndColor), (m_StigmataUnit.uID).ToString());
        if (m_Pos != null)
        {
            if (m_WorldUnit != null)
            {
                m_Pos.text = string.Format("( {0}, {1} )", (m_WorldUnit.worldUnit.TileX).ToString(), (m_WorldUnit.worldUnit.TileY).ToString());
                m_Pos.text = string.Format(SQLString._STRINGDATA_.GetString((uint)TEXTLIST.StigmataLocationInformation), m_Pos.text);
                m_Pos.color = Color.white;
                // Units of the player's own country stay white; countries 1 to 4 get fixed
                // colours, and any other country number gets green.
                if (m_WorldUnit.worldUnit.uCountry != WorldMapManager.self.CurrentCountry)
                {
                    switch (m_WorldUnit.worldUnit.uCountry)
                    {
                        case 1:
                            m_Pos.color = new Color(0.09019608f, 0.6156863f, 0.9254902f);
                            break;
                        case 2:
                            m_Pos.color = new Color(0.9098039f, 0.73333335f, 0.26666668f);
                            break;
                        case 3:
                            m_Pos.color = new Color(0.7411765f, 0.26666668f, 0.9098039f);
                            break;
                        case 4:
                            m_Pos.color = Color.red;
                            break;
                        default:
                            m_Pos.color = Color.green;
                            break;
                    }
                }
                // The title takes the same colour as the position, so both show the owning
                // country.
                if (m_Title != null)
                    m_Title.color = m_Pos.color;
                // Map types not listed here leave the information label as it was.
                switch (m_WorldUnit.worldUnit.Type)
                {
                    case WorldUnit.MAPTYPE.MAPTYPE_CASTLE:
                        m_WorldMapUnitInformation.text = string.Format("{0}/Lv{1}",SQLString._STRINGDATA_.GetString((uint)TEXTLIST.WorldMapPanel_CASTLENAME_New_TypeCastle), m_WorldUnit.worldUnit.Level.ToString());
                        break;
                    case WorldUnit.MAPTYPE.MAPTYPE_BREWARY:
                        m_WorldMapUnitInformation.text = string.Format("{0}/Lv{1}", SQLString._STRINGDATA_.GetString((uint)TEXTLIST.WorldMapPanel_CASTLENAME_New_TypeBrewary), m_WorldUnit.worldUnit.Level.ToString());
                        break;
                    case WorldUnit.MAPTYPE.MAPTYPE_RANCH:
                        m_WorldMapUnitInformation.text = string.Format("{0}/Lv{1}", SQLString._STRINGDATA_.GetString((uint)TEXTLIST.WorldMapPanel_CASTLENAME_New_TypeRanch), m_WorldUnit.worldUnit.Level.ToString());
                        break;
                    case WorldUnit.MAPTYPE.MAPTYPE_FORGE:
                        m_WorldMapUnitInformation.text = string.Format("{0}/Lv{1}", SQLString._STRINGDATA_.GetString((uint)TEXTLIST.WorldMapPanel_CASTLENAME_New_TypeFoege), m_WorldUnit.worldUnit.Level.ToString());
                        break;
                    case WorldUnit.MAPTYPE.MAPTYPE_PORT:
                        m_WorldMapUnitInformation.text = string.Format("{0}/Lv{1}", SQLString._STRINGDATA_.GetString((uint)TEXTLIST.WorldMapPanel_CASTLENAME_New_TypePrort), m_WorldUnit.worldUnit.Level.ToString());
                        break;
                    case WorldUnit.MAPTYPE.MAPTYPE_FORTRESS:
                        m_WorldMapUnitInformation.text = string.Format("{0}/Lv{1}", SQLString._STRINGDATA_.GetString((uint)TEXTLIST.WorldMapPanel_CASTLENAME_New_TypeFortress), m_WorldUnit.worldUnit.Level.ToString());
                        break;
                }
            }
            else
                m_Pos.text = string.Empty;
        }
    }

    /// <summary>
    /// UIEventListener.Get returns the listener on the button, and assigning onClick replaces any
    /// earlier handler, so repeated SetStigmataInformation calls do not stack clicks.
    /// </summary>
    void SetListener()
    {
        if (m_BtnMark != null)
        {
            UIEventListener.Get(m_BtnMark).onClick = MarkWorldMapUnit;
        }
    }

    /// <summary>
    /// Marks the unit and then pans the map to it; it stops early if the stigmata or its map unit
    /// is missing, and skips the pan without a manager.
    /// </summary>
    void MarkWorldMapUnit(GameObject receivedActive)
    {
        if (m_StigmataUnit == null || m_WorldUnit == null)
            return;
        m_WorldUnit.CallMarkWorldMap();
        if (WorldMapManager.self == null)
            return;
        // Isometric tile-to-screen offset: x follows TileX - TileY and y follows TileX + TileY -
        // 18, both negated. With WorldUnitOffset (50, 25) and tile (10, 4), x = -(50 * 6) = -300
        // and y = -(25 * -4) = 100.
        Vector3 mapMove = new Vector3(-(WorldMapManager.self.WorldUnitOffset.x * (m_WorldUnit.worldUnit.TileX - m_WorldUnit.worldUnit.TileY)), -(WorldMapManager.self.WorldUnitOffset.y * (m_WorldUnit.worldUnit.TileX + m_WorldUnit.worldUnit.TileY - 18)));
        WorldMapManager.self.Drag.MovePos(mapMove);
        WorldMapManager.self.Drag.RestrictWithinBounds(false);
    }
}
