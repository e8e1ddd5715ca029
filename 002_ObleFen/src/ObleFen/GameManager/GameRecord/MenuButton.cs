/*
 * MenuButton numbers the menu's buttons, and MenuButtonControll holds one bit per button so a set
 * of them fits in one int.
 */
using System;

namespace ObleFen.GameManager.GameRecord
{
	public enum MenuButton
	{
		None,				   
		MainTown,			 
		MainQuest,			 
		MainMercenary,		 
		MainMap,			   
		MainArmy,			  
		MainStore,			 
		MainPack,			  
		MainPost,			   
		MainGuild,			  
		System,	 		   
		MainProfile,		 
		MainRank,		 		
		Serial,
		Announce,	
		MainLieutenant,	
		MainBar,
		InviteCode,
		Repost,
		Quit,
		// Buttons the menu also shows; each name is the text the menu uses (the scene it loads,
		// its sprite and its news key).
		MainWorldBattle,
		LieutenantFirstTalk,
		CashCharge,
		MonthlyPayment,
		BattlePractice,
		Story,
		GuildSkillPoint,
		Talent,
		Weapon,
		Mission,
		KingAndWife,
		Event,
		MainMail,
		MainFriend,

		/// <summary>
		/// These two stand apart at 99 and 100, so buttons added before them go on from 34.
		/// </summary>
		CommandSub = 99,
		Command = 100,
	}

	[Flags]
	public enum MenuButtonControll
	{
		None         = 0,
		/// <summary>
		/// Each flag is 1 &lt;&lt; (its MenuButton number − 1): MainMap is 4 there and 1 &lt;&lt; 3
		/// = 8 here; only MainTown through Quit have bits.
		/// </summary>
		MainTown     = 1,			 
		MainQuest    = 1 << 1,			 
		MainMercenary= 1 << 2,		 
		MainMap		 = 1 << 3,			   
		MainArmy     = 1 << 4,	  
		MainStore	 = 1 << 5,			 
		MainPack	 = 1 << 6,			  
		MainPost	 = 1 << 7,			   
		MainGuild	 = 1 << 8,			  
		System	 	 = 1 << 9,
		MainProfile	 = 1 << 10,		 
		MainRank	 = 1 << 11,
		Serial		 = 1 << 12,
		Announce	 = 1 << 13,
		MainLieutenant = 1 << 14,
		MainBar		   =1  << 15,
		InviteCode   =1 << 16,
		Repost		 =1 << 17,
		Quit 		=1 << 18,
		LIEUTENANT_BUTTON = MainLieutenant,
	}
}
