/*
 * Loads rows of the event table and wraps each row's flow name and four parameters in an
 * EventActivePackage. The string constructors of the package turn a name into an EventsFlows value
 * and use None for names the enum lacks. GetDataByGroupID returns all events of one group ordered
 * by rank, and each record exposes its package through eventActivePackage.
 */
using ObleFen.GameData.SQLBase;
using System;
using System.Collections.Generic;

namespace ObleFen.GameData.SQLEvent
{
	public class EventActivePackage
	{
		private readonly EventsFlows type;

		/// <summary>
		/// The parameters start as empty strings. Only the constructors that take parameters
		/// overwrite them, and they may overwrite them with null.
		/// </summary>
		private readonly string pParams1 = string.Empty;

		private readonly string pParams2 = string.Empty;

		private readonly string pParams3 = string.Empty;

		private readonly string pParams4 = string.Empty;

		public EventsFlows eventActive
		{
			get
			{
				return type;
			}
		}

		public string params1
		{
			get
			{
				return pParams1;
			}
		}

		public string params2
		{
			get
			{
				return pParams2;
			}
		}

		public string params3
		{
			get
			{
				return pParams3;
			}
		}

		public string params4
		{
			get
			{
				return pParams4;
			}
		}

		public EventActivePackage()
		{
		}

		public EventActivePackage(EventsFlows receivedType, string pReceivedParams1, string pReceivedParams2, string pReceivedParams3, string pReceivedParams4)
		{
			type = receivedType;
			pParams1 = pReceivedParams1;
			pParams2 = pReceivedParams2;
			pParams3 = pReceivedParams3;
			pParams4 = pReceivedParams4;
		}

		public EventActivePackage(EventsFlows receivedType)
		{
			type = receivedType;
		}

		public EventActivePackage(string parseString, string pReceivedParams1, string pReceivedParams2, string pReceivedParams3, string pReceivedParams4)
		{
			// Enum.IsDefined with a string matches exact, case-sensitive member names only.
			// Unknown names therefore become None instead of reaching Enum.Parse, which would
			// throw.
			if (Enum.IsDefined(typeof(EventsFlows), parseString))
			{
				type = (EventsFlows)Enum.Parse(typeof(EventsFlows), parseString);
			}
			else
			{
				type = EventsFlows.None;
			}
			pParams1 = pReceivedParams1;
			pParams2 = pReceivedParams2;
			pParams3 = pReceivedParams3;
			pParams4 = pReceivedParams4;
		}

		public EventActivePackage(string parseString)
		{
			if (Enum.IsDefined(typeof(EventsFlows), parseString))
			{
				type = (EventsFlows)Enum.Parse(typeof(EventsFlows), parseString);
			}
			else
			{
				type = EventsFlows.None;
			}
		}
	}

	/// <summary>
	/// One event row, with its group, rank, title, parameter names, description and a parsed action
	/// package.
	/// </summary>
	public class _EVENTDATA_ : _GAMEDATA_<_EVENTDATA_>
	{
		private const string SQLITE = "event";

		private const string SQLITENUMBER = "col_1";

		private const string SQLITEGROUP = "col_2";

		private const string SQLITERANK = "col_3";

		private const string SQLITETYPETITLE = "col_4";

		private const string SQLITETYPE = "col_5";

		private const string SQLITEPARAMS1NAME = "col_6";

		private const string SQLITEPARAMS1 = "col_7";

		private const string SQLITEPARAMS2NAME = "col_8";

		private const string SQLITEPARAMS2 = "col_9";

		private const string SQLITEPARAMS3NAME = "col_10";

		private const string SQLITEPARAMS3 = "col_11";

		private const string SQLITEPARAMS4NAME = "col_12";

		private const string SQLITEPARAMS4 = "col_13";

		private const string SQLITEDESCRIPTION = "col_14";

		public readonly uint uGroup = GetUInt32("col_2");

		public readonly uint uRank = GetUInt32("col_3");

		public readonly string pTypeTitle = GetString("col_4");

		public readonly string m_Param1Name = GetString("col_6");

		public readonly string m_Param2Name = GetString("col_8");

		public readonly string m_Param3Name = GetString("col_10");

		/// <summary>
		/// Built once per row. col_5 gives the flow name, parsed by the constructor above, and
		/// col_7, col_9, col_11 and col_13 give its four parameters.
		/// </summary>
		private readonly EventActivePackage m_eventActivePackage = new EventActivePackage(GetString("col_5"), GetString("col_7"), GetString("col_9"), GetString("col_11"), GetString("col_13"));

		public readonly string pDescription = GetString("col_14");

		public EventActivePackage eventActivePackage
		{
			get
			{
				return m_eventActivePackage;
			}
		}

		public _EVENTDATA_()
		{
		}

		public static LinkedList<_EVENTDATA_> GetDataByGroupID(uint uGroupID)
		{
			// Group id 0 returns null rather than an empty list.
			if (uGroupID == 0)
			{
				return null;
			}
			SQLSELECTCommand sQLSELECTCommand = new SQLSELECTCommand();
			sQLSELECTCommand.pushConditionAND("col_2", uGroupID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
			// Rows of the group come back ordered by rank, ascending, and the LinkedList keeps
			// that order.
			sQLSELECTCommand.requestOrder("col_3", SQLSELECTCommand.ORDERTYPE.ASC, SQLSELECTCommand.COLTYPE.VALUE);
			return new LinkedList<_EVENTDATA_>(popOutDatas(sQLSELECTCommand.getSQLiteCommand("event")));
		}
	}
}
