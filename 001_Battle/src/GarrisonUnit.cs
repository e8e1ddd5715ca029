/*
 * Shows one garrisoned unit, either a player mercenary or an enemy monster, with its portrait,
 * unit-type icon, attack, defence and troop count, plus a blinking mark for rented units. A caller
 * sets CurrentMercUnit or CurrentMonster, CurrentWorldMapUnitUI and CurrentClickFunction through
 * the setters, then calls UpdateDataWithGarrison. That method hooks up the click, starts the
 * portrait download and fills in the labels. When the download finishes, OnIconLoadFinish applies
 * the atlas and restarts the EffectRent blink coroutine. For a mercenary, UpdateDataWithGarrison
 * also writes buff rates back onto the MercenaryUnit, so the unit object itself is changed as well
 * as shown.
 */
using System.Collections;
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GData;
using ObleFen.GameData;
using GClient = ObleFen.GameManager.Client;

using ObleFen.GameManager.Mercenary;
using GLoader = ObleFen.GameManager.GLoader;
using GClientParams = ObleFen.GameManager.Client.ClientParams;
using GEnemyGarrison = ObleFen.GameManager.EnemyGarrison;

using System;

using UMessageBox = Unity3dMessageBox.Unity3dMessageBox;

/*
 * Desc:    軍團駐守單位.
*/

public class GarrisonUnit : MonoBehaviour
{
    public UISprite m_MercIcon;            //雇傭兵主圖片
    public UISprite m_ForceIcon;            //兵種圖片
    public UISprite m_AtkIcon;              //攻擊圖片
    public UISprite m_DefIcon;              //防禦圖片
    public UISprite m_IsRent;               //友軍標記

    public UILabel m_Attack;                //攻擊
    public UILabel m_Defence;               //防禦
    public UILabel m_ForceLabel;            //兵糧

    /// <summary>
    /// Readable and writable through CurrentMercUnit; the other sources below can only be set from
    /// outside.
    /// </summary>
    private MercenaryUnit m_CurrentMercUnit;    //雇傭兵本體
    private EnemyMercenaryUnit m_CurrentMonster;
    private WorldMapUnitUI m_CurrentWorldMapUnitUI;
    /// <summary>
    /// Forwarded by OnGarrisonClick; when it is null, clicks on the tile do nothing.
    /// </summary>
    System.Action<GameObject> m_CurrentClickFunction;

    /// <summary>
    /// Copies of the parameter blocks read by the last UpdateDataWithGarrison call, one for each
    /// mercenary branch.
    /// </summary>
    private GEnemyGarrison.EnemyGarrisonParams m_CurrentEnemyGarrisonParam;
    private GameRecord.GameRecordsParams m_CurrentUserGameRecordsParam;
    public MercenaryUnit CurrentMercUnit { set { m_CurrentMercUnit = value; } get { return m_CurrentMercUnit; } }
    public EnemyMercenaryUnit CurrentMonster { set { m_CurrentMonster = value; } }
    public WorldMapUnitUI CurrentWorldMapUnitUI { set { m_CurrentWorldMapUnitUI = value; } }
    public System.Action<GameObject> CurrentClickFunction { set { m_CurrentClickFunction = value; } }
    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Does nothing, not even the click hookup, when neither source is set. If both are set, the
    /// portrait and type icon come from the mercenary but the numbers come from the monster,
    /// because the stat block checks the monster first.
    /// </summary>
    public void UpdateDataWithGarrison()
    {
        if (m_CurrentMercUnit == null && m_CurrentMonster == null)
            return;
        UIEventListener.Get(gameObject).onClick = OnGarrisonClick;

        if (m_CurrentMercUnit != null)
        {
            DownLoadManage.LoadUnit(m_MercIcon, DownLoadManage.ResourceType.RT_Scenes, "Mercenaries", m_CurrentMercUnit.mercenaryData.MercenariesImageFloader, "image", OnIconLoadFinish);
            m_ForceIcon.spriteName = m_CurrentMercUnit.ForceData.UnitType.ToString();
        }
        else if (m_CurrentMonster != null)
        {
            DownLoadManage.LoadUnit(m_MercIcon, DownLoadManage.ResourceType.RT_Scenes, "Mercenaries", m_CurrentMonster.Enemy.MercenariesImageFloader, "image", OnIconLoadFinish);
            m_ForceIcon.spriteName = m_CurrentMonster.EnemyUnit.UnitType.ToString();
        }
        m_ForceIcon.MakePixelPerfect();

        if (m_CurrentMonster != null)
        {
            m_ForceLabel.text = m_CurrentMonster.MaxUnitCount.ToString();
            m_Attack.text = m_CurrentMonster.uTargetAtk.ToString();
            m_Defence.text = m_CurrentMonster.uTargetDef.ToString();
        }
        else if(m_CurrentMercUnit != null && WorldMapManager.self.currentMapUnit.worldUnit.uTargetID != m_CurrentWorldMapUnitUI.UID)
        {
            m_CurrentEnemyGarrisonParam = m_CurrentWorldMapUnitUI.CurrentEnemyGarrisonParams;
            // The rates are stored on the unit before uAttack and uDefence are read below.
            m_CurrentMercUnit.fAttackUpBuffRate = 1.0f + (float)m_CurrentEnemyGarrisonParam.EnemyAttackBuff / 100.0f;
            m_CurrentMercUnit.fDefenceUpBuffRate = 1.0f + (float)m_CurrentEnemyGarrisonParam.EnemyDefenceBuff / 100.0f;
            float fTerritoryDef = 1.0f + (float)m_CurrentEnemyGarrisonParam.TerritoryDefenceBuff / 100.0f;
            m_Attack.text = m_CurrentMercUnit.uAttack.ToString();
            m_Attack.color = m_CurrentMercUnit.fAttackUpBuffRate > 1.0f ? Color.green : Color.white;
            // Territory defence scales only the shown defence, rounded up: uDefence 101 with
            // TerritoryDefenceBuff 15 gives 101 * 1.15 = 116.15, shown as 117.
            m_Defence.text = (Mathf.Ceil(m_CurrentMercUnit.uDefence * fTerritoryDef)).ToString();
            m_Defence.color = (m_CurrentMercUnit.fDefenceUpBuffRate > 1.0f || fTerritoryDef > 1.0) ? Color.green : Color.white;
            // Rented units show their maximum troop count, and owned units show the current count.
            m_ForceLabel.text = m_CurrentMercUnit.mercenaryData.bIsRent ? m_CurrentMercUnit.uMaxMilitaryCount.ToString() : m_CurrentMercUnit.uMilitaryCount.ToString();
        }
        else if(m_CurrentMercUnit != null && WorldMapManager.self.currentMapUnit.worldUnit.uTargetID == m_CurrentWorldMapUnitUI.UID)
        {
            m_CurrentUserGameRecordsParam = m_CurrentWorldMapUnitUI.CurrentGameRecordsParams;
            m_CurrentMercUnit.fAttackContinueRate = m_CurrentMercUnit.fDefaultContunueWinRate;
            m_CurrentMercUnit.fAttackUpBuffRate = !m_CurrentUserGameRecordsParam.territoryBattleAtkUpBuffFinished ? m_CurrentUserGameRecordsParam.territoryBattleAtkUpBuff : m_CurrentMercUnit.fDefaultAttackUpBuffRate;
            m_CurrentMercUnit.fDefenceUpBuffRate = !m_CurrentUserGameRecordsParam.territoryBattleDefUpBuffFinished ? m_CurrentUserGameRecordsParam.territoryBattleDefUpBuff : m_CurrentMercUnit.fDefaultDefenceUpBuffRate;
            // Unlike the branch above, this rate is used directly as a multiplier and is not a
            // percentage.
            float fTerritoryDef = m_CurrentWorldMapUnitUI.CurrentTerritoryDefenceRate;
            m_Attack.text = m_CurrentMercUnit.uAttack.ToString();
            m_Attack.color = m_CurrentMercUnit.fAttackUpBuffRate > 1.0f ? Color.green : Color.white;
            m_Defence.text = (Mathf.Ceil(m_CurrentMercUnit.uDefence * fTerritoryDef)).ToString();
            m_Defence.color = (m_CurrentMercUnit.fDefenceUpBuffRate > 1.0f || fTerritoryDef > 1.0) ? Color.green : Color.white;
            m_ForceLabel.text = m_CurrentMercUnit.mercenaryData.bIsRent ? m_CurrentMercUnit.uMaxMilitaryCount.ToString() : m_CurrentMercUnit.uMilitaryCount.ToString();
        }
    }

    /// <summary>
    /// Called when the portrait atlas arrives; the sprite inside it is looked up by the fixed name
    /// "s".
    /// </summary>
    void OnIconLoadFinish(GameObject receivedActive)
    {
        m_MercIcon.atlas = receivedActive.GetComponent<UIAtlas>();
        m_MercIcon.spriteName = "s";
        m_MercIcon.MakePixelPerfect();

        // Stopping all coroutines first keeps only one blink loop running, even if the portrait is
        // loaded more than once.
        StopAllCoroutines();
        StartCoroutine(EffectRent());
    }

    void OnGarrisonClick(GameObject receivedActive)
    {
        if (m_CurrentClickFunction == null)
            return;
        m_CurrentClickFunction.Invoke(receivedActive);
    }

    /// <summary>
    /// Hides the rent mark, then for a rented mercenary fades it to 0 and back to 1 over one second
    /// each way. Each fade waits until the alpha reaches its end value, and the loop repeats while
    /// bIsRent stays true. Monster tiles exit at once with the mark hidden.
    /// </summary>
    IEnumerator EffectRent()
    {
        Unity3DTools.SetGameObjectActive(m_IsRent, false);
        if (m_CurrentMercUnit == null)
            yield break;
        if(m_CurrentMercUnit.mercenaryData.bIsRent)
            Unity3DTools.SetGameObjectActive(m_IsRent, true);
        while (m_CurrentMercUnit.mercenaryData.bIsRent)
        {
            TweenAlpha.Begin(m_IsRent.gameObject, 1.0f, 0);
            while(m_IsRent.alpha > 0.0f)
            {
                yield return new WaitForEndOfFrame();
            }
            TweenAlpha.Begin(m_IsRent.gameObject, 1.0f, 1);
            while (m_IsRent.alpha < 1.0f)
            {
                yield return new WaitForEndOfFrame();
            }
            // One extra frame between cycles, so each loop pass waits at least one frame.
            yield return new WaitForEndOfFrame();
        }
        
        yield break;
    }
}
