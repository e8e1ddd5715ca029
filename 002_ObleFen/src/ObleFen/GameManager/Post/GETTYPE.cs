/*
 * Numbers the kinds of grant a post can carry, from none at 0 to mercenaries_goldbrecruit at 17,
 * followed by aliases that add no new values.
 */
namespace ObleFen.GameManager.Post
{
	public enum GETTYPE
	{
		/// <summary>
		/// none is 0, so a GETTYPE field left at its default reads as none.
		/// </summary>
		none,
		mercenaries,				//召集特定傭兵
		item,						//召集特定道具
		item_logingift,				//回報客戶端的簽到CODE
		item_serialcode,			//回報客戶端的序號CODE
		item_vitemcode,				//回報客戶端的點數CODE 
		item_eventvitem,			//回報客戶端的點數活動禮物 
		item_invitecode,			//回報客戶端的邀請活動代碼
		mercenaries_useitem,		//獲得道具傭兵
		mercenaries_quest,			//領取指定任務的傭兵
		mercenaries_goldrecruit,	//回報客戶端黃金召集特定傭兵
		mercenaries_goldexrecruit,	//回報客戶端黃金強化召集特定傭兵
		mercenaries_crystalrecruit, //回報客戶端水晶召集特定傭兵
		mercenaries_rewardrecruit,  //回報客戶端獎勵召集特定傭兵
		mercenaries_vippointrecruit,//回報客戶端vip召集特定傭兵
		item_goldexrecruit,			//回報客戶端黃金強化的道具獎勵
		mercenaries_goldarecruit,	//回報客戶端黃金召集A特定傭兵
		mercenaries_goldbrecruit,	//回報客戶端黃金召集B特定傭兵
		// Other names the post window uses for the types above.
		UNDEFINED_TYPE = none,
		/// <summary>
		/// Aliases share their target's number, so a switch cannot list an alias and its target as
		/// separate cases; the compiler rejects the duplicate label.
		/// </summary>
		ACCEPT_MERCENARY = mercenaries, ACCEPT_MERCENARY_SUPPORT = mercenaries_useitem,
		ACCEPT_MERCENARY_DEFENSE = mercenaries_quest, ACCEPT_MERCENARY_PATROL = mercenaries_goldrecruit,
		ACCEPT_MERCENARY_DETECTION = mercenaries_goldexrecruit,
		ACCEPT_MERCENARY_MATERIAL_PLUNDER = mercenaries_crystalrecruit,
		ACCEPT_MERCENARY_BLACK_MARKET = mercenaries_rewardrecruit,
		ACCEPT_MERCENARY_GUILD_WAREHOUSE = mercenaries_vippointrecruit,
		ACCEPT_MERCENARY_CONCURRENT_WORK = mercenaries_goldarecruit, ACCEPT_MERCENARY_VIP = mercenaries_goldbrecruit,
		BUY_ITEM = item, BUY_SPECIAL_ITEM = item_goldexrecruit, BUY_BLACK_MARKET_ITEM = item_vitemcode,
		SELL_MATERIAL_BY_ITEM_DROP = item_logingift, SELL_MATERIAL = item_eventvitem,
		CRAFT_ITEM = item_serialcode, BUY_PLUGIN = item_invitecode,
		/// <summary>
		/// ARMS through MERCENARYPRICETYPE all equal mercenaries (1), and COIN through GUILDACTDRAW
		/// all equal item (2), so a test against any of them matches every such post.
		/// </summary>
		ARMS = mercenaries, JADE = mercenaries, TALISMAN = mercenaries, PARTNER = mercenaries,
		ARMSPROTOTYPE = mercenaries, ITEMPACEKAGEPRICETYPE = mercenaries, MERCENARYPRICETYPE = mercenaries,
		COIN = item, GOLD = item, ITEM = item, BUILDINGMAXITEM = item, GUILDBUFFITEM = item, GUILDACTCOIN = item,
		GUILDACTGOLD = item, NORMALITEMACT = item, ITEMPACKAGE = item, GUILDACTDRAW = item,
	}
}
