/*
 * Shows the details of one mercenary force box on the battle screen: the soldier count, name,
 * attack, defence, portrait and force-type icon. Awake blanks every assigned label and sprite.
 * Start calls backgroundReset(true) on each BattleMercenaryList under this object. Assigning
 * targetUnitBox then fills the widgets from that box. The battleType field decides whether attack
 * and defence come from the player's unit or from the enemy's data. The portrait is only requested
 * again when its image folder differs from the one of the previously shown box.
 */
using System;
using UnityEngine;

/// <summary>
/// 傭兵兵団詳細UI
/// </summary>
[AddComponentMenu("ObleFen/Battle/MercenaryForceDetialUI")]
public class MercenaryForceDetialUI : MonoBehaviour
{
	[HideInInspector][SerializeField]private UILabel m_ForceCountLabel;					// 兵力
	public UILabel forceCountLabel { 
		set{ m_ForceCountLabel = value; } 
		get{ return m_ForceCountLabel; }
	}
	
	[HideInInspector][SerializeField]private UILabel m_MercenaryNameLabel;				// 傭兵兵団名
	public UILabel mercenaryNameLabel { 
		set{ m_MercenaryNameLabel = value; } 
		get{ return m_MercenaryNameLabel; }
	}
	
	[HideInInspector][SerializeField]private UILabel m_MercenaryAttackLabel;				// 傭兵攻撃力
	public UILabel mercenaryAttackLabel { 
		set{ m_MercenaryAttackLabel = value; } 
		get{ return m_MercenaryAttackLabel; }
	}
	
	[HideInInspector][SerializeField]private UILabel m_MercenaryDefenseLabel;				// 傭兵防御力
	public UILabel mercenaryDefenseLabel { 
		set{ m_MercenaryDefenseLabel = value; } 
		get{ return m_MercenaryDefenseLabel; }
	}

	[HideInInspector][SerializeField]private UISprite m_MercenaryPicture;				// 傭兵画像
	public UISprite mercenaryPicture { 
		set{ m_MercenaryPicture = value; } 
		get{ return m_MercenaryPicture; }
	}

	[HideInInspector][SerializeField]private UISprite m_MercenaryForce;					// 傭兵兵種
	public UISprite mercenaryForce { 
		set{ m_MercenaryForce = value; } 
		get{ return m_MercenaryForce; }
	}

	/// <summary>
	/// 兵種
	/// </summary>
	public ObleFen.Common.BATTLE_DEFINE.BattleType battleType;
	
	/// <summary>
	/// Holds the last box shown. The targetUnitBox setter compares this box's image folder with the
	/// new one to decide whether the portrait must be requested again.
	/// </summary>
	[HideInInspector]private MercenaryUnitBox m_TargetUnitBox;							// 表示すべき傭兵の傭兵兵団ボックス

	/// <summary>
	/// 開始呼出
	/// </summary>
	protected void Awake()
	{
		// UILabel初期化
		if(m_ForceCountLabel != null){
			m_ForceCountLabel.text = string.Empty;
		}
		if(m_MercenaryNameLabel != null){
			m_MercenaryNameLabel.text = string.Empty;
		}
		if(m_MercenaryAttackLabel != null){
			m_MercenaryAttackLabel.text = string.Empty;
		}
		if(m_MercenaryDefenseLabel != null){
			m_MercenaryDefenseLabel.text = string.Empty;
		}
		
		// UISprite初期化
		if(m_MercenaryPicture != null){
			// Clearing both the atlas and the sprite name leaves the sprite empty until an atlas
			// arrives through targetUnitBox.
			m_MercenaryPicture.atlas = null;
			m_MercenaryPicture.spriteName = string.Empty;
		}
		if(m_MercenaryForce != null){
			m_MercenaryForce.atlas = null;
			m_MercenaryForce.spriteName = string.Empty;
		}
	}

    protected void Start()
    {
        // GetComponentsInChildren also returns components on this object itself, and with no
        // argument it skips inactive children.
        foreach(var list in this.gameObject.GetComponentsInChildren<BattleMercenaryList>())
        {
            list.backgroundReset(true);
        }
    }

	/// <summary>
	/// 表示すべき傭兵の傭兵兵団ボックス取得設定
	/// </summary>
	public MercenaryUnitBox targetUnitBox { 
		get{ return m_TargetUnitBox; }
		set{
			// A null value changes none of the widgets but still clears m_TargetUnitBox, so the
			// next non-null box always requests its portrait again.
			if(value != null){
				ObleFen.GameData.SQLMercenary._MERCENARYDATA_ theMercenary = value.mercenaryData;
				uint leaderCount = value.leaderCount;
				if(m_ForceCountLabel != null){
					m_ForceCountLabel.text = Convert.ToString(leaderCount);
				}
				if(m_MercenaryNameLabel != null){
					m_MercenaryNameLabel.text = theMercenary.pName;
				}
				// Only Assault reads the player's mercenaryUnit and only Enemy reads
				// enemyMercenaryData. For any other battleType both labels keep their previous
				// text.
				if(this.battleType == ObleFen.Common.BATTLE_DEFINE.BattleType.Assault)
				{
                    m_MercenaryAttackLabel.text = Convert.ToString(value.mercenaryUnit.uAttack);
                    m_MercenaryDefenseLabel.text = Convert.ToString(value.mercenaryUnit.uDefence);
				}
				else if(this.battleType == ObleFen.Common.BATTLE_DEFINE.BattleType.Enemy)
				{
                    m_MercenaryAttackLabel.text = Convert.ToString(value.enemyMercenaryData.uTargetAtk);
                    m_MercenaryDefenseLabel.text = Convert.ToString(value.enemyMercenaryData.uTargetDef);
				}
				// 画像
				if(m_MercenaryPicture != null){
					// Example: if the shown box has image folder A and the new box also has A,
					// nothing is requested and the sprite keeps its atlas and sprite name. If the
					// new box has folder B, the portrait is loaded from B.
					if(m_TargetUnitBox == null || m_TargetUnitBox.mercenaryData.MercenariesImageFloader != theMercenary.MercenariesImageFloader){
						DownLoadManage.LoadUnit(m_MercenaryPicture, 
						true,
						DownLoadManage.ResourceType.MERCENARIES, 
						"Mercenaries", 
						theMercenary.MercenariesImageFloader, 
						"image", 
						(GameObject receivedAtlas) => {
							UIAtlas _MercenaryPictureAtlas = receivedAtlas.GetComponent<UIAtlas>();
							
							m_MercenaryPicture.atlas = _MercenaryPictureAtlas;
							// The portrait uses the sprite named "b" from the loaded atlas, while
							// MercenaryUnitBox takes "s" from an atlas requested with the same
							// folder and path arguments.
							m_MercenaryPicture.spriteName = "b";
							m_MercenaryPicture.MakePixelPerfect();
						});
					}
				}
				
				// 部隊兵種
				if(m_MercenaryForce != null){
					// Unlike the portrait, the force icon is requested on every non-null
					// assignment.
					DownLoadManage.LoadUnit(m_MercenaryForce, 
					true,
					DownLoadManage.ResourceType.COMMON,
					"Common", 
					"CommonMarks", 
					(GameObject receivedAtlas) => {
						UIAtlas _MercenaryForceAtlas = receivedAtlas.GetComponent<UIAtlas>();
					
						m_MercenaryForce.atlas = _MercenaryForceAtlas;
						// The sprite name is the force value as decimal text, so force 3 selects
						// sprite "3". The lambda captures theMercenary, so it uses the data of the
						// box assigned in this call.
						m_MercenaryForce.spriteName = Convert.ToString(theMercenary.force);
						m_MercenaryForce.MakePixelPerfect();
					});
				}
			}
			// 表示すべき傭兵の傭兵兵団ボックス
			m_TargetUnitBox = value;
		}
	}
}
