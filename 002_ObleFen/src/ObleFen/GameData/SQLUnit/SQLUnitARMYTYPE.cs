/*
 * Army class tiers, army type bit flags and attack area shapes for unit data.
 */
using System;

namespace ObleFen.GameData.SQLUnit
{
    public enum ARMYCLASS : byte
    {
        CLASS1 = 1,
        CLASS2 = 2,
        CLASS3 = 3,
        CLASS4 = 4
    }

    [FlagsAttribute]
    public enum ARMYTYPE
    {
        None = 0,
        SABER = 1 << 0,
        LANCER = 1 << 1,
        RIDER = 1 << 2,
        ARCHER = 1 << 3,
        CASTER = 1 << 4,
        Celia = 1 << 5,
        Cervantes = 1 << 6,
        Gerald = 1 << 7,
        Jessica = 1 << 8,
        /// <summary>
        /// Bits 0 to 8, value 511, cover the five unit classes and the four named units; test
        /// membership with (type &amp; MercenaryBattleObject) != 0.
        /// </summary>
        MercenaryBattleObject = SABER |
                                LANCER |
                                RIDER |
                                ARCHER |
                                CASTER |
                                Celia |
                                Cervantes |
                                Gerald |
                                Jessica,
        /// <summary>
        /// BOSS is bit 9, value 512, so it falls outside MercenaryBattleObject.
        /// </summary>
        BOSS = 1 << 9
    }

    public enum AttackType
    {
        None = 0,
        /// <summary>
        /// 正方形
        /// </summary>
        Squared  = 1,
        /// <summary>
        /// 散布型十字形
        /// </summary>
        SpreadCross = 2,
        /// <summary>
        /// 直線十字
        /// </summary>
        LinearCross = 3,
        /// <summary>
        /// NORMAL equals None, 0, which is also the default value.
        /// </summary>
        NORMAL = None,
    }
}
