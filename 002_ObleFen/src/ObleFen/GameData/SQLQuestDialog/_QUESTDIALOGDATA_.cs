/*
 * Maps rows of the qdialog table to quest dialog lines, each holding an auto dialog number, a
 * group and rank, picture names, a talker number and the text. The two static lookups build an
 * SQLSELECTCommand: one matches a single id in col_1, the other matches a trigger in col_2
 * together with an auto dialog number in col_3.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLQuestDialog {
public class _QUESTDIALOGDATA_ : _GAMEDATA_<_QUESTDIALOGDATA_> {
    private const string SQLITE = "qdialog";
    
    private const string SQLITEUID = "col_1";
    private const string SQLITETRIGGER =		"col_2";
    private const string SQLITEQUESTAUTODIALOGNUM = "col_3";
    private const string SQLITEDIALOGGROUP = "col_4";
    private const string SQLITEDIALOGRANK = "col_5";
    private const string SQLITETALKERPIC = "col_6";
    private const string SQLITELIEUFACE = "col_7";
    private const string SQLITETALKERNUM = "col_8";
    private const string SQLITEDIALOGCONTENT = "col_9";

    /// <summary>
    /// Neither col_1 nor col_2 is read into a field; both are used only as filters in the lookups
    /// below.
    /// </summary>
    public readonly uint uQuestAutoDialog = GetUInt32( SQLITEQUESTAUTODIALOGNUM );
    public readonly uint uDialogGroup = GetUInt32( SQLITEDIALOGGROUP );
    public readonly int nDialogRank = GetInt32( SQLITEDIALOGRANK );
    public readonly string pTalkerPic = GetString( SQLITETALKERPIC );
    public readonly string pLieurPic = GetString( SQLITELIEUFACE );
    public readonly uint uTalkerNum = GetUInt32( SQLITETALKERNUM );
    public readonly string pDialogContent = GetString( SQLITEDIALOGCONTENT );
    
    public _QUESTDIALOGDATA_()
    {
    }
    
    /// <summary>
    /// Returns the one dialog row whose col_1 equals the given index, via popOutData.
    /// </summary>
    public static _QUESTDIALOGDATA_ GetData( uint uIndex )
    {
        SQLSELECTCommand command = new SQLSELECTCommand();
        command.pushConditionAND( SQLITEUID, uIndex.ToString() );
        return popOutData( command.getSQLiteCommand( SQLITE ) );        
    }

    /// <summary>
    /// Both conditions are joined with AND, so a row must match the trigger id and the auto dialog
    /// number at once; all such rows are returned as a list.
    /// </summary>
    public static List<_QUESTDIALOGDATA_> GetDataForTriggerAndAutoNum( uint uId, uint uNumber )
    {
        SQLSELECTCommand command = new SQLSELECTCommand();
        command.pushConditionAND( SQLITETRIGGER, uId.ToString() );
        command.pushConditionAND( SQLITEQUESTAUTODIALOGNUM, uNumber.ToString() );
        return popOutDatas( command.getSQLiteCommand( SQLITE ) );
    }
};


} // end namespace ObleFen.GameData.SQLQuestDialog
