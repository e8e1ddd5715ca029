/*
 * Reads rows that tie a castle level to how many of each building type may exist. buildCount maps
 * a BuildType to the matching column of a loaded row, and GetData fetches that row by its id
 * column.
 */
using ObleFen.GameData.SQLBase;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameData.SQLBuildingForCastle
{
	public class _BUILDINGFORCASTLEDATA_ : _GAMEDATA_<_BUILDINGFORCASTLEDATA_>
	{
		public const string SQLITE = "buildingForCastle";

		private const string SQLITEUID = "col_1";

		private const string SQLITECASTLELV = "col_2";

		private const string SQLITEFARMHOUSE = "col_3";

		private const string SQLITEWELL = "col_4";

		private const string SQLITESAWMILL = "col_5";

		private const string SQLITEMINE = "col_6";

		private const string SQLITEHOUSE = "col_7";

		private const string SQLITESTOREHOUSE = "col_8";

		public readonly uint uId = GetUInt32("col_1");

		public readonly uint uCastleLv = GetUInt32("col_2");

		public readonly int nFarmhouseCaps = GetInt32("col_3");

		public readonly int nWellCaps = GetInt32("col_4");

		public readonly int nSawmillCaps = GetInt32("col_5");

		public readonly int nMineCaps = GetInt32("col_6");

		public readonly int nHouseCaps = GetInt32("col_7");

		public readonly int nStorehouseCaps = GetInt32("col_8");

		public _BUILDINGFORCASTLEDATA_()
		{
		}

		/// <summary>
		/// Looks up the row by col_1, the id column, not by col_2, the castle level.
		/// </summary>
		public static _BUILDINGFORCASTLEDATA_ GetData(uint uIndex)
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionAND("col_1", uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("buildingForCastle"));
		}

		public int buildCount(BuildType buildType)
		{
			// Any type outside the six listed, such as Castle, keeps this -1, so a negative result
			// means the row has no column for that type.
			int result = -1;
			switch (buildType)
			{
			case BuildType.Farmhouse:
				result = nFarmhouseCaps;
				break;
			case BuildType.Well:
				result = nWellCaps;
				break;
			case BuildType.Sawmill:
				result = nSawmillCaps;
				break;
			case BuildType.Mine:
				result = nMineCaps;
				break;
			case BuildType.House:
				result = nHouseCaps;
				break;
			case BuildType.Storehouse:
				result = nStorehouseCaps;
				break;
			}
			return result;
		}
	}
}
