/*
 * Store item effect codes numbered 0 to 17, plus alias names that share two of those values.
 */
namespace ObleFen.GameData.SQLStore
{
    public enum EFFECTCODE
    { 
        MercenaryPointReset = 0,
        MercenarySlotAdd = 1,
        PackageSlotAdd = 2,
        MercenaryHPReset = 3,
        AdventureCountAdd = 4,
        ResourceProduct = 5,
        TownFoodGet = 6,
        TownWaterGet = 7,
        TownWoodGet = 8,
        TownMaterialGet = 9,
        BuildQueuesAdd = 10,
        CrusadeCountAdd = 11,
        MercenaryGainExpRateUp = 12,
        PlayerGainExpRateUp = 13,
        WorldMapActiveValue = 14,
        StigmataShield = 15, //郡所保護
        MercenaryTerritoryBattleAttackUp = 16, //傭兵擊敗領土戰攻擊力上升
        MercenaryTerritoryBattleDefenceUp = 17, //傭兵被敵軍擊敗時防禦力上升
        // Other names the mercenary pickers use.
        HPRECOVER = MercenaryHPReset, EFFECTCODE_MERCENARY_HEAL = MercenaryHPReset,
        /// <summary>
        /// MercenaryPointReset and this alias are both 0, which is also default(EFFECTCODE), so an
        /// unset field reads as this code.
        /// </summary>
        EFFECTCODE_MERCENARYEXPANDPOINT = MercenaryPointReset,
    }
}
