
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
		Garrison,
		// States the callers use that none of the above stands for: soldiers being conscripted
		// (uParam1 counts them), waiting for the lord's answer, the max-hour timer, and queue
		// entries that wait for their reward or are finished.
		ADDITIONSAID,
		STYDING,
		VMAXCOUNT,
		waitReward,
		finish,
		// Other names the callers use for the states above.
		NONE = Idle, none = Idle, IDILESTATE = Idle,
		ADVENTURE = Adventure, SearchItem = Adventure,
		CAMPAIGN_MOVING = ArmyBattleRequest, MAPMONEYMAKING = ArmyBattle, CAMPAIGN_BATTLE = ArmyBattleing,
		AUTOBATTLEPVE = ArmyBattleing,
		ATK_CAMPAIGN_MOVING = ArmyEventBattleRequest, ATK_MAPMONEYMAKING = ArmyEventBattle,
		ATK_CAMPAIGN_BATTLE = ArmyEventBattleing, FINALBATTLE = ArmyEventBattleing,
		OCCUPY_MOVING = OccupyMove, OCCUPYBATTLE = OccupyMove, moveAccident = OccupyMove,
		ATK_OCCUPY = OccupyBattle, OCCUPY_BATTLE = OccupyBattleing, INVADEENEMYCAMP = OccupyBattleing,
		OCCUPY_ACTIVITY = Occupy, OCCUPY = Occupy, OCCUPYTING = Occupy, occupyReady = Occupy,
		CONTINUING_PRODUCTION = Occupy,
		OCCUPY_RETURN = OccupyBack, BATTLE2TOWN = OccupyBack, GOBACKING = OccupyBack,
		MAP_MOVING = WorldBattleMove, move = WorldBattleMove, ATK_WORLDBATTLE = WorldBattle,
		WORLDBATTLE = WorldBattleing, ADVANCEBATTLE = WorldBattleing,
		MAP_RETURN = WorldBack, TOWN2BATTLE = WorldBack, RETURN = WorldBack,
		UNIT_RANKUP = UnitRankUp, SCROLL = UnitRankUp, Promotion = UnitRankUp,
		WORLDBACK = Garrison, GARRISION = Garrison, Attach = Garrison, Rescue = Garrison,
		RESTING = ADDITIONSAID, COMMAND = ADDITIONSAID, OnRaidingWar = ADDITIONSAID,
		MercenaryExchange = ADDITIONSAID, FundTraining = ADDITIONSAID, TrainingFinish = STYDING
	}
}
