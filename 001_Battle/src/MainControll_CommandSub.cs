/*
 * Builds the sub command menu of system functions with the same template flow as the command menu.
 * OnEnable fetches GameRecordParams and clears buttons, and rebuildMenu loads the template when
 * the control mask is non-zero. The load callback clones MainControll_MenuUnit buttons into the
 * scrolling grid, plus one each under the system setting and back buttons. clearMenu removes grid
 * buttons, tracked clones and the buttons under both fixed parents.
 */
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
    /// <summary>
    /// Set in OnEnable; rebuildMenu does nothing while it is null.
    /// </summary>
    private GameRecordParams m_UserGameRecordParams = null;
    /// <summary>
    /// Clones made by addMenuUnit, destroyed by clearMenu.
    /// </summary>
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
            // Types already in the grid, inactive ones included, used to skip duplicates.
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
        if ( this.m_DragPanel == null || this.m_UserGameRecordParams == null ) return;
        var controllButtons = this.m_UserGameRecordParams.theControllButtons;
        // With a zero mask nothing loads, not even CashCharge, MonthlyPayment, System or Command.
        if ( controllButtons != 0 ) {
            DownLoadManage.LoadUI( this, GLoader.TargetLayer.Shining, "MainControll", typeof( MainControll_MenuUnit ).Name, this.onMenuUnitLoadFinish );
        }
    }
    /// <summary>
    /// One menu button per system function whose bit is set in the control mask (MenuButtonControll
    /// bit n is MenuButton n + 1), the web top-up and monthly payment (no bit: always), the system
    /// setting button and the button back to the command menu. The loaded button is the template
    /// and is destroyed.
    /// </summary>
    private void onMenuUnitLoadFinish( GameObject receivedActive ) {
        Unity3DTools.SetGameObjectActive( receivedActive, false );
        if ( this.m_UserGameRecordParams != null ) {
            var controllButtons = (int)this.m_UserGameRecordParams.theControllButtons;
            var gridOfBase = this.m_DragPanel.GetComponentInChildren<UIGrid>();
            var shown = this.allReadyBuildTypeList;
            foreach ( var type in new MenuButton[] { MenuButton.Serial, MenuButton.Announce, MenuButton.InviteCode, MenuButton.Repost, MenuButton.Quit } ) {
                // Bit n enables MenuButton n+1; for example, a type of value 5 needs bit 4 (mask &
                // 16). Types already in the grid are skipped.
                if ( ( controllButtons & ( 1 << ( (int)type - 1 ) ) ) != 0 && !shown.Contains( type ) ) this.addMenuUnit( receivedActive, gridOfBase.transform, type, true );
            }
            foreach ( var type in new MenuButton[] { MenuButton.CashCharge, MenuButton.MonthlyPayment } ) {
                // These two are not tied to a bit and are added whenever they are missing from the
                // grid.
                if ( !shown.Contains( type ) ) this.addMenuUnit( receivedActive, gridOfBase.transform, type, true );
            }
            // One button each under the fixed parents, outside the grid and not draggable, added
            // only if none is there yet.
            if ( this.m_ButtonSystemSetting.GetComponentInChildren<MainControll_MenuUnit>( true ) == null )
                this.addMenuUnit( receivedActive, this.m_ButtonSystemSetting.transform, MenuButton.System, false );
            if ( this.m_ButtonCommand.GetComponentInChildren<MainControll_MenuUnit>( true ) == null )
                this.addMenuUnit( receivedActive, this.m_ButtonCommand.transform, MenuButton.Command, false );
            gridOfBase.Reposition();
        }
        Unity3DTools.DestroyGameObject( receivedActive );
    }
    private void addMenuUnit( GameObject template, Transform parent, MenuButton type, bool bInDragPanel ) {
        var unitObject = Instantiate( template ) as GameObject;
        unitObject.transform.parent = parent;
        unitObject.transform.localPosition = Vector3.zero;
        unitObject.transform.localScale = Vector3.one;
        unitObject.name = type.ToString();
        Unity3DTools.SetGameObjectActive( unitObject, true );
        // Only grid buttons scroll with the drag panel.
        if ( bInDragPanel ) unitObject.AddComponent<UIDragPanelContents>().draggablePanel = this.m_DragPanel;
        unitObject.GetComponent<MainControll_MenuUnit>().currentType = type;
        this.m_CurrentLoadingObjects.Add( unitObject );
    }
    /// <summary>
    /// クリア
    /// </summary>
    public void clearMenu() {
        // Grid buttons are found by search, so ones not tracked in the list are removed as well.
        var gridOfBase = this.m_DragPanel.GetComponentInChildren<UIGrid>();
        if ( gridOfBase != null ) {
            var allChildren = gridOfBase.GetComponentsInChildren<MainControll_MenuUnit>();
            foreach ( var child in allChildren ) {
                Unity3DTools.DestroyGameObject( child );
            }
        }
        foreach ( var childObject in this.m_CurrentLoadingObjects ) {
            Unity3DTools.DestroyGameObject( childObject );
        }
        // Buttons under the system setting and back parents, inactive ones included, are removed
        // so the load callback recreates them.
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
