using UnityEngine;
using ObleFen.GameData.SQLBase;

//SQLite Table Data LoginGift
namespace ObleFen.GameData.SQLLoginGift
{
		//Less customized require storage class
		public class _LOGINGIFTDATA_ : GameData.SQLBase._GAMEDATA_<_LOGINGIFTDATA_>
		{
				#region private variable
				/// <summary>
				/// item data container
				/// </summary>
				[HideInInspector]
				private GameData.SQLItem._ITEMDATA_ m_ItemData;
				#endregion
				#region sql table column name
				public const string SQLITE = "loginGift"; //数据文件（sqlite 表格）
				private const string SQLITEUID = "col_1"; // 式唯一编号对应案扭ID
				private const string SQLITEITEMNUMBER = "col_2"; //道具数量
				#endregion
				#region public read only
				/// <summary>
				/// Looked up by GetData; uItemNumber is used as the item id for itemData.
				/// </summary>
				readonly public uint uID = GetUInt32 (SQLITEUID);
				readonly public uint uItemNumber = GetUInt32 (SQLITEITEMNUMBER);
				#endregion
				#region public method
				public _LOGINGIFTDATA_ ()
				{
				}
				/// <summary>
				/// Gets the data.
				/// </summary>
				/// <returns>The data.</returns>
				/// <param name="uIndex">item ID</param>
				public static _LOGINGIFTDATA_ GetData (uint uIndex)
				{
						SQLSELECTCommand command = new SQLSELECTCommand ();
						command.pushConditionAND (SQLITEUID, uIndex.ToString (), SQLSELECTCommand.EQUALTYPE.EQUAL);
						return popOutData (command.getSQLiteCommand (SQLITE));
				}
				#endregion
				#region interface
				/// <summary>
				/// 道具数据
				/// </summary>
				/// <value>The item data.</value>
				public GameData.SQLItem._ITEMDATA_ itemData {
						get {
								// Cached item is reloaded when missing or when its id no longer
								// equals uItemNumber; a failed lookup is tried again on the next
								// read.
								if (m_ItemData == null || m_ItemData.uId != uItemNumber) {
										m_ItemData = GameData.SQLItem._ITEMDATA_.GetData (uItemNumber);
								}
								return m_ItemData;
						}
				}
				#endregion
		}
}
