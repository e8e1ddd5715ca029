/*
 * Drives one building button in the build list. Setting its building type reloads the button's
 * background sprite from the MainControll atlas, renames the object and sets its label from string
 * data. The caller reference is only stored here, for others to read.
 */
using UnityEngine;

using System;

using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.InterfaceManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;

using GData = ObleFen.GameManager.GData;

/// <summary>
/// 建物建設在庫単位
/// </summary>
[AddComponentMenu( "ObleFen/MainControll/BuildUnit" )]
public class MainControll_BuildUnit : MonoBehaviour {
    /// <summary>
    /// Passed to DownLoadManage.LoadUnit with the MainControll_Building type name to fetch the
    /// atlas for the background.
    /// </summary>
    private const string MENUBUTTON = "Button";

    [SerializeField, HideInInspector]
    private UISprite m_BackGround = null;
    [SerializeField, HideInInspector]
    private UILabel m_Font = null;


    [HideInInspector]
    private BuildingUnit m_RecordCaller = null;
    [HideInInspector]
    private BuildType m_CurrentType = BuildType.None;

    /// <summary>
    /// 背景 
    /// </summary>
    public UISprite backGround {
        get { return this.m_BackGround; }
        set { this.m_BackGround = value; }
    }
    /// <summary>
    /// 標準：フォント
    /// </summary>
    public UILabel font {
        get { return this.m_Font; }
        set { this.m_Font = value; }
    }
    /// <summary>
    /// 発生源
    /// </summary>
    public BuildingUnit recordCaller {
        get { return this.m_RecordCaller; }
        set { this.m_RecordCaller = value; }
    }
    /// <summary>
    /// 建物タイプ
    /// </summary>
    public BuildType currentType {
        get { return this.m_CurrentType; }
        set {
            // Values outside BuildType are ignored, and so is the type already set, so repeated
            // assignments cause no reload. Because the initial value is None, assigning None never
            // reloads.
            if ( Enum.IsDefined( typeof( BuildType ), value ) == false || this.m_CurrentType == value ) return;
            this.m_CurrentType = value;
            const DownLoadManage.ResourceType RESOURCE_TYPE = DownLoadManage.ResourceType.MainControll;
            DownLoadManage.LoadUnit(  this.backGround, true, RESOURCE_TYPE, typeof( MainControll_Building ).Name, MainControll_BuildUnit.MENUBUTTON,
                ( GameObject atlasBackGroundReceived ) => {
                    var atlas = atlasBackGroundReceived.GetComponent<UIAtlas>();
                    this.backGround.atlas = atlas;
                    // The sprite name is the enum member's name, so the atlas needs one sprite per
                    // building type. The callback reads the field when it fires, so a type changed
                    // before then uses the newer name.
                    this.backGround.spriteName = Enum.GetName( typeof( BuildType ), this.m_CurrentType );
                    this.backGround.MakePixelPerfect();
                } );
            // The object name carries the numeric type padded to two digits; for example, value 7
            // gives BuildUnit_07.
            this.gameObject.name = string.Format( "BuildUnit_{0:00}", (int)this.m_CurrentType );
            // The label's string id is 3000 plus the type's value; for example, value 7 reads
            // entry 3007.
            this.font.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 3000u + (uint)this.m_CurrentType ).pString;
        }
    }
}
