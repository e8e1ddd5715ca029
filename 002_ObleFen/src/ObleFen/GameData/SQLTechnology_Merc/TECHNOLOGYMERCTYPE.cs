/*
 * Research targets: attack is 1, defence is 2.
 */
namespace ObleFen.GameData.SQLTechnology_Merc
{
    // 傭兵研究攻/防 物件
    public enum TECHNOLOGYMERCTYPE
    {
        Atk = 1,
        Def = 2,
    }
}
