/*
 * Unit tab of the military window. On Start, or when getDate is called, it clears the technology
 * list and loads the Technology UI into m_Drag for the base class to fill.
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

public class Military_Unit : TechnologyUI<Military_Unit>
{
    public UIDraggablePanel m_Drag;

    // Use this for initialization
    void Start()
    {
        getDate();
    }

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
