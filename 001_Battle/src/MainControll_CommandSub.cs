using UnityEngine;
using System.Collections.Generic;

using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;

using GData = ObleFen.GameManager.GData;
using ObleFen.Utilities.Common;

/// <summary>
/// メインコントロール：コマンドサブ
/// </summary>
[AddComponentMenu( "ObleFen/MainControll/CommandSub" )]
[RequireComponent( typeof( MainControll_Base ) )]
public partial class MainControll_CommandSub : MonoBehaviour {
    [SerializeField, HideInInspector]
    private GameObject m_ButtonSystemSetting = null;
    [SerializeField, HideInInspector]
    private GameObject m_ButtonCommand = null;
    [SerializeField, HideInInspector]
    private UIDraggablePanel m_DragPanel = null;
    private GameRecordParams m_UserGameRecordParams = null;
    private List<GameObject> m_CurrentLoadingObjects = new List<GameObject>();

    /// <summary>
    /// システム設定のボタン
    /// </summary>
    public GameObject buttonSystemSetting {
        get { return this.m_ButtonSystemSetting; }
        set { this.m_ButtonSystemSetting = value; }
    }
    /// <summary>
    /// 戻るボタン
    /// </summary>
    public GameObject buttonCommand {
        get { return this.m_ButtonCommand; }
        set { this.m_ButtonCommand = value; }
    }
    /// <summary>
    /// 移動パネル
    /// </summary>
    public UIDraggablePanel dragPanel {
        get { return this.m_DragPanel; }
        set { this.m_DragPanel = value; }
    }

    /// <summary>
    /// 有効になる時
    /// </summary>
    private void OnEnable() {
        this.m_UserGameRecordParams = GData.Instance.GetParam<GameRecordParams>();
        this.clearMenu();
    }

    /// <summary>
    /// 表示されたボタンたち
    /// </summary>
    private List<MenuButton> allReadyBuildTypeList {
        get {
            var returnValue = new List<MenuButton>();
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
        // Needs OnEnable to have fetched the record params; a zero control mask loads nothing.
        if ( this.m_DragPanel == null || this.m_UserGameRecordParams == null ) return;
        var controllButtons = this.m_UserGameRecordParams.theControllButtons;
        if ( controllButtons != 0 ) {
            DownLoadManage.LoadUI( this, GLoader.TargetLayer.Shining, "MainControll", typeof( MainControll_MenuUnit ).Name, this.onMenuUnitLoadFinish );
        }
    }
    /// <summary>
    /// クリア
    /// </summary>
    public void clearMenu() {
        // The panel must be assigned; clearing runs from OnEnable, before any rebuild.
        var gridOfBase = this.m_DragPanel.GetComponentInChildren<UIGrid>();
        if ( gridOfBase != null ) {
            // Only active grid units are found here, unlike the button searches below, which
            // include inactive children.
            var allChildren = gridOfBase.GetComponentsInChildren<MainControll_MenuUnit>();
            foreach ( var child in allChildren ) {
                Unity3DTools.DestroyGameObject( child );
            }
        }
        foreach ( var childObject in this.m_CurrentLoadingObjects ) {
            Unity3DTools.DestroyGameObject( childObject );
        }
        // Menu units parented under the system setting and command buttons are removed as well, so
        // a rebuild does not duplicate them.
        var currentMenuUnits = this.m_ButtonSystemSetting.GetComponentsInChildren<MainControll_MenuUnit>( true );
        foreach ( var child in currentMenuUnits ) {
            Unity3DTools.DestroyGameObject( child );
        }
        currentMenuUnits = this.m_ButtonCommand.GetComponentsInChildren<MainControll_MenuUnit>( true );
        foreach ( var child in currentMenuUnits ) {
            Unity3DTools.DestroyGameObject( child );
        }
    }
}
