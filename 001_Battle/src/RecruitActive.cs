using ObleFen.Utilities.Common;
using UnityEngine;
 
/// <summary>
/// Holds only inspector references for the drag panel, its grid and the selection message.
/// </summary>
[AddComponentMenu("ObleFen/Recruit/RecruitActive")]
 
public class RecruitActive : MonoBehaviour 
{
	/// <summary>
    /// 드래그 가능한 패널
    /// </summary>
    public UIDraggablePanel m_DragPanel;
    /// <summary>
    /// 드래그 가능한 패널 그리드
    /// </summary>
    public UIGrid m_DragPanelGrid;
    /// <summary>
    /// 선택 메시지
    /// </summary>
    public UILabel m_SelectMessage;
}
