/*
 * Fills one row of the daily world battle ranking with rank, user name, level and world map battle
 * points. Assigning a non-null worldBattleUnit_Day refreshes the row, and assigning
 * opeartorDragPanel attaches it to a scrolling panel.
 */
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Rank;
using UnityEngine;

public class WorldBattleRecord_Day : MonoBehaviour
{
    public UILabel labelsort;
    public UILabel labelPlayName;
    public UILabel labelLevel;
    public UILabel labelWorldMapBattlePoint;

    private WorldBattleDayUnit m_WorldBattleUnit_Day;
    private UIDragPanelContents m_OpeartorDragContents;

    /// <summary>
    /// A null assignment leaves the previous text in place.
    /// </summary>
    public WorldBattleDayUnit worldBattleUnit_Day
    {
        get { return m_WorldBattleUnit_Day; }
        set
        {
            m_WorldBattleUnit_Day = value;
            if (m_WorldBattleUnit_Day != null)
                setLabel();
        }
    }

    public UIDraggablePanel opeartorDragPanel
    {
        // Returns null until a panel has been assigned, since the drag component is created only
        // by the setter.
        get { return m_OpeartorDragContents == null ? null : m_OpeartorDragContents.draggablePanel; }
        set
        {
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
        // Blanks all four labels when there is no unit; this branch is reached through OnEnabel.
        if (m_WorldBattleUnit_Day == null)
        {
            labelsort.text = string.Empty;
            labelPlayName.text = string.Empty;
            labelLevel.text = string.Empty;
            labelWorldMapBattlePoint.text = string.Empty;
            return;
        }

        labelsort.text = m_WorldBattleUnit_Day.uRankID.ToString();
        labelPlayName.text = m_WorldBattleUnit_Day.pUserName.ToString();
        labelLevel.text = m_WorldBattleUnit_Day.uLv.ToString();
        labelWorldMapBattlePoint.text = m_WorldBattleUnit_Day.worldmappoint.ToString();
    }
}
