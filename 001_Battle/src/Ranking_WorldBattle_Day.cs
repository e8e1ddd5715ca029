using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Rank;
using ObleFen.Common.RANK_DEFINE;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class Ranking_WorldBattle_Day : MonoBehaviour
{
    /// <summary>
    /// The first page; the server answers each page's rows with their places.
    /// </summary>
    const int FIRSTPAGE = 1;

    public UIDraggablePanel m_Darg;

    public UILabel titlePlain;
    public UILabel titlePlayName;
    public UILabel titleLv;
    public UILabel titleWorldMapPoint;

    int m_Page = FIRSTPAGE;

    ArrayParams<WorldBattleDayUnit> m_WorldBattleDayParams = null;
    public ArrayParams<WorldBattleDayUnit> worldBattleDayParams { get { return m_WorldBattleDayParams; } }

    void OnEnable()
    {
        titlePlain.text = SQLString._STRINGDATA_.GetData(12001).pString;
        titlePlayName.text = SQLString._STRINGDATA_.GetData(13007).pString;
        titleLv.text = SQLString._STRINGDATA_.GetData(12006).pString;
        titleWorldMapPoint.text = SQLString._STRINGDATA_.GetData(5247).pString;
    }

    /// <summary>
    /// Asks for one page of the day's ranking. A page past the last comes back empty and the page
    /// shown stays.
    /// </summary>
    void GetWorldBattleDay(int receivedPage)
    {
        Dictionary<string, string> _Params = ClientParams.pushSID();
        _Params.Add("page", receivedPage.ToString());
        RequestFlowManager.postRequest(RankPostDomain.WORLDBATTLEDAY, _Params,
            (BaseParams receivedParams) =>
            {
                RankParams _RankParams = new RankParams(receivedParams.jsonObject);
                ArrayParams<WorldBattleDayUnit> _List = _RankParams.worldBattleDayUnitLists;
                if (_List == null || (receivedPage != FIRSTPAGE && _List.Count == 0))
                    return;

                m_Page = receivedPage;
                m_WorldBattleDayParams = _List;
                UpdateRank();
            }, null);
    }

    void NextPage()
    {
        GetWorldBattleDay(m_Page + 1);
    }

    void FrontPage()
    {
        if (m_Page > FIRSTPAGE)
            GetWorldBattleDay(m_Page - 1);
    }

    // The previous page's rows are removed, then a row is cloned for each unit of the page.
    void UpdateRank()
    {
        UIGrid _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        foreach (WorldBattleRecord_Day _Old in _Grid.GetComponentsInChildren<WorldBattleRecord_Day>())
            Unity3DTools.DestroyGameObject(_Old.gameObject);

        DownLoadManage.LoadUI(this,
                              TargetLayer.MID_LAYER,
                              "Rank",
                              typeof(WorldBattleRecord_Day).Name,
                              _Grid.gameObject,
                              (GameObject receivedLoad) =>
                              {
                                    UIGrid _LocalGrid = m_Darg.GetComponentInChildren<UIGrid>();
                                    Unity3DTools.SetGameObjectActive(receivedLoad, false);

                                    foreach (WorldBattleDayUnit _Unit in m_WorldBattleDayParams.GetAll())
                                    {
                                        GameObject _Instance = Instantiate(receivedLoad) as GameObject;
                                        _Instance.transform.parent = _LocalGrid.transform;
                                        _Instance.transform.localPosition = Vector3.zero;
                                        Unity3DTools.SetGameObjectActive(_Instance, true);

                                        WorldBattleRecord_Day _Record = _Instance.GetComponent<WorldBattleRecord_Day>();
                                        _Record.opeartorDragPanel = m_Darg;
                                        _Record.worldBattleUnit_Day = _Unit;
                                    }

                                    // Only the clones stay in the grid.
                                    Unity3DTools.DestroyGameObject(receivedLoad);
                                    _LocalGrid.repositionNow = true;
                              },
                              null);
    }

    void Start()
    {
        RankWND.self.m_NextPageFunc = NextPage;
        RankWND.self.m_FrontPageFunc = FrontPage;
        GetWorldBattleDay(FIRSTPAGE);
    }
}
