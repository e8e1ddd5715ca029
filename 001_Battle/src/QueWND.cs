/*
 * Fills the title, content, activity id title and activity time labels with localized strings
 * looked up by message id, but only while a WorldMapManager exists. On destroy, if no
 * WorldMapManager exists, it sets the main frame back to SHOW.
 */
using UnityEngine;
using ObleFen.GameData;

[AddComponentMenu("ObleFen/Town/QueWND")]
public class QueWND : MonoBehaviour 
{
    public UILabel TitleLable = null;
    public UILabel ContentLable = null;
    public UILabel m_ActivtyIDTitle = null;
    public UILabel m_ActivtyTime = null;
    public UIDraggablePanel m_Drag = null;

    public UIEventListener ExitBtn = null;

    void Start()
    {
        if (WorldMapManager.self == null)
            return;
        TitleLable.text = SQLString._STRINGDATA_.GetString((uint)MessageString.MESSAGE.TOWN_QUEWND_TITLE);
        ContentLable.text = SQLString._STRINGDATA_.GetString((uint)MessageString.MESSAGE.TOWN_WQUEWND_CONTENT);     
        m_ActivtyIDTitle.text = SQLString._STRINGDATA_.GetString((uint)MessageString.MESSAGE.TOWN_QUEWND_ACTIVTY_ID);
        m_ActivtyTime.text = SQLString._STRINGDATA_.GetString((uint)MessageString.MESSAGE.ACTIVTY_TIME);
    }

    void OnDestroy()
    {
        if (WorldMapManager.self == null)
        {
            MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
        }
    }
}
