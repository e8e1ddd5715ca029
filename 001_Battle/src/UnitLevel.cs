/*
 * Shows the level of the build record that a BuildingUnit finds for its plot. Assigning buildUnit
 * refreshes at once. A null unit or a plot with no record clears the text and hides this object;
 * otherwise the object is activated with buildinglevel as its text.
 */
using UnityEngine;
using ObleFen.GameManager.Town;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

using _STRING_ = ObleFen.GameData.SQLString._STRINGDATA_;

public class UnitLevel : MonoBehaviour 
{
	public UILabel LvLabel = null;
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
		if(m_recordBuildUnit != null && (recordBuild = m_recordBuildUnit.recordBuildUnit) != null)
		{
			Unity3DTools.SetGameObjectActive(gameObject, true);
			
			LvLabel.text = recordBuild.buildinglevel.ToString();
		}
		else
		{
			LvLabel.text = string.Empty;
			Unity3DTools.SetGameObjectActive(gameObject, false);
		}
	}
}
