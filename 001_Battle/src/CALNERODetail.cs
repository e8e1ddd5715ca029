/*
 * Runs a consent flow made of three child panels, and only one panel is shown at a time.
 * startCALNERO is the entry point. If SystemSetting already stores the twenty-states flag as true,
 * it destroys this component and notifies the caller at once. Otherwise it opens panel 1. From
 * panel 1, the TwentyYearsOld button leads to panel 2 and the NotTwentyYearsOld button leads to
 * panel 3, and panel 2's refusal returns to panel 1. Every path that ends the flow destroys this
 * component and then either sends m_TargetMethod to m_Target or runs m_OnCloseOutSideActive, so
 * callers set those fields before calling startCALNERO.
 */
using System;
using UnityEngine;
using ObleFen.Common.PURCHASE_DEFINE;
using ObleFen.GameData;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.Utilities.Common;
using SQL_STRINGDATA_ = ObleFen.GameData.SQLString._STRINGDATA_;

/*==============================================================================
  Class   : CALNERODetail
 ------------------------------------------------------------------------------*/
//Function:CALNERODetail 資訊同意介面

public class CALNERODetail : MonoBehaviour
{
    #region GameObject Attribute

    /// <summary>
    /// Root objects of the three panels. disableAll hides all three before any panel is shown, so
    /// switching panels never leaves two of them visible.
    /// </summary>
    public GameObject m_CALNERODetail_1 = null;
    public GameObject m_CALNERODetail_2 = null;
    public GameObject m_CALNERODetail_3 = null;

    #endregion

    #region Label Attribute

    public UILabel m_1_Title = null;
    public UILabel m_1_Content = null;

    public UILabel m_1_TwentyYearsOld_Content = null;
    public UIEventListener m_1_TwentyYearsOld = null;

    public UILabel m_1_NeverCheckifTwentyContent = null;
    /// <summary>
    /// Its checked state is read only when panel 2 is confirmed. It is then stored as the flag that
    /// lets later startCALNERO calls skip every panel.
    /// </summary>
    public UICheckbox m_1_NeverCheckifTwenty = null;

    public UILabel m_1_NotTwentyYearsOld_Content = null;
    public UIEventListener m_1_NotTwentyYearsOld = null;

    public UIEventListener m_1_Exit = null;


    public UILabel m_2_Title = null;
    public UILabel m_2_Content = null;

    public UIEventListener m_2_Confirm = null;
    public UIEventListener m_2_Refusal = null;


    public UILabel m_3_Title = null;
    public UILabel m_3_Content1 = null;
    public UILabel m_3_Content2 = null;

    public UIEventListener m_3_Confirm = null;
    public UIEventListener m_3_Refusal = null;
    #endregion

    #region Reference Attribute

    /// <summary>
    /// Object and method name that receive a SendMessage on each confirming exit. Nothing is sent
    /// when either one is missing, and DontRequireReceiver means no error is raised if no receiver
    /// has the method.
    /// </summary>
    [HideInInspector]
    public GameObject m_Target = null;
    [HideInInspector]
    public string m_TargetMethod = string.Empty;
    /// <summary>
    /// Callback run by onExitButtonClick, which is reached from panel 1's exit and from panel 3's
    /// refusal. It may be null, in which case closing only destroys this component.
    /// </summary>
    [HideInInspector]
    public voidListener m_OnCloseOutSideActive = null;

    #endregion
    #region Method

    public void startCALNERO()
    {
        // A stored true skips all panels and goes straight to the same notification that the
        // confirm buttons send.
        if (SystemSetting.getStoreTwentyStates() == true)
        {
            Unity3DTools.DestroyGameObject(this);

            if (m_Target != null && string.IsNullOrEmpty(m_TargetMethod) == false)
            {
                m_Target.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            disableAll();

            startDetail1();
        }
    }

    private void disableAll()
    {
        Unity3DTools.SetGameObjectActive(m_CALNERODetail_1, false);
        Unity3DTools.SetGameObjectActive(m_CALNERODetail_2, false);
        Unity3DTools.SetGameObjectActive(m_CALNERODetail_3, false);
    }
    #region Detail 1
    private void startDetail1()
    {
        Unity3DTools.SetGameObjectActive(m_CALNERODetail_1, true);

        // The string with id 9502 is passed as argument {0} into the content format. If either
        // string is missing, the content label is left empty rather than showing a partly
        // formatted text.
        SQL_STRINGDATA_ stringDataSiteName = SQL_STRINGDATA_.GetData(9502u);
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_267_CALNERO_TITLE);

        m_1_Title.text = (stringData == null) ? string.Empty : stringData.pString;

        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_268_CALNERO_CONTENT);

        m_1_Content.text = (stringData == null || stringDataSiteName == null) ? string.Empty : string.Format(stringData.pString, stringDataSiteName.pString);

        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_269_CALNERO_TWENTY_YOLD_CONTENT);

        m_1_TwentyYearsOld_Content.text = (stringData == null) ? string.Empty : stringData.pString;

        // Listeners are assigned with = every time panel 1 opens, including after a return from
        // panel 2, so each assignment replaces the previous handler instead of adding another.
        m_1_TwentyYearsOld.onClick = onTwentyYearsOldClick;


        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_275_CALNERO_SKIP_CONTENT);

        // Only the checkbox caption is set here. The checkbox keeps its current state, so a return
        // from panel 2 keeps the player's earlier choice.
        m_1_NeverCheckifTwentyContent.text = (stringData == null) ? string.Empty : stringData.pString;




        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_270_CALNERO_NOT_TWENTY_CONTENT);

        m_1_NotTwentyYearsOld_Content.text = (stringData == null) ? string.Empty : stringData.pString;

        m_1_NotTwentyYearsOld.onClick = onNotTwentyYearsOldClick;

        m_1_Exit.onClick = onExitButtonClick;
    }

    /// <summary>
    /// Closing without confirmation does not write the stored flag and does not notify m_Target.
    /// Only m_OnCloseOutSideActive runs.
    /// </summary>
    private void onExitButtonClick(GameObject receivedActive)
    {
        Unity3DTools.DestroyGameObject(this);

        if (m_OnCloseOutSideActive != null)
        {
            m_OnCloseOutSideActive();
        }
    }
    #endregion

    #region Twenty Years Old
    private void onTwentyYearsOldClick(GameObject receivedActive)
    {
        disableAll();

        startDetail2();
    }

    private void onNotTwentyYearsOldClick(GameObject receivedActive)
    {
        disableAll();

        startDetail3();
    }
    #endregion

    #region Detail 2
    private void startDetail2()
    {
        Unity3DTools.SetGameObjectActive(m_CALNERODetail_2, true);

        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_274_20YEARSOLD_TITLE);
        

        m_2_Title.text = (stringData == null) ? string.Empty : stringData.pString;

        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_276_20YEARSOLD_CONTENT);
        m_2_Content.text = (stringData == null) ? string.Empty : stringData.pString;

        m_2_Confirm.onClick = onOverTwentyOldCinfirmClick;
        m_2_Refusal.onClick = restartDetail;

       
        

    }

    /// <summary>
    /// The checkbox state is written before m_Target is notified, so the stored flag is already in
    /// place for whatever the message starts.
    /// </summary>
    private void onOverTwentyOldCinfirmClick(GameObject receivedActive)
    {
        disableAll();


        SystemSetting.setStoreTwentyStates(m_1_NeverCheckifTwenty.isChecked);
        Unity3DTools.DestroyGameObject(this);

        if (m_Target != null && string.IsNullOrEmpty(m_TargetMethod) == false)
        {
            m_Target.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Bound to panel 2's refusal. It rebuilds panel 1 from scratch with fresh texts and listeners.
    /// </summary>
    private void restartDetail(GameObject receivedActive)
    {
        disableAll();

        startDetail1();
    }
    #endregion

    #region Detail 3
    private void startDetail3()
    {
        Unity3DTools.SetGameObjectActive(m_CALNERODetail_3, true);

        SQL_STRINGDATA_ stringDataSiteName = SQL_STRINGDATA_.GetData(9502u);
        
        
        SQL_STRINGDATA_ stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_271_NOT_TWENTY_YEARS_OLD_TITLE);

        m_3_Title.text = (stringData == null) ? string.Empty : stringData.pString;

        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_272_NOT_TWENTY_YEARS_OLD_CONTENT_1);
        // Placeholders {0} and {1} both receive the same string 9502, so the format text can use
        // it twice.
        m_3_Content1.text = (stringData == null || stringDataSiteName == null) ? string.Empty : string.Format(stringData.pString,
            stringDataSiteName.pString,
            stringDataSiteName.pString);

        stringData = SQL_STRINGDATA_.GetData(STRINGDATA_DEFINE.STR_WD_273_NOT_TWENTY_YEARS_OLD_CONTENT_2);
        m_3_Content2.text = (stringData == null || stringDataSiteName == null) ? string.Empty : string.Format(stringData.pString,
            stringDataSiteName.pString,
            stringDataSiteName.pString);

        m_3_Confirm.onClick = onNotOverTwentyOldCinfirmClick;
        m_3_Refusal.onClick = onExitButtonClick;
    }
    
    /// <summary>
    /// Confirming panel 3 notifies m_Target in the same way as panel 2's confirm, but it does not
    /// write the stored flag, so the panels appear again on the next startCALNERO.
    /// </summary>
    private void onNotOverTwentyOldCinfirmClick(GameObject receivedActive)
    {
        disableAll();

        Unity3DTools.DestroyGameObject(this);

        if (m_Target != null && string.IsNullOrEmpty(m_TargetMethod) == false)
        {
            m_Target.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
    }


    #endregion
    #endregion
}
