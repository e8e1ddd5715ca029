
/*
 * Indexes the game-record fields by position, numbered upward from zero in order.
 */
namespace ObleFen.GameManager.GameRecord
{
	public enum GAMERECORDPARAMS
	{
		id = 0,
		uid,
		time,
		keepLoginCount,	
		isGetLoginGift,
		tutorialsSteps,
		controlPanel,
		buildingPanel,
		systemPanel,
		isFirstLoginGift,
		dailyLoginGiftRange,
	}

}
