/*
 * Shows a building's name on a background whose width follows the name length. Assigning buildUnit
 * refreshes at once. Without a unit or record, the text is cleared, the width is reset to 34 and
 * the object is hidden.
 */
using UnityEngine;
using ObleFen.GameManager.Town;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

using _STRING_ = ObleFen.GameData.SQLString._STRINGDATA_;


public class UnitName : MonoBehaviour
{
    public UILabel NameLabel = null;
    public UISprite m_BG = null;
    [HideInInspector]
    private BuildingUnit m_recordBuildUnit = null;

    public BuildingUnit buildUnit
    {
        set
        {
            m_recordBuildUnit = value;
            updateLabel();
        }
    }

    private void updateLabel()
    {
        BuildUnit recordBuild = null;
        if (m_recordBuildUnit != null && (recordBuild = m_recordBuildUnit.recordBuildUnit) != null)
        {
            Unity3DTools.SetGameObjectActive(gameObject, true);
            
            // buildingData is preferred and qBuildingData is the fallback. If both are null, the
            // label is shown but keeps its earlier text and width.
            if(recordBuild.buildingData != null) 
            {
                NameLabel.text = recordBuild.buildingData.pName.ToString();
                // The width is 34 for the first character plus 24 for each further one. For
                // example, a 3-character name gives 34 + 2 × 24 = 82.
                m_BG.transform.localScale = new Vector3(34 + (recordBuild.buildingData.pName.Length - 1) * 24, m_BG.transform.localScale.y, m_BG.transform.localScale.z);
            }
            else if(recordBuild.qBuildingData != null)
            {
                NameLabel.text = recordBuild.qBuildingData.pName.ToString();
                m_BG.transform.localScale = new Vector3(34 + (recordBuild.qBuildingData.pName.Length - 1) * 24, m_BG.transform.localScale.y, m_BG.transform.localScale.z);
            }
            
        }
        else
        {
            NameLabel.text = string.Empty;
            m_BG.transform.localScale = new Vector3(34, m_BG.transform.localScale.y, m_BG.transform.localScale.z);
            Unity3DTools.SetGameObjectActive(gameObject, false);
        }
    }
}
