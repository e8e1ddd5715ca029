namespace ObleFen.GameData.SQLGrowth
{
	/// <summary>
	/// Kind of recruit a recruit quest counts (quest target); the values of QuestRecruitType with
	/// Normal, the daily free recruit, at 0.
	/// </summary>
	public enum RecruitType
	{
		Normal = 0,
		GoldEx = 1,
		Gold = 2,
		Crystal = 3,
		Reward = 4,
		VIP = 5
	}
}
