/*
 * Maps rows of the mercenary_rent_store table to records describing a rentable mercenary offer:
 * name, price, comment, sale flag and tag. GetData selects a single offer by its id. mercXmlData
 * resolves the offer's mercenary id to a _MERCENARYDATA_ record, and SellMessage builds a
 * localized sale text from the name and price.
 */
using UnityEngine;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLString;

namespace ObleFen.GameData.SQLMercenaryRentStore {
public class _MERCENARY_RENT_STORE_ : _GAMEDATA_<_MERCENARY_RENT_STORE_> {
    private const string SQLITE = "mercenary_rent_store";
    
    private const string SQLITEUID = "col_1";
    private const string SQLITEITEMNAME = "col_2";
    private const string SQLITEMERCDATANUMBER = "col_3";
    private const string SQLITEUPRICE = "col_4";
    private const string SQLITECOMMENT = "col_5";
    private const string SQLITEONSALE = "col_6";
    private const string SQLITETAG = "col_7";

    public readonly uint uID = GetUInt32(SQLITEUID);
    public readonly string pRentMercName = GetString(SQLITEITEMNAME);
    public readonly uint uMercXMLID = GetUInt32( SQLITEMERCDATANUMBER );
    public readonly uint uPrice = GetUInt32(SQLITEUPRICE);
    public readonly string pComment = GetString(SQLITECOMMENT);
    /// <summary>
    /// Only a stored value of exactly 1 counts as on sale; 0, 2 or any other value gives false.
    /// </summary>
    public readonly bool bOnSale = GetUInt32(SQLITEONSALE) == 1 ? true : false;
    public readonly string pProductTag = GetString(SQLITETAG);


    public _MERCENARY_RENT_STORE_()
    {
    }

    /// <summary>
    /// Looks up one offer by matching col_1 against the id's decimal string and returns it through
    /// popOutData.
    /// </summary>
    public static _MERCENARY_RENT_STORE_ GetData( uint uID )
    {
        SQLSELECTCommand command = new SQLSELECTCommand();
        command.pushConditionAND(SQLITEUID, uID.ToString());
        
        return popOutData( command.getSQLiteCommand( SQLITE ) );
    }

    /// <summary>
    /// The mercenary record is looked up again on every read; nothing is cached on this object.
    /// </summary>
    public _MERCENARYDATA_ mercXmlData
    {
        get
        {
            _MERCENARYDATA_ mercData = _MERCENARYDATA_.GetData( uMercXMLID );
            return mercData;
        }
    }

    public string SellMessage()
    {
        // The template comes from the string table, with the offer name as format argument 0 and
        // the price, as text, as argument 1.
        return string.Format(_STRINGDATA_.GetString(5182), pRentMercName, uPrice.ToString());
    }
   
};


}
