using UnityEngine;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Rank;
using ObleFen.Common.RANK_DEFINE;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class Ranking_WorldBattle_Country : MonoBehaviour
{
    public UIDraggablePanel m_Darg;

    public UILabel titlePlain;
    public UILabel titleCountry;
    public UILabel titleWorldMapPoint;

    ArrayParams<WorldBattleCountryUnit> m_WorldBattleCountryParams = null;
    public ArrayParams<WorldBattleCountryUnit> worldBattleCountryParams { get { return m_WorldBattleCountryParams; } }

    void OnEnable()
    {
        titlePlain.text = SQLString._STRINGDATA_.GetData(12001).pString;
        titleCountry.text = SQLString._STRINGDATA_.GetData(12013).pString;
        titleWorldMapPoint.text = SQLString._STRINGDATA_.GetData(5247).pString;
    }

    // The countries' ranking has one page only (RankWND hides the page buttons).
    void GetWorldBattleCountry()
    {
        RequestFlowManager.postRequest(RankPostDomain.WORLDBATTLECOUNTRY, ClientParams.pushSID(),
            (BaseParams receivedParams) =>
            {
                RankParams _RankParams = new RankParams(receivedParams.jsonObject);
                m_WorldBattleCountryParams = _RankParams.worldBattleCountryUnitLists;

                UpdateRank();
            }, null);
    }

    void UpdateRank()
    {
        UIGrid _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        DownLoadManage.LoadUI(this,
                              TargetLayer.MID_LAYER,
                              "Rank",
                              typeof(WorldBattleRecord_Country).Name,
                              _Grid.gameObject,
                              (GameObject receivedLoad) =>
                              {
                                    UIGrid _LocalGrid = m_Darg.GetComponentInChildren<UIGrid>();
                                    Unity3DTools.SetGameObjectActive(receivedLoad, false);

                                    foreach (WorldBattleCountryUnit _Unit in m_WorldBattleCountryParams.GetAll())
                                    {
                                        GameObject _Instance = Instantiate(receivedLoad) as GameObject;
                                        _Instance.transform.parent = _LocalGrid.transform;
                                        _Instance.transform.localPosition = Vector3.zero;
                                        Unity3DTools.SetGameObjectActive(_Instance, true);

                                        WorldBattleRecord_Country _Record = _Instance.GetComponent<WorldBattleRecord_Country>();
                                        _Record.opeartorDragPanel = m_Darg;
                                        _Record.worldBattleUnit_Country = _Unit;
                                    }

                                    // Only the clones stay in the grid.
                                    Unity3DTools.DestroyGameObject(receivedLoad);
                                    _LocalGrid.repositionNow = true;
                              },
                              null);
    }

    void Start()
    {
        GetWorldBattleCountry();
    }
}
