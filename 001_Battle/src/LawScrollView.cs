/*
 * Shows the privacy policy and law text in a scrollable label and returns to the store when it is
 * closed. Assigning a non-null currentIABStore fills the label, sizes the collider to fit the text
 * and enables the exit listener. Awake clears the label first, so no stale text is shown before
 * that.
 */
using System;
using UnityEngine;
using ObleFen.Common.PURCHASE_DEFINE;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.IabHalper;
using ObleFen.Utilities.Common;
using SQL_STRINGDATA_ = ObleFen.GameData.SQLString._STRINGDATA_;


[AddComponentMenu(null)]
public class LawScrollView : MonoBehaviour
{
    #region Collider Attribute

    public BoxCollider m_Collider = null;

    #endregion

    #region Label Attribute

    public UILabel m_LabelLaw = null;

    #endregion

    #region Listener Attribute

    public UIEventListener m_ExitListener = null;

    #endregion

    #region Reference Attribute

    private IABStore m_CurrentIABStore = null;

    #endregion

    #region Method

    public IABStore currentIABStore
    {
        get
        {
            return this.m_CurrentIABStore;
        }
        set
        {
            this.m_CurrentIABStore = value;

            if (this.m_CurrentIABStore != null)
            {
                setListener();
            }
        }
    }

    public void setListener()
    {
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_13056_PRIVATE_POLICY_AND_LAW);

        m_LabelLaw.text = (stringData == null) ? string.Empty : stringData.pString;

        // tryProcessText runs before currentLineCount is read, so the line count reflects the new
        // text.
        m_LabelLaw.tryProcessText();

        // The collider is 22 units wide and spans x 0 to 22. Vertically it covers one unit per
        // line, running downward: with 10 lines the size is 10 and the center is -5, so it covers
        // y 0 to -10.
        m_Collider.size = new Vector3(22, m_LabelLaw.currentLineCount, 0);
        m_Collider.center = new Vector3(11, -(m_LabelLaw.currentLineCount / 2), 0);

        Message.destroyCurrent();

        m_ExitListener.onClick = onExitButtonClick;
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        // The listener is removed first, so a second click during teardown cannot run this handler
        // again.
        m_ExitListener.onClick = null;

        Unity3DTools.DestroyGameObject(this);
        Unity3DTools.SetGameObjectActive(m_CurrentIABStore, true);
        m_CurrentIABStore.processFinishProcess();
    }
    #endregion

    #region Unity Frame Method

    private void Awake()
    {
        m_LabelLaw.text = string.Empty;
    }
    #endregion
}
