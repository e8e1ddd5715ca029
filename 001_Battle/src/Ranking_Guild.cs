/*
 * Fills a scrollable guild ranking list. Start passes GetGuildRankingDatas to
 * Message.processMessage with the localized wait text, and that method posts guildrankget_.php
 * with the session id. On success the reply is parsed into guild rank units and UpdateRank loads
 * the GuildRankBtn template under the panel's UIGrid. It clones the template once per unit, gives
 * each clone the drag panel and its unit, then closes the wait message, destroys the template and
 * asks the grid to reposition. OnEnable sets the column headers from the string table each time
 * the list is shown.
 */
using UnityEngine;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Rank;
using ObleFen.GameManager.Guild;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class Ranking_Guild : MonoBehaviour
{
    // 길드 리스트를 출력해주는 곳

    public UIDraggablePanel m_Darg;


    public UILabel titlePlain;
    public UILabel titleGuildName;
    public UILabel titlePrestige;
    public UILabel titleVicePrestige;
    public UILabel titleLevel;
    public UILabel titlePeople;
    public UILabel titlePopularity;

    /// <summary>
    /// Stays null until the server replies; UpdateRank builds no rows while it is null or empty.
    /// </summary>
    ArrayParams<GuildRankUnit> m_GuildRankParams = null;
    public ArrayParams<GuildRankUnit> guildRankParams { get { return m_GuildRankParams; } }

    void OnEnable()
    {
        titlePlain.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.NUMBEROFPLAIN).pString;
        titleGuildName.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.GUILDNAME).pString;
        titlePrestige.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.GUILDPRESTIGE).pString;
        // The vice-prestige column gets no header in this list and is shown blank.
        titleVicePrestige.text = string.Empty;
        titleLevel.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.MERCLEVEL).pString;
        titlePeople.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.GUILDNUMBER).pString;
        titlePopularity.text = SQLString._STRINGDATA_.GetData((uint)RANKTABLEINDEX.GUILDPOPULAR).pString;
    }
    

    void GetGuildRankingDatas()
    {
        // Message.destroyCurrent is the failure callback, so the wait message also closes when the
        // request fails.
        RequestFlowManager.postRequest("guildrankget_.php", 
                                       ClientParams.pushSID(),
                                       (BaseParams receivedParams) =>
                                       {
                                          RankParams _RankParams = new RankParams(receivedParams.jsonObject);
                                          m_GuildRankParams = _RankParams.guildRankUnitLists;

                                          UpdateRank();
                                       }, 
                                       Message.destroyCurrent);



    }

    void UpdateRank()
    {
        // This lookup only supplies the parent for the loaded template; the callback looks the
        // grid up again.
        UIGrid _Grid = m_Darg.GetComponentInChildren<UIGrid>();
        DownLoadManage.LoadUI(this,
                                TargetLayer.MID_LAYER,
                                    "Rank",
                                        typeof(GuildRankBtn).Name,
                                            _Grid.gameObject,
                                                (GameObject receivedLoad) =>
                                                {
                                                    UIGrid _LocalGrid = m_Darg.GetComponentInChildren<UIGrid>();
                                                    // The template is hidden so it never shows as a row;
                                                    // only the clones are activated.
                                                    Unity3DTools.SetGameObjectActive(receivedLoad, false);
                                                    // UnitList에 있다면 데이터를 넣어줘서 셋업을 한다.
                                                    if (m_GuildRankParams != null)
                                                    {
                                                        if (m_GuildRankParams.Count > 0)
                                                        {
                                                            foreach (GuildRankUnit _Unit in m_GuildRankParams.GetAll())
                                                            {
                                                                // One clone per unit, e.g. a reply with 3 guilds
                                                                // yields 3 rows.
                                                                GameObject _Instance = Instantiate(receivedLoad) as GameObject;
                                                                // Rows start at local zero; the grid spreads them
                                                                // out once repositionNow is set below.
                                                                _Instance.transform.parent = _LocalGrid.transform;
                                                                _Instance.transform.localPosition = Vector3.zero;
                                                                Unity3DTools.SetGameObjectActive(_Instance, true);

                                                                GuildRankBtn _RankBtn = _Instance.GetComponent<GuildRankBtn>();
                                                                _RankBtn.opeartorDragPanel = m_Darg;
                                                                _RankBtn.opeartorGuildUnit = _Unit;
                                                            }
                                                        }
                                                    }

                                                    // On success the wait message is closed here, after
                                                    // the rows exist.
                                                    Message.destroyCurrent();

                                                    // Only the template is destroyed; the clones stay
                                                    // under the grid.
                                                    Unity3DTools.DestroyGameObject(receivedLoad);
                                                    _LocalGrid.repositionNow = true;

                                                },
                                            null);
    }

    void Start()
    {
        SQLString._STRINGDATA_ _Wait = SQLString._STRINGDATA_.GetData((uint)STRING258.WAITSENDDATA);
        // Falls back to an empty wait text when the string lookup returns null.
        Message.processMessage(this, (_Wait == null) ? string.Empty : _Wait.pString, GetGuildRankingDatas);
    }
}
