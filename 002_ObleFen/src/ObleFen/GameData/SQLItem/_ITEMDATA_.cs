/*
 * Maps rows of the item table to item data: each readonly field is filled from one column as the
 * object is built. The static queries return one row by col_1 id, or every row but id 0. The
 * instance members interpret a loaded row: uV3 and GetItemCount read its value slots, sellInfo
 * formats string 13013 with its price and names, and sellTypeName names its currency. The nested
 * enums give names to the numbers stored in the type columns.
 */
using System;
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLString;
using ObleFen.Utilities.Common;

/// <summary>
/// 道具資料
/// </summary>
namespace ObleFen.GameData.SQLItem
{
    public class _ITEMDATA_ :ObleFen.GameData.SQLBase._GAMEDATA_<_ITEMDATA_>
    {
        public const string ITEMFLOADER = "Item";
        public const string ATLASNAME = "icon";

        private const string SQLITE = "item";
        /// <summary>
        /// The fields below read these same columns by literal name, so renumbering a column means
        /// changing both the constant and the field.
        /// </summary>
        private const string SQLITEUID = "col_1";
        private const string SQLITENAME = "col_2";
        private const string SQLITEPIC = "col_3";
        private const string SQLITETYPETITLE = "col_4";
        /// <summary>
        /// col_5 is cast straight to ITEMTYPE, so a number outside 1 to 18 still loads, as an
        /// unnamed ITEMTYPE value.
        /// </summary>
        private const string SQLITETYPE = "col_5";
        private const string SQLITESELLTYPETITLE = "col_6";
        /// <summary>
        /// col_7 is cast to CurrencyType the same way; sellTypeName gives null for a number with no
        /// CurrencyType name.
        /// </summary>
        private const string SQLITESELLTYPE = "col_7";
        private const string SQLITEPRICE = "col_8";
        private const string SQLITEPILETITLE = "col_9";
        private const string SQLITEPILE = "col_10";
        private const string SQLITEUSELV = "col_11";
        private const string SQLITEUSETARGET = "col_12";
        /// <summary>
        /// col_15 is read as a list, uV3List; the other value slots hold one number each.
        /// </summary>
        private const string SQLITEV1 = "col_13";
        private const string SQLITEV2 = "col_14";
        private const string SQLITEV3 = "col_15";
        private const string SQLITEV4 = "col_16";
        private const string SQLITEV5 = "col_17";
        private const string SQLITEV6 = "col_18";
        private const string SQLITEV7 = "col_19";
        private const string SQLITEV8 = "col_20";
        private const string SQLITECOLOR = "col_21";
        private const string SQLITEEXPLAIN = "col_22";
        private const string SQLITEPPRODUCTTAG = "col_23";

        ///道具編號	
        public readonly uint   uId =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_1");
		///道具名稱	
        public readonly string pName =       _GAMEDATA_<uint, _ITEMDATA_>.GetString("col_2");
		///道具圖片關聯	
        public readonly string pAtlasName =  _GAMEDATA_<uint, _ITEMDATA_>.GetString("col_3");
        ///道具種類
        public readonly ITEMTYPE type =      (ITEMTYPE)_GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_5");
		///販賣貨幣種類名稱	
        public readonly string SellTypeTitle = _GAMEDATA_<uint, _ITEMDATA_>.GetString("col_6");
		///販賣貨幣種類	
        public readonly CurrencyType SellType = (CurrencyType)_GAMEDATA_<uint, _ITEMDATA_>.GetInt32("col_7");
		///價格	
        public readonly int    nPrice =      _GAMEDATA_<uint, _ITEMDATA_>.GetInt32("col_8");
		///能使用等級/販賣數量	
        public readonly uint   uUseLv =      _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_11");
		///目標	1:敵國內玩家2:敵國內特定佣兵兵力3:敵國內任一佣兵兵力4:己方特定玩家資產5:自己
        public readonly uint   uUseTarget =  _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_12");
		///道具欄位1	
        public readonly uint   uV1 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_13");
		///道具欄位2	
        public readonly uint   uV2 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_14");
		///道具欄位3	
        public readonly List<uint> uV3List = _GAMEDATA_<uint, _ITEMDATA_>.GetArrayUInt32("col_15");

        /// <summary>
        /// Gives slot 3 as one number: the first element of uV3List, or 0 when the list is empty.
        /// Further elements are ignored here and by GetItemCount.
        /// </summary>
        public uint uV3
        {
            get { return uV3List.Count > 0 ? uV3List[0] : 0; }
        }
		///道具欄位4	
        public readonly uint   uV4 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_16");
		///道具欄位5	
        public readonly uint   uV5 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_17");
		///道具欄位6	
        public readonly uint   uV6 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_18");
		///道具欄位7	
        public readonly uint   uV7 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_19");
		///道具欄位8	
        public readonly uint   uV8 =         _GAMEDATA_<uint, _ITEMDATA_>.GetUInt32("col_20");
		///物件底色	紅R 255 / 綠G 255 / 藍B 255
        public readonly string pColor =      _GAMEDATA_<uint, _ITEMDATA_>.GetString("col_21");
		///功效說明	
        public readonly string pExplain =    _GAMEDATA_<uint, _ITEMDATA_>.GetString("col_22");
        ///APPLE STORE對應Tag
        public readonly string pProductTag = _GAMEDATA_<uint, _ITEMDATA_>.GetString("col_23");

        /// <summary>
        /// Numbered from 1; POINT through VIP are 1 to 4.
        /// </summary>
        public enum FREEITEM_COST_TYPE : uint
        {
            POINT = 1u,
            CRYSTAL,
            REWARD,
            VIP
        }

        /// <summary>
        ///  表記錄
        /// </summary>
        public enum ITEMTYPE : uint
        {
            /// <summary>
            /// Values run 1 to 18 in declaration order, and the aliases below reuse them.
            /// Enum.GetName or ToString on a value with aliases may therefore return any of its
            /// names, and one switch cannot list two names for the same value.
            /// </summary>
            EQUIP = 1,          //裝備
            FRAGMENT,           //支援裝備
            RESOURCES,          //資源
            SOLDIER,            //支援佣兵
            MERCENARY,          //佣兵  
            CRYSTAL,            //晶體
            REWARD,             //獎勵
            GOLD,               //金幣
            TREASUREBOX,        //寶箱
            SKILL,              //技能書
            PRESTIGE,           //名聲
            USEREXP,            //玩家經驗
            LUCKYBAG,           //福袋
            FREEITEMUSE,        //自選一
            ITEMSTORE,          //道具商店
            MERCFEEL,           //選角貨幣
            WORLDMAPPOINT,      //世界地圖
            NAMECARD,           //製作名片
            // Other names the bag, recruit and mercenary windows use for the types above.
            EQUIPMENT = EQUIP, CARD = EQUIP, INIT_EQUIPMENT = FRAGMENT, SKILLSTUFF = FRAGMENT,
            MATERIAL = FRAGMENT, MATERIAL_FOR_CHANGE_SKILL = FRAGMENT, CHANGESKILL = SKILL,
            USELESSSKILL = SKILL, INTERNAL_EQUIPMENT = SOLDIER, STRENGTH = SOLDIER,
            STORE = ITEMSTORE, ENHANCED_JEWELRY = ITEMSTORE, JEWELRY = TREASUREBOX,
            TOWN_COMMAND = RESOURCES, ITEM_PRODUCTION = GOLD, QUEST = PRESTIGE, CLEARSKILL = REWARD,
            HPRESTORE = USEREXP, SPRESTORE = CRYSTAL, CREATE_MERCENARY = MERCENARY,
            CREATE_ITEM = LUCKYBAG, CREATE_ITEM_WITH_MYSELF = FREEITEMUSE, NAME_CARD = NAMECARD,
            DAILYFREERECRUIT = MERCFEEL,
        }

        public enum FREEITEM_XML_TYPE : uint
        {
            STORE = 1u,
            CONVENIENCE,
            GOLDSTORE,
            RENTMERC
        }

        public _ITEMDATA_()
        {

        }

        /// <summary> 讀取資料 </summary>
        public static _ITEMDATA_ GetData(uint uIndex)
        {
            // Matches the single row whose col_1 equals uIndex.
            SQLSELECTCommand condition = new SQLSELECTCommand();
            condition.pushConditionAND(SQLITEUID, uIndex.ToString(), SQLSELECTCommand.EQUALTYPE.EQUAL);
            return popOutData(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary> 取得列表 </summary>
        public static List<_ITEMDATA_> GetSellDataList()
        {
            SQLSELECTCommand condition = new SQLSELECTCommand();
            // Unlike GetData, this reads every row whose col_1 is not 0, with no on-sale or type
            // filter.
            condition.pushConditionAND(SQLITEUID, "0", SQLSELECTCommand.EQUALTYPE.NOTEQUAL);	   // 排除array外的值
            return popOutDatas(condition.getSQLiteCommand(SQLITE));
        }

        /// <summary>
        /// 取得物品可供三選一的數量
        /// </summary>
        public int GetItemCount()
        {
            // Counts the nonzero value slots 1 to 8. For example, uV1 101, uV2 0, uV3List [205,
            // 206] and the rest 0 give 2, since only the first list element is looked at.
            int nCount = 0;
            if (uV1 > 0) nCount++;
            if (uV2 > 0) nCount++;
            if (uV3 > 0) nCount++;
            if (uV4 > 0) nCount++;
            if (uV5 > 0) nCount++;
            if (uV6 > 0) nCount++;
            if (uV7 > 0) nCount++;
            if (uV8 > 0) nCount++;
            return nCount;
        }

        /// <summary>
        /// 銷售道具訊息
        /// </summary>
        /// <param name="nCurrentPrice">當前銷售價格</param>
        public string sellInfo(int nCurrentPrice)
        {
            // Fills string 13013 with the price passed in, SellTypeTitle and pName as arguments 0,
            // 1 and 2; nCurrentPrice can differ from the stored nPrice.
            return string.Format(_STRINGDATA_.GetData(13013).pString, nCurrentPrice.ToString(), SellTypeTitle, pName);
        }

        public string sellTypeName
        {
            get
            {
                // Returns the CurrencyType constant name for SellType, or null when no constant
                // has that value.
                return Enum.GetName(typeof(CurrencyType), SellType);
            }
        }
    }
}
