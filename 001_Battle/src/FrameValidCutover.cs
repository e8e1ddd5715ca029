/*
 * Popup for the account cutover, kept to one live instance through a static reference.
 * setupDetails stores the cutover data and result and then builds the popup. From that state, the
 * main button is labelled and wired to use, request or display a cutover through
 * MessageValidCutover. Both buttons are hidden while that message runs, and setButtonStatess shows
 * them again.
 */
using System;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.ValidCutover;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class FrameValidCutover : MonoBehaviour
{
    [HideInInspector]
    private ValidCutover m_ActiveValidCutover;
    public ValidCutover activeValidCutover
    {
        get { return m_ActiveValidCutover; }
    }

    [HideInInspector]
    private ValidCutoverResult m_AccountResult = ValidCutoverResult.VALID_CUTOVER;
    public ValidCutoverResult accountResult
    {
        get { return m_AccountResult; }
    }

    public UIEventListener m_ValidCutover;
    public UILabel m_ValidCutoverLabel;

    public UILabel m_Title;
    public UILabel m_Content;

    public UIEventListener m_EscButton;

    /// <summary>
    /// Awake destroys any earlier instance before registering this one, so opening a second popup
    /// replaces the first.
    /// </summary>
    [HideInInspector]
    private static FrameValidCutover g_CurrentExist = null;
    public static FrameValidCutover currentExist
    {
        get { return g_CurrentExist; }
    }

    void Awake()
    {
        Unity3DTools.DestroyGameObject(g_CurrentExist);

        g_CurrentExist = this;
    }

    public void setupDetails(ValidCutover receivedData, ValidCutoverResult receivedResult)
    {
        m_ActiveValidCutover = receivedData;
        m_AccountResult = receivedResult;

        this.reSetupDetails();
    }

    /// <summary>
    /// With no cutover or an invalid one, a VALID_CUTOVER result gives string 313 and
    /// useValidCutover, and any other result gives 312 and requestNewValidCutover. A valid cutover
    /// gives 314 and displayCurrentValidCutover. Title 320 and content 321 fall back to empty when
    /// missing.
    /// </summary>
    public void reSetupDetails()
    {
        m_EscButton.onClick = this.destroySelf;
        Unity3DTools.SetGameObjectActive(m_EscButton, true);
        Unity3DTools.SetGameObjectActive(m_ValidCutover, true);

        if (m_ActiveValidCutover == null || (false == m_ActiveValidCutover.bValid))
        {
            if (m_AccountResult == ValidCutoverResult.VALID_CUTOVER)
            {
                SQLString._STRINGDATA_ pData = SQLString._STRINGDATA_.GetData(313);

                m_ValidCutoverLabel.text = pData.pString;
                m_ValidCutover.onClick = this.useValidCutover;
            }
            else
            {
                SQLString._STRINGDATA_ pData = SQLString._STRINGDATA_.GetData(312);

                m_ValidCutoverLabel.text = pData.pString;
                m_ValidCutover.onClick = this.requestNewValidCutover;
            }
        }
        else
        {
            SQLString._STRINGDATA_ pData = SQLString._STRINGDATA_.GetData(314);

            m_ValidCutoverLabel.text = pData.pString;
            m_ValidCutover.onClick = this.displayCurrentValidCutover;
        }

        var pTitle = SQLString._STRINGDATA_.GetData(320);
        m_Title.text = pTitle == null ? String.Empty : pTitle.pString;


        var pContent = SQLString._STRINGDATA_.GetData(321);
        m_Content.text = pContent == null ? String.Empty : pContent.pString;
    }

    protected void requestNewValidCutover(GameObject receivedClick)
    {
        this.setButtonStatess(false);

        MessageValidCutover.messageRequestCutover(this);
    }

    protected void displayCurrentValidCutover(GameObject receivedClick)
    {
        this.setButtonStatess(false);

        MessageValidCutover.messageDisplayCutover(this);
    }

    protected void useValidCutover(GameObject receivedClick)
    {
        this.setButtonStatess(false);

        MessageValidCutover.messageUseCutover(this);
    }

    /// <summary>
    /// The close sound coroutine runs on this component, and its callback destroys
    /// ValidCutoverActivty.currentExists rather than this object directly.
    /// </summary>
    public void destroySelf(GameObject receivedClick)
    {
        base.StartCoroutine
        (
            DownLoadManage.CloseUISoundEffect
            (
                this.gameObject,
                () =>
                {
                    Unity3DTools.DestroyMonoBehaviour(ValidCutoverActivty.currentExists);
                }
            )
        );
    }

    public void setButtonStatess(bool bStates)
    {
        Unity3DTools.SetGameObjectActive(m_EscButton, bStates);
        Unity3DTools.SetGameObjectActive(m_ValidCutover, bStates);
    }
}
