/*
 * Shows the player-ranking board. On enable it fills the column headers from the string table. On
 * Start it posts a ranking request with the session id. The reply is parsed into the user ranking
 * list, and one UserRankBtn template is loaded into the grid. loadBtn clones the template once per
 * ranked user, links each row to the scroll panel, then destroys the template and repositions the
 * grid.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

// 排序榜 勢利
public class Ranking_Force : MonoBehaviour {

    #region 面板值

    public UIDraggablePanel m_Darg;

    #region UILabel
    /// <summary>
    /// 排名
    /// </summary>
    public UILabel titlePlain;
    /// <summary>
    /// 領導人
    /// </summary>
    public UILabel titlePlayName;
    /// <summary>
    /// 公會名稱
    /// </summary>
    public UILabel titleRGuildName;
    /// <summary>
    /// 國家
    /// </summary>
    public UILabel titleCountry;
    /// <summary>
    /// 等級
    /// </summary>
    public UILabel titleLv;
    /// <summary>
    /// 威望
    /// </summary>
    public UILabel titlePrestige;
    /// <summary>
    /// 兵力
    /// </summary>
    public UILabel titleWorkforce;
    /// <summary>
    /// 戰功
    /// </summary>
    public UILabel titleCrusade;
    #endregion

    /// <summary>
    /// Start初始
    /// </summary>
    private void OnEnable () 
    {
        // Headers are set from string-table ids each time the board is enabled, so they follow the
        // loaded string data.
        titlePlain.text = SQLString._STRINGDATA_.GetData(12001).pString;
        titlePlayName.text = SQLString._STRINGDATA_.GetData(13007).pString;
        titleRGuildName.text = SQLString._STRINGDATA_.GetData(12012).pString;
        titleCountry.text = SQLString._STRINGDATA_.GetData(12013).pString;
        titleLv.text = SQLString._STRINGDATA_.GetData(12006).pString;
        titlePrestige.text = SQLString._STRINGDATA_.GetData(12014).pString;
        titleWorkforce.text = SQLString._STRINGDATA_.GetData(12015).pString;
        titleCrusade.text = SQLString._STRINGDATA_.GetData(12016).pString;

    }

    #endregion

    #region 會員 Linker 寫入區

    /// <summary>
    /// 會員清單。
    /// </summary>
    private ArrayParams<Rank.UserRankUnit> m_UserRankParams;

    /// <summary>
    /// 會員清單。
    /// </summary>
    /// <value>The famille list params.</value>
    public ArrayParams<Rank.UserRankUnit> userRankParams
    {
        get { return m_UserRankParams; }
    }

    /// <summary>
    /// 取得
    /// </summary>
    private void GetUser()
    {
        // The reply arrives asynchronously. The list stays null until it comes back, and only then
        // are rows built.
        RequestFlowManager.postRequest("userrankget_.php", ClientParams.pushSID(),
        delegate (BaseParams receivedParams)
        {
            // The whole reply is parsed as RankParams, and only its user-ranking list is kept.
            var _RankParams = new Rank.RankParams(receivedParams.jsonObject);
            // 會員清單
            m_UserRankParams = _RankParams.userRankUnitLists;
            UpdateRank();
        });
    }

    /// <summary>
    /// 全寫 
    /// </summary>
    private void UpdateRank() 
    {
        var _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        // The template is requested under the grid object, and loadBtn turns it into rows.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "Rank", typeof(UserRankBtn).Name, _Grid.gameObject, loadBtn, null);
	}

    /// <summary>
    /// 執行會員排序
    /// </summary>
    /// <param name="receivedLoad">Received load.</param>
    private void loadBtn(GameObject receivedLoad)
    {
        var _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        // The template is deactivated before cloning, so clones start inactive and are activated
        // once parented and positioned.
        Unity3DTools.SetGameObjectActive(receivedLoad, false);

        foreach (var _Rank in m_UserRankParams.GetAll())
        {
            var _Unit = GameObject.Instantiate(receivedLoad) as GameObject;
            _Unit.transform.parent = _Grid.transform;
            _Unit.transform.localPosition = Vector3.zero;
            Unity3DTools.SetGameObjectActive(_Unit, true);

            var _RankButton = _Unit.GetComponent<UserRankBtn>();
            // The drag panel is linked before the user unit is assigned, so each row can scroll
            // the list when its data is filled in.
            _RankButton.opeartorDragPanel = m_Darg;
            _RankButton.userUnit = _Rank;
        }

        // The template is destroyed after cloning and the grid then lays out every row.
        Unity3DTools.DestroyGameObject(receivedLoad);
        _Grid.repositionNow = true;
    }
	#endregion

    void Start () {
        // The request is sent once, on Start. Re-enabling the board refreshes only the headers,
        // and the war-merit column stays hidden.
        GetUser();
        Unity3DTools.SetGameObjectActive(titleCrusade, false);
    }
}
