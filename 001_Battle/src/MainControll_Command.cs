/*
 * Builds the main command menu from the player's record. OnEnable copies account points into
 * UserParams, binds each ParamsCallBack label under the object to UserParams, and clears old
 * buttons. rebuildMenu then loads a button template whose callback clones one
 * MainControll_MenuUnit per enabled scene, and it separately shows the lieutenant button with an
 * atlas chosen by the player's lieutenant. Each clone is tracked so clearMenu can destroy it.
 * OnDisable unbinds the labels and drops both param references, which makes rebuildMenu return at
 * once until the next OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.InterfaceManager;
using ObleFen.Utilities.Common;

using GData = ObleFen.GameManager.GData;

/// <summary>
/// メインコントロール：コマンド
/// </summary>
[AddComponentMenu( "ObleFen/MainControll/Command" )]
[RequireComponent( typeof( MainControll_Base ) )]
public partial class MainControll_Command : MonoBehaviour {
    /// <summary>
    /// Sprite names for the normal state and for the hovered and pressed states in the lieutenant
    /// atlas.
    /// </summary>
    private const string TIMAGEBUTTONNORMAL = "a";
    private const string TIMAGEBUTTONPRESS = "b";

    [SerializeField, HideInInspector]
    private UIEventListener m_ActiveListener = null;
    [SerializeField, HideInInspector]
    private GameObject m_ButtonEx = null;
    [SerializeField, HideInInspector]
    private UIImageButton m_LieutenantImageButton = null;
    [SerializeField, HideInInspector]
    private UIDraggablePanel m_DragPanel = null;
    [HideInInspector]
    private UISprite m_LieutenantNewMask = null;

    private UserParams m_CurrentUserParams = null;
    private GameRecordParams m_UserGameRecordParams = null;
    /// <summary>
    /// Every button cloned by addMenuUnit, including the one under buttonEx, so clearMenu can also
    /// remove buttons outside the grid.
    /// </summary>
    private List<GameObject> m_CurrentLoadingObjects = new List<GameObject>();

    /// <summary>
    /// サウンド読み込みをしている際はtrue
    /// </summary>
    private bool m_OnButtonClick;

    /// <summary>
    /// アクティブを取得するリスナー
    /// </summary>
    public UIEventListener activeListener {
        get { return this.m_ActiveListener; }
        set { this.m_ActiveListener = value; }
    }
    /// <summary>
    /// ゲームシステム用の機能のボタン
    /// </summary>
    public GameObject buttonEx {
        get { return this.m_ButtonEx; }
        set { this.m_ButtonEx = value; }
    }
    /// <summary>
    /// 副官のボタン
    /// </summary>
    public UIImageButton lieutenantImageButton {
        get { return this.m_LieutenantImageButton; }
        set { this.m_LieutenantImageButton = value; }
    }
    /// <summary>
    /// 移動パネル
    /// </summary>
    public UIDraggablePanel dragPanel {
        get { return this.m_DragPanel; }
        set { this.m_DragPanel = value; }
    }
    /// <summary>
    /// Newマスク
    /// </summary>
    public UISprite lieutenantNewMask {
        // Read-only; set only when onMenuButtonAtlasLoadFinish creates the new-mark sprite.
        get { return this.m_LieutenantNewMask; }
    }

    /// <summary>
    /// 有効になる時
    /// </summary>
    private void OnEnable() {
        var tAccountParams = GData.Instance.GetParam<AccountParams>();
        this.m_CurrentUserParams = GData.Instance.GetParam<UserParams>();
        // Copies the three account point values into UserParams as strings, keyed by the
        // ACCOUNTPARAMS names.
        this.m_CurrentUserParams.Add( ACCOUNTPARAMS.points.ToString(), tAccountParams.POINTS.ToString() );
        this.m_CurrentUserParams.Add( ACCOUNTPARAMS.vippoints.ToString(), tAccountParams.VIPPOINTS.ToString() );
        this.m_CurrentUserParams.Add( ACCOUNTPARAMS.worldmappoints.ToString(), tAccountParams.WORLDMAPPOINTS.ToString() );

        this.m_UserGameRecordParams = GData.Instance.GetParam<GameRecordParams>();
        var tCallerInterface = (ParamsCallBackInterface)this.m_CurrentUserParams;
        foreach ( var pc in this.GetComponentsInChildren<ParamsCallBack>( true ) ) {
            // A local copy per iteration, so each callback writes to its own label.
            var recordParamsCallBack = pc;
            // Any earlier registration is removed before the interface and callback are replaced
            // and pushed again.
            recordParamsCallBack.callRemoveDelegate();
            recordParamsCallBack.callerInterface = tCallerInterface;
            recordParamsCallBack.callBack = ( string pStrValue ) => {
                var tLabel = recordParamsCallBack.GetComponent<UILabel>();

                tLabel.text = pStrValue;
            };

            recordParamsCallBack.callPushDelegate();
        }
        // Buttons from an earlier enable are destroyed; rebuildMenu must be called to show new
        // ones.
        this.clearMenu();
    }

    /// <summary>
    /// 表示されたボタンたち
    /// </summary>
    private List<MenuButton> allReadyBuildTypeList {
        get {
            var returnValue = new List<MenuButton>();
            // Types already in the grid, inactive ones included, so the load callback does not add
            // duplicates.
            var gridOfBase = this.m_DragPanel.GetComponentInChildren<UIGrid>();
            var allChildren = gridOfBase.GetComponentsInChildren<MainControll_MenuUnit>( true );
            foreach ( var child in allChildren ) {
                returnValue.Add( child.currentType );
            }
            return returnValue;
        }
    }

    /// <summary>
    /// 再構築
    /// </summary>
    public void rebuildMenu() {
        if ( this.m_DragPanel == null || this.m_CurrentUserParams == null || this.m_UserGameRecordParams == null ) return;
        var controllButtons = this.m_UserGameRecordParams.theControllButtons;
        // A zero mask loads no template, so no menu buttons appear; the lieutenant button is
        // handled either way.
        if ( controllButtons != 0 ) {
            DownLoadManage.LoadUI( this, GLoader.TargetLayer.Shining, "MainControll", typeof( MainControll_MenuUnit ).Name, this.onMenuUnitLoadFinish );
        }
        // The lieutenant button is visible only when its bit is set in the control mask.
        NGUITools.SetActive( m_LieutenantImageButton.gameObject, m_CurrentUserParams != null && ( controllButtons & MenuButtonControll.LIEUTENANT_BUTTON ) != 0 );
        if ( NGUITools.GetActive( m_LieutenantImageButton.gameObject ) ) {
            // The lieutenant enum's byte value picks the unit; for example, value 2 loads
            // Lieutenant_2.
            var enumAsByte = (byte)m_CurrentUserParams.lieutenant;

            var pathName = string.Format( "Lieutenant_{0}", enumAsByte.ToString() );
            DownLoadManage.LoadUnit( this.m_LieutenantImageButton, DownLoadManage.ResourceType.FrameCity, typeof( FrameCreateUser.CreateUser ).Name, pathName, "Button",
                this.onLieutenantImageAtlasLoadFinish );
            var buttonListener = this.m_LieutenantImageButton.GetComponent<UIEventListener>();
            // The click handler is assigned, not added, so rebuilding does not stack handlers.
            buttonListener.onClick = this.onLieutenantButtonClick;
        }
    }
    /// <summary>
    /// One menu button per scene whose bit is set in the control mask (MenuButtonControll bit n
    /// is MenuButton n + 1; the world map comes with the map, mail and friends with the post box),
    /// and under the extra button the one that opens the sub menu. The loaded button is the
    /// template and is destroyed.
    /// </summary>
    private void onMenuUnitLoadFinish( GameObject receivedActive ) {
        Unity3DTools.SetGameObjectActive( receivedActive, false );
        if ( this.m_UserGameRecordParams != null ) {
            var controllButtons = this.m_UserGameRecordParams.theControllButtons;
            var gridOfBase = this.m_DragPanel.GetComponentInChildren<UIGrid>();
            var shown = this.allReadyBuildTypeList;
            var types = new List<MenuButton>();
            // Bit n of the mask enables MenuButton n+1; for example, a type of value 3 checks bit
            // 2 (mask & 4). System, Serial, Announce and MainLieutenant are skipped here whatever
            // their bits.
            for ( var type = MenuButton.MainTown; type <= MenuButton.MainBar; type++ ) {
                if ( type != MenuButton.System && type != MenuButton.Serial && type != MenuButton.Announce && type != MenuButton.MainLieutenant &&
                     ( (int)controllButtons & ( 1 << ( (int)type - 1 ) ) ) != 0 ) types.Add( type );
            }
            if ( ( controllButtons & MenuButtonControll.MainMap ) != 0 ) types.Add( MenuButton.MainWorldBattle );
            // Mail and friends come with the post box (SystemControll.showMail is the post box check).
            if ( ( controllButtons & MenuButtonControll.MainPost ) != 0 ) types.AddRange( new[] { MenuButton.MainMail, MenuButton.MainFriend } );
            foreach ( var type in types ) {
                // Types already in the grid are skipped, so a repeated load adds only new ones.
                if ( !shown.Contains( type ) ) this.addMenuUnit( receivedActive, gridOfBase.transform, type );
            }
            // The sub menu button goes under buttonEx only if none is there yet; it is not checked
            // against the grid list.
            if ( this.m_ButtonEx != null && this.m_ButtonEx.GetComponentInChildren<MainControll_MenuUnit>( true ) == null ) {
                this.addMenuUnit( receivedActive, this.m_ButtonEx.transform, MenuButton.CommandSub );
            }
            gridOfBase.Reposition();
        }
        Unity3DTools.DestroyGameObject( receivedActive );
    }
    private void addMenuUnit( GameObject template, Transform parent, MenuButton type ) {
        var unitObject = Instantiate( template ) as GameObject;
        unitObject.transform.parent = parent;
        unitObject.transform.localPosition = Vector3.zero;
        unitObject.transform.localScale = Vector3.one;
        unitObject.name = type.ToString();
        Unity3DTools.SetGameObjectActive( unitObject, true );
        // Only buttons outside buttonEx scroll with the drag panel.
        if ( this.m_DragPanel != null && ( this.m_ButtonEx == null || parent != this.m_ButtonEx.transform ) ) unitObject.AddComponent<UIDragPanelContents>().draggablePanel = this.m_DragPanel;
        unitObject.GetComponent<MainControll_MenuUnit>().currentType = type;
        // Tracked so clearMenu can destroy it.
        this.m_CurrentLoadingObjects.Add( unitObject );
    }
    /// <summary>
    /// アトラスが受け取れたときは画像をセットする
    /// </summary>
    /// <param name="receivedActive">受け取ったオブジェクトのアクティブ</param>
    private void onLieutenantImageAtlasLoadFinish( GameObject receivedActive ) {
        var atlasBackGround = receivedActive.GetComponent<UIAtlas>();
        m_LieutenantImageButton.target.atlas = atlasBackGround;
        m_LieutenantImageButton.normalSprite = TIMAGEBUTTONNORMAL;
        m_LieutenantImageButton.hoverSprite = TIMAGEBUTTONPRESS;
        m_LieutenantImageButton.pressedSprite = TIMAGEBUTTONPRESS;

        // The new mark is created once when it is needed and destroyed when it is not; a mark that
        // already exists is kept.
        var displayForNewMask = MainControll_MenuUnit.isButtonDisplayForNewMask( MenuButton.MainLieutenant );
        if ( displayForNewMask && this.m_LieutenantNewMask == null ) {
            DownLoadManage.LoadUnit( this.m_LieutenantImageButton, DownLoadManage.ResourceType.MainControll, typeof( MainControll_Command ).Name, "Button", this.onMenuButtonAtlasLoadFinish );
        } else if ( displayForNewMask == false ) {
            Unity3DTools.DestroyGameObject( this.m_LieutenantNewMask );
        }
    }
    /// <summary>
    /// new画像が正常に読み込まれたとき、デフォルトのgameObjectを複製する
    /// </summary>
    /// <param name="receivedActive">受け取ったオブジェクトのアクティブ</param>
    private void onMenuButtonAtlasLoadFinish( GameObject receivedActive ) {
        // A sprite object named MainLieutenant_New is placed under the lieutenant button, offset
        // -1 on local z and on the button's layer.
        var newLabelObject = new GameObject( Enum.GetName( typeof( MenuButton ), MenuButton.MainLieutenant ) + "_New", new System.Type[] { typeof( UISprite ) } );
        newLabelObject.transform.parent = this.m_LieutenantImageButton.transform;
        newLabelObject.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f );
        newLabelObject.layer = this.m_LieutenantImageButton.gameObject.layer;

        this.m_LieutenantNewMask = newLabelObject.GetComponent<UISprite>();
        this.m_LieutenantNewMask.atlas = receivedActive.GetComponent<UIAtlas>();
        this.m_LieutenantNewMask.spriteName = "NewMask";
        this.m_LieutenantNewMask.MakePixelPerfect();
    }
    /// <summary>
    /// 副官ボタンを押された時に行う
    /// </summary>
    /// <param name="receivedActive">受け取ったオブジェクトのアクティブ</param>
    private void onLieutenantButtonClick( GameObject receivedActive ) {
        // The scene change runs after the click sound. It is skipped while a scene load is in
        // progress or when the lieutenant scene is already current.
        this.StartCoroutine( this.ClickButtonSoundFunc(
            () => {
                if ( GLoader.isSceneProcessDone && GLoader.g_CurrentSceneLevel != LevelFlows.MainLieutenant ) {
                    Unity3DTools.DestroyGameObject( SystemWND.self );
                    Unity3DTools.DestroyGameObject( VirtualTreasureWnd.self );
                    // Closes the system and virtual treasure windows, hides the frame and records
                    // the click for the new mark before loading the scene.
                    MainControll_Frame.setStatus( MainControll_Frame.STATUS.DISAPPEAR );
                    MainControll_MenuUnit.onButtonClickCheckForNew( MenuButton.MainLieutenant );
                    GLoader.startBeforeLoadLevel( LevelFlows.MainLieutenant );
                }
            }, receivedActive ) );
    }
    /// <summary>
    /// 効果音が鳴るのを待ってから関数を呼び出す
    /// </summary>
    /// <param name="func">呼び出す関数</param>
    private IEnumerator ClickButtonSoundFunc( System.Action func, GameObject receivedActive ) {
        // A second click during the 0.1 s wait returns at once, so func runs once per sound.
        if ( m_OnButtonClick ) {
            yield break;
        }
        m_OnButtonClick = true;
        SoundManage.LoadSE( DownLoadManage.SoundEffect.SystemButton, receivedActive, null );
        yield return new WaitForSeconds( 0.1f );
        if ( func != null ) {
            func();
        }
        // Cleared after func, so later clicks work again.
        m_OnButtonClick = false;
    }

    /// <summary>
    /// 有効が無くなる時
    /// </summary>
    private void OnDisable() {
        foreach ( var pc in this.GetComponentsInChildren<ParamsCallBack>( true ) ) {
            // Labels stop receiving updates while the component is disabled.
            pc.callRemoveDelegate();
        }
        // Null params make rebuildMenu return until OnEnable runs again.
        this.m_CurrentUserParams = null;
        this.m_UserGameRecordParams = null;
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void clearMenu() {
        // Destroys only tracked clones; the list is emptied afterwards.
        foreach ( var childObject in this.m_CurrentLoadingObjects ) {
            Unity3DTools.DestroyGameObject( childObject );
        }
        this.m_CurrentLoadingObjects.Clear();

        // The lieutenant button stays hidden until rebuildMenu decides whether to show it.
        Unity3DTools.SetGameObjectActive( this.m_LieutenantImageButton, false );
    }
}
