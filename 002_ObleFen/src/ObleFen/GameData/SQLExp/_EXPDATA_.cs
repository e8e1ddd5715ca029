/*
 * Holds one experience row per level, with per-level and cumulative columns for players,
 * mercenaries and guilds plus a guild member total. GetData finds a row by level. The three
 * WithExp lookups map an experience amount to a row through the matching cumulative column. The
 * Instance overloads satisfy DataSearchInterface by wrapping the row in the player, mercenary or
 * guild level type.
 */
using ObleFen.GameData.SQLBase;
using ObleFen.InterfaceManager;

namespace ObleFen.GameData.SQLExp
{
	public class _EXPDATA_ : _GAMEDATA_<_EXPDATA_>, DataSearchInterface<PlayerLevelData>, DataSearchInterface<MercenaryLevelData>, DataSearchInterface<GuildLevelData>
	{
		public enum EXPTYPE : byte
		{
			PLAYER = 0,
			MERCENARY = 1,
			GUILD = 2
		}

		public const string SQLITE = "expData";

		private const string SQLITELV = "col_1";

		private const string SQLITEPLAYEREXP = "col_2";

		private const string SQLITEPLAYERTOTALEXP = "col_3";

		private const string SQLITEMERCENARYEXP = "col_4";

		private const string SQLITEMERCENARYTOTALEXP = "col_5";

		private const string SQLITEGUILDEXP = "col_6";

		private const string SQLITEGUILDTOTALEXP = "col_7";

		private const string SQLITEGUILDPEOPLETOTAL = "col_8";

		public readonly uint uLv = GetUInt32("col_1");

		public readonly uint uPlayerExp = GetUInt32("col_2");

		public readonly uint uPlayerTotalExp = GetUInt32("col_3");

		public readonly uint uMercenaryExp = GetUInt32("col_4");

		public readonly uint uMercenaryTotalExp = GetUInt32("col_5");

		public readonly uint uGuildExp = GetUInt32("col_6");

		public readonly uint uGuildTotalExp = GetUInt32("col_7");

		public readonly uint uGuildTotalMember = GetUInt32("col_8");

		public _EXPDATA_()
		{
		}

		/// <summary>
		/// Exact match on the level column.
		/// </summary>
		public static _EXPDATA_ GetData(uint uIndex)
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionAND("col_1", uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("expData"));
		}

		public static _EXPDATA_ GetMercenaryLevelDataWithExp(uint uExp)
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionValueAND("col_5", uExp.ToString(), SQLSELECTCommand.EQUALTYPE.SMALLERTHEN);
			sQLSELECTCommand.requestOrder("col_5", SQLSELECTCommand.ORDERTYPE.DESC, SQLSELECTCommand.COLTYPE.VALUE, 1);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("expData"));
		}

		public static _EXPDATA_ GetPlayerLevelDataWithExp(uint uExp)
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionValueAND("col_3", uExp.ToString(), SQLSELECTCommand.EQUALTYPE.SMALLERTHEN);
			sQLSELECTCommand.requestOrder("col_3", SQLSELECTCommand.ORDERTYPE.DESC, SQLSELECTCommand.COLTYPE.VALUE, 1);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("expData"));
		}

		public static _EXPDATA_ GetGuildLevelDataWithExp(uint uExp)
		{
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionValueAND("col_7", uExp.ToString(), SQLSELECTCommand.EQUALTYPE.SMALLERTHEN);
			sQLSELECTCommand.requestOrder("col_7", SQLSELECTCommand.ORDERTYPE.DESC, SQLSELECTCommand.COLTYPE.VALUE, 1);
			return popOutData(sQLSELECTCommand.getSQLiteCommand("expData"));
		}

		/// <summary>
		/// Each overload creates a new wrapper from this row. PlayerLevelData.NextLevel reaches
		/// this overload through the interface.
		/// </summary>
		public void Instance(out PlayerLevelData Result)
		{
			Result = new PlayerLevelData(this);
		}

		public void Instance(out MercenaryLevelData Result)
		{
			Result = new MercenaryLevelData(this);
		}

		public void Instance(out GuildLevelData Result)
		{
			Result = new GuildLevelData(this);
		}
	}
}
