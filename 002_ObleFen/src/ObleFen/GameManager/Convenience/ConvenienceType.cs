/*
 * Numbers the actions that can be shortened, cancelled or unlocked, from None at 0 to
 * TenAddOneGoldBRecruit at 41, then gives other names that share those numbers.
 */
namespace ObleFen.GameManager.Convenience
{
	// 便利類型
	public enum ConvenienceType
	{
		kConvenience_None,
		/// <summary>
		/// Each member takes the previous value plus one, so inserting a member here would shift
		/// every later number and leave the numbers in the trailing comments wrong.
		/// </summary>
		kConvenience_GoldRecruit,						//1   黃金召集恢復時間短縮
		kConvenience_GoldExRecruit,						//2   黃金 EX 召集恢復時間短縮
		kConvenience_CrystalRecruit,					//3   水晶召集恢復時間短縮
		kConvenience_RewardRecruit,						//4   獎勵召集恢復時間短縮	
		kConvenience_VipPointRecruit,					//5   VIP 召集恢復時間短縮	
		kConvenience_MercenarySkillDelete,				//6   傭兵技能消去
		kConvenience_MercenarySkillGoldEnh,				//7	  傭兵技能黃金強化時間短縮
		kConvenience_MercenarySkillCrystalEnh,			//8	  傭兵技能水晶強化時間短縮	
		kConvenience_MercenarySkillGoldAdd,				//9   傭兵技能黃金覺醒時間短縮
		kConvenience_MercenarySkillCrystalAdd,			//10  傭兵技能水晶覺醒時間短縮
		kConvenience_MercenaryAdventureSpeedUp,			//11  冒險時間短縮
		kConvenience_MercenaryUnitRankSpeedUp,			//12  傭兵等級階段開放時間短縮
		kConvenience_MercenaryUnitRankCancel,			//13  騎兵等級階段研究取消
		kConvenience_ForceAttackWorldSpeedUp,			//14  軍團攻打國土移動前時間短縮
		kConvenience_ForceAttackWorldReturnSpeedUp,		//15  軍團攻打國土移動後時間短縮
		kConvenience_ForceOccupyWorldSpeedUp,			//16  軍團佔領國土移動前時間短縮
		kConvenience_ForceOccupyWorldReturnSpeedUp,     //17  軍團佔領國土移動後時間短縮
		kConvenience_ForceOccupySpeedUp,				//18  軍團佔領領地1W時間短縮
		kConvenience_ForceOccupyCancel,					//19  軍團佔領領地1W取消
		kConvenience_BuildingBuildSpeedUp,				//20  建築建設時間短縮
		kConvenience_BuildingTechnologySpeedUp,			//21  建築科技時間短縮
		kConvenience_BuildingBuildCancel,				//22  建築建設取消
		kConvenience_BuildingTechnologyCancel,			//23  建築科技取消
		kConvenience_TenGoldRecruit,					//24  10連單黃金召集恢復時間短縮
		kConvenience_TenGoldExRecruit,					//25  10連單黃金 EX 召集恢復時間短縮
		kConvenience_TenCrystalRecruit,					//26  10連單水晶召集恢復時間短縮
		kConvenience_TenRewardRecruit,					//27  10連單獎勵召集恢復時間短縮
		kConvenience_TenVipPointRecruit,				//28  10連單VIP 召集恢復時間短縮
		kConvenience_TenAddOneGoldRecruit,				//29  10連單+1(黃金召集)
		kConvenience_TenAddOneGoldExRecruit,			//30  10連單+1(黃金Ex召集)
		kConvenience_TenAddOneCrystalRecruit,			//31  10連單+1(水晶召集)
		kConvenience_TenAddOneRewardRecruit,			//32  10連單+1(獎勵召集)
		kConvenience_TenAddOneVipPointRecruit,			//33  10連單+1(VIP召集)
		kConvenience_TerritoryMercConscript,			//34  戰區內傭兵抽調
		kConvenience_SigmataUnLock,						//35  印記解除鎖定

		/// <summary>
		/// The numbering carries on past the blank line, so GoldARecruit is 36 and
		/// TenAddOneGoldBRecruit is 41; appending after this block keeps all earlier values
		/// unchanged.
		/// </summary>
		kConvenience_GoldARecruit,						//36	黃金A召集恢復時間短縮
		kConvenience_TenGoldARecruit,					//37
		kConvenience_TenAddOneGoldARecruit,				//38
		kConvenience_GoldBRecruit,						//39
		kConvenience_TenGoldBRecruit,					//40
		kConvenience_TenAddOneGoldBRecruit,				//41

		// Other names the windows use when they ask for a price.
		Invalid = kConvenience_None,
		/// <summary>
		/// Each alias is only another name for an existing value; Enum.ToString on a shared value
		/// may return any of its names, so compare values, not names.
		/// </summary>
		DeleteSkillJudge = kConvenience_MercenarySkillDelete,
		ADVENTUREMONEYMAKING = kConvenience_MercenaryAdventureSpeedUp,
		RANKUP = kConvenience_MercenaryUnitRankSpeedUp,
		WORLD_BATTLE_SPEED_UP = kConvenience_ForceAttackWorldSpeedUp,
		BACK_TOWN_SPEED_UP = kConvenience_ForceOccupyWorldReturnSpeedUp,
		/// <summary>
		/// MAPRETURN_MONEYMAKING is 15, the attack return, while BACK_TOWN_SPEED_UP and BACKWORLD
		/// are both 17, the occupy return.
		/// </summary>
		MAPRETURN_MONEYMAKING = kConvenience_ForceAttackWorldReturnSpeedUp,
		/// <summary>
		/// The next three aliases all equal 16, ForceOccupyWorldSpeedUp.
		/// </summary>
		OCCUP_TERRITORY_SPEED_UP = kConvenience_ForceOccupyWorldSpeedUp,
		OCCUP_BATTLE_SPEED_UP = kConvenience_ForceOccupyWorldSpeedUp,
		OCCUPYMOVING = kConvenience_ForceOccupyWorldSpeedUp,
		BACKWORLD = kConvenience_ForceOccupyWorldReturnSpeedUp,
		BuildingQMME = kConvenience_BuildingBuildSpeedUp,
		BUILD_SPEED = kConvenience_BuildingBuildSpeedUp,
		BUILD_CANCEL = kConvenience_BuildingBuildCancel,
		/// <summary>
		/// A member added below this line without an explicit value would follow
		/// CONSCRIPT_TERRITORY (34) and become 35, the same value as SigmataUnLock.
		/// </summary>
		CONSCRIPT_TERRITORY = kConvenience_TerritoryMercConscript,
	}
}
