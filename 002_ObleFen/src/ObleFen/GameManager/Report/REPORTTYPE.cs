namespace ObleFen.GameManager.Report
{
	/// <summary>
	/// Values are pinned explicitly, so they don't depend on member order.
	/// </summary>
	public enum REPORTTYPE
	{
		None = 0,
		AdventureReport = 1,
		ArmyBattleReport = 2,
		WorldATKReport = 3,
		WorldOccupiedReport = 4,
		// Other names the report pages use.
		AdvReport = AdventureReport, BattleReport = ArmyBattleReport,
	}
}
