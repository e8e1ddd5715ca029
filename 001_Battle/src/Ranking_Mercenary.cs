/*
 * Fills a scrollable mercenary ranking list. Start posts mercrankget_.php with the session id, and
 * the reply becomes mercenary rank units. UpdateRank then loads the MercRankBtn template under the
 * panel's UIGrid, clones one row per unit with the drag panel and unit attached, destroys the
 * template and repositions the grid. Assigning mercRankParams runs the same rebuild. OnEnable
 * fills the column headers from the string table each time the list is shown, cutting two of them
 * short.
 */
using UnityEngine;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Rank;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class Ranking_Mercenary : MonoBehaviour
{
    public UIDraggablePanel m_Darg;

    public UILabel titlePlain;
    public UILabel titleMercName;
    public UILabel titleRarity;
    public UILabel titleRace;
    public UILabel titleContract;
    public UILabel titleLv;
    public UILabel titleUnit;
    public UILabel titleLeaderShip;
    public UILabel titleAttack;
    public UILabel titleDefense;

    /// <summary>
    /// UpdateRank iterates this list without a null check, so it must be set before any rebuild
    /// runs.
    /// </summary>
    ArrayParams<MercRankUnit> m_MercRankParams = null;
    public ArrayParams<MercRankUnit> mercRankParams
    {
        get { return m_MercRankParams; }
        set 
        { 
            // Rebuilds at once; UpdateRank adds new rows but leaves children already in the grid
            // in place.
            m_MercRankParams = value;
            UpdateRank();
        }
    }

    void OnEnable()
    {

        titlePlain.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.NUMBEROFPLAIN).pString;
        titleMercName.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCNAME).pString;
        // Keeps only the first two characters, e.g. "ABCD" becomes "AB"; the string needs at least
        // two.
        titleRarity.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCRECOGNITION).pString.Substring(0, 2);
        titleRace.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.RACE).pString;
        // Keeps only the first five characters, so the string needs at least five.
        titleContract.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.UNITCONTRACT).pString.Substring(0, 5);
        titleLv.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCLEVEL).pString;
        titleUnit.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCUNIT).pString;
        titleLeaderShip.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCLEADERSHIP).pString;
        titleAttack.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCATTACK).pString;
        titleDefense.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCDEFENSE).pString;
    }

    void GetMerc()
    {
        // The failure callback is null, and no wait message is opened for this request.
        RequestFlowManager.postRequest("mercrankget_.php", ClientParams.pushSID(),
            (BaseParams receivedParams) =>
            {
                RankParams _RankParams = new RankParams(receivedParams.jsonObject);
                m_MercRankParams = _RankParams.mercRankUnitLists;

                UpdateRank();
            }, null);
    }

    // 랭킹 유닛이 업데이트되면 해당 유닛이 갱신될 수 있도록 기본 틀을 제공해준다.
    // Unit Btn은 별도로 만들어줘야 한다.
    void UpdateRank()
    {
        //현재 그리드의 위치를 얻어온다.
        UIGrid _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        DownLoadManage.LoadUI(this, 
                              TargetLayer.MID_LAYER,
                              "Rank", 
                              typeof(MercRankBtn).Name,
                              _Grid.gameObject,
                              (GameObject receivedLoad) =>
                              {
                                    UIGrid _LocalGrid = m_Darg.GetComponentInChildren<UIGrid>();
                                    // The template is hidden so it never shows as a row; only the
                                    // clones are activated.
                                    Unity3DTools.SetGameObjectActive(receivedLoad, false);
                                    // UnitList에 있다면 데이터를 넣어줘서 셋업을 한다.

                                    foreach (MercRankUnit _Unit in m_MercRankParams.GetAll())
                                    {
                                        // One clone per unit, e.g. 5 mercenaries give 5 rows at
                                        // local zero until the grid repositions them.
                                        GameObject _Instance = Instantiate(receivedLoad) as GameObject;
                                        _Instance.transform.parent = _LocalGrid.transform;
                                        _Instance.transform.localPosition = Vector3.zero;
                                        Unity3DTools.SetGameObjectActive(_Instance, true);

                                        MercRankBtn _RankBtn = _Instance.GetComponent<MercRankBtn>();
                                        _RankBtn.opeartorDragPanel = m_Darg;
                                        _RankBtn.mercUnit = _Unit;
                                    }

                                    // Only the template is destroyed; the rows remain under the
                                    // grid.
                                    Unity3DTools.DestroyGameObject(receivedLoad);
                                    _LocalGrid.repositionNow = true;
                              }, 
                              null);



    }

    void Start()
    {
        // The list is requested once per Start; later refreshes come through the mercRankParams
        // setter.
        GetMerc();
    }
}
