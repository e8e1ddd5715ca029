/*
 * Shows one mercenary's stat row in the automatic battle preview. Setting a unit fills the troop,
 * attack and defence labels and downloads the face atlas, and setting rowType snaps the panels to
 * their left or right start points. animaStart slides the background to a middle point, holds it
 * there, then slides it on to endPosition. Two callbacks report progress to the owner:
 * loadAtlasfinishCall fires once the face sprite is assigned, and tweenfinishCall fires once both
 * slides have ended. BattleAutoShowMercs sets the unit, row and battle type, then waits for every
 * atlas before calling animaStart.
 */
using UnityEngine;
using ObleFen.GameManager.Mercenary;
using ObleFen.Common.BATTLE_DEFINE;
using ObleFen.Utilities.Common;

public class BattleAutoShowMercInfo : MonoBehaviour 
{
	/// <summary>
	/// Odd is 1 and Even is 2. The value picks both the panel start positions and the side (left
	/// for Odd, right for Even) that the background starts from.
	/// </summary>
	public enum RowType
	{
		Odd = 1,
		Even,
	}

	private MercenaryUnit 		m_AssaultMercUnit 		= null;
	private EnemyMercenaryUnit 	m_EnemyMercUnit 		= null;
	
	private BattleType 			m_Battletype;
	
	private RowType 			m_RowType 				= RowType.Odd;
	public BattleMercenaryList 	mercDetails 			= null;
	public UISprite 			mercFace 				= null;
	public UISprite 			mercForce 				= null;
	public UISprite 			background 				= null;
	public UILabel 				milityCount 			= null;
	public UILabel 				mercAtk 				= null;
	public UILabel 				mercDef 				= null;
	public GameObject 			m_UIbackground 			= null;
	
	/// <summary>
	/// Per-row start positions for the details panel and the face sprite, applied when rowType is
	/// assigned.
	/// </summary>
	public Vector3				m_MercDetailsOddPos 	= Vector3.zero;
	public Vector3				m_MercDetailsEvenPos 	= Vector3.zero;
	public Vector3				m_MercFaceOddPos 		= Vector3.zero;
	public Vector3				m_MercFaceEvenPos 		= Vector3.zero;
	
	/// <summary>
	/// Left, between and right points for the background slide. They are serialized but hidden, and
	/// are reached through the leftPosition, betweenPosition and rightPosition properties.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private Vector3				m_LeftPosition			= Vector3.zero;
	[HideInInspector]
	[SerializeField]
	private Vector3				m_BetweenPosition		= Vector3.zero;
	[HideInInspector]
	[SerializeField]
	private Vector3				m_RightPosition			= Vector3.zero;
	/// <summary>
	/// Duration of each of the two slides. It stays NaN until assigned through inOutWaitFor or
	/// serialized data.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private float				m_fInOutWaitFor			= float.NaN;
	/// <summary>
	/// Delay before the second slide starts, which is how long the background holds at the between
	/// point.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private float				m_fBetweenWaitFor		= float.NaN;
	
	[HideInInspector]
	private UITweener 			m_CurreenTweener		= null;
	/// <summary>
	/// Becomes true only when the second slide ends, and animaStart resets it; finishCall does
	/// nothing while it is false.
	/// </summary>
	public bool					m_bTweenerFinish		= false;
	
	public ObleFen.GameManager.GLoader.voidListener 
								tweenfinishCall			= null;
	public ObleFen.GameManager.GLoader.voidListener 
								loadAtlasfinishCall		= null;
	
	public RowType rowType
	{
		get { return m_RowType;  }
		// Moves all three parts to the start positions of the new row, so mercDetails, mercFace
		// and m_UIbackground must already be assigned.
		set 
		{
			m_RowType = value;
			mercDetails.transform.localPosition = mercDetailsStartPos;
			mercFace.transform.localPosition 	= mercFaceStartPos;
			m_UIbackground.transform.localPosition = startPosition;
		}
	}
	
	public MercenaryUnit assaultMercUnit
	{
		get { return m_AssaultMercUnit; }
		// Fills the labels and starts the atlas download. loadAtlasfinishCall is read when the
		// download callback runs, so it can still be assigned after this setter.
		set
		{
			m_AssaultMercUnit = value;
			milityCount.text 	= m_AssaultMercUnit.uMilitaryCount.ToString();
			mercAtk.text 		= m_AssaultMercUnit.uAttack.ToString();
			mercDef.text 		= m_AssaultMercUnit.uDefence.ToString ();
			LoadAtlas 			(m_AssaultMercUnit.mercenaryData);
		}
	}
	
	
	public EnemyMercenaryUnit enemyMercUnit
	{
		get { return m_EnemyMercUnit; }
		// Same as assaultMercUnit, but it reads the enemy unit's count and target attack and
		// defence values.
		set 
		{
			m_EnemyMercUnit = value;
			milityCount.text 	= m_EnemyMercUnit.UnitCount.ToString();
			mercAtk.text 		= m_EnemyMercUnit.uTargetAtk.ToString();
			mercDef.text 		= m_EnemyMercUnit.uTargetDef.ToString();
			LoadAtlas 			(m_EnemyMercUnit.Enemy);
		}
	}
	
	public BattleType battletype
	{
		get { return m_Battletype; }
		// Sprite names come from the enum name. For example, BattleType.Assault gives
		// "Assault_Background" and "Assault_Status". The background is always scaled to 960 by
		// 345.
		set 
		{
			m_Battletype 			= value;
			background.spriteName 	= m_Battletype.ToString() + "_Background";
			background.transform.localScale	= new Vector3(960f, 345f, 1);
			mercDetails.backgroundSpriteName = m_Battletype.ToString() + "_Status";
		}
	}
	
	public Vector3 mercDetailsStartPos
	{
		get
		{
			if(m_RowType == RowType.Odd) return m_MercDetailsOddPos;
			else return m_MercDetailsEvenPos;
		}
	}
	
	public Vector3 mercFaceStartPos
	{
		get
		{
			if(m_RowType == RowType.Odd) return m_MercFaceOddPos;
			else return m_MercFaceEvenPos;
		}
	}
	
	public Vector3 startPosition
	{
		get
		{
			if(rowType == RowType.Odd) return m_LeftPosition;
			else return m_RightPosition;
		}
	}
	
	public Vector3 endPosition
	{
		// Even maps to the right point and Odd to the left, the same as startPosition, so the
		// second slide returns the background to where it began.
		get
		{
			if(rowType == RowType.Even) return m_RightPosition;
			else return m_LeftPosition;
		}
	}
	
	public Vector3 leftPosition { get { return m_LeftPosition;  } set { m_LeftPosition  = value; } }
	public Vector3 betweenPosition { get { return m_BetweenPosition;  } set { m_BetweenPosition  = value; } }
	public Vector3 rightPosition { get { return m_RightPosition;  } set { m_RightPosition  = value; } }
	public float inOutWaitFor { get { return m_fInOutWaitFor;  } set { m_fInOutWaitFor  = value; } }
	public float betweenWaitFor { get { return m_fBetweenWaitFor;  } set { m_fBetweenWaitFor  = value; } }
	
	/// <summary>
	/// Chains two position tweens. The first goes to the between point, and its onFinished starts
	/// the second, delayed by m_fBetweenWaitFor. The second sets the finish flag and reports
	/// through finishCall. Any running tweener is destroyed first so that a restart does not leave
	/// two tweens on the background.
	/// </summary>
	public void animaStart()
	{
		Unity3DTools.DestroyMonoBehaviour(m_CurreenTweener);
		m_bTweenerFinish			= false;
		m_CurreenTweener				= TweenPosition.Begin(m_UIbackground, m_fInOutWaitFor, m_BetweenPosition);
		m_CurreenTweener.onFinished 	= 
		delegate(UITweener theTWeen){
			m_CurreenTweener					= TweenPosition.Begin(m_UIbackground, m_fInOutWaitFor, endPosition);
			m_CurreenTweener.delay 				= m_fBetweenWaitFor;
			m_CurreenTweener.onFinished 		= 
			delegate(UITweener theTweener){
				m_bTweenerFinish 					= true;
				finishCall();
			};
		};
	}
	
	public void finishCall()
	{
		// Guarded so that an outside call before both slides end does not report completion early.
		if(!m_bTweenerFinish) return;
		if(tweenfinishCall != null) tweenfinishCall();
	}
	
	public void LoadAtlas(ObleFen.GameData.SQLMercenary._MERCENARYDATA_ mercDate)
	{
		// Downloads the unit's atlas from its image folder. When the atlas arrives, the face
		// sprite switches to it and is resized to the sprite's pixel size before the owner is
		// notified.
		DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.MercenaryAtlas,
								"Mercenaries", mercDate.MercenariesImageFloader, 
		                        "image", delegate(GameObject receivedAtlas) 
								{
			mercFace.atlas 		= receivedAtlas.GetComponent<UIAtlas>();
			mercFace.spriteName = "k";
			mercFace.MakePixelPerfect();
			if(loadAtlasfinishCall != null) loadAtlasfinishCall();
		});
	}
}
