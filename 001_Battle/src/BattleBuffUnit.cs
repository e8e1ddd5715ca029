/*
 * Displays one buff icon. After the manager assigns CurrentBuff, InitializeInformation picks the
 * sprite and attaches a tooltip whose text is a localized string with a percentage filled in. The
 * percentage comes from store data for the attack and defence buffs, from BattleBuffManager's
 * static territory value, or from the game record's continue-win rate.
 */
using UnityEngine;
using ObleFen.GameData.SQLString;
using ObleFen.GameData.SQLStore;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;

public class BattleBuffUnit : MonoBehaviour 
{
    public enum BuffType
    {
        None                        = 0,
        SelfBuffAtkUp               = 1,
        SelfBuffDefUp               = 2,
        EnemyBuffAtk                = 3,
        EnemyBuffDef                = 4,
        TerritoryBuffContinueWinAtkUp  = 5,
        TerritoryBuffCombineDefUp   = 6,
    }

	public	UISprite 				m_Pic	= null;
	
	/// <summary>
	/// Must be set before InitializeInformation; BattleBuffManager does this in InitiateBuff.
	/// </summary>
	private BuffType 				m_CurrentBuff 				= BuffType.None;
	///////////////////////////////////////////////////////////////
	/// <summary>
	/// Use this for initialization.
	/// </summary>
	void Start () 
	{
	}
	///////////////////////////////////////////////////////////////
	public BuffType CurrentBuff { get {	return m_CurrentBuff; } set { m_CurrentBuff = value; } }
	///////////////////////////////////////////////////////////////
	public void InitializeInformation()
	{
		GameRecordsParams							param							= GData.Instance.GetParam<GameRecordsParams>();
		// Store records 7003 and 7004 supply the attack and defence percentages through uParam2.
		_STOREDATA_ 								store_AtkBuffType	 			= _STOREDATA_.GetData(7003);
		_STOREDATA_ 								store_DefBuffType	 			= _STOREDATA_.GetData(7004);
		
		switch(CurrentBuff)
		{
		// Self and enemy attack buffs share the same sprite and percentage. For example, a uParam2
		// of 10 puts "10%" into the format string.
		case BuffType.SelfBuffAtkUp:
		case BuffType.EnemyBuffAtk:
			m_Pic.spriteName						= "attackup";
			m_Pic.MakePixelPerfect					();
			CommonTooltip.Create(this.gameObject, 
			                     string.Format(_STRINGDATA_.GetString(5163), (store_AtkBuffType.uParam2).ToString() + "%"), true);
			break;
		case BuffType.SelfBuffDefUp:
		case BuffType.EnemyBuffDef:
			m_Pic.spriteName						= "defenceup";
			m_Pic.MakePixelPerfect					();
			CommonTooltip.Create(this.gameObject, 
			                     string.Format(_STRINGDATA_.GetString(5164), (store_DefBuffType.uParam2).ToString() + "%"), true);
			break;
		case BuffType.TerritoryBuffCombineDefUp:
			m_Pic.spriteName						= "territorycombinedefenceup";
			CommonTooltip.Create(this.gameObject, 
			                     string.Format(_STRINGDATA_.GetString(5246), (BattleBuffManager.GetCurrentTerritoryCombine().ToString()) + "%"), true);
			break;
		case BuffType.TerritoryBuffContinueWinAtkUp:
			m_Pic.spriteName						= "continueattackup";
			CommonTooltip.Create(this.gameObject, 
			                     string.Format(_STRINGDATA_.GetString(5245), (param.TerritoryContinueWinRate.ToString()) + "%"), true);
			break;
		default:
			// Unknown types clear the sprite and get no tooltip.
			m_Pic.spriteName						= string.Empty;
			break;
		}
	}
}
