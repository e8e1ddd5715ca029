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
public class Ranking_WorldBattle_Month : MonoBehaviour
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

    ArrayParams<WorldBattleMonthUnit> m_WorldBattleMonthParams = null;
    public ArrayParams<WorldBattleMonthUnit> worldBattleMonthParams { get { return m_WorldBattleMonthParams; } }

    void OnEnable()
    {
        titlePlain.text = SQLString._STRINGDATA_.GetData(12001).pString;
        titlePlayName.text = SQLString._STRINGDATA_.GetData(13007).pString;
        titleLv.text = SQLString._STRINGDATA_.GetData(12006).pString;
        titleWorldMapPoint.text = SQLString._STRINGDATA_.GetData(5247).pString;
    }

    /// <summary>
    /// Asks for one page of the month's ranking. A page past the last comes back empty and the page
    /// shown stays.
    /// </summary>
    void GetWorldBattleMonth(int receivedPage)
    {
        Dictionary<string, string> _Params = ClientParams.pushSID();
        _Params.Add("page", receivedPage.ToString());
        RequestFlowManager.postRequest(RankPostDomain.WORLDBATTLEMONTH, _Params,
            (BaseParams receivedParams) =>
            {
                RankParams _RankParams = new RankParams(receivedParams.jsonObject);
                ArrayParams<WorldBattleMonthUnit> _List = _RankParams.worldBattleMonthUnitLists;
                if (_List == null || (receivedPage != FIRSTPAGE && _List.Count == 0))
                    return;

                m_Page = receivedPage;
                m_WorldBattleMonthParams = _List;
                UpdateRank();
            }, null);
    }

    void NextPage()
    {
        GetWorldBattleMonth(m_Page + 1);
    }

    void FrontPage()
    {
        if (m_Page > FIRSTPAGE)
            GetWorldBattleMonth(m_Page - 1);
    }

    // The previous page's rows are removed, then a row is cloned for each unit of the page.
    void UpdateRank()
    {
        UIGrid _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        foreach (WorldBattleRecord_Month _Old in _Grid.GetComponentsInChildren<WorldBattleRecord_Month>())
            Unity3DTools.DestroyGameObject(_Old.gameObject);

        DownLoadManage.LoadUI(this,
                              TargetLayer.MID_LAYER,
                              "Rank",
                              typeof(WorldBattleRecord_Month).Name,
                              _Grid.gameObject,
                              (GameObject receivedLoad) =>
                              {
                                    UIGrid _LocalGrid = m_Darg.GetComponentInChildren<UIGrid>();
                                    Unity3DTools.SetGameObjectActive(receivedLoad, false);

                                    foreach (WorldBattleMonthUnit _Unit in m_WorldBattleMonthParams.GetAll())
                                    {
                                        GameObject _Instance = Instantiate(receivedLoad) as GameObject;
                                        _Instance.transform.parent = _LocalGrid.transform;
                                        _Instance.transform.localPosition = Vector3.zero;
                                        Unity3DTools.SetGameObjectActive(_Instance, true);

                                        WorldBattleRecord_Month _Record = _Instance.GetComponent<WorldBattleRecord_Month>();
                                        _Record.opeartorDragPanel = m_Darg;
                                        _Record.WorldBattleUnit_Month = _Unit;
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
        GetWorldBattleMonth(FIRSTPAGE);
    }
}
