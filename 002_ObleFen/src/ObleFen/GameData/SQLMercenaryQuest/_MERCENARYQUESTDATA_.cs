/*
 * Maps rows of the mercenaryQuest SQLite table to _MERCENARYQUESTDATA_ records. Each readonly
 * field's initializer calls the base class's GetUInt32, GetInt32 or GetString with a column name.
 * The static lookups build an SQLSELECTCommand with conditions on the two mercenary columns, turn
 * it into SQL for this table with getSQLiteCommand, and pass that to popOutDatas, which returns
 * the matching records as a list.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;


namespace ObleFen.GameData.SQLMercenaryQuest {
public class _MERCENARYQUESTDATA_ : _GAMEDATA_<_MERCENARYQUESTDATA_> {

    /// <summary>
    /// Table name passed to getSQLiteCommand by both lookups; it is public, so other code can name
    /// the same table.
    /// </summary>
    public const string SQLITE = "mercenaryQuest";

	/// <summary>
	/// The table's columns are named only by position (col_1 to col_43), so these constants give
	/// each position a meaning; changing a value re-points every field and condition that uses it.
	/// </summary>
	private const string SQLITEID = "col_1";
	private const string SQLITETITLE = "col_2";
	private const string SQLITESUBTITLE = "col_3";
	private const string SQLITEMISSIONCONTENT = "col_4";
	private const string SQLITEREPORTEDMISSION = "col_5";
	private const string SQLITEARMYPLACE = "col_6";
	private const string SQLITELEVELPLACE = "col_7";
	private const string SQLITEMERCLEVEL = "col_8";
	private const string SQLITERACEPLACE = "col_9";
	private const string SQLITEPIC = "col_10";
	private const string SQLITEVOLUNMISSION = "col_11";
	private const string SQLITEVOLUNTALK = "col_12";
	private const string SQLITEEVENTOPENTALK = "col_13";
	private const string SQLITEALLCONDITION = "col_14";
	private const string SQLITEMERC1 = "col_15";
	private const string SQLITEMERC2 = "col_16";
	private const string SQLITELIEUTENANT1 = "col_17";
	private const string SQLITELIEUTENANT2 = "col_18";
	private const string SQLITELIEUTENANT3 = "col_19";
	private const string SQLITELIEUTENANT4 = "col_20";
	private const string SQLITEACCOMPLISHTYPE1 = "col_21";
	private const string SQLITEACCOMPLISHPROJECT1 = "col_22";
	private const string SQLITEACCOMPLISHCOUNT1 = "col_23";
	private const string SQLITEACCOMPLISHTYPE2 = "col_24";
	private const string SQLITEACCOMPLISHPROJECT2 = "col_25";
	private const string SQLITEACCOMPLISHCOUNT2 = "col_26";
	private const string SQLITEACCOMPLISHTYPE3 = "col_27";
	private const string SQLITEACCOMPLISHPROJECT3 = "col_28";
	private const string SQLITEACCOMPLISHCOUNT3 = "col_29";
	private const string SQLITEACCOMPLISHTYPE4 = "col_30";
	private const string SQLITEACCOMPLISHPROJECT4 = "col_31";
	private const string SQLITEACCOMPLISHCOUNT4 = "col_32";
	private const string SQLITEGETFOOD = "col_33";
	private const string SQLITEGETWATER = "col_34";
	private const string SQLITEGETWOOD = "col_35";
	private const string SQLITEGETMATERIAL = "col_36";
	private const string SQLITEGETCRYSTALCOST = "col_37";
	private const string SQLITEUESREXP = "col_38";
	private const string SQLITEGETPRESTIGE = "col_39";
	private const string SQLITEGETMERCENARY = "col_40";
	private const string SQLITEGETSOLDIER = "col_41";
	private const string SQLITEGETITEM = "col_42";
	private const string SQLITECONDITIONCONTENT = "col_43";

    /// <summary>
    /// Each field is filled from its column when the record is created; only some of the declared
    /// columns are read into fields.
    /// </summary>
    public readonly uint 	uId					= GetUInt32( SQLITEID );
    public readonly string	pTitle				= GetString( SQLITETITLE );
    public readonly string	pSubTitle				= GetString( SQLITESUBTITLE );
    public readonly string	pContent				= GetString( SQLITEMISSIONCONTENT );
    public readonly int	nLastMission				= GetInt32( SQLITEREPORTEDMISSION );

    public readonly uint uOpenTlakNum = GetUInt32( SQLITEEVENTOPENTALK );
    
    public readonly int nMercId1 = GetInt32(SQLITEMERC1);
    public readonly int nMercId2 = GetInt32(SQLITEMERC2);

    /// <summary>
    /// nNice is read from the first accomplishment count column, col_23.
    /// </summary>
    public readonly int nNice = GetInt32(SQLITEACCOMPLISHCOUNT1);


    /// <summary>
    /// Reward amounts come from the consecutive columns col_33 to col_42, one field per column.
    /// </summary>
    public readonly int nFood = GetInt32(SQLITEGETFOOD);
	public readonly int nWater = GetInt32(SQLITEGETWATER);
	public readonly int nWood = GetInt32(SQLITEGETWOOD);
	public readonly int nMaterial = GetInt32(SQLITEGETMATERIAL);
	public readonly int nCrystalcost = GetInt32(SQLITEGETCRYSTALCOST);
	public readonly int nUserExp = GetInt32(SQLITEUESREXP);
	public readonly int nPrestige = GetInt32(SQLITEGETPRESTIGE);
	public readonly int nMercNumber = GetInt32(SQLITEGETMERCENARY);
	public readonly int nSoldier = GetInt32(SQLITEGETSOLDIER);
	public readonly int nItemNumber = GetInt32(SQLITEGETITEM);

	public readonly string pConditionContent = GetString( SQLITECONDITIONCONTENT );

    public _MERCENARYQUESTDATA_()
    {
    }



    /// <summary>
    /// Returns every quest in which the given mercenary fills either slot, because the two
    /// conditions are joined with OR; for id 7, rows with col_15 = 7 or col_16 = 7 both match. The
    /// id is passed as its decimal string.
    /// </summary>
    public static List<_MERCENARYQUESTDATA_> GetDataWithMercenary( uint uMercenaryDataID )
    {
        SQLSELECTCommand command = new SQLSELECTCommand();
        command.pushConditionOR( SQLITEMERC1, uMercenaryDataID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL );
        command.pushConditionOR( SQLITEMERC2, uMercenaryDataID.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL );
        return popOutDatas( command.getSQLiteCommand( SQLITE ) );
    }

    /// <summary>
    /// Finds quests for a pair of mercenaries in either slot order by running two AND queries:
    /// (col_15 = first, col_16 = second), then the reverse. For (3, 5), rows stored as (3, 5) and
    /// as (5, 3) are both returned. If both ids are equal, the two queries are identical, so each
    /// matching row appears twice.
    /// </summary>
    public static List<_MERCENARYQUESTDATA_> GetDataWithMercenarys( uint uMercenaryDataID1, uint uMercenaryDataID2 )
    {
        SQLSELECTCommand command1 = new SQLSELECTCommand();
        command1.pushConditionAND( SQLITEMERC1, uMercenaryDataID1.ToString() );
        command1.pushConditionAND( SQLITEMERC2, uMercenaryDataID2.ToString() );
        List<_MERCENARYQUESTDATA_> stQuestList = popOutDatas( command1.getSQLiteCommand( SQLITE ) );

        SQLSELECTCommand command2 = new SQLSELECTCommand();
        command2.pushConditionAND( SQLITEMERC1, uMercenaryDataID2.ToString() );
        command2.pushConditionAND( SQLITEMERC2, uMercenaryDataID1.ToString() );
        List<_MERCENARYQUESTDATA_> stQuestList2 = popOutDatas( command2.getSQLiteCommand( SQLITE ) );

        // Rows from the swapped query are appended after the rows from the first query, and the
        // first list is returned.
        stQuestList.AddRange( stQuestList2 );
        return stQuestList;
    }

};


} // namespace ObleFen.GameData.SQLMercenaryQuest
