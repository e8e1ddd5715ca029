/*
 * Drives one mercenary's on-screen battle figure: a main sprite animation, a separate
 * attack-effect animation, and optional shadow and light-circle children placed by z offsets from
 * the animation centre. swapMercenaryActive picks one action from a flag set and loads its atlas
 * asynchronously from the unit box's picture folder. It then reconfigures the animation and runs
 * the finish callback once the last load completes. Setters keep two-way links with the map tile
 * and the unit box. The echo method reconciles the rounds manager's operated unit and raises
 * refresh flags on BattleManager. Many setters end in resetAnimation, whose sprite prefix depends
 * on the freeze bit.
 */
using UnityEngine;
using System;
using ObleFen.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using GameData = ObleFen.GameData;

/// <summary>
/// 佣兵角色的主体
/// 包括实际动画，阴影，光层等
/// </summary>
[AddComponentMenu("ObleFen/BattleMain/MercenaryBattleObject")]
public class MercenaryBattleObject : MonoBehaviour
{
    #region 局部常量
    //两个共通资源的加载
    private const string COMMONFLOADERNAME = "Battle_Common";
    /// <summary>
    /// Shadow and light-circle sprites come from two atlases in the shared loader group. The sprite
    /// name used in each is the enum name of the shadow type or of the battle type.
    /// </summary>
    private const string SHADOWATLASNAME = "MercenaryShadow";
    private const string LIGHTATLASNAME = "BattleUnit";

    //回调对象的Function名
    public const string TAPECHOFUNCTION = "scriptMercenaryBattleEcho";
    #endregion

    #region 局部属性编辑栏
    //在当前回合中佣兵允许的动作标识
    [HideInInspector]
    RoundsManager.MercenaryActive m_CurrentMercenaryActiveFlows;

    //佣兵动画的对象
    [SerializeField]
    [HideInInspector]
    UIControllSpriteAnimation m_AnimationObject;

    //佣兵攻击动画的对象，按理实际上放在孩子节点里面应该是最佳的
    //但是考虑到要实现显示的分离所以只能用这种方式外加Resources加载
    [HideInInspector]
    [SerializeField]
    UIControllSpriteAnimation m_AtkAnimationObject;

    //记录的动画类型
    [SerializeField]
    [HideInInspector]
    UIControllSpriteAnimation.AnimationType m_RecordAnimationType;

    //记录的帧数刷新
    [SerializeField]
    [HideInInspector]
    int m_RecordAnimationFramesPerSecond;

    //动画中点的记录
    [SerializeField]
    [HideInInspector]
    Vector3 m_AnimationObjectCenter = Vector3.zero;

    //阴影的类型
    [HideInInspector]
    ShadowType m_ShadowType;

    //阴影的偏移量
    [SerializeField]
    [HideInInspector]
    float m_ShadowOffset = float.NaN;

    //阴影的对象
    [HideInInspector]
    GameObject m_ShadowObject;

    //光圈的偏移量
    [HideInInspector]
    [SerializeField]
    float m_LightCircleOffset = float.NaN;

    //光圈的对象
    [HideInInspector]
    GameObject m_LightCircleObject;

    //战斗交互ui的对象
    [HideInInspector]
    MercenaryBattleUI m_MercenaryBattleUI;

    //当前的行动状态(攻击=1,辅助=2,移动=4,特殊=8,待机=16 && 冻结标志=0x1000000)
    [HideInInspector]
    GameData.SQLMercenary.AnimationType m_CurrentMercenaryActive = GameData.SQLMercenary.AnimationType.FREEZE;

    //保存行为类型
    [HideInInspector]
    BATTLE_DEFINE.BattleType m_MercenaryBattleType;

    //对应的BattleMapUnit对象
    [HideInInspector]
    BattleMapUnit m_CurrentMapUnit;

    //对应的能力数据
    [HideInInspector]
    MercenaryUnitBox m_CurrentUnitBox;

    //灰化的变化速度
    [HideInInspector]
    public float ColorSwapTime = 0.5f;
    #endregion

    #region 解析定数
    //灰化的颜色
    public static Color DISABLECOLOE = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    /// <summary>
    /// Both tint colours are static fields shared by every instance, so changing one recolours
    /// later tweens on all units.
    /// </summary>
    public static Color ENABLECOLOE = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    #endregion

    #region 处理方法
    //根据与目标的场所，规划翻转的方向
    public void SetDirection(BattleMapUnit theTarget)
    {
        // Uses this unit's own tile as the source; with no tile assigned, the facing stays
        // unchanged.
        if (m_CurrentMapUnit == null)
        {
            return;
        }

        SetDirection(m_CurrentMapUnit, theTarget);
    }

    /// <summary>
    /// Faces the main animation toward the target by negating localScale.x from the tile delta
    /// (target minus source). Only the main animation object is flipped, not the attack-effect
    /// object.
    /// </summary>
    public void SetDirection(BattleMapUnit theSource, BattleMapUnit theTarget)
    {
        if (theTarget == null || theSource == null)
        {
            return;
        }

        //计算处在的位置，从而处理对应的方向
        GameData.SQLMapBattle._MAPBATTLEDATA_ systemMap = theSource.battleMapUnit;
        GameData.SQLMapBattle._MAPBATTLEDATA_ targetMap = theTarget.battleMapUnit;
        int tileX = targetMap.tileX - systemMap.tileX;
        int tileY = targetMap.tileY - systemMap.tileY;
        Vector3 theSetScale = m_AnimationObject.transform.localScale;

        //位置相同的话不做处理
        if (tileX == 0 && tileY == 0)
        {
            return;
        }

        // A scale that already points the right way is left alone. Example: source (3,5), target
        // (4,5) gives tileX=1, so a negative x scale becomes positive. Target (3,6) gives tileY=1,
        // so a positive x scale becomes negative.
        if ((tileX > 0 || tileY < 0) && theSetScale.x < 0f)
        {
            theSetScale.x = -theSetScale.x;
        }
        else if ((tileX < 0 || tileY > 0) && theSetScale.x > 0f)
        {
            theSetScale.x = -theSetScale.x;
        }

        //正常设置
        m_AnimationObject.transform.localScale = theSetScale;
    }

    //对UI的对象发送行动结束的消息
    public void scriptMercenaryBattleEcho(bool bReceived)
    {
        //不存在则不处理
        BattleManager theManager = BattleManager.self;
        // The method name equals TAPECHOFUNCTION, so anything invoking it by that string must
        // change with it. Without the BattleManager singleton there is no round state to
        // reconcile.
        if (theManager == null)
        {
            return;
        }

        //由于是被动触发所以，对应的操作对象需要最求一致性
        RoundsManager theRoundManager = theManager.currentRoundsManager;
        MercenaryUnitBox theUnBox = theRoundManager.currentOperateMercenaryUnit;
        // There are three outcomes. If another unit is being operated, its actions are reverted
        // and it is unselected before this unit takes over; this branch does not look at
        // bReceived. If this object lacks a box or a tile, or the echo was not received,
        // everything is reverted and the selection is cleared. Otherwise this unit simply becomes
        // the operated unit.
        if (theUnBox != null && theUnBox != m_CurrentUnitBox && m_CurrentMapUnit != null)
        {
            //重设置之前保留的对象
            theRoundManager.revertAllActive();
            // Reverting happens before pushUnselected, so the previous unit is unselected in its
            // restored state.
            theRoundManager.pushUnselected();
            theManager.currentRoundsManager.currentOperateMercenaryUnit = m_CurrentUnitBox;
        }
        else if (m_CurrentUnitBox == null || m_CurrentMapUnit == null || !bReceived)
        {
            //没有关联对象也是错误数据
            theRoundManager.revertAllActive();
            theManager.currentRoundsManager.currentOperateMercenaryUnit = null;
        }
        else
        {
            theManager.currentRoundsManager.currentOperateMercenaryUnit = m_CurrentUnitBox;
        }

        //还原监视窗口
        resetPushForceDetails();

        //刷新战斗ui
        theManager.controllBattleFlows |= BattleManager.BattleFlows.BattleUI;
    }

    //重设监视窗口
    public void resetPushForceDetails()
    {
        //不存在则不处理
        BattleManager theManager = BattleManager.self;
        if (theManager == null)
        {
            return;
        }

        // Only raises a flag for BattleManager to act on later. Assault units request the assault
        // force details; every other battle type, Neutral included, requests the enemy details.
        if (m_MercenaryBattleType == BATTLE_DEFINE.BattleType.Assault)
        {
            theManager.controllManagerFlows |= BattleManager.ManagerFlows.PushAssaultForceDetails;
        }
        else
        {
            theManager.controllManagerFlows |= BattleManager.ManagerFlows.PushEnemyForceDetails;
        }
    }

    //当前回合中佣兵允许的动作
    public RoundsManager.MercenaryActive currentMercenaryActiveFlows
    {
        get
        {
            return m_CurrentMercenaryActiveFlows;
        }
        set
        {
            //被行动后变成灰色
            m_CurrentMercenaryActiveFlows = value;
            BattleManager theManager = BattleManager.self;
            // Graying happens only when the Stay bit is set and this unit's side is the currently
            // active one. Units of the inactive side are always tweened back to full colour.
            bool bIsCurrentActiveType = theManager != null ? theManager.isCurrentActiveType(m_MercenaryBattleType) : false;
            if ((m_CurrentMercenaryActiveFlows & RoundsManager.MercenaryActive.Stay) != 0 && bIsCurrentActiveType)
            {
                //灰化该单位
                TweenColor.Begin(m_AnimationObject.gameObject, this.ColorSwapTime, DISABLECOLOE);
                TweenColor.Begin(m_ShadowObject, this.ColorSwapTime, DISABLECOLOE);
                TweenColor.Begin(m_LightCircleObject, this.ColorSwapTime, DISABLECOLOE);
                // m_CurrentUnitBox is dereferenced unchecked here, so a unit box must be assigned
                // before this setter runs.
                TweenColor.Begin(m_CurrentUnitBox.mercenaryIcon.gameObject, this.ColorSwapTime, DISABLECOLOE);
            }
            else
            {
                //恢复单位可操作的颜色
                TweenColor.Begin(m_AnimationObject.gameObject, this.ColorSwapTime, ENABLECOLOE);
                TweenColor.Begin(m_ShadowObject, this.ColorSwapTime, ENABLECOLOE);
                TweenColor.Begin(m_LightCircleObject, this.ColorSwapTime, ENABLECOLOE);
                TweenColor.Begin(m_CurrentUnitBox.mercenaryIcon.gameObject, this.ColorSwapTime, ENABLECOLOE);
            }
        }
    }

    //动画文件夹名称
    public string AnimFolder
    {
        get
        {
            // Requires currentUnitBox to be set. This is the same folder swapMercenaryActive loads
            // from under "BattleAnimas".
            return currentUnitBox.mercenaryForce.pPicPath;
        }
    }

    //佣兵动画的对象
    public UIControllSpriteAnimation animationObject
    {
        get
        {
            return m_AnimationObject;
        }
        set
        {
            // Reassigning the same object skips the reset. A new object receives the recorded
            // type, fps and freeze prefix.
            if (m_AnimationObject == value)
            {
                return;
            }
            m_AnimationObject = value;
            //重设定
            resetAnimation();
        }
    }

    //佣兵攻击动画的对象
    public UIControllSpriteAnimation atkAnimationObject
    {
        get
        {
            return m_AtkAnimationObject;
        }
        set
        {
            if (m_AtkAnimationObject == value)
            {
                return;
            }
            m_AtkAnimationObject = value;
            // The attack object is reset with its own fixed settings: Once, 6 fps and endClear.
            resetAtkAnimation();
        }
    }

    //装载的图集
    public void setSpriteAtlas(UIAtlas setAtlas)
    {
        if (m_AnimationObject == null)
        {
            return;
        }
        // The call silently does nothing without an animation object or a UISprite.
        // MakePixelPerfect resizes to the new atlas before the animation is reset.
        UISprite theSprite = m_AnimationObject.GetComponent<UISprite>();
        if (theSprite == null)
        {
            return;
        }
        theSprite.atlas = setAtlas;
        theSprite.MakePixelPerfect();
        resetAnimation();
    }

    //装载攻击动画的图集
    public void setAtkSpriteAtlas(UIAtlas setAtlas)
    {
        if (m_AtkAnimationObject == null)
        {
            return;
        }
        UISprite theSprite = m_AtkAnimationObject.GetComponent<UISprite>();
        if (theSprite == null)
        {
            return;
        }
        theSprite.atlas = setAtlas;
        theSprite.MakePixelPerfect();
        resetAtkAnimation();
    }

    //记录的动画类型
    public UIControllSpriteAnimation.AnimationType animationType
    {
        get
        {
            if (m_AnimationObject != null)
            {
                // The getter refreshes the record from the live object, so edits made directly on
                // the animation object are kept. The record is what resetAnimation and
                // swapMercenaryActive apply.
                m_RecordAnimationType = m_AnimationObject.anmationType;
            }
            return m_RecordAnimationType;
        }
        set
        {
            // The setter stores the type first, then resetAnimation pushes it to the live object.
            m_RecordAnimationType = value;
            resetAnimation();
        }
    }

    //记录的帧数刷新
    public int animationFramesPerSecond
    {
        get
        {
            if (m_AnimationObject != null)
            {
                // Same pattern as animationType: the live fps overrides the record whenever an
                // object exists.
                m_RecordAnimationFramesPerSecond = m_AnimationObject.framesPerSecond;
            }
            return m_RecordAnimationFramesPerSecond;
        }
        set
        {
            m_RecordAnimationFramesPerSecond = value;
            resetAnimation();
        }
    }

    //动画中点的记录
    public Vector3 animationObjectCenter
    {
        get
        {
            if (m_AnimationObject != null)
            {
                m_AnimationObjectCenter = m_AnimationObject.transform.localPosition;
            }

            return m_AnimationObjectCenter;
        }
        set
        {
            // Both animation objects move together.
            m_AnimationObjectCenter = value;
            if (m_AnimationObject != null)
            {
                m_AnimationObject.transform.localPosition = m_AnimationObjectCenter;
            }
            if (m_AtkAnimationObject != null)
            {
                m_AtkAnimationObject.transform.localPosition = m_AnimationObjectCenter;
            }
            //没有隔离外部的话，移动其他孩子节点也是必须的
            shadowOffset = m_ShadowOffset;
            // Shadow and light z positions are derived from the centre's z, so they are reapplied
            // here. Example: centre z=2 with shadow offset NaN puts the shadow at (0,0,2); an
            // offset of -1 puts it at (0,0,1).
            lightCircleOffset = m_LightCircleOffset;
        }
    }
    
    //冻结
    public bool isFreezing()
    {
        // Tests only the FREEZE bit, whatever action bits are also set.
        return !((m_CurrentMercenaryActive & GameData.SQLMercenary.AnimationType.FREEZE) == 0);
    }

    public void setfreezing(bool bSetFreezing)
    {
        if (bSetFreezing)
        {
            m_CurrentMercenaryActive |= GameData.SQLMercenary.AnimationType.FREEZE;
        }
        else
        {
            // AND-NOT clears only FREEZE and keeps the action bits. resetAnimation then switches
            // the prefix between "ACT" and the freeze prefix.
            m_CurrentMercenaryActive &= ~GameData.SQLMercenary.AnimationType.FREEZE;
        }
        resetAnimation();
    }

    //阴影的偏移量
    public float shadowOffset
    {
        get
        {
            return m_ShadowOffset;
        }
        set
        {
            m_ShadowOffset = value;
            if (m_ShadowObject != null)
            {
                // x and y are forced to 0 and only z is derived; NaN counts as no offset. An
                // offset set before the shadow exists is stored and reapplied when shadowType
                // creates the object.
                m_ShadowObject.transform.localPosition = new Vector3(
                    0f, 0f,
                    m_AnimationObjectCenter.z + (float.IsNaN(m_ShadowOffset) ? 0f : m_ShadowOffset));
            }
        }
    }

    //阴影的类型
    public ShadowType shadowType
    {
        get
        {
            return m_ShadowType;
        }
        set
        {
            // Assigning the current type again does nothing. The first non-None type creates a
            // child named "Shadow_" plus the enum name, on this object's layer, and that child is
            // reused afterwards.
            if (m_ShadowType != value && value != ShadowType.None)
            {
                string pShadow = Enum.GetName(typeof(ShadowType), value);
                if (m_ShadowObject == null)
                {
                    m_ShadowObject = new GameObject("Shadow_" + pShadow);
                    m_ShadowObject.transform.parent = transform;
                    m_ShadowObject.layer = this.gameObject.layer;
                }

                UISprite theSprite = m_ShadowObject.GetComponent<UISprite>();
                if (theSprite == null)
                {
                    theSprite = m_ShadowObject.AddComponent<UISprite>();
                }
                shadowOffset = m_ShadowOffset;

                // Runs when the atlas load completes, so the sprite stays blank until then. It
                // captures theSprite and pShadow from this call.
                GLoader.voidListenerByGameObject theLoadReceive = delegate(GameObject receivedAtlas) {
                    var theAtlas = receivedAtlas.GetComponent<UIAtlas>();
                    theSprite.atlas = theAtlas;
                    theSprite.spriteName = pShadow;
                    theSprite.MakePixelPerfect();
                };

                DownLoadManage.LoadUnit(theSprite, true, DownLoadManage.ResourceType.Atlas, COMMONFLOADERNAME, SHADOWATLASNAME, theLoadReceive);
            }
            //恢复的时候不继续尝试
            else if (value == ShadowType.None && m_ShadowObject != null)
            {
                // Setting None blanks the sprite but keeps the child object. Setting None with no
                // shadow object only records the type.
                var theSprite = m_ShadowObject.GetComponent<UISprite>();
                if (theSprite == null)
                {
                    theSprite = m_ShadowObject.AddComponent<UISprite>();
                }
                theSprite.spriteName = String.Empty;
                theSprite.atlas = null;
            }
            // The type is recorded in every branch, including None.
            m_ShadowType = value;
        }
    }

    //光圈的偏移量
    public float lightCircleOffset
    {
        get
        {
            return m_LightCircleOffset;
        }
        set
        {
            m_LightCircleOffset = value;
            if (m_LightCircleObject != null)
            {
                // Positions the light circle the same way as the shadow: x and y are zero, and z
                // is the centre z plus the offset, with NaN treated as 0.
                m_LightCircleObject.transform.localPosition = new Vector3(
                    0f, 0f,
                    m_AnimationObjectCenter.z + (float.IsNaN(m_LightCircleOffset) ? 0f : m_LightCircleOffset));
            }
        }
    }

    public void setLight(bool bSwitch)
    {
        // Neutral units never get a light. Unlike shadowType, every call with true reloads the
        // atlas, even if the light is already showing. The sprite name is the battle type's enum
        // name.
        if (m_MercenaryBattleType != BATTLE_DEFINE.BattleType.Neutral && bSwitch)
        {
            // The name is taken from the battle type at call time, so after mercenaryBattleType
            // changes, the old sprite stays until setLight(true) runs again.
            string pLightName = Enum.GetName(typeof(BATTLE_DEFINE.BattleType), m_MercenaryBattleType);
            if (m_LightCircleObject == null)
            {
                m_LightCircleObject = new GameObject("LightCircle_" + pLightName);
                m_LightCircleObject.transform.parent = transform;
                m_LightCircleObject.layer = this.gameObject.layer;
            }

            UISprite theSprite = m_LightCircleObject.GetComponent<UISprite>();
            if (theSprite == null)
            {
                theSprite = m_LightCircleObject.AddComponent<UISprite>();
            }
            lightCircleOffset = m_LightCircleOffset;

            GLoader.voidListenerByGameObject theLoadReceive = delegate(GameObject receivedAtlas) {
                UIAtlas theAtlas = receivedAtlas.GetComponent<UIAtlas>();
                theSprite.atlas = theAtlas;
                theSprite.spriteName = pLightName;
                theSprite.MakePixelPerfect();
            };

            DownLoadManage.LoadUnit(theSprite, true, DownLoadManage.ResourceType.Atlas, COMMONFLOADERNAME, LIGHTATLASNAME, theLoadReceive);
        }
        //恢复的时候不继续尝试
        else if ((m_MercenaryBattleType == BATTLE_DEFINE.BattleType.Neutral || !bSwitch) && m_LightCircleObject != null)
        {
            // Switching off blanks the sprite but keeps the child object for reuse.
            var theSprite = m_LightCircleObject.GetComponent<UISprite>();
            if (theSprite == null)
            {
                theSprite = m_LightCircleObject.AddComponent<UISprite>();
            }
            theSprite.spriteName = String.Empty;
            theSprite.atlas = null;
        }
    }

    //光圈的对象
    public GameObject lightCircleObject
    {
        get
        {
            return m_LightCircleObject;
        }
        set
        {
            // This setter only replaces the reference; it does not parent, layer or offset the
            // object.
            m_LightCircleObject = value;
        }
    }

    //战斗交互ui的对象
    public MercenaryBattleUI mercenaryBattleUI
    {
        get
        {
            return m_MercenaryBattleUI;
        }
        set
        {
            m_MercenaryBattleUI = value;
        }
    }

    //替换相关的动作
    public void swapMercenaryActive(
        GameData.SQLMercenary.AnimationType swapTarget, 
        GLoader.voidListener finishCallBack)
    {
        // NONE returns without invoking finishCallBack.
        if (swapTarget == GameData.SQLMercenary.AnimationType.NONE)
        {
            return;
        }

        //只有尝试做变换的时候才做处理
        bool bNeedSwap = false;
        bool bNeedReloadEffect = false;
        //第一级要重置的处理
        if ((swapTarget & GameData.SQLMercenary.AnimationType.ATK) != 0)
        {
            m_RecordAnimationType = UIControllSpriteAnimation.AnimationType.Once;
            bNeedSwap = ((m_CurrentMercenaryActive & GameData.SQLMercenary.AnimationType.ATK) == 0);
            bNeedReloadEffect = ((swapTarget & GameData.SQLMercenary.AnimationType.ATK_EFFECT) != 0);
            m_CurrentMercenaryActive = swapTarget & (GameData.SQLMercenary.AnimationType.ATK | GameData.SQLMercenary.AnimationType.ATK_EFFECT);
        }
        else if ((swapTarget & GameData.SQLMercenary.AnimationType.HURT) != 0)
        {
            m_RecordAnimationType = UIControllSpriteAnimation.AnimationType.Once;
            bNeedSwap = ((m_CurrentMercenaryActive & GameData.SQLMercenary.AnimationType.HURT) == 0);
            bNeedReloadEffect = ((swapTarget & GameData.SQLMercenary.AnimationType.HURT_EFFECT) != 0);
            m_CurrentMercenaryActive = swapTarget & (GameData.SQLMercenary.AnimationType.HURT | GameData.SQLMercenary.AnimationType.HURT_EFFECT);
        }
        else if ((swapTarget & GameData.SQLMercenary.AnimationType.WALK) != 0)
        {
            m_RecordAnimationType = UIControllSpriteAnimation.AnimationType.Once;
            bNeedSwap = ((m_CurrentMercenaryActive & GameData.SQLMercenary.AnimationType.WALK) == 0);
            m_CurrentMercenaryActive = GameData.SQLMercenary.AnimationType.WALK;
        }
        else if ((swapTarget & GameData.SQLMercenary.AnimationType.JUMP) != 0)
        {
            m_RecordAnimationType = UIControllSpriteAnimation.AnimationType.Pinpon;
            bNeedSwap = ((m_CurrentMercenaryActive & GameData.SQLMercenary.AnimationType.JUMP) == 0);
            m_CurrentMercenaryActive = GameData.SQLMercenary.AnimationType.JUMP;
        }
        else if ((swapTarget & GameData.SQLMercenary.AnimationType.STAY) != 0)
        {
            m_RecordAnimationType = UIControllSpriteAnimation.AnimationType.Loop;
            bNeedSwap = ((m_CurrentMercenaryActive & GameData.SQLMercenary.AnimationType.STAY) == 0);
            m_CurrentMercenaryActive = GameData.SQLMercenary.AnimationType.STAY;
        }

        //有可能附加冻结的表示
        if ((swapTarget & GameData.SQLMercenary.AnimationType.FREEZE) != 0)
        {
            m_CurrentMercenaryActive |= GameData.SQLMercenary.AnimationType.FREEZE;
        }

        //如果需要操作的话
        if (bNeedSwap)
        {
            //重新加载不需要十分的脱离主体非独立加载帧动画
            var pLoadTarget = Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), m_CurrentMercenaryActive & (GameData.SQLMercenary.AnimationType.ATK | GameData.SQLMercenary.AnimationType.HURT | GameData.SQLMercenary.AnimationType.WALK | GameData.SQLMercenary.AnimationType.JUMP | GameData.SQLMercenary.AnimationType.STAY));
            GLoader.voidListenerByGameObject theLoadReceive = delegate(GameObject receivedActiveAtlas) {
                var theSprite = m_AnimationObject.GetComponent<UISprite>();
                UIAtlas theAtlas = receivedActiveAtlas.GetComponent<UIAtlas>();
                // The sprite is emptied and its atlas nulled before the new atlas is assigned.
                // namePrefix ends with the value assigned last, which follows isFreezing().
                theSprite.spriteName = String.Empty;
                theSprite.atlas = null;
                theSprite.atlas = theAtlas;
                theSprite.MakePixelPerfect();
                m_AnimationObject.namePrefix = "ACT_" + Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), GameData.SQLMercenary.AnimationType.FREEZE);
                //永远播放帧动画严格按照静止帧的规则
                m_AnimationObject.anmationType = m_RecordAnimationType;
                m_AnimationObject.namePrefix = "ACT" + (isFreezing() ? "_" + Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), GameData.SQLMercenary.AnimationType.FREEZE) : String.Empty);
                m_AnimationObject.framesPerSecond = m_RecordAnimationFramesPerSecond;
                //如果攻击的时候方式发生变化的话
                if (bNeedReloadEffect)
                {
                    // The effect load is chained inside the main load's callback, so
                    // finishCallBack fires once, after both atlases are in place. The asset name
                    // is ATK_EFFECT or HURT_EFFECT.
                    pLoadTarget = Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), m_CurrentMercenaryActive & (GameData.SQLMercenary.AnimationType.ATK_EFFECT | GameData.SQLMercenary.AnimationType.HURT_EFFECT));
                    DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.BaseResources, "BattleAnimas", m_CurrentUnitBox.mercenaryForce.pPicPath, pLoadTarget, delegate(GameObject receivedEffectAtlas) {
                        var theSprite1 = m_AtkAnimationObject.GetComponent<UISprite>();
                        UIAtlas theAtlas1 = receivedEffectAtlas.GetComponent<UIAtlas>();
                        theSprite1.spriteName = String.Empty;
                        theSprite1.atlas = null;
                        theSprite1.atlas = theAtlas1;
                        theSprite1.MakePixelPerfect();
                        m_AtkAnimationObject.namePrefix = "ACT_" + Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), GameData.SQLMercenary.AnimationType.FREEZE);
                        //攻击动作后直接掉帧动画组
                        m_AtkAnimationObject.anmationType = UIControllSpriteAnimation.AnimationType.Once;
                        // Unlike resetAtkAnimation, the effect prefix here is plain "ACT" whatever
                        // the freeze state, and it uses the recorded fps rather than 6.
                        m_AtkAnimationObject.namePrefix = "ACT";
                        m_AtkAnimationObject.framesPerSecond = m_RecordAnimationFramesPerSecond;
                        if (finishCallBack != null)
                        {
                            finishCallBack();
                        }
                    });
                }
                else if (finishCallBack != null)
                {
                    finishCallBack();
                }
            };

            DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.BaseResources, "BattleAnimas", m_CurrentUnitBox.mercenaryForce.pPicPath, pLoadTarget, theLoadReceive);
        }
        //动作图不需要加载
        else if (bNeedReloadEffect)
        {
            // This path runs when the action is already active but an effect is requested, so only
            // the effect atlas is loaded.
            var pLoadTarget = Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), m_CurrentMercenaryActive & (GameData.SQLMercenary.AnimationType.ATK_EFFECT | GameData.SQLMercenary.AnimationType.HURT_EFFECT));
            GLoader.voidListenerByGameObject theLoadReceive = delegate(GameObject receivedEffectAtlas) {
                var theSprite = m_AtkAnimationObject.GetComponent<UISprite>();
                UIAtlas theAtlas = receivedEffectAtlas.GetComponent<UIAtlas>();
                theSprite.spriteName = String.Empty;
                theSprite.atlas = null;
                theSprite.atlas = theAtlas;
                theSprite.MakePixelPerfect();
                m_AtkAnimationObject.namePrefix = "ACT_" + Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), GameData.SQLMercenary.AnimationType.FREEZE);
                //攻击动作后直接掉帧动画组
                m_AtkAnimationObject.anmationType = UIControllSpriteAnimation.AnimationType.Once;
                m_AtkAnimationObject.namePrefix = "ACT";
                m_AtkAnimationObject.framesPerSecond = m_RecordAnimationFramesPerSecond;
                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            };

            DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.BaseResources, "BattleAnimas", m_CurrentUnitBox.mercenaryForce.pPicPath, pLoadTarget, theLoadReceive);
        }
        else if (finishCallBack != null)
        {
            // Nothing needs loading, so the callback runs synchronously before this method
            // returns.
            finishCallBack();
        }
    }

    //保存行为类型
    public BATTLE_DEFINE.BattleType mercenaryBattleType
    {
        get
        {
            return m_MercenaryBattleType;
        }
        set
        {
            m_MercenaryBattleType = value;
        }
    }

    //当前的行动状态
    public GameData.SQLMercenary.AnimationType currentMercenaryActive
    {
        get
        {
            return m_CurrentMercenaryActive;
        }
        set
        {
            // Replaces the whole flag set and resets the animation without loading any atlas. Only
            // the freeze bit affects the resulting prefix.
            m_CurrentMercenaryActive = value;
            //重设状态
            resetAnimation();
        }
    }

    public BattleMapUnit currentMapUnit
    {
        get
        {
            return m_CurrentMapUnit;
        }
        set
        {
            // Detaches the old tile only if it still points at this object. A new tile that
            // already holds another mercenary keeps that occupant, while this object still records
            // the tile.
            if (m_CurrentMapUnit != null && m_CurrentMapUnit.theMercenary == this)
            {
                m_CurrentMapUnit.theMercenary = null;
                m_CurrentMapUnit = null;
            }
            m_CurrentMapUnit = value;
            if (m_CurrentMapUnit != null && m_CurrentMapUnit.theMercenary == null)
            {
                m_CurrentMapUnit.theMercenary = this;
            }
        }
    }

    public MercenaryUnitBox currentUnitBox
    {
        get
        {
            return m_CurrentUnitBox;
        }
        set
        {
            // Keeps the two-way link: the old box loses its back-reference and the new one points
            // here.
            if (m_CurrentUnitBox != null)
            {
                m_CurrentUnitBox.mercenaryBattleObject = null;
            }
            m_CurrentUnitBox = value;
            if (m_CurrentUnitBox != null)
            {
                m_CurrentUnitBox.mercenaryBattleObject = this;
            }
        }
    }

    //当前动画的重设需求
    void resetAnimation()
    {
        //主动画刷帧
        if (m_AnimationObject != null)
        {
            // Blanking the prefix and zeroing fps first means the final assignments always write
            // values different from the current ones.
            m_AnimationObject.namePrefix = string.Empty;
            m_AnimationObject.framesPerSecond = 0;
            //永远播放帧动画严格按照静止帧的规则
            m_AnimationObject.anmationType = m_RecordAnimationType;
            // The prefix is "ACT" followed by "_" and the FREEZE enum name when frozen, otherwise
            // just "ACT".
            m_AnimationObject.namePrefix = "ACT" + (isFreezing() ? "_" + Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), GameData.SQLMercenary.AnimationType.FREEZE) : String.Empty);
            m_AnimationObject.framesPerSecond = m_RecordAnimationFramesPerSecond;
        }
    }

    //攻击动画的重设需求
    void resetAtkAnimation()
    {
        //触发的动画需要结束的时候直接清除对象
        if (m_AtkAnimationObject != null)
        {
            m_AtkAnimationObject.namePrefix = string.Empty;
            m_AtkAnimationObject.framesPerSecond = 0;
            //攻击动作后直接掉帧动画组
            m_AtkAnimationObject.anmationType = UIControllSpriteAnimation.AnimationType.Once;
            m_AtkAnimationObject.namePrefix = "ACT" + (isFreezing() ? "_" + Enum.GetName(typeof(GameData.SQLMercenary.AnimationType), GameData.SQLMercenary.AnimationType.FREEZE) : String.Empty);
            // Attack effects play at a fixed 6 fps, ignoring the recorded fps, and endClear is set
            // on the object.
            m_AtkAnimationObject.framesPerSecond = 6;
            m_AtkAnimationObject.endClear = true;
        }
    }
    #endregion

    #region 阴影类型
    /// <summary>
    /// The enum names double as sprite names in the shadow atlas; None means no shadow sprite.
    /// </summary>
    public enum ShadowType
    {
        None = 0,
        Normal = 1,
    }
    #endregion

}
