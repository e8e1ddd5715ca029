/*
 * Keeps the data of one mercenary force, either the player's or the enemy's, and shows its icon,
 * force-type icon and soldier count. Assigning mercenaryUnit or enemyMercenaryData clears the
 * other one, then sets mercenaryData, mercenaryForce, leaderMaxCount and leaderCount in that
 * order. The data setters request atlases for the icon sprites, and leaderCount writes the count
 * label. Destroying the box also destroys its placed MercenaryBattleObject.
 */
using System;
using UnityEngine;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;

[AddComponentMenu(null)]
public class MercenaryUnitBox : MonoBehaviour 
{
	/// <summary>
	/// 配置した傭兵のゲームオブジェクト
	/// </summary>
	[HideInInspector][SerializeField]private MercenaryBattleObject m_MercenaryBattleObject;
	public MercenaryBattleObject mercenaryBattleObject {
		set{ m_MercenaryBattleObject = value; }
		get{ return m_MercenaryBattleObject; }
	}

	/// <summary>
	/// 敵の傭兵ユニットのデータ
	/// </summary>
	[HideInInspector]private ObleFen.GameManager.Mercenary.EnemyMercenaryUnit m_EnemyMercenaryData;
	public ObleFen.GameManager.Mercenary.EnemyMercenaryUnit enemyMercenaryData{
		get{ 
			return m_EnemyMercenaryData; 
		}
		set{
			m_EnemyMercenaryData = value;
			// Only one source is held at a time. A null value clears both, but the copied data,
			// counts and sprites stay as they were.
			m_MercenaryUnit = null;
			if(m_EnemyMercenaryData != null)
			{
				// mercenaryData must be set before mercenaryForce, because the force setter needs
				// m_MercenaryData to be non-null and reads its force value for the icon.
				this.mercenaryData = m_EnemyMercenaryData.Enemy;
				this.mercenaryForce = m_EnemyMercenaryData.EnemyUnit;
				// An enemy starts with equal counts: the maximum and the current count both come
				// from UnitCount, so 50 gives 50 of 50.
				this.leaderMaxCount = m_EnemyMercenaryData.UnitCount;
				this.leaderCount = m_EnemyMercenaryData.UnitCount;
			}
		}
	}
	
	/// <summary>
	/// プレイヤーの傭兵ユニットのデータ
	/// </summary>
	[HideInInspector]private ObleFen.GameManager.Mercenary.MercenaryUnit m_MercenaryUnit;
	public ObleFen.GameManager.Mercenary.MercenaryUnit mercenaryUnit{
		get{
			return m_MercenaryUnit; 
		}
		set{
			m_MercenaryUnit = value;
			m_EnemyMercenaryData = null;
			if(m_MercenaryUnit != null)
			{
				this.mercenaryData = m_MercenaryUnit.mercenaryData;
				this.mercenaryForce = m_MercenaryUnit.ForceData;
				// Unlike the enemy case, the maximum and current counts come from separate fields.
				this.leaderMaxCount = m_MercenaryUnit.uMaxMilitaryCount;
				this.leaderCount = m_MercenaryUnit.uMilitaryCount;
			}
		}
	}

	[HideInInspector]private ObleFen.GameData.SQLMercenary._MERCENARYDATA_ m_MercenaryData;	// 傭兵データ
	public ObleFen.GameData.SQLMercenary._MERCENARYDATA_ mercenaryData {
		protected set { 
			m_MercenaryData = value;
			// Without an icon sprite nothing is loaded. With a sprite, null data clears it, and
			// any other data loads the "s" sprite from the atlas of the mercenary's image folder.
			if(m_MercenaryIcon != null){
				if(m_MercenaryData != null){
					// リソース読込（傭兵アイコン）
					DownLoadManage.LoadUnit(m_MercenaryIcon, 
					DownLoadManage.ResourceType.MERCENARIES, 
					"Mercenaries", 
					m_MercenaryData.MercenariesImageFloader, 
					"image", 
					(GameObject receivedAtlas) => {
						UIAtlas _MercenaryAtlas = receivedAtlas.GetComponent<UIAtlas>();
						
						m_MercenaryIcon.atlas = _MercenaryAtlas;
						m_MercenaryIcon.spriteName = "s";
						m_MercenaryIcon.MakePixelPerfect();
					});
				}else{
					m_MercenaryIcon.atlas = null;
					m_MercenaryIcon.spriteName = string.Empty;
				}
			}
		}
		get { 
			return m_MercenaryData; 
		}
	}
	
	private void OnDestroy()
	{
		// Ties the lifetime of the placed battle object to this box.
		Unity3DTools.DestroyGameObject(m_MercenaryBattleObject);
	}

	[HideInInspector]private ObleFen.GameData.SQLUnit._UNITDATA_ m_MercenaryForce;		// 傭兵兵種データ
	public ObleFen.GameData.SQLUnit._UNITDATA_ mercenaryForce{
		protected set {
			m_MercenaryForce = value;
			if(m_MercenaryUnitForce != null){
				// Both the force data and m_MercenaryData are required, and if either is null the
				// sprite is cleared. The sprite name comes from m_MercenaryData.force, not from
				// the force data, so force 2 selects sprite "2".
				if(m_MercenaryForce != null && m_MercenaryData != null){
					// リソース読込（兵種アイコン）
					DownLoadManage.LoadUnit(m_MercenaryUnitForce, 
					DownLoadManage.ResourceType.COMMON,
					"Common", 
					"CommonMarks", 
					(GameObject receivedForceIcon) => {
						UIAtlas _MercenaryForceAtlas = receivedForceIcon.GetComponent<UIAtlas>();
						
						m_MercenaryUnitForce.atlas = _MercenaryForceAtlas;
						m_MercenaryUnitForce.spriteName = Convert.ToString(m_MercenaryData.force);
						m_MercenaryUnitForce.MakePixelPerfect();
					});
				}else{
					m_MercenaryUnitForce.atlas = null;
					m_MercenaryUnitForce.spriteName = string.Empty;
				}
			}			
		}
		get{ return m_MercenaryForce; }
	}
	
	[HideInInspector]private uint m_uLeaderCount;										// 傭兵兵団の兵士数
	public uint leaderCount{
		set { 
			m_uLeaderCount = value; 
			// The setter is public, so the count can change after assignment, and the label shows
			// the plain decimal value.
			if(mercenaryUnitCount != null){
				mercenaryUnitCount.text = m_uLeaderCount.ToString();
			}
		}
		get { return m_uLeaderCount; }
	}
	
	[HideInInspector]private uint m_uLeaderMaxCount;									// 傭兵兵団の兵士の最大数
	public uint leaderMaxCount{
		// No label shows the maximum, so setting it only stores the value.
		protected set { m_uLeaderMaxCount = value; }
		get { return m_uLeaderMaxCount; }
	}
	
	[HideInInspector][SerializeField]private UISprite m_MercenaryIcon;					// 傭兵アイコンのスプライト
	public UISprite mercenaryIcon { 
		set{ m_MercenaryIcon = value; } 
		get{ return m_MercenaryIcon; }
	}
	
	[HideInInspector][SerializeField]private UISprite m_MercenaryUnitForce;				// 傭兵兵団の兵種アイコンのスプライト
	public UISprite mercenaryUnitForce { 
		set{ m_MercenaryUnitForce = value; } 
		get{ return m_MercenaryUnitForce; }
	}
	
	[HideInInspector][SerializeField]private UILabel m_MercenaryUnitCount;				// 傭兵兵団の兵士数ラベル
	public UILabel mercenaryUnitCount{
		set{ m_MercenaryUnitCount = value; }
		get{ return m_MercenaryUnitCount; }
	}
	
	[HideInInspector][SerializeField]private UICheckbox m_MercenaryUnitCheckbox;		// 配備傭兵選択ボタンチェック表示ボックス
	public UICheckbox mercenaryUnitCheckbox { 
		set{ m_MercenaryUnitCheckbox = value; } 
		get{ return m_MercenaryUnitCheckbox; }
	}
	
	/// <summary>
	/// Both sizes start as NaN, so any comparison with them is false until a value is assigned.
	/// </summary>
	[HideInInspector][SerializeField]private float m_UnitWidth = float.NaN;				// 鏡像対応横幅
	public float unitWidth { 
		set{ m_UnitWidth = value; } 
		get{ return m_UnitWidth; }
	}
	
	[HideInInspector][SerializeField]private float m_UnitHeight = float.NaN;			// 鏡像対応縦幅
	public float unitHeight { 
		set{ m_UnitHeight = value; } 
		get{ return m_UnitHeight; }
	}
}
