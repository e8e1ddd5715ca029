/*
 * Maps rows of the mercenaryTalk table to records of one talk line each. A record holds the
 * mercenary and quest numbers, group and rank values, picture and face names, a talk number and
 * the text. GetDataList builds a select with no conditions, so it returns every row of the table
 * as a list.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLMercenaryTalk {
public class _MERCENARYTALKDATA_ : _GAMEDATA_<_MERCENARYTALKDATA_> {
    public const string SQLITE = "mercenaryTalk";
    
    /// <summary>
    /// Columns are named only by position, so these constants tie col_1 to col_9 to their meaning
    /// in the fields below.
    /// </summary>
    private const string SQLITENUMBER = "col_1";
	private const string SQLITEMERCNUMBER = "col_2";
	private const string SQLITEQUESTNUMBER = "col_3";
	private const string SQLITETALKGROUP = "col_4";
	private const string SQLITETALKRANK = "col_5";
	private const string SQLITETALKPIC = "col_6";
	private const string SQLITEMERCFACE = "col_7";
	private const string SQLITETALKNUMBER = "col_8";
	private const string SQLITETALKCONTENT = "col_9";

	public readonly uint uNumber = GetUInt32(SQLITENUMBER);
	public readonly uint uMercNumber = GetUInt32(SQLITEMERCNUMBER);
	public readonly uint uQuestNumber = GetUInt32(SQLITEQUESTNUMBER);
	public readonly uint uTalkGroup = GetUInt32(SQLITETALKGROUP);
	public readonly uint uTalkRank = GetUInt32(SQLITETALKRANK);
	public readonly string pTalkPic = GetString(SQLITETALKPIC);
	public readonly string pMercFace = GetString(SQLITEMERCFACE);
	public readonly uint uTalkNumber = GetUInt32(SQLITETALKNUMBER);
	public readonly string pTalkContent = GetString(SQLITETALKCONTENT);

    public _MERCENARYTALKDATA_()
    {
    }

    /// <summary>
    /// No condition is pushed before building the SQL, so every row of the table is read.
    /// </summary>
    public static List<_MERCENARYTALKDATA_> GetDataList()
    {
        SQLSELECTCommand command = new SQLSELECTCommand();
        return popOutDatas( command.getSQLiteCommand( SQLITE ) );
    }


};


}
