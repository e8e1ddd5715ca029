/*
 * Fills one row of the monthly world battle ranking with rank, user name, level and world map
 * battle points; it mirrors the daily row but reads a WorldBattleMonthUnit through the capitalised
 * WorldBattleUnit_Month property.
 */
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Rank;
using UnityEngine;

public class WorldBattleRecord_Month : MonoBehaviour
{
    public UILabel labelsort;
    public UILabel labelPlayName;
    public UILabel labelLevel;
    public UILabel labelWorldMapBattlePoint;

    private WorldBattleMonthUnit m_WorldBattleUnit_Month;
    private UIDragPanelContents m_OpeartorDragContents;

    /// <summary>
    /// Only non-null values refresh the labels; null keeps whatever was shown.
    /// </summary>
    public WorldBattleMonthUnit WorldBattleUnit_Month
    {
        get { return m_WorldBattleUnit_Month; }
        set
        {
            m_WorldBattleUnit_Month = value;
            if (m_WorldBattleUnit_Month != null)
                setLabel();
        }
    }

    public UIDraggablePanel opeartorDragPanel
    {
        get { return m_OpeartorDragContents == null ? null : m_OpeartorDragContents.draggablePanel; }
        set
        {
            // The drag component is added once and then reused, so repeated sets do not stack
            // components on the game object.
            if (m_OpeartorDragContents == null)
                m_OpeartorDragContents = gameObject.AddComponent<UIDragPanelContents>();
            m_OpeartorDragContents.draggablePanel = value;
        }
    }

    private void OnEnabel()
    {
        setLabel();
    }

    /// <summary>
    ///     라벨 정렬.
    /// </summary>
    private void setLabel()
    {
        // With no unit all four labels are set to empty text and nothing else is touched.
        if (m_WorldBattleUnit_Month == null)
        {
            labelsort.text = string.Empty;
            labelPlayName.text = string.Empty;
            labelLevel.text = string.Empty;
            labelWorldMapBattlePoint.text = string.Empty;
            return;
        }

        labelsort.text = m_WorldBattleUnit_Month.uRankID.ToString();
        labelPlayName.text = m_WorldBattleUnit_Month.pUserName.ToString();
        labelLevel.text = m_WorldBattleUnit_Month.uLv.ToString();
        labelWorldMapBattlePoint.text = m_WorldBattleUnit_Month.worldmappoint.ToString();
    }
}
