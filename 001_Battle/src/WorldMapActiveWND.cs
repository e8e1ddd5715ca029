/*
 * Shows details for one world-map unit: assigning worldUnit stores it and refreshes the title,
 * coordinate, level and range labels.
 */
using System;
using Utilities.GUI.Common;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using UnityEngine;

public class WorldMapActiveWND : MonoBehaviour
{

    public UILabel TitleName;
    public UILabel RangLabel;
    public UILabel CoordLabel;
    public UILabel TargetLevel;

    public UIEventListener CancelBtn;


    WorldUnit m_WorldUnit;

    public WorldUnit worldUnit
    {
        get { return m_WorldUnit; }
        set { 
            m_WorldUnit = value;
            SetLabel();
        }
    }

    public void SetLabel()
    {
        // Monster camps get a title formatted with their level from string entry 5007; every other
        // type shows its wild map name.
        if (worldUnit.Type != WorldUnit.MAPTYPE.MONSTER_CAMP)
            TitleName.text = SQLWildMap._WILDMAPUNITDATA_.getWildMapName(worldUnit.WildMapUnitData);
        else
            TitleName.text = string.Format(SQLString._STRINGDATA_.GetData(5007u).pString,worldUnit.Level);
         CoordLabel.text = worldUnit.Coord;
         TargetLevel.text = worldUnit.Level.ToString();
         // Shown with one decimal, so a range of 3.46 reads "3.5".
         RangLabel.text = worldUnit.fRange.ToString("F1");
    }
  
}
