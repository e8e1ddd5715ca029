using System;

namespace ObleFen.GameData.SQLMercenary
{
    /// <summary>
    /// Flag set. Single animations take bits 0 to 4, effects take bits 5 to 6, and FREEZE sits
    /// apart at bit 24.
    /// </summary>
    [FlagsAttribute]
    public enum AnimationType
    {
        NONE = 0,
        /// <summary>
        /// 攻击动画
        /// </summary>
        ATK = 1 << 0,
        /// <summary>
        /// 挨打动画
        /// </summary>
        HURT = 1 << 1,
        /// <summary>
        /// 跳躍
        /// </summary>
        JUMP = 1 << 2,
        /// <summary>
        /// 静止
        /// </summary>
        STAY = 1 << 3,
        /// <summary>
        /// 行走
        /// </summary>
        WALK = 1 << 4,
        /// <summary>
        /// 攻击特效
        /// </summary>
        ATK_EFFECT = 1 << 5,
        /// <summary>
        /// 伤害特效
        /// </summary>
        HURT_EFFECT = 1 << 6,
        /// <summary>
        /// 1 + 2 + 4 + 8 + 16 = 31.
        /// </summary>
        ACTIVES = ATK | HURT | JUMP | STAY | WALK,
        /// <summary>
        /// 32 + 64 = 96. This group does not overlap ACTIVES.
        /// </summary>
        EFFECTS = ATK_EFFECT | HURT_EFFECT,
        /// <summary>
        /// 16777216. This bit belongs to neither ACTIVES nor EFFECTS.
        /// </summary>
        FREEZE = 1 << 24,
    }
}
