namespace ObleFen.GameManager.Rank
{
	/// <summary>
	/// String ids of the ranking tables' column titles. The rarity title is cut to its first 2
	/// characters and the unit-contract title to its first 5, so those texts must be that long.
	/// </summary>
	public enum RANKTABLEINDEX : uint
	{
		NUMBEROFPLAIN = 12001,
		GUILDNUMBER = 12002,
		GUILDPOPULAR = 12003,
		MERCNAME = 12004,
		MERCRECOGNITION = 12005,
		MERCLEVEL = 12006,
		RACE = 12007,
		UNITCONTRACT = 12008,
		MERCUNIT = 12009,
		MERCLEADERSHIP = 12010,
		MERCATTACK = 12011,
		GUILDNAME = 12012,
		GUILDPRESTIGE = 12014,
		MERCDEFENSE = 12017
	}
}
