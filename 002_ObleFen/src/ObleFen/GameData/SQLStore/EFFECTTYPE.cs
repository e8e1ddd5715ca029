/*
 * Store item effect types numbered 1 to 12, each also reachable through one or more alias names.
 */
namespace ObleFen.GameData.SQLStore
{
    public enum EFFECTTYPE
    {
        /// <summary>
        /// No member is 0, so default(EFFECTTYPE) is unnamed and Enum.IsDefined returns false for
        /// it.
        /// </summary>
        MercenaryEnhanced = 1,
        MercenaryConvenience = 2,
        ResourceOffer = 3,
        ResourceConvenience = 4,
        TownEnhanced = 5,
        TownConvenience = 6,
        ArmyEnhanced = 7,
        ArmyConvenience = 8,
        WorldMap = 9,
        StigmataProtect = 10, //郡所保護
        MercTerritoryBattleAtkUpBuff = 11, //傭兵擊敗領土戰攻擊力上升
        MercTerritoryBattleDefUpBuff = 12, //傭兵被敵軍擊敗時防禦力上升
        // Other names the store and bag windows use for the types above.
        COMMISION = MercenaryEnhanced, MERCENARY = MercenaryEnhanced, USE = MercenaryConvenience,
        /// <summary>
        /// The aliases are equal values, so ToString on any of them may print either name.
        /// </summary>
        ENERGY = MercenaryConvenience, GOLD = ResourceOffer, AUTOBUY_GOLD = ResourceConvenience,
        GOLD_TO_DIAMOND = TownEnhanced, CURRENCY = TownConvenience, CHALLENGE = ArmyEnhanced,
        ZENY = ArmyConvenience, LOCATION = WorldMap, FREE = StigmataProtect,
        UP = MercTerritoryBattleAtkUpBuff, REDUCE = MercTerritoryBattleDefUpBuff,
    }
}
