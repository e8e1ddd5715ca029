/*
 * Shows the world-map tile currently selected in WorldMapManager: name, coordinates, travel time,
 * level, picture and up to five enemy rows. It also wires the Exit, Attack and Occupy buttons.
 * LateUpdate polls only while the main frame shows the WorldMapInfo panel, and it rebuilds only
 * when the selected unit differs from the cached one. Attack and Occupy load the BattleReadiness
 * UI, with m_bAsking blocking repeat clicks until the load callback runs. Exit clears the
 * manager's selection, which the next LateUpdate turns into a switch back to the Command panel.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("ObleFen/MainControll/WorldMapInfo")]
[RequireComponent(typeof(MainControll_Base))]
public class MainControll_WorldMapInfo : MonoBehaviour
{
    public UIEventListener ExitButton;
    public UIEventListener AttackButton;
    public UIEventListener OccupyButton;
    /// <summary>
    /// Every loop in this class indexes slots 0 to 4, so both arrays must hold five assigned
    /// labels.
    /// </summary>
    public UILabel[] TargetName = new UILabel[5];
    public UILabel[] TargetNumber = new UILabel[5];
    public UILabel TownNameLabel;
    public UILabel TimeLabel;
    public UILabel LVLabel;
    public UILabel CoordinateLabel;
    public UISprite Pic;
    public UISprite m_AttackPic;
    public UISprite m_OccupyPic;

    /// <summary>
    /// Last unit shown, compared by reference in LateUpdate to detect a new selection.
    /// </summary>
    WorldMapUnit m_DisplayWordMapUnit;

    /// <summary>
    /// True from a battle UI load request until its callback runs.
    /// </summary>
    bool m_bAsking;

    void Start()
    {
        clearAllDetail();
    }

    /// <summary>
    /// Blanks all labels, hides the picture and all five enemy rows, and removes the button
    /// handlers. The buttons do nothing until setListener runs again.
    /// </summary>
    void clearAllDetail()
    {
        TownNameLabel.text = string.Empty;
        LVLabel.text = string.Empty;
        CoordinateLabel.text = string.Empty;
        TimeLabel.text = string.Empty;

        Unity3DTools.SetGameObjectActive(Pic,false);
        for (int i = 0; i < 5; i++)
        {
            TargetName[i].text = string.Empty;
            Unity3DTools.SetGameObjectActive(TargetName[i], false);

            TargetNumber[i].text = string.Empty;
            Unity3DTools.SetGameObjectActive(TargetNumber[i], false);
        }

        ExitButton.onClick = null;
        AttackButton.onClick = null;
        OccupyButton.onClick = null;
    }

    void LateUpdate()
    {
        MainControll_Frame mainCtrlFrame = MainControll_Frame.self;
        if (mainCtrlFrame == null || mainCtrlFrame.currentSelect != MainControll_Frame.MAINTYPE.WorldMapInfo)
        {
            return;
        }

        WorldMapManager worldMapManager = WorldMapManager.self;
        // If the same unit reference is still selected, nothing is redone, so the panel is built
        // once per selection change.
        if (worldMapManager == null || worldMapManager.currentMapUnit == m_DisplayWordMapUnit)
        {
            return;
        }

        if (worldMapManager.currentMapUnit == null)
        {
            // The cache is cleared so that selecting the same unit again later still counts as a
            // change and rebuilds the panel.
            m_DisplayWordMapUnit = null;
            MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
            return;
        }

        m_DisplayWordMapUnit = worldMapManager.currentMapUnit;

        setupWildMapDetail();
    }

    void setupWildMapDetail()
    {
        // A tile with no worldUnit or with Type None is shown as an empty panel with inert
        // buttons.
        if (m_DisplayWordMapUnit == null || m_DisplayWordMapUnit.worldUnit == null ||
            m_DisplayWordMapUnit.worldUnit.Type == WorldUnit.MAPTYPE.None)
        {
            clearAllDetail();
        }
        else
        {
            var worlUnit = m_DisplayWordMapUnit.worldUnit;
            var wildMapUnit = worlUnit.WildMapUnitData;
            TownNameLabel.text = SQLWildMap._WILDMAPUNITDATA_.getWildMapName(wildMapUnit);
            CoordinateLabel.text = worlUnit.Coord;
            TimeLabel.text = worlUnit.moveTime;
            LVLabel.text = "LV" + worlUnit.Level;

            var picSpriteName = worlUnit.PicName;
            // The picture is shown only for a non-empty sprite name. MakePixelPerfect then sizes
            // the sprite to its native dimensions.
            Unity3DTools.SetGameObjectActive(Pic, !string.IsNullOrEmpty(picSpriteName));
            if (!string.IsNullOrEmpty(picSpriteName))
            {
                Pic.atlas = m_DisplayWordMapUnit.worldUnitAtlas;
                Pic.spriteName = picSpriteName;
                Pic.MakePixelPerfect();
            }
            else
            {
                Pic.atlas = null;
                Pic.spriteName = string.Empty;
            }

            setupEnemyDetail(wildMapUnit.enemyMercenaryDatas, wildMapUnit.uDropItem);

            setListener();
        }
    }

    /// <summary>
    /// Reads the selection from WorldMapManager again and resets the button sprites to their
    /// defaults before choosing a layout. A walking unit hides both buttons. A tile with country 0
    /// shows plunder and occupy. Another country's tile shows a garrison check. The player's own
    /// default town shows a self-garrison check plus gold conscription. Any other tile of the
    /// player's own country hides both buttons.
    /// </summary>
    public void setListener()
    {
        ExitButton.onClick = cancelListener;
        m_AttackPic.spriteName = "Attack";
        m_OccupyPic.spriteName = "Occupy";

        WorldMapUnit currnetWorldMapUnit = null;
        if (WorldMapManager.self != null)
        {
            currnetWorldMapUnit = WorldMapManager.self.currentMapUnit;
        }
                
         if (currnetWorldMapUnit.MapUnitCurrentStatus == WorldMapUnit.MapUnitStatus.walk)
        {
            Unity3DTools.SetGameObjectActive(OccupyButton, false);
            Unity3DTools.SetGameObjectActive(AttackButton, false);
            AttackButton.onClick = null;
            OccupyButton.onClick = null;
        }
        else
        {
            if (currnetWorldMapUnit.worldUnit.uCountry == 0u)
            {
                Unity3DTools.SetGameObjectActive(OccupyButton, true);
                Unity3DTools.SetGameObjectActive(AttackButton, true);

                WorldMapTooltip tipMsg = WorldMapTooltip.Get(AttackButton.gameObject);
                tipMsg.Info = WorldMapTooltip.InfoType.Plunder;
                WorldMapTooltip tipMsg1 = WorldMapTooltip.Get(OccupyButton.gameObject);
                tipMsg1.Info = WorldMapTooltip.InfoType.AttackTerrtory;
                AttackButton.onClick = OnFinishClickAttackBtn;
                OccupyButton.onClick = OnFinishClickOccupyBtn;
            }
            else
            {
                Unity3DTools.SetGameObjectActive(AttackButton, true);
                // The player's chosen country, held in GameRecordsParams, decides whether the tile
                // is foreign or the player's own.
                var gameRecordsParams = ObleFen.GameManager.GData.Instance.GetParam<GameRecordsParams>();
                Unity3DTools.SetGameObjectActive(OccupyButton, false);

                if (gameRecordsParams.countrySelect !=
                    currnetWorldMapUnit.worldUnit.uCountry &&
                    currnetWorldMapUnit.worldUnit.uCountry != 0u)
                {
                    AttackButton.onClick = currnetWorldMapUnit.GetGarrison;
                    m_AttackPic.spriteName = "garrison01";
                    WorldMapTooltip tipMsg = WorldMapTooltip.Get(AttackButton.gameObject);
                    tipMsg.Info = WorldMapTooltip.InfoType.CheckGarrison;
                }
                else if (gameRecordsParams.countrySelect ==
                    currnetWorldMapUnit.worldUnit.uCountry &&
                    currnetWorldMapUnit.worldUnit.uCountry != 0u)
                {
                    // Only the tile whose target ID equals the player's current default town gets
                    // the self-garrison and conscription buttons.
                    if ((long)currnetWorldMapUnit.worldUnit.uTargetID == WorldMapManager.self.UserInfoUI.currentDefaultTown.uId)
                    {
                        // The Occupy button is shown with the gold sprite but has no click
                        // handler, so it only offers its tooltip.
                        OccupyButton.onClick = null;
                        m_OccupyPic.spriteName = "conscript_gold";
                        Unity3DTools.SetGameObjectActive(OccupyButton, true);
                        AttackButton.onClick = currnetWorldMapUnit.GetSelfGarrison;
                        m_AttackPic.spriteName = "garrison02";
                        WorldMapTooltip tipMsg = WorldMapTooltip.Get(AttackButton.gameObject);
                        tipMsg.Info = WorldMapTooltip.InfoType.CheckGarrison;
                        WorldMapTooltip tipMsg1 = WorldMapTooltip.Get(OccupyButton.gameObject);
                        tipMsg1.Info = WorldMapTooltip.InfoType.ConsciptInGold;
                    }
                    else
                    {
                        Unity3DTools.SetGameObjectActive(AttackButton, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignored while a load is pending. Otherwise it hides the user info UI and the main frame
    /// before the battle setup UI loads.
    /// </summary>
    void OnFinishClickAttackBtn(GameObject receivedActive)
    {
        if (m_bAsking)
        {
            return;
        }

        Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, false);
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
        standbyTheBattleReadiness(BattleReadiness.WARTYPE.WorldMapWar);
    }

    void OnFinishClickOccupyBtn(GameObject receivedActive)
    {
        if (m_bAsking)
        {
            return;
        }

        Unity3DTools.SetGameObjectActive(WorldMapManager.self.UserInfoUI, false);
        MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
        standbyTheBattleReadiness(BattleReadiness.WARTYPE.OccupyMapWar);
    }

    /// <summary>
    /// The callback reads m_DisplayWordMapUnit when the load finishes, not when the button was
    /// clicked. It clears m_bAsking and hands the war type, the tile and finishListener to the new
    /// BattleReadiness.
    /// </summary>
    void standbyTheBattleReadiness(BattleReadiness.WARTYPE targetWordType)
    {
        m_bAsking = true;
        DownLoadManage.LoadUI(m_DisplayWordMapUnit, GLoader.TargetLayer.HUD_TOP_ITEMS, "BattleGUI", typeof(BattleReadiness).Name,
            (received) =>
            {
                m_bAsking = false;
                var battle = received.GetComponent<BattleReadiness>();
                battle.WarType = targetWordType;
                battle.currentSelect = m_DisplayWordMapUnit;
                battle.finishCallBack = finishListener;
            },
            null
        );
    }

    /// <summary>
    /// Called by BattleReadiness when it finishes, asking the world map to refresh itself.
    /// </summary>
    void finishListener()
    {
        var worldMapManager = WorldMapManager.self;
        if (worldMapManager != null)
        {
            worldMapManager.setNeedLadeUpdate();
        }
    }

    /// <summary>
    /// Clearing the manager's selection makes the next LateUpdate see a change to null and switch
    /// the frame back to the Command panel.
    /// </summary>
    void cancelListener(GameObject receivedActive)
    {
        var worldMapManager = WorldMapManager.self;
        if (worldMapManager != null)
        {
            worldMapManager.currentMapUnit = null;
        }
    }

    /// <summary>
    /// Fills the five rows from the list in order and hides rows past its end. With three enemies,
    /// rows 0 to 2 show a name and count and rows 3 and 4 are blanked. Enemies beyond the fifth are
    /// not shown.
    /// </summary>
    void setupEnemyDetail(List<ObleFen.GameManager.Mercenary.EnemyMercenaryUnit> theEnemyList, uint uRewardItem)
    {
        for (int i = 0; i < 5; i++)
        {
            if (i >= theEnemyList.Count)
            {
                TargetName[i].text = string.Empty;
                Unity3DTools.SetGameObjectActive(TargetName[i], false);

                TargetNumber[i].text = string.Empty;
                Unity3DTools.SetGameObjectActive(TargetNumber[i], false);

                continue;
            }

            TargetName[i].text = theEnemyList[i].Enemy.pName;
            Unity3DTools.SetGameObjectActive(TargetName[i], true);

            TargetNumber[i].text = theEnemyList[i].UnitCount.ToString();
            Unity3DTools.SetGameObjectActive(TargetNumber[i], true);
        }
    }
}
