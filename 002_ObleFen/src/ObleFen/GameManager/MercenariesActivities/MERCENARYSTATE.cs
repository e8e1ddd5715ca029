using ObleFen.Tools.JSON;

namespace ObleFen.GameManager.MercenariesActivities
{
	/// <summary>
	/// Idle is zero, so a default value is idle; other states count up in order.
	/// </summary>
	public enum MERCENARYSTATE
	{
		Idle,
		Adventure,
		ArmyBattle,
		OccupyMove,
		OccupyBattle,
		Occupy,
		WorldBattleMove,
		WorldBattle,
		WorldBack,
		OccupyBack,
		UnitRankUp,
		ArmyBattleRequest,
		ArmyBattleing,
		OccupyBattleing,
		WorldBattleing,
		ArmyEventBattle,
		ArmyEventBattleRequest,
		ArmyEventBattleing,
		Garrison
	}
}
