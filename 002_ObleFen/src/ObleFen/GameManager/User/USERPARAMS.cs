/*
 * Positions of the user's fields, numbered from id at 0 up to worldmappoints at 20.
 */
using ObleFen;

namespace ObleFen.GameManager.User
{
	public enum USERPARAMS
	{
		id = 0,
		aid,
		name,
		race,
		level,
		exp,
		prestige,
		reward,
		crystal,	
		gold,
		points,
		vippoints,
		crusade,
		lieutenant,
		birthdayMon,
		birthdayDay,
		territoryName,
		introduction,
		finallogintime,
		armyBattleConquers,
		worldmappoints
	}
}
