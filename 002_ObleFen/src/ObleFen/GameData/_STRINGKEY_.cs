namespace ObleFen.GameData
{
	/// <summary>
	/// String ids of the store windows.
	/// </summary>
	public static class _STRINGKEY_
	{
		public const uint COMMON_STORE_FLIP_1 = 13007;
		public const uint COMMON_STORE_FLIP_2 = 13008;
		public const uint COMMON_STORE_FLIP_4 = 13010;
		public const uint COMMON_PURCHASE_SUCCESS = 262;
		public const uint COMMON_PURCHASE_FAIL_NO_MONEY = 4327;
		/// <summary>Format: {0} mailbox name, {1} count left.</summary>
		public const uint COMMON_GO_TO_POST = 17011;
		public const uint COMMON_POST = 17009;
		public const uint POST_SEND_FAIL_FULL_NORMAL = 6012;
		public const uint ITEM_ALERT_SPACE_NOT_ENOUGH = 6024;
		/// <summary>Format: {0} item name and count.</summary>
		public const uint ITEM_GET_BUY_POINT_USE = 6019;
		/// <summary>Format: {0} mercenary name, {1} price.</summary>
		public const uint STORE_COMFIRM_MSG_RENTMERC = 17016;
		/// <summary>Format: {0} mercenary name.</summary>
		public const uint RENTMERCENARY_CONTRACT_SIGNED = 17017;
	}
}
