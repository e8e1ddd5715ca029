/*
 * Handles one stat row, attack or defense, of a point allocation window. Edits go to a clone of
 * the mercenary and are compared with the untouched source: adding spends the clone's leftover
 * points, and subtracting can only return to the source's value. The three setters must be called
 * before setListener wires the buttons. A button can be tapped or held, and holding repeats with a
 * shrinking delay. After each change checkSelf refreshes the labels and the bAdd and bSub flags
 * that gate the buttons, and the owning window refreshes its own labels.
 */
using UnityEngine;
using System.Collections;
using ObleFen.GameData;
using ObleFen.GameManager.Mercenary;

[AddComponentMenu("ObleFen/Mercenary/MercenaryAbility")]
public class MercenaryAbility : MonoBehaviour {

	public enum AbilityType
	{
		None = 0,
		attack = 1,
		defense = 2,
	}

	/// <summary>
	/// The hold delay starts at 0.8 seconds and drops by 0.05 after each repeat (0.8, 0.75, 0.7 and
	/// so on) until it settles at 0.2.
	/// </summary>
	private const float PRESSSTARTWAITFOR = 0.8f;
    private const float PRESSSPEEDUP = 0.05f;
    private const float PRESSFINISHWAITFOR = 0.2f;

	public UISprite m_Title;
	public UIEventListener m_AddPoint;
	public UIEventListener m_SubtractPoint;
	public GameObject m_Max;
	public UISlider m_Bar;
	public UILabel m_ValueLabel;
	public UILabel m_PointsLabel;
	public UILabel m_TipLabel;
	
	[HideInInspector]
	PointWND m_CurrentPointWnd;
	[HideInInspector]
	MercenaryUnit m_SourceMercenary;
	[HideInInspector]
	MercenaryUnit m_CloneMercenary;
	
	public AbilityType m_AbilityType;
	
	/// <summary>
	/// Net points added through this row; only UpdatePointBar reads it.
	/// </summary>
	private float pointAdd;
	/// <summary>
	/// The initial flags allow adding and block subtracting until checkSelf computes the real
	/// state.
	/// </summary>
	private bool bAdd = true;
	private bool bSub;
	private enum INCTYPE
	{
		NONE = 0,
		ADD = 1,
		SUB = 2
	}

	private string pTip;
	
	public PointWND currentPointWnd
	{
		set
		{
			m_CurrentPointWnd = value;
		}
	}
	
	public MercenaryUnit sourceMercenary
	{
		set
		{
			m_SourceMercenary = value;
		}
	}
	
	public MercenaryUnit cloneMercenary
	{
		set
		{
			m_CloneMercenary = value;
		}
	}
	
	public void setListener()
	{
		
		// Without a window, both units and a stat type, the labels are cleared and no buttons are
		// wired.
		if(!firstCheck())
		{
			checkSelf(AbilityType.None);
			return;
		}
		
		m_AddPoint.onClick = delegate(GameObject receivedActive) {
			
			if(!bAdd)
				return;
			
			if(!firstCheck())
				return;
			
			// Each handler notifies the window through onActiveFirst before any point changes.
			m_CurrentPointWnd.onActiveFirst();
			abilityPointADD();
		};
	
		m_AddPoint.onPress = delegate(GameObject receivedActive, bool bPress) {
			
			if(!bAdd)
				return;
			
			if(!firstCheck())
				return;
			
			m_CurrentPointWnd.onActiveFirst();
			
			if(bPress)
			{
				StartCoroutine(pressActvie(INCTYPE.ADD));
			}
		};

		m_SubtractPoint.onClick = delegate(GameObject receivedActive) {
			
			if(!bSub)
				return;
			
			if(!firstCheck())
				return;
			
			m_CurrentPointWnd.onActiveFirst();
			abilityPointSUB();
			
		};
	
		m_SubtractPoint.onPress = delegate(GameObject receivedActive, bool bPress) {
			
			if(!bSub)
				return;
			
			if(!firstCheck())
				return;
			
			m_CurrentPointWnd.onActiveFirst();
			
			if(bPress)
			{
				StartCoroutine(pressActvie(INCTYPE.SUB));
			}
		};

		
		if( m_Max != null )
		{
			UIEventListener.Get(m_Max).onClick = OnMaxBtnClick;
		}

		if (m_AbilityType == AbilityType.attack)
		{
			// The tip shows "1" with the mercenary's per-point attack gain and the same stat name
			// used by the sort list (string 4004).
			pTip = string.Format(SQLString._STRINGDATA_.GetString(5254), "1", m_SourceMercenary.mercenaryData.uAttackAdd.ToString(), SQLString._STRINGDATA_.GetString (4004));
		}

		else if(m_AbilityType == AbilityType.defense)
		{
			pTip = string.Format(SQLString._STRINGDATA_.GetString(5254), "1", m_SourceMercenary.mercenaryData.uDefenseAdd.ToString(), SQLString._STRINGDATA_.GetString (4005));
		}

		else
		{
			pTip = string.Empty;
		}

		m_TipLabel.text = pTip;
	}
	
	bool firstCheck()
	{
		return (m_CurrentPointWnd != null && m_SourceMercenary != null && m_CloneMercenary != null && m_AbilityType != AbilityType.None);
	}
	
	/// <summary>
	/// Each repeat waits first and then applies a step. Adding continues while the clone has points
	/// left; subtracting continues until the clone's leftover points match the source's. A step
	/// that returns false ends the loop.
	/// </summary>
	IEnumerator pressActvie( INCTYPE incType )
	{
		INCTYPE m_RecordIncType = incType;
		if (!firstCheck() || incType == INCTYPE.NONE)
			yield break;
		float fStart = PRESSSTARTWAITFOR;

		switch (m_RecordIncType)
		{
			case INCTYPE.ADD:
			{
				while(m_CloneMercenary.uLeftPoints != 0)
				{	
					if(!firstCheck() || incType == INCTYPE.NONE)
						yield break;
						
					yield return new WaitForSeconds(fStart);

					if(!abilityPointADD())
						yield break;

					if (fStart > PRESSFINISHWAITFOR)
						fStart -= PRESSSPEEDUP;
					else
						fStart = PRESSFINISHWAITFOR;
				}
			}
			break;
		
			case INCTYPE.SUB:
			{	
				while(m_SourceMercenary.uLeftPoints != m_CloneMercenary.uLeftPoints)
				{
					if(!firstCheck() || incType == INCTYPE.NONE)
						yield break;
						
					yield return new WaitForSeconds(fStart);

					if(!abilityPointSUB())
						yield break;

					if (fStart > PRESSFINISHWAITFOR)
						fStart -= PRESSSPEEDUP;
					else
						fStart = PRESSFINISHWAITFOR;
				}
			}
			break;
		}

		
		yield break;
	}
	
	/// <summary>
	/// Adds one point to this row's stat on the clone. Spending is gated by bAdd rather than
	/// checked here. The return value is whether the add button is still active, which stops a held
	/// repeat.
	/// </summary>
	bool abilityPointADD()
	{
		
		if(!firstCheck())
		{
			checkSelf (AbilityType.None);
			return false;
		}

		switch(m_AbilityType)
		{
		case AbilityType.attack:
			m_CloneMercenary.uAttackPoints++;
			pointAdd++;
			break;
		case AbilityType.defense:
			m_CloneMercenary.uDefencePoints++;
			pointAdd++;
			break;
		case AbilityType.None:
		default:
			break;
		}


		checkSelf();

		m_CurrentPointWnd.updateLabels();
		
		return NGUITools.GetActive(m_AddPoint.gameObject);
	}
	
	bool abilityPointSUB()
	{
	
		if(!firstCheck())
		{
			checkSelf (AbilityType.None);
			return false;	
		}
		
		switch(m_AbilityType)
		{
		case AbilityType.attack:
			
			// Never goes below the source's points, so only points added in this session can be
			// removed.
			if( m_CloneMercenary.uAttackPoints > m_SourceMercenary.uAttackPoints )
			{
				m_CloneMercenary.uAttackPoints--;
				pointAdd--;
			}
			
			break;
		case AbilityType.defense:
			
			if( m_CloneMercenary.uDefencePoints > m_SourceMercenary.uDefencePoints )
			{
				m_CloneMercenary.uDefencePoints--;
				pointAdd--;
			}
			
			break;
		case AbilityType.None:
		default:
			break;
		}

		checkSelf();
		
		m_CurrentPointWnd.updateLabels();

		return NGUITools.GetActive(m_SubtractPoint.gameObject);
	}

	public void checkSelf()
	{
		checkSelf (m_AbilityType);
	}
	
	/// <summary>
	/// Labels show the clone minus the source; for example 5 source attack points and 8 on the
	/// clone display "3". bSub is true only while the clone is above the source. The None case
	/// returns early and leaves bAdd unchanged.
	/// </summary>
	void checkSelf(AbilityType recivedAbility)
	{	
		switch(recivedAbility)
		{
			case AbilityType.attack:
				
				m_ValueLabel.text = (m_CloneMercenary.uAttack - m_SourceMercenary.uAttack).ToString();
				m_PointsLabel.text = (m_CloneMercenary.uAttackPoints - m_SourceMercenary.uAttackPoints).ToString();
				
				bSub = m_CloneMercenary.uAttackPoints > m_SourceMercenary.uAttackPoints;
				
			break;

			case AbilityType.defense:

				m_ValueLabel.text = (m_CloneMercenary.uDefence - m_SourceMercenary.uDefence).ToString();
				m_PointsLabel.text = (m_CloneMercenary.uDefencePoints - m_SourceMercenary.uDefencePoints).ToString();
				
				bSub = m_CloneMercenary.uDefencePoints > m_SourceMercenary.uDefencePoints;
				
			break;

			case AbilityType.None:
			default:

				m_ValueLabel.text = string.Empty;
				m_PointsLabel.text = string.Empty;
			return;
		}

		// Adding is blocked once the clone has no points left.
		bAdd = !(m_CloneMercenary.uLeftPoints == 0);
	}
	
	void OnMaxBtnClick( GameObject receivedActive ) 
	{
	}
	
	void OnPointChange( float fRange )
	{
	}

	/// <summary>
	/// Fills the bar with the share of available points used here; for example 3 added with 7 left
	/// gives 3 / (7 + 3) = 0.3. With nothing left it is 1 if any were added, otherwise 0.
	/// </summary>
	public void UpdatePointBar()
	{
		float nSlider = pointAdd > 0 ? 1.0f : 0.0f;
		if ( m_CloneMercenary.uLeftPoints > 0)

			nSlider = pointAdd / ( m_CloneMercenary.uLeftPoints + pointAdd);

		m_Bar.sliderValue = nSlider;

	}
}
