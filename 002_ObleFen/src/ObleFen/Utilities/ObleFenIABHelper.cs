/*
 * Declares enums shared by the billing and store code: negative billing error codes, the billing
 * operation in progress, and single-bit currency and store values. CurrencyType is a flags enum,
 * so currencies combine bitwise, and StoreType gives several extra names for the same store
 * values.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

namespace ObleFen.Utilities {
	#region Enums
	public enum ERROR_CODES {
		OBLEFENIABHELPER_ERROR_BASE=-1000,
		OBLEFENIABHELPER_REMOTE_EXCEPTION=-1001,
		OBLEFENIABHELPER_BAD_RESPONSE=-1002,
		OBLEFENIABHELPER_VERIFICATION_FAILED=-1003,
		OBLEFENIABHELPER_SEND_INTENT_FAILED=-1004,
		OBLEFENIABHELPER_USER_CANCELLED=-1005,
		OBLEFENIABHELPER_UNKNOWN_PURCHASE_RESPONSE=-1006,
		OBLEFENIABHELPER_MISSING_TOKEN=-1007,
		OBLEFENIABHELPER_UNKNOWN_ERROR=-1008,
		OBLEFENIABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE=-1009,
		OBLEFENIABHELPER_INVALID_CONSUMPTION=-1010,
	}
	public enum IabActive {
		None = 0,
		Purchase = 1,
		Restore = 2,
		/// <summary>
		/// This alias has the value 1, so it equals Purchase and cannot be told apart from it at
		/// run time.
		/// </summary>
		tryToStartPurchaseActive = Purchase
	}
	#endregion
}


namespace ObleFen.Utilities.Common {
	#region Enums
	/// <summary>
	/// A combined value is the sum of its bits, for example Gold | Crystal is 4 + 8 = 12.
	/// </summary>
	[Flags]
	public enum CurrencyType{
		None = 0,
		VipPoint = 1,
		Goldex = 2,
		Gold = 4,
		Crystal = 8,
		Reward = 16,
		RentMerc = 32,
		WorldBattle = 64,
		GoldA = 128,
		GoldB = 256,
		// Currencies the recruit screens name that cannot pay for a recruit (bought gems, Facebook
		// credit, soldiers and energy).
		IABGem = 512,
		FacebookCredit = 1024,
		Military = 2048,
		Energy = 4096
	}
	public enum StoreType {
		None = 0,
		Vip = 1,
		Equip = 2,
		Convenience = 4,
		Special = 8,
		Purchase = 16,
		RentMerc = 32,
		WorldBattle = 64,
		GoldStore = 128,
		// Other names the store windows use for the stores above.
		RENTMERC = RentMerc, TYPE_RENTMERCENARY = RentMerc, VIP = Vip, WORLDBATTLESTORE = WorldBattle,
		TYPE_WORLDBATTLE = WorldBattle, PROP_CITYSHOP_PACKAGE = Convenience, TYPE_STORE = Convenience,
		GENIE = Convenience
	}
	#endregion
}
