/*
 * Shows one chat line in a scrolling list. Assigning chatUnit builds a filtered "speaker:content"
 * string and tints the label by channel. LateUpdate then appends a relative age every frame and
 * resizes the collider to the label height. The drag-panel property adds its UIDragPanelContents
 * component only when a panel is first assigned. destroySelf detaches the panel and the parent
 * before destroying the object.
 */
using ObleFen.GameData;
using ObleFen.GameManager.Chat;
using ObleFen.GameManager.Client;
using System;
using UnityEngine;
using ObleFen.Utilities.Common;
using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;
using FILTERSTRINGDATA = ObleFen.GameData.SQLFilterString;

[AddComponentMenu(null)]
public class ChatContents : MonoBehaviour
{
    public UILabel chatContent;

    private UIDragPanelContents m_CurrentUIDragPanelContents;
    public UIDraggablePanel currentDraggablePanel
    {
        get
        {
            return m_CurrentUIDragPanelContents == null ? null : m_CurrentUIDragPanelContents.draggablePanel;
        }
        set
        {
            // The getter returns null until a panel has been assigned at least once.
            if (m_CurrentUIDragPanelContents == null)
            {
                m_CurrentUIDragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
            }
            m_CurrentUIDragPanelContents.draggablePanel = value;
        }
    }

    [HideInInspector]
    private ChatUnit m_ChatUnit;

    public ChatUnit chatUnit
    {
        get { return m_ChatUnit; }
        set
        {
            m_ChatUnit = value;
            SetLabel();
        }
    }

    public BoxCollider ContentBox;

    STRINGDATA m_DayString = STRINGDATA.GetData(3107);
    STRINGDATA m_HourString = STRINGDATA.GetData(3108);
    STRINGDATA m_MinuteString = STRINGDATA.GetData(3109);
    STRINGDATA m_SecondsString = STRINGDATA.GetData(3110);
    STRINGDATA m_BeforeString = STRINGDATA.GetData(3112);

    private string m_pMainLabel = string.Empty;

    /// <summary>
    /// Requires m_ChatUnit to be set. The content is filtered before the speaker prefix is added.
    /// Channels other than ALLIANCE, WORLD and ROOM keep the white default, and the 0.01 s tween
    /// applies the colour almost at once.
    /// </summary>
    public void SetLabel()
    {
        string tmp = FILTERSTRINGDATA._FILTERSTRINGDATA_.getfilterString(m_ChatUnit.pContent);
        m_pMainLabel = m_ChatUnit.pSpeaker + ":" + tmp;

        CHANNELFLAG chat = m_ChatUnit.channelType;

        Color _color = Color.white;
        switch (chat)
        {
            case CHANNELFLAG.ALLIANCE:
                _color = Color.green;
                break;
            case CHANNELFLAG.WORLD:
                _color = Color.yellow;
                break;
            case CHANNELFLAG.ROOM:
                _color = Color.white;
                break;
            default:
                break;
        }
        TweenColor.Begin(chatContent.gameObject, 0.01f, _color);
    }

    void LateUpdate()
    {
        if (m_ChatUnit == null)
        {
            return;
        }
        DateTime now = ClientParams.NOWSERVERUTCTIME;
        TimeSpan delta = now - m_ChatUnit.speakTime;
        string otherString = string.Empty;
        // Only the largest non-zero unit is shown: 1 day 5 hours reports days only, and 0 days 0
        // hours 12 minutes reports minutes. If a string entry is missing, the suffix stays empty.
        if (delta.Days != 0)
        {
            otherString = (m_DayString == null || m_BeforeString == null) ? string.Empty : (string.Format(m_DayString.pString, delta.Days) + m_BeforeString.pString);
        }
        else if (delta.Hours != 0)
        {
            otherString = (m_HourString == null || m_BeforeString == null) ? string.Empty : (string.Format(m_HourString.pString, delta.Hours) + m_BeforeString.pString);
        }
        else if (delta.Minutes != 0)
        {
            otherString = (m_MinuteString == null || m_BeforeString == null) ? string.Empty : (string.Format(m_MinuteString.pString, delta.Minutes) + m_BeforeString.pString);
        }
        else if (delta.Seconds != 0)
        {
            otherString = (m_SecondsString == null || m_BeforeString == null) ? string.Empty : (string.Format(m_SecondsString.pString, delta.Seconds) + m_BeforeString.pString);
        }
        else
        {
            otherString = string.Empty;
        }

        float tmpHeight = chatContent.transform.localScale.y;

        // The suffix is dropped when it is empty or when TotalSeconds is below 1. A negative
        // delta, such as a speak time two days ahead of server time, therefore shows the plain
        // label even though otherString was filled.
        chatContent.text = string.IsNullOrEmpty(otherString) || delta.TotalSeconds < 1 ? m_pMainLabel : m_pMainLabel + string.Format("( {0} )", otherString);
        // Collider height is the label's relative height times its y scale. The centre is set to
        // minus half that height, so the box extends downward from the object's origin.
        ContentBox.size = new Vector3(ContentBox.size.x, chatContent.relativeSize.y * tmpHeight, ContentBox.size.z);
        ContentBox.center = new Vector3(ContentBox.center.x, -(ContentBox.size.y / 2), ContentBox.center.z);
    }

    public void destroySelf()
    {
        // Clears draggablePanel first so the panel stops referencing this content, then unparents
        // before destruction.
        if(m_CurrentUIDragPanelContents != null)
            m_CurrentUIDragPanelContents.draggablePanel = null;

        transform.parent = null;
        Unity3DTools.DestroyGameObject(this);
    }
}
