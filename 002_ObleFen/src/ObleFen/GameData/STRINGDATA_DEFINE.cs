/*
 * Holds fixed uint string ids for text lookups. In each name, the number after STR_WD_ equals the
 * constant's value.
 */
namespace ObleFen.GameData
{
	/// <summary>
	/// String ids named after their text; the number in each name is the id.
	/// </summary>
	public static class STRINGDATA_DEFINE
	{
		/// <summary>
		/// New ids should keep the same pattern, so a name alone tells its number.
		/// </summary>
		public const uint STR_WD_258_CANT_CONNECT_NET = 258;
		public const uint STR_WD_267_CALNERO_TITLE = 267;
		public const uint STR_WD_268_CALNERO_CONTENT = 268;
		public const uint STR_WD_269_CALNERO_TWENTY_YOLD_CONTENT = 269;
		public const uint STR_WD_270_CALNERO_NOT_TWENTY_CONTENT = 270;
		public const uint STR_WD_271_NOT_TWENTY_YEARS_OLD_TITLE = 271;
		public const uint STR_WD_272_NOT_TWENTY_YEARS_OLD_CONTENT_1 = 272;
		public const uint STR_WD_273_NOT_TWENTY_YEARS_OLD_CONTENT_2 = 273;
		public const uint STR_WD_274_20YEARSOLD_TITLE = 274;
		public const uint STR_WD_275_CALNERO_SKIP_CONTENT = 275;
		public const uint STR_WD_276_20YEARSOLD_CONTENT = 276;
		public const uint STR_WD_9055_PRIVATE_POLICY_AND_LAW_TITLE = 9055;
		public const uint STR_WD_13056_PRIVATE_POLICY_AND_LAW = 13056;
	}
}
