namespace ObleFen.GameManager.Post
{
	/// <summary>
	/// Implicit values from zero; the order must match whatever these numbers are exchanged with.
	/// </summary>
	public enum GETTYPE
	{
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
	}
}
