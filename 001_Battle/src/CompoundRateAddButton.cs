/*
 * Shows one rate-boost option in a list. Assigning ownSelectedAddUnits fills a cost title and a
 * description line, and releaseSelf takes the button out of its grid and drag panel before
 * destroying it.
 */
using UnityEngine;

[AddComponentMenu(null)]
public class CompoundRateAddButton : MonoBehaviour
{
    [HideInInspector]
    private ObleFen.GameManager.MercenarySkills.SkillRateAddUnit m_OwnSelectedAddUnits;
    public ObleFen.GameManager.MercenarySkills.SkillRateAddUnit ownSelectedAddUnits
    {
        get { return m_OwnSelectedAddUnits; }
        set 
        { 
            m_OwnSelectedAddUnits = value;
            resetDetails();
        }
    }

    public UILabel m_TitleLabel;
    public UILabel m_ContentLabel;
    public UISprite m_SelectedMark;
    public UISprite m_CurrencyTypeMark;

    [HideInInspector]
    private ObleFen.Utilities.Common.CurrencyType m_CurrentCurrencyType;
    public ObleFen.Utilities.Common.CurrencyType currentCurrencyType
    {
        get { return m_CurrentCurrencyType; }
        set { m_CurrentCurrencyType = value; }
    }

    /// <summary>
    /// With no unit, both labels and the currency mark are emptied. Otherwise the title shows the
    /// cost, and the content joins a fixed lead string with a formatted string built from the odds
    /// label for the unit's state type and its added odds.
    /// </summary>
    private void resetDetails()
    {
        if (null == m_OwnSelectedAddUnits)
        {
            m_TitleLabel.text = string.Empty;
            m_ContentLabel.text = string.Empty;

            m_CurrencyTypeMark.spriteName = string.Empty;
            m_CurrencyTypeMark.MakePixelPerfect();
        }
        else
        {
            m_TitleLabel.text = m_OwnSelectedAddUnits.uNeedCurrency.ToString();
    
            ObleFen.GameData.SQLString._STRINGDATA_ pFrontString = ObleFen.GameData.SQLString._STRINGDATA_.GetData(4303);

            ObleFen.GameData.SQLString._STRINGDATA_ pOdds = null;
            // Only LEVELUP and SYNTHESIS have an odds label. Any other state leaves pOdds null, so
            // the content shows only the lead string.
            switch(m_OwnSelectedAddUnits.skillStateType)
            {
                case ObleFen.GameManager.MercenarySkills.SkillStateType.LEVELUP:
                    pOdds = ObleFen.GameData.SQLString._STRINGDATA_.GetData(4306);
                    break;
                case ObleFen.GameManager.MercenarySkills.SkillStateType.SYNTHESIS:
                    pOdds = ObleFen.GameData.SQLString._STRINGDATA_.GetData(4307);
                    break;
            }

            ObleFen.GameData.SQLString._STRINGDATA_ pLastString = ObleFen.GameData.SQLString._STRINGDATA_.GetData(4337); 

            string _strFrontString = (null == pFrontString) ? string.Empty : pFrontString.pString;
            // P0 renders the odds as a whole percentage, for example 0.15 as 15% (spacing follows
            // the current culture).
            string _strLastString = (null == pLastString || null == pOdds) ? string.Empty : string.Format(pLastString.pString, pOdds.pString, m_OwnSelectedAddUnits.dAddOdds.ToString("P0"));

            m_ContentLabel.text = _strFrontString + _strLastString;
        }
    }

    public void releaseSelf()
    { 
        // Detaching from the parent and from the drag panel first takes the button out of the
        // grid's children and the panel's contents before the destroy call.
        transform.parent = null;
        UIDragPanelContents _contents = GetComponent<UIDragPanelContents>();
        if(null != _contents)
            _contents.draggablePanel = null;

        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(this);
    }
}
