/*
 * Five resource kinds numbered 1 to 5; 0 has no name.
 */
namespace ObleFen.GameData.SQLTechnology_Occupied
{
    // 各種資源 物件
    public enum TECHNOLOGYOCCUPIEDTYPE
    {
	    food  = 1,
        water = 2,
        wood = 3,
        material = 4,
        crystal = 5,
    }
}
