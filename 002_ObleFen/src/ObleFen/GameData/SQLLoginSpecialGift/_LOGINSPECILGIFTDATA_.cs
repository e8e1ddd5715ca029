/*
 * Maps one row of the loginSpecialGift table. Field initializers read col_1 and col_2 through the
 * base class's static getters. GetData builds a SELECT with an equality condition on col_1 and
 * lets popOutData turn the result into an instance, and itemData resolves the referenced item on
 * demand.
 */
using System.Security;
using System.Security.Cryptography;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLItem;
using ObleFen.GameManager;
using UnityEngine;

namespace ObleFen.GameData.SQLLoginSpecialGift
{
    public class _LOGINSPECILGIFTDATA_ : _GAMEDATA_<_LOGINSPECILGIFTDATA_>
    {
        public const string SQLITE = "loginSpecialGift";
        private const string SQLITEUID = "col_1";
        private const string SQLITEITEMNUMBER = "col_2";

        public readonly uint uID = _GAMEDATA_<uint, _LOGINSPECILGIFTDATA_>.GetUInt32(SQLITEUID);
        public readonly uint uItemNumber = _GAMEDATA_<uint, _LOGINSPECILGIFTDATA_>.GetUInt32(SQLITEITEMNUMBER);

        [HideInInspector]
        private _ITEMDATA_ m_ItemData;

        public _LOGINSPECILGIFTDATA_()
        {
        }

        public static _LOGINSPECILGIFTDATA_ GetData(uint uIndex)
        {
            SQLSELECTCommand sqlSelectCmd  = new SQLSELECTCommand();
            sqlSelectCmd.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(sqlSelectCmd.getSQLiteCommand(SQLITE));
        }

        public _ITEMDATA_ itemData
        {
            get
            {
                // Reloads when nothing is cached or when the cached item's id differs from
                // uItemNumber, so repeated reads cost one lookup per instance while the number
                // stays the same.
                if (m_ItemData == null || m_ItemData.uId != uItemNumber)
                {
                    m_ItemData = _ITEMDATA_.GetData(uItemNumber);
                }
                return m_ItemData;
            }
        }
    }
}
