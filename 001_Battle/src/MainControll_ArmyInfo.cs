/*
 * Fills the stage detail panel for one map record. setupMapDetail clears the two text labels,
 * stores the map and fills in the name, crusade value and optional picture. It starts an
 * asynchronous load of the reward word atlas and calls setupEnemyDetail for the enemy rows and the
 * drop item. The stored map stays readable through currentMapDetail and is also read when the drop
 * icon's load completes.
 */
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Mercenary;
using UnityEngine;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class MainControll_ArmyInfo : MonoBehaviour
{
    // 資料夾格式
    private const string g_Floder = "MainCommand_{0}";

    public UIEventListener AttackButton;

    public UILabel CustomsLabel;
    public UISprite m_RewardSprite;
    public UILabel GetLabel;            
    public UISprite Pic;

    [HideInInspector]
    private SQLMap._MAPDATA_ m_CurrentMapDetail;

    public UILabel[] TargetName = new UILabel[5];
    public UILabel[] TargetNumber = new UILabel[5];

    public GameObject m_DropItemRoot;
    public UISprite m_DropItemIcon;

    public static string TargetFloder
    {
        // Folder name built from the pattern and the database path type; a path type of 2 gives
        // MainCommand_2.
        get { return string.Format(g_Floder, SQLiteManager.self.m_PathVerisonType); }
    }

    /// <summary>
    /// Resets only the stored map and the two text labels; the picture, enemy rows and drop icon
    /// are left as they were.
    /// </summary>
    private void clearAllDetail()
    {
        m_CurrentMapDetail = null;

        if (CustomsLabel != null)
        {
            CustomsLabel.text = string.Empty;
        }
        
        if (GetLabel != null)
        {
            GetLabel.text = string.Empty;
        }
    }

    // 設定關卡詳細
    public void setupMapDetail(SQLMap._MAPDATA_ targetMap)
    {
        // 清除之前的資訊
        clearAllDetail();

        // 設定當前地圖詳細
        m_CurrentMapDetail = targetMap;

        // 如果無有效的地圖資料
        if (m_CurrentMapDetail == null)
        {
            // A null map returns here, so the labels stay blank and the rest of the panel keeps
            // its earlier content.
            return;
        }

        if (CustomsLabel != null)
        {
            CustomsLabel.text = m_CurrentMapDetail.pName;
        }

        // The atlas arrives later; onRewardFontAtlasLoadFinish applies it to m_RewardSprite.
        DownLoadManage.LoadUnit(m_RewardSprite, true, DownLoadManage.ResourceType.Resource, "PictureFont", TargetFloder, "Word", onRewardFontAtlasLoadFinish);

        if (GetLabel != null)
        {
            GetLabel.text = m_CurrentMapDetail.uCrusade.ToString();
        }

        // 如果有預設支援圖片
        if (!string.IsNullOrEmpty(m_CurrentMapDetail.pPicNum) && Pic != null)
        {
            Unity3DTools.SetGameObjectActive(Pic, true);

            Pic.spriteName = m_CurrentMapDetail.pPicNum;
            Pic.MakePixelPerfect();
        }
        else if (Pic != null)
        {
            Pic.spriteName = string.Empty;
            Unity3DTools.SetGameObjectActive(Pic, false);
        }

        // 設定敵對部隊資訊
        setupEnemyDetail();
    }

    private void onRewardFontAtlasLoadFinish(GameObject receivedActive)
    {
        m_RewardSprite.atlas = receivedActive.GetComponent<UIAtlas>();
        m_RewardSprite.spriteName = "ArmyInfo_Reward";
        m_RewardSprite.MakePixelPerfect();
    }

    // 取得關卡資訊
    public SQLMap._MAPDATA_ currentMapDetail
    {
        get { return m_CurrentMapDetail; }
    }

    // 設定敵人詳細
    private void setupEnemyDetail()
    {
        if (m_CurrentMapDetail == null)
        {
            return;
        }

        // Exactly five rows are written: with 3 enemies, rows 0 to 2 get name and unit count and
        // are shown, and rows 3 and 4 are emptied and hidden. Enemies past the fifth are not
        // displayed.
        List<EnemyMercenaryUnit> tEnemies = m_CurrentMapDetail.EnemyDatas;

        // 顯示編號最多五個
        for (int i = 0; i < 5; ++i)
        {
            // 如果編號沒成員
            if (i >= tEnemies.Count)
            {
                TargetName[i].text = string.Empty;
                Unity3DTools.SetGameObjectActive(TargetName[i], false);
                TargetNumber[i].text = string.Empty;
                Unity3DTools.SetGameObjectActive(TargetNumber[i], false);

                continue;
            }

            TargetName[i].text = tEnemies[i].Enemy.pName;
            Unity3DTools.SetGameObjectActive(TargetName[i], true);
            TargetNumber[i].text = tEnemies[i].UnitCount.ToString();
            Unity3DTools.SetGameObjectActive(TargetNumber[i], true);
        }

        if (m_DropItemIcon != null)
        {
            SQLItem._ITEMDATA_ itemSpecialData = m_CurrentMapDetail.dropItem;
            // Visibility is set before the load, so the icon shows right away for a map with a
            // drop item and hides for one without.
            Unity3DTools.SetGameObjectActive(m_DropItemIcon, itemSpecialData != null);
            if (itemSpecialData != null)
            {
                // The atlas is named by the item and the sprite by its pColor value; the tooltip
                // is attached only once the icon has loaded.
                DownLoadManage.LoadUnit(m_DropItemIcon, DownLoadManage.ResourceType.Resource, "Item", itemSpecialData.pAtlasName, "icon", delegate(GameObject receivedAtlas)
                {
                    m_DropItemIcon.atlas = receivedAtlas.GetComponent<UIAtlas>();
                    m_DropItemIcon.spriteName = itemSpecialData.pColor;
                    m_DropItemIcon.type = UISprite.Type.Filled;
                    m_DropItemIcon.MakePixelPerfect();

                    CommonTooltip.Create(m_DropItemRoot, m_CurrentMapDetail.dropItem.pExplain, true);
                });
            }
            else
            {
                // Without a drop item, the atlas, sprite and tooltip are cleared so nothing from
                // an earlier map remains.
                m_DropItemIcon.atlas = null;
                m_DropItemIcon.spriteName = string.Empty;
                CommonTooltip.Remove(m_DropItemRoot);
            }
        }
    }
}
