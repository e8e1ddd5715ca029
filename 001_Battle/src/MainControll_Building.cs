/*
 * Builds and runs the build menu for a town plot. LateUpdate watches the plot selected in
 * FrameTown while the main frame shows the Building menu. When the selected plot's kind changes,
 * it clears the grid and loads a button template, and onBuildUnitLoadFinish clones one
 * MainControll_BuildUnit per allowed building. A click puts a level 1 display building into
 * BuildParams and opens BuildingActiveWND for the plot, after which the stored caller is dropped.
 * The escape button and the town background both lead to commandShowAndClear; these listeners are
 * nulled while a load is pending and set again when it finishes.
 */
using UnityEngine;


using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.InterfaceManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;

using GData = ObleFen.GameManager.GData;

/// <summary>
/// メインコントロール：建物
/// </summary>
[AddComponentMenu( "ObleFen/MainControll/Building" )]
[RequireComponent( typeof( MainControll_Base ) )]
public partial class MainControll_Building : MonoBehaviour {
    private const string MENUFONTNAME = "Font";
    [SerializeField, HideInInspector]
    private UIEventListener m_EscButtonListener = null;
    [SerializeField, HideInInspector]
    private UIDraggablePanel m_DragPanel = null;

    private GameObject m_CurrentActiveGameObject = null;
    /// <summary>
    /// The plot the current list was built for. LateUpdate compares against it to avoid rebuilding,
    /// and onBuildingActiveWNDLoadFinish sets it back to null.
    /// </summary>
    private BuildingUnit m_CurrentCaller = null;

    /// <summary>
    /// 戻るボタンリスナー 
    /// </summary>
    public UIEventListener escButtonListener {
        get { return this.m_EscButtonListener; }
        set { this.m_EscButtonListener = value; }
    }
    /// <summary>
    /// 移動パネル
    /// </summary>
    public UIDraggablePanel dragPanel {
        get { return this.m_DragPanel; }
        set { this.m_DragPanel = value; }
    }

    /// <summary>
    /// Flags of the last building clicked in the list, set by the button handlers made in
    /// onBuildUnitLoadFinish; static, so shared by every instance.
    /// </summary>
    public static BuildTypeControll recordOld;   //追加処理

    /// <summary>
    /// 削除するとき
    /// </summary>
    private void OnDestroy() {
        // Spawned objects and the list are cleared before the required MainControll_Base on the
        // same object is destroyed.
        this.activeGameObjectClear();
        this.gridListClear();
        var tBase = this.gameObject.GetComponent<MainControll_Base>();
        Unity3DTools.DestroyMonoBehaviour( tBase );
    }

    /// <summary>
    /// 検出するゲームオブジェクトを初期化
    /// </summary>
    public void activeGameObjectClear() {
        if ( this.m_CurrentCaller != null ) {
            this.m_CurrentCaller.StopAllCoroutines();     //コールバックをストップさせる
        }
        Unity3DTools.DestroyGameObject( this.m_CurrentActiveGameObject );     //発生させたゲームオブジェクトを削除
    }
    /// <summary>
    /// リストに設定されているものをクリアする
    /// </summary>
    public void gridListClear() {
        // Returns silently when the panel or its grid is absent; otherwise destroys each build
        // button found under the grid.
        if ( this.m_DragPanel == null ) return;
        var tGrid = this.m_DragPanel.GetComponentInChildren<UIGrid>();
        if ( tGrid == null ) return;
        var tChildList = tGrid.GetComponentsInChildren<MainControll_BuildUnit>();
        foreach ( var child in tChildList ) {
            Unity3DTools.DestroyGameObject( child );
        }
    }

    /// <summary>
    /// 更新 
    /// </summary>
    private void LateUpdate() {
        // Runs only while the main frame is shown with Building selected; polling each frame keeps
        // the list following FrameTown's selection.
        if ( MainControll_Frame.self == null ||
            MainControll_Frame.self.mainStatus != MainControll_Frame.STATUS.SHOW || MainControll_Frame.self.currentSelect != MainControll_Frame.MAINTYPE.Building ) return;

        var townFrame = FrameTown.self;
        var currentCaller = townFrame.selectedBuildingUnit;
        // With no plot selected, or no panel, the menu falls back to Command and the selection is
        // cleared.
        if ( currentCaller == null || this.m_DragPanel == null ) {
            this.commandShowAndClear();
            return;
        }
        ///削除中の場合
        if ( currentCaller.recordBuildUnit != null ) return;

        ///二回行わないように処理
        if ( this.m_CurrentCaller != null && this.m_CurrentCaller.currentMapData.activeType == currentCaller.currentMapData.activeType ) {
            if ( this.m_CurrentCaller.currentMapData.tileX != currentCaller.currentMapData.tileX ||
                this.m_CurrentCaller.currentMapData.tileY != currentCaller.currentMapData.tileY ) {
                this.m_CurrentCaller = currentCaller;
            }
            return;
        }
        // clear=false keeps the town's selection and any detail window while the old list is
        // removed.
        this.clearBuildingData( false );
        this.gridListClear();

        this.m_CurrentCaller = currentCaller;

        // Both close actions are cleared, so neither can run until onBuildUnitLoadFinish sets them
        // again.
        this.escButtonListener.onClick = null;

        townFrame.backgroundListener.onClick = null;
        // Asynchronous: the template arrives in onBuildUnitLoadFinish, which reads the
        // m_CurrentCaller set just above.
        DownLoadManage.LoadUI( this.m_DragPanel, GLoader.TargetLayer.Shining, "MainControll", typeof( MainControll_BuildUnit ).Name, this.onBuildUnitLoadFinish );
    }

    /// <summary>
    /// One button per building that fits the selected plot (same town or outskirt side, and the
    /// plot takes buildings in general or that one-of-a-kind building) and is unlocked in the
    /// record's building mask (an empty mask locks none). A click remembers the building's flags
    /// in recordOld. The loaded button is the template and is destroyed.
    /// </summary>
    private void onBuildUnitLoadFinish( GameObject receivedActive ) {
        // The template is hidden at once, so it is not shown while copies are made from it.
        Unity3DTools.SetGameObjectActive( receivedActive, false );
        var tGrid = this.m_DragPanel.GetComponentInChildren<UIGrid>();
        if ( this.m_CurrentCaller != null && tGrid != null ) {
            const BuildTypeControll REGION = BuildTypeControll.City | BuildTypeControll.OutSkirt;
            var plot = this.m_CurrentCaller.currentMapData.activeType;
            var unlocked = GData.Instance.GetParam<GameRecordParams>().theBuildTypeButtons;
            for ( var type = BuildType.Castle; type <= BuildType.Repair; type++ ) {
                // Each BuildType member from Castle to Repair needs a BuildTypeControll member of
                // the same name, or Enum.Parse throws.
                var flags = (BuildTypeControll)System.Enum.Parse( typeof( BuildTypeControll ), type.ToString() );
                var own = flags & ~REGION & ~BuildTypeControll.Display;
                // Both the region bits and the plot-kind bits must overlap. For example, a
                // building flagged City plus one plot bit matches a plot flagged City plus that
                // same bit, while an OutSkirt plot, or a City plot with only other bits, skips it.
                if ( ( flags & plot & REGION ) == 0 || ( flags & plot & ~REGION ) == 0 ) continue;
                // own is the building's bits minus region and Display, and all of them must be set
                // in the mask; a building with only some of its own bits unlocked stays hidden.
                if ( unlocked != BuildTypeControll.None && ( unlocked & own ) != own ) continue;
                var unitObject = Instantiate( receivedActive ) as GameObject;
                unitObject.transform.parent = tGrid.transform;
                unitObject.transform.localPosition = Vector3.zero;
                unitObject.transform.localScale = Vector3.one;
                Unity3DTools.SetGameObjectActive( unitObject, true );
                unitObject.AddComponent<UIDragPanelContents>().draggablePanel = this.m_DragPanel;
                var tBuildUnit = unitObject.GetComponent<MainControll_BuildUnit>();
                tBuildUnit.recordCaller = this.m_CurrentCaller;
                // Assigning the type starts the atlas load and sets the label in
                // MainControll_BuildUnit.
                tBuildUnit.currentType = type;
                UIEventListener.Get( unitObject ).onClick = ( GameObject clicked ) => {
                    // flags is declared inside the loop body, so each button's handler keeps its
                    // own building's value.
                    recordOld = flags;
                    this.onBuildUnitClick( clicked );
                };
            }
            tGrid.Reposition();
        }
        Unity3DTools.DestroyGameObject( receivedActive );
        // Close actions are restored only now, after the list exists.
        this.escButtonListener.onClick = this.commandShowAndClearWithGameObject;
        if ( FrameTown.self != null ) FrameTown.self.backgroundListener.onClick = this.commandShowAndClearWithGameObject;
    }

    /// <summary>
    /// ボタン表示を初期化
    /// </summary>
    private void resetAllButton() {
        // Deselects the plot, closes the detail window and shows the Command menu; unlike
        // clearBuildingData, it leaves FrameTown's selected unit set.
        if ( this.m_CurrentCaller != null ) this.m_CurrentCaller.setSelectStatus( false );
        Unity3DTools.DestroyGameObject( BuildingActiveWND.self );
        MainControll_Frame.setControllStatus( MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW );
    }
    /// <summary>
    /// 建物作成ボタン
    /// </summary>
    /// <param name="receivedActive">受け取ったオブジェクトのアクティブ</param>
    private void onBuildUnitClick( GameObject receivedActive ) {
        var tBuildUnit = receivedActive.GetComponent<MainControll_BuildUnit>();
        // A button without a type does nothing.
        if ( tBuildUnit.currentType == BuildType.None ) return;
        if ( this.m_CurrentCaller == null ) {
            this.clearBuildingData( true );     //メニュー二回開くのをカット
            return;
        }
        MainControll_Frame.setStatus( MainControll_Frame.STATUS.HIDE );

        // Always the level 1 entry of the clicked type.
        var dataBuilding = ObleFen.GameData.SQLBuilding._BUILDINGDATA_.GetDataWithTypeAndLevel( tBuildUnit.currentType, 1 );
        var townFrame = FrameTown.self;
        var suvery = townFrame.selectedBuildDataSuvery;
        var tBuild = BuildUnit.InstanceDisplay( dataBuilding, suvery.townData, this.m_CurrentCaller.currentMapData );     //場所は建物タップ位置から持ってくる仕様

        // A missing building entry or display object closes the menu through the background's
        // handler, but only when that handler is set.
        if ( townFrame.backgroundListener.onClick != null ) {
            if ( dataBuilding == null || tBuild == null || tBuildUnit == null ) {
                townFrame.backgroundListener.onClick( townFrame.backgroundListener.gameObject );      //本当ならいけない
                return;
            }
        }
        var buildParams = GData.Instance.GetParam<BuildParams>();
        // The new display building is registered before the caller refreshes itself.
        buildParams.Add( tBuild );

        this.m_CurrentCaller.SelfUpdates();

        this.escButtonListener.onClick = null;

        townFrame.backgroundListener.onClick = null;
        const bool isLockFrame = true;
        // The detail window loads with the frame locked; its callback hands it the current caller.
        DownLoadManage.LoadUI( this, isLockFrame, GLoader.TargetLayer.Shining, typeof( BuildingActiveWND ).Name, this.onBuildingActiveWNDLoadFinish, null );
    }
    /// <summary>
    /// 建設情報ウインドウが読み込み終了
    /// </summary>
    /// <param name="receivedActive">受け取ったオブジェクトのアクティブ</param>
    private void onBuildingActiveWNDLoadFinish( GameObject receivedActive ) {
        var buildingActive = receivedActive.GetComponent<BuildingActiveWND>();
        buildingActive.openBuildingActiveWND( this.m_CurrentCaller );

        // With the caller dropped, LateUpdate treats the next selection as new and rebuilds the
        // list once the menu is shown again.
        this.m_CurrentCaller = null;
    }
    /// <summary>
    /// 初期化し、コマンド画面へ移動する
    /// </summary>
    /// <param name="receivedActive">受け取ったオブジェクトのアクティブ</param>
    private void commandShowAndClearWithGameObject( GameObject receivedActive ) {
        // Adapter matching the UIEventListener click signature.
        this.commandShowAndClear();
    }
    /// <summary>
    /// 初期化し、コマンド画面へ移動する
    /// </summary>
    private void commandShowAndClear() {
        MainControll_Frame.setControllStatus( MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW );
        this.clearBuildingData( true );
    }
    /// <summary>
    /// 建物データをクリアする
    /// </summary>
    /// <param name="clear">建物を閉じていいか判定</param>
    private void clearBuildingData( bool clear ) {
        var townFrame = FrameTown.self;
        // With clear=false only spawned objects go; with true, the town's selection and click
        // handler are also dropped and the detail window is destroyed.
        if ( clear && townFrame != null ) {
            townFrame.backgroundListener.onClick = null;
            if ( townFrame.selectedBuildingUnit != null ) {
                townFrame.selectedBuildingUnit.setSelectStatus( false );
            }
            townFrame.selectedBuildingUnit = null;
            Unity3DTools.DestroyGameObject( BuildingActiveWND.self );
        }
        this.activeGameObjectClear();
    }
}
