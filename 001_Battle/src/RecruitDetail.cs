/*
 * Shows one mercenary's recruit details in NGUI widgets. Assigning currentDisplay fills the name,
 * stat and force widgets at once and requests the rank atlas. The rank sprite is set only in the
 * load callback, using whichever mercenary is current when the load finishes. Assigning
 * currentSkill refreshes the skill name on its own, so the two properties can be set in either
 * order.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;

[AddComponentMenu(null)]
public class RecruitDetail : MonoBehaviour {

    public UISprite m_BaseBackGround;
    public UISprite m_RankBackGround;
    public UISprite m_Force;

    public UILabel m_MercenaryNameLabel;
    public UILabel m_AttackLabel;
    public UILabel m_DefenceLabel;
    public UILabel m_LeaderLabel;

    public UILabel m_SkillNameLabel;    


    SQLMercenary._MERCENARYDATA_ m_CurrentDisplay;

    public SQLMercenary._MERCENARYDATA_ currentDisplay {
        get {
            return  m_CurrentDisplay;
        }
        set {
            m_CurrentDisplay = value;
            // Every assignment redraws, including assigning null, which blanks every field and the
            // rank sprite.
            setupMercenaryDetial();
        }
    }

    SQLSkill._SKILLDATA_ m_CurrentSkill;

    public SQLSkill._SKILLDATA_ currentSkill {
        get {
            return  m_CurrentSkill;
        }
        set {
            m_CurrentSkill = value;
            setupMercenarySkill();
        }
    }


    protected virtual void setupMercenaryDetial() {
        // Coroutines on the rank sprite are stopped on every refresh, before either branch runs.
        m_RankBackGround.StopAllCoroutines();
        if (m_CurrentDisplay != null) {
            m_MercenaryNameLabel.text = m_CurrentDisplay.pName;
            m_AttackLabel.text        = ""+m_CurrentDisplay.uBaseAttack;
            m_DefenceLabel.text       = ""+m_CurrentDisplay.uBaseDefense;
            m_LeaderLabel.text        = ""+m_CurrentDisplay.uBaseLeader;
            // The sprite name is the force value's ToString text, so the widget's atlas must hold
            // a sprite with exactly that name.
            m_Force.spriteName = m_CurrentDisplay.force.ToString();
            m_Force.MakePixelPerfect();
            DownLoadManage.LoadUnit(m_RankBackGround, DownLoadManage.ResourceType.StaticResource, "RecruitGUI", "Rank", onRankAtlasLoadFinish);
        } else {
            m_MercenaryNameLabel.text = string.Empty;
            m_AttackLabel.text        = string.Empty;
            m_DefenceLabel.text       = string.Empty;
            m_LeaderLabel.text        = string.Empty;
            m_Force.spriteName = string.Empty;
            // Clearing the atlas as well as the sprite name leaves the rank widget drawing nothing
            // until a later load sets it again.
            m_RankBackGround.spriteName = string.Empty;
            m_RankBackGround.atlas = null;
            m_RankBackGround.MakePixelPerfect();
        }



    }

    protected virtual void setupMercenarySkill() {
        if (m_CurrentSkill != null) {
            // The label always shows the skill's level-1 name.
            m_SkillNameLabel.text = m_CurrentSkill==null ? string.Empty : m_CurrentSkill.getSkillNameForLv(1);
        } else {
            m_SkillNameLabel.text = string.Empty;
        }
    }

    void onRankAtlasLoadFinish(GameObject receivedActive) {
        UIAtlas atlas = receivedActive.GetComponent<UIAtlas>();

        // The display may have been cleared or replaced since the load was requested, so the
        // current value is read here rather than one captured when the load began.
        if (m_CurrentDisplay != null) {
            m_RankBackGround.atlas = atlas;
            // The rarity value's ToString text selects the sprite inside the loaded rank atlas.
            m_RankBackGround.spriteName = m_CurrentDisplay.rarity.ToString();
            m_RankBackGround.MakePixelPerfect();
        } else {
            m_RankBackGround.spriteName = string.Empty;
            m_RankBackGround.atlas = null;
            m_RankBackGround.MakePixelPerfect();
        }
    }
}
