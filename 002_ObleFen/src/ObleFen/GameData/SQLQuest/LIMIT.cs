namespace ObleFen.GameData.SQLQuest
{
	/// <summary>
	/// Indexes into a quest's level-limit list: one entry is the base (minimum), two are the
	/// minimum and the maximum.
	/// </summary>
	public enum LIMIT
	{
		BASE = 0,
		MIN = 0,
		MAX = 1
	}
}
