/*
 * Defence tab of the military window. On Start, and whenever getDate is called again, it clears
 * the technology list and loads the Technology UI into m_Drag. The base class's
 * onTechnologyLoadFinish handles the result.
 */
using UnityEngine;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Town;
using ObleFen.InterfaceManager;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager.GameRecord;

public class Military_Def : TechnologyUI<Military_Def>
{
    private const ObleFen.GameData.SQLTechnology_Unit.TECHNOLOGYUNITTYPE g_WndType = ObleFen.GameData.SQLTechnology_Unit.TECHNOLOGYUNITTYPE.DEF;

    public UIDraggablePanel m_Drag;

    // Use this for initialization
    void Start()
    {
        getDate();
    }

    /// <summary>
    /// Public so the list can be rebuilt from outside after Start.
    /// </summary>
    public void getDate()
    {
        loadTechnology();
    }

    private void loadTechnology()
    {
        CleanUpTechnologyList();

        DownLoadManage.LoadUI(m_Drag
            , TargetLayer.MAIN
            , "Build"
            , typeof(Technology).Name
            , onTechnologyLoadFinish);
    }
}
