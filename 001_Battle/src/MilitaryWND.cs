/*
 * Military window with three tabs: attack, defence and unit. Each tab button stores its choice in
 * the required Military_Frame, which loads the matching content. SetupMilitary then doubles the
 * size of that tab's object and resets the others. Start selects attack before binding the
 * buttons, and m_ButtonLock lets only one button handler run at a time.
 */
using UnityEngine;
using ObleFen.GameData;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Town;

[RequireComponent(typeof(Military_Frame))]
[RequireComponent(typeof(FuncBase))]
public class MilitaryWND : MonoBehaviour
{
    public UIEventListener EseBtn;

    public UILabel titleLabel;
    public UIEventListener atkBtn;
    public UILabel atkBtnLabel;
    public UIEventListener defBtn;
    public UILabel defBtnLabel;
    public UIEventListener unitBtn;
    public UILabel unitBtnLabel;

    /// <summary>
    /// Tab objects in MAINTYPE order without None: index 0 attack, 1 defence, 2 unit.
    /// </summary>
    public GameObject[] m_Tween = new GameObject[3];

    /// <summary>
    /// Set at the start of each handler and cleared when a tab handler finishes; the close handler
    /// leaves it set, so no button responds after closing begins.
    /// </summary>
    private bool m_ButtonLock = default(bool);

    void OnEnable()
    {
        // Loads the title and three tab captions from the string table; missing entries leave
        // empty labels.
        uint nTitleID = 14501;
        SQLString._STRINGDATA_ mTitleString = SQLString._STRINGDATA_.GetData(nTitleID);
        titleLabel.text = mTitleString == null ? string.Empty : mTitleString.pString;

        nTitleID = 14502;
        mTitleString = SQLString._STRINGDATA_.GetData(nTitleID);
        atkBtnLabel.text = mTitleString == null ? string.Empty : mTitleString.pString;

        nTitleID = 14503;
        mTitleString = SQLString._STRINGDATA_.GetData(nTitleID);
        defBtnLabel.text = mTitleString == null ? string.Empty : mTitleString.pString;

        nTitleID = 14504;
        mTitleString = SQLString._STRINGDATA_.GetData(nTitleID);
        unitBtnLabel.text = mTitleString == null ? string.Empty : mTitleString.pString;
    }

    public void setListener()
    {
        // Each button is bound only if assigned, so a missing reference leaves that button without
        // a handler instead of failing.
        if (EseBtn != null)
        {
            EseBtn.onClick = delegate(GameObject click)
            {
                if (m_ButtonLock)
                    return;
                else
                    m_ButtonLock = true;

                MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
                StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, null));
            };
        }

        if (atkBtn != null)
        {
            atkBtn.onClick = delegate(GameObject click)
            {
                if (m_ButtonLock)
                    return;
                else
                    m_ButtonLock = true;

                Military_Frame mFrame = GetComponent<Military_Frame>();
                mFrame.currentSelect = Military_Frame.MAINTYPE.Atk;

                SetupMilitary();
                m_ButtonLock = false;
            };
        }

        if (defBtn != null)
        {
            defBtn.onClick = delegate(GameObject click)
            {
                if (m_ButtonLock)
                    return;
                else
                    m_ButtonLock = true;

                Military_Frame mFrame = GetComponent<Military_Frame>();
                mFrame.currentSelect = Military_Frame.MAINTYPE.Def;

                SetupMilitary();
                m_ButtonLock = false;
            };
        }

        if (unitBtn != null)
        {
            unitBtn.onClick = delegate(GameObject click)
            {
                if (m_ButtonLock)
                    return;
                else
                    m_ButtonLock = true;

                Military_Frame mFrame = GetComponent<Military_Frame>();
                mFrame.currentSelect = Military_Frame.MAINTYPE.Unit;

                SetupMilitary();
                m_ButtonLock = false;
            };
        }
    }

    private void SetupMilitary()
    {
        Military_Frame mFrame = GetComponent<Military_Frame>();
        for (int Key = 0; Key < m_Tween.Length; Key++)
        {
            // MAINTYPE starts with None at 0, so tab Key matches value Key + 1. With Def (2)
            // selected, index 1 is scaled to 2, 2, 1 and the others to 1, 1, 1.
            if ((Key + 1) == (byte)mFrame.currentSelect)
                m_Tween[Key].transform.localScale = new Vector3(2, 2, 1);
            else
                m_Tween[Key].transform.localScale = new Vector3(1, 1, 1);
        }
    }

    // Use this for initialization
    void Start()
    {
        Military_Frame mFrame = GetComponent<Military_Frame>();
        // Attack is the default tab; the frame's setter flags a reload only when the value
        // changes.
        mFrame.currentSelect = Military_Frame.MAINTYPE.Atk;
        SetupMilitary();
        setListener();
    }
}
