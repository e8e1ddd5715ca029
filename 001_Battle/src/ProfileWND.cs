/*
 * Runs the profile window. SetupListener loads the TownDetails object and fills a draggable grid
 * with one entry per town. It also wires the introduction edit button, fills the guild labels from
 * GData, and starts a lieutenant talk whose end shows the command submenu. Separately, OnEnable
 * binds every ParamsCallBack child to the user params so their labels show pushed values, and
 * OnDisable unbinds them.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.InterfaceManager;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData;
using ObleFen.GameData.SQLLieutenantTalk;

[AddComponentMenu("")]
public class ProfileWND : MonoBehaviour {
  #region 公開成員函式
  public GameObject Group;

  public UILabel AllPeopleLabel;

  public UILabel GuildName, GuildLV, GuildTitle, GuildPeople, GuildRank;

  public UIEventListener introductionChangeBtn;

  public UIInput introductionInput;

  public UIDraggablePanel m_TownDragPanel;

  /// <summary>
  /// 重設角色簡介監聽
  /// </summary>
  public void SetupListener() {
    // onTownDetailsLoadFinish receives the loaded TownDetails object, which becomes the template
    // for the town list.
    DownLoadManage.LoadUI( this, GLoader.TargetLayer.MainLayer, "Profile", typeof( TownDetails ).Name,
                           onTownDetailsLoadFinish, null );

    this.introductionChangeBtn.onClick = this.onIntroductionChangeBtnClick;

    this.setLabel();

    this.finishActive();
  }
  #endregion

  #region 私用成員函式
  /// <summary>
  /// The received object serves only as a template: it is hidden, cloned once per town, and
  /// destroyed at the end, so only the clones remain in the grid.
  /// </summary>
  private void onTownDetailsLoadFinish( GameObject receivedActive ) {
    Unity3DTools.SetGameObjectActive( receivedActive, false );

    TownParams currentTownsParam = GData.Instance.GetParam<TownParams>();

    uint uAll = 0u;

    UIGrid insGrid = m_TownDragPanel.GetComponentInChildren<UIGrid>();

    // Clones are numbered with at least two digits, so the town at index 2 becomes TownDetails_02;
    // from index 100 the suffix grows to three digits.
    const string cObjectNameAppend = "_{0:D2}";
    string sTemp = typeof( TownDetails ).Name;

    int i = 0;

    foreach( TownUnit theUnit in currentTownsParam.GetAll() ) {
      GameObject goNew = GameObject.Instantiate( receivedActive ) as GameObject;
      goNew.name = sTemp + string.Format( cObjectNameAppend, i );
      goNew.transform.parent = insGrid.transform;
      goNew.transform.localPosition = Vector3.zero;
      // UIDragPanelContents links each clone to m_TownDragPanel so that drags starting on an entry
      // scroll the list.
      UIDragPanelContents insUIDragPanelContents = goNew.AddComponent<UIDragPanelContents>();
      insUIDragPanelContents.draggablePanel = m_TownDragPanel;

      Unity3DTools.SetGameObjectActive( goNew, true );

      TownDetails insTowmDetails = goNew.GetComponent<TownDetails>();
      // Assigning displayTownUnit fills the entry's labels through its setter. setEventLisenter
      // must come after it, since it checks the same unit to decide whether to wire a click.
      insTowmDetails.displayTownUnit = theUnit;
      insTowmDetails.setEventLisenter();

      // The total is the sum of every town's uAllPeople: towns of 120 and 80 people show 200, and
      // no towns show 0.
      uAll += theUnit.uAllPeople;
      ++i;
    }

    this.AllPeopleLabel.text = uAll.ToString();

    // Asks the grid to lay out the new children, which were all placed at the local origin.
    insGrid.repositionNow = true;

    Unity3DTools.DestroyGameObject( receivedActive );
  }

  private void onIntroductionChangeBtnClick( GameObject receivedActive ) {
    // Removing the handler blocks a second request while one is pending; the response callback
    // puts it back.
    this.introductionChangeBtn.onClick = null;

    UserParams currentParams = GData.Instance.GetParam<UserParams>();

    Dictionary<string, string> userParm = new Dictionary<string, string>();
    userParm.Add( "introduction", this.introductionInput.text );

    RequestFlowManager.postRequest( "userintroductionset_.php", ClientParams.pushSID( userParm ),
      delegate( BaseParams receivedParams ) {
        Newtonsoft.Json.Linq.JToken tmpJToken = null;
        // The cached introduction is updated only when the response carries an introduction field;
        // the button is re-wired either way.
        if( receivedParams.tryGetValue( USERPARAMS.introduction.ToString(), out tmpJToken ) ) {
          currentParams.pIntroduction = tmpJToken.ToString();
        }

        this.introductionChangeBtn.onClick = this.onIntroductionChangeBtnClick;
      }
    );
  }

  private void setLabel() {
    SQLString._STRINGDATA_ insSTRINGDATA = SQLString._STRINGDATA_.GetData( 12012u );

    // A missing string entry leaves the title blank.
    this.GuildTitle.text = ( insSTRINGDATA == null ) ? string.Empty : insSTRINGDATA.pString;

    GuildUnit curGuildUnit = GData.Instance.GetParam<GuildUnit>();

    // The guild group is shown only when a GuildUnit exists; otherwise the name, level and member
    // labels are not written.
    Unity3DTools.SetGameObjectActive( this.Group, ( curGuildUnit != null ) );

    if( curGuildUnit != null ) {
      this.GuildName.text = curGuildUnit.pName;

      this.GuildLV.text = curGuildUnit.nLevel.ToString();

      this.GuildPeople.text = curGuildUnit.nMembercount.ToString();
    }

    GuildMemberUnit curGuildMemberUnit = GData.Instance.GetParam<GuildMemberUnit>();
    // The rank label is set independently of the group and is blank when no GuildMemberUnit
    // exists.
    this.GuildRank.text = ( curGuildMemberUnit != null ) ? curGuildMemberUnit.pRank : string.Empty;
  }

  private void finishActive() {
    UserParams currentUserData = GData.Instance.GetParam<UserParams>();
    GameRecordParams gameRecordParams = GData.Instance.GetParam<GameRecordParams>();

    // The talk is given this object and the name onSpeakFinish, the method that shows the command
    // submenu.
    LieutenantTalkWND.startlieutenantTalk( LieutenantTalkType.kProfileUpDate, currentUserData, gameRecordParams,
      ClientParams.NOWSERVERUTCTIME, false, this.gameObject, "onSpeakFinish" );
  }

  private void onSpeakFinish() {
    MainControll_Frame.setControllStatus( MainControll_Frame.MAINTYPE.CommandSub, MainControll_Frame.STATUS.SHOW );
  }
  #endregion

  #region override MonoBehaviour 成員函式
  void OnEnable() {
    UserParams callerParams = GData.Instance.GetParam<UserParams>();

    ParamsCallBackInterface callCallerParams = callerParams;

    // The true argument includes inactive children, so hidden labels are bound too. Each child
    // first has callRemoveDelegate called, then gets the user params as caller and a callback that
    // writes the pushed string into its own UILabel, and is then pushed again.
    foreach( ParamsCallBack recordParamsCallBack in this.GetComponentsInChildren<ParamsCallBack>( true ) ) {
      recordParamsCallBack.callRemoveDelegate();
      recordParamsCallBack.callerInterface = callCallerParams;
      recordParamsCallBack.callBack = delegate( string pStrValue ) {
        UILabel callUILabel = recordParamsCallBack.GetComponent<UILabel>();
        callUILabel.text = pStrValue;
        return;
      };
      recordParamsCallBack.callPushDelegate();
    }
  }

  void OnDisable() {
    // Calls callRemoveDelegate on each child, inactive ones included, mirroring the binding made
    // in OnEnable.
    foreach( ParamsCallBack recordParamsCallBack in this.GetComponentsInChildren<ParamsCallBack>( true ) ) {
      recordParamsCallBack.callRemoveDelegate();
    }
  }
  #endregion
}
