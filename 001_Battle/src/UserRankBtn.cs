/*
 * Fills one row of a user ranking list from a UserRankUnit: rank, name, guild, level, prestige,
 * workforce and a race-based country icon. Assigning userUnit refreshes the row, and assigning
 * opeartorDragPanel links the row to a scrolling panel so it can be dragged with the list.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Rank;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
///     순위 정보
/// </summary>

[AddComponentMenu(null)]
public class UserRankBtn : MonoBehaviour
{
    public UILabel labelPlain;
    public UILabel labelPlayName;
    public UILabel labelRGuildName;
    public UILabel labelLv;
    public UILabel labelPrestige;
    public UILabel labelWorkforce;
    public UILabel labelCrusade;
    public UISprite m_CountryPic;

    private UserRankUnit m_UserUnit; /// < 순위 정보 유닛.
    private UIDragPanelContents m_OpeartorDragContents;

    /// <summary>
    /// Only a non-null assignment refreshes the labels; assigning null keeps the old text until
    /// setLabel runs again.
    /// </summary>
    public UserRankUnit userUnit
    {
        get { return m_UserUnit; }
        set
        {
            m_UserUnit = value;
            if (m_UserUnit != null)
                setLabel();
        }
    }

    /// <summary>
    /// The UIDragPanelContents component is added on the first set and reused afterwards; the
    /// getter returns null until then.
    /// </summary>
    public UIDraggablePanel opeartorDragPanel
    {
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
        // With no unit every label is blanked, but the country sprite is left as it was.
        if (m_UserUnit == null)
        {
            labelPlain.text = string.Empty;
            labelPlayName.text = string.Empty;
            labelRGuildName.text = string.Empty;
            labelLv.text = string.Empty;
            labelPrestige.text = string.Empty;
            labelWorkforce.text = string.Empty;
            labelCrusade.text = string.Empty;
            return;
        }

        labelPlain.text = m_UserUnit.uRankID.ToString();
        labelPlayName.text = m_UserUnit.pUserName.ToString();
        // When the label's isHideLast flag is set, a tooltip carrying the full user name is
        // attached to it, using the box size and position CommonTooltip works out for that label.
        if (labelPlayName.isHideLast)
        {
            var labelLabelBoxHeight = CommonTooltip.GetLabelTipBoxSize(labelPlayName);
            var labelLabelBoxPos = CommonTooltip.GetLabelTipBoxPos(labelPlayName);
            CommonTooltip.CreateTipWithBoxPosSize(labelPlayName.gameObject, m_UserUnit.pUserName, false, labelLabelBoxHeight, labelLabelBoxPos);
        }
        labelRGuildName.text = m_UserUnit.pGuildName.ToString();
        // Same tooltip handling, this time for the guild name.
        if (labelRGuildName.isHideLast)
        {
            var labelLabelBoxHeight = CommonTooltip.GetLabelTipBoxSize(labelRGuildName);
            var labelLabelBoxPos = CommonTooltip.GetLabelTipBoxPos(labelRGuildName);
            CommonTooltip.CreateTipWithBoxPosSize(labelRGuildName.gameObject, m_UserUnit.pGuildName, false, labelLabelBoxHeight, labelLabelBoxPos);
        }
        labelLv.text = m_UserUnit.uLv.ToString();
        labelPrestige.text = m_UserUnit.uPrestige.ToString();
        labelWorkforce.text = m_UserUnit.uWorkforce.ToString();
        labelCrusade.text = m_UserUnit.uCrusade.ToString();

        m_CountryPic.spriteName = MercenaryUnit.GetIconCountry((byte)m_UserUnit.race);
        // The crusade count is written but its label is then hidden, so that column never shows in
        // this row.
        Unity3DTools.SetGameObjectActive(labelCrusade, false);
    }
}
