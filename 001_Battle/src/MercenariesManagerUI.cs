/*
 * Lays out the battle mercenary list as a UIGrid inside a clipped, draggable UIPanel, and mirrors
 * the list through a negative scale when Invert is set. It also keeps the RoundsManager positioned
 * beside the list. Nearly every setter calls invertReactive, which rebuilds the layout from
 * current state: scale sign, panel position, clip size, sliced background size, drag axis and the
 * rounds manager's position. Read-only properties collect the MercenaryUnitBox components under
 * the grid to build unit lists, battle-result POST parameters and a table that groups boxes by
 * asset load string. This component owns the rounds manager and destroys it on replacement or
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.Common;
using ObleFen.GameData;
using ObleFen.GameManager.Mercenary;

/// <summary>
/// 방향에 따라 맴버들의 입력.배치 방향 달라짐.
/// </summary>
[AddComponentMenu ("ObleFen/Battle/MercenariesManagerUI")]
public class MercenariesManagerUI : MonoBehaviour
{
	#region Macro
	/// <summary>
	/// Caps the slot count used for panel position, clip size and background size; a grid with more
	/// children is still laid out as five slots.
	/// </summary>
	public const int	MAXMERCENARIESLISTCOUNT = 5;
	#endregion

	#region Variables
	[SerializeField]
	[HideInInspector]
	private RoundsManager				m_RoundsManager;	// 라운드 매니져 
	
	/// <summary>
	/// Whether to flip the scroll view horizontally and vertically.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private bool						m_Invert = false;	// 인벌트가 붙었는가?
	/// <summary>
	/// Private and without SerializeField, so unlike the neighbouring fields it is not saved with
	/// the component.
	/// </summary>
	[HideInInspector]
	private ObleFen.Common.BATTLE_DEFINE.BattleType	m_MercenariesType;	// 배틀 타입
	[HideInInspector]
	[SerializeField]
    private GameObject					m_BattleMercenaryListObject;	// 배틀 용병 오브젝트 리스트.
	[SerializeField]
	[HideInInspector]
	private UIPanel						m_Panel;			// 용병 오브젝트의 판넬
	[HideInInspector]
	[SerializeField]
	private UIGrid.Arrangement 			m_Arrangement;		// 배치 어레이
	private static Predicate<MercenaryUnitBox>	mu;
	[SerializeField]
	[HideInInspector]
	private Vector3						m_RoundsManagerPosition = Vector3.zero;
	#endregion


	#region schemas
	/// <summary>
	/// The round manager.
	/// </summary>
	public RoundsManager roundsManager
	{
		get
		{
			return m_RoundsManager;
		}
		set
		{
			// The previous rounds manager is destroyed before it is replaced, so only one exists
			// per list.
			if (m_RoundsManager != null)
				Unity3DTools.DestroyGameObject(m_RoundsManager);
			m_RoundsManager = value;
			invertReactive();
		}
	}
	
	public Vector3 roundsManagerPosition
	{
		get
		{
			return m_RoundsManagerPosition;
		}
		set
		{
			m_RoundsManagerPosition = value;
			invertReactive();
		}
	}
	
	/// <summary>
	/// Whether to flip the scroll view horizontally and vertically.
	/// </summary>
	public bool Invert
	{
		get
		{	
			return m_Invert;
		}
		set
		{
			m_Invert = value;
			invertReactive();
		}
	}
	public ObleFen.Common.BATTLE_DEFINE.BattleType mercenariesType{
		get{ return m_MercenariesType; }
		set{ m_MercenariesType = value;}
	}
	// 그리드에서 가져온 모든 유닛 박스 리스트
	public List<MercenaryUnitBox> allMercenaryUnitBox
	{
		get
		{
			// A new list is built on each access; it is empty when there is no panel or grid, and
			// GetComponentsInChildren without arguments returns only active boxes.
			List<MercenaryUnitBox>	theList = new List<MercenaryUnitBox>();
			UIGrid	theGrid = dragPanelGrid;
			if (theGrid != null)
			{
				theList.Capacity = theGrid.transform.childCount;
				theList.AddRange(theGrid.transform.GetComponentsInChildren<MercenaryUnitBox>());
			}
			
			return theList;
		}
	}

	// 용병 유명 리스트
	public List<MercenaryUnit> mercenariesUnit{
		get{  
			List<MercenaryUnit> u = new List<MercenaryUnit>();
			foreach(MercenaryUnitBox m in allMercenaryUnitBox){
				u.Add(m.mercenaryUnit);
			}
			return u;
		}
	}
	// 적 유닛 리스트
	public List<EnemyMercenaryUnit> enemiesUnit{
		get{
			List<EnemyMercenaryUnit> e = new List<EnemyMercenaryUnit>();
			foreach(MercenaryUnitBox m in allMercenaryUnitBox){
				e.Add(m.enemyMercenaryData);
			}
			return e;
		}
	}
	// 배틀 결과 유닛을 파라매타에 넣어줌 
	public void mercenariesBattleResultParams(ref Dictionary<string, string> postParams){
		UIGrid	theGrid = dragPanelGrid;
		if (theGrid == null)
			return;
		
		// Keys are numbered from 1. For example, two boxes add mercid1, mercid1units, mercid2 and
		// mercid2units, plus merccount "2". Dictionary.Add throws on keys already present, so the
		// dictionary must not already hold these keys.
		int	listCount = 1;
		foreach(MercenaryUnitBox m in allMercenaryUnitBox){
			MercenaryUnit unit = m.mercenaryUnit;
			postParams.Add(string.Format ("mercid{0}", listCount), unit.uId.ToString());
			postParams.Add(string.Format ("mercid{0}units", listCount), m.leaderCount.ToString());
			listCount++;
		}
		postParams.Add("merccount", (listCount-1).ToString());
	}
	// 배틀 결과 적 유닛을 파라매타에 입력.
	public void enemiesBattleResultParams(ref Dictionary<string, string> postParams){
		UIGrid	theGrid = dragPanelGrid;
		if (theGrid == null)
			return; 
		
		// Uses the same numbering as the mercenary keys, with enemy{n}, enemy{n}units and
		// enemycount; an empty grid adds only enemycount "0".
		int	listCount = 1;
		foreach(MercenaryUnitBox m in allMercenaryUnitBox){
			EnemyMercenaryUnit enemy =  m.enemyMercenaryData;
			postParams.Add(string.Format ("enemy{0}", listCount), enemy.Enemy.uId.ToString());
			postParams.Add(string.Format ("enemy{0}units", listCount),  enemy.UnitCount.ToString());
			listCount++;
		}
		postParams.Add("enemycount", (listCount-1).ToString());
	}

	/// <summary>
	/// 그리드로 등록된 행동불능이 아닌 적군 만판 유닛 리스트
	/// </summary>
	public List<MercenaryUnitBox> allActivableMercenaryUnit{
		get{ 
			// A box counts as activable only when it has a battle object whose active flags do not
			// include the Stay bit.
			List<MercenaryUnitBox> a = allMercenaryUnitBox.FindAll( (theMercenaryUnitBox) => {
				MercenaryBattleObject activableMerc = theMercenaryUnitBox.mercenaryBattleObject;
				return activableMerc != null
				&& (activableMerc.currentMercenaryActiveFlows & RoundsManager.MercenaryActive.Stay) == 0;
			});
			return a;
		}
	}
	/// <summary>
	/// 용병 유닛 읽기 테이블
	/// </summary>
	public SortedDictionary<string, LinkedList<MercenaryUnitBox>> mercenaryUnitReadSets{
		get{
			// Boxes with no unit data or an empty load string are skipped. Boxes that share a load
			// string end up in one list, in grid order, and the keys come back sorted.
			SortedDictionary<string, LinkedList<MercenaryUnitBox>> readSet = new SortedDictionary<string, LinkedList<MercenaryUnitBox>>();
			foreach(MercenaryUnitBox e in allMercenaryUnitBox)
			{
				SQLUnit._UNITDATA_ unit = e.mercenaryForce;
				if(unit == null)
					continue;

				string uniqAssetName =  unit.combineLoadString;
				if(string.IsNullOrEmpty(uniqAssetName))
					continue;
				
				LinkedList<MercenaryUnitBox> readableUnitList = null;
				if(readSet.TryGetValue(uniqAssetName,out readableUnitList) == false)
				{
					readableUnitList = new LinkedList<MercenaryUnitBox>();
					readSet.Add(uniqAssetName, readableUnitList);
				}
				
				readableUnitList.AddLast(e);
			}
			return readSet;
		}
	}

	/// <summary>
	/// Reactives the invert state.
	/// </summary>
	public void invertReactive()
	{
		// The do/while(false) lets the missing-panel check break out of the panel work while still
		// reaching the rounds manager positioning below.
		do
		{
			{
				if (m_BattleMercenaryListObject != null)
				{
					Vector3 currentLocalScale = m_BattleMercenaryListObject.transform.localScale;
					// Flips only when the scale sign disagrees with Invert and forces the other
					// axis positive, so repeated calls leave it unchanged. For example, Horizontal
					// with Invert and scale (1,1,1) becomes (-1,1,1).
					if ((m_Arrangement == UIGrid.Arrangement.Horizontal && ((m_Invert && currentLocalScale.x > 0.0f) ||
					                                                        (!m_Invert && currentLocalScale.x < 0.0f)))
					    )
					{
						m_BattleMercenaryListObject.transform.localScale = new Vector3(currentLocalScale.x * -1.0f,
						                                                               Mathf.Abs(currentLocalScale.y),
						                                                               currentLocalScale.z);
					}
					else if (m_Arrangement == UIGrid.Arrangement.Vertical && ((m_Invert && currentLocalScale.y > 0.0f) ||
						                                                      (!m_Invert && currentLocalScale.y < 0.0f)))
					{
						m_BattleMercenaryListObject.transform.localScale = new Vector3(Mathf.Abs(currentLocalScale.x),
						                                                               currentLocalScale.y * -1.0f,
						                                                               currentLocalScale.z);
					}
				}
			}
			
			if (m_Panel == null)
				break;
			
			{
				UIGrid	theGrid = dragPanelGrid;
				if (theGrid != null)
				{
					theGrid.arrangement = m_Arrangement;
					// Slot count is min(childCount, 5).
					int		listBoxCount = theGrid.transform.childCount >= MAXMERCENARIESLISTCOUNT ? MAXMERCENARIESLISTCOUNT : theGrid.transform.childCount;
					Vector3	localPosition = m_Panel.transform.localPosition;
					Vector4	clipRange = m_Panel.clipRange;
					
					if (theGrid.arrangement == UIGrid.Arrangement.Horizontal)
					{
						// Example with cellWidth 100 and 3 boxes: inverted gives -50 + -200 =
						// -250, which shifts the panel so the mirrored cells land in view; not
						// inverted gives 50.
						float	localPositionX = (m_Invert ?
						                         theGrid.cellWidth * -1.0f / 2.0f : theGrid.cellWidth / 2.0f) +
							             (m_Invert && listBoxCount > 0 ? theGrid.cellWidth * (listBoxCount - 1) * -1.0f : 0.0f);
						float	localPositionY = theGrid.cellHeight * -1.0f / 2.0f;
						m_Panel.transform.localPosition = new Vector3(localPositionX,
						                                              localPositionY,
						                                              localPosition.z);
					}
					else if (theGrid.arrangement == UIGrid.Arrangement.Vertical)
					{
						float	localPositionX = theGrid.cellWidth / 2.0f;
						// Example with cellHeight 80 and 3 boxes: inverted gives 40 + 160 = 200;
						// not inverted gives -40.
						float	localPositionY = (m_Invert ?
						                          theGrid.cellHeight / 2.0f : theGrid.cellHeight * -1.0f / 2.0f) +
							              (m_Invert && listBoxCount > 0 ? theGrid.cellHeight * (listBoxCount - 1) * 1.0f : 0.0f);
						m_Panel.transform.localPosition = new Vector3(localPositionX,
						                                              localPositionY,
						                                              localPosition.z);
					}
					
					// The clip spans one cell per slot along the arrangement axis and one cell
					// across it, or on both axes when empty. For example, horizontal with width
					// 100 and 3 boxes gives z = 300.
					clipRange.z = theGrid.cellWidth * ((theGrid.arrangement == UIGrid.Arrangement.Horizontal && listBoxCount != 0) ? listBoxCount * 1.0f : 1.0f);
					clipRange.w = theGrid.cellHeight * ((theGrid.arrangement == UIGrid.Arrangement.Vertical && listBoxCount != 0) ? listBoxCount * 1.0f : 1.0f);

					// A null list is treated as empty. Only the first Sliced background is
					// resized, to its base size plus one unit per extra box; for example, base x
					// 120 with 3 boxes and unitWidth 100 gives 320.
					foreach(BattleMercenaryList e in battleMercenaryList ?? new BattleMercenaryList[0])
					{
						if (e.backgroundType == UISprite.Type.Sliced)
						{
							UISprite	backgroundSprite = e.background;
							Vector3	backgroundSpriteLocalScale = backgroundSprite.transform.localScale;
							Vector2	mercenaryListRectSize = e.baseRectSize;
							int	lastListCount = listBoxCount - 1;
							float	localScaleX = mercenaryListRectSize.x +
								((theGrid.arrangement == UIGrid.Arrangement.Horizontal && lastListCount > 0) ? lastListCount * unitWidth : 0.0f);
							float	localScaleY = mercenaryListRectSize.y +
								((theGrid.arrangement == UIGrid.Arrangement.Vertical && lastListCount > 0) ? lastListCount * unitHeight : 0.0f);
							backgroundSprite.transform.localScale = new Vector3(localScaleX, localScaleY, backgroundSpriteLocalScale.z);
							break;
						}
					}	

					m_Panel.clipRange = clipRange;
					// Asks the grid to lay out its children again with the new arrangement and
					// cell size.
					theGrid.repositionNow = true;
				}

				UIDraggablePanel	theDraggablePanel = dragPanel;
				if (theDraggablePanel != null)
				{
					// Dragging is limited to the arrangement axis through a 0/1 scale.
					float	scaleX = m_Arrangement == UIGrid.Arrangement.Horizontal ? 1.0f : 0.0f;
					float	scaleY = m_Arrangement == UIGrid.Arrangement.Vertical ? 1.0f : 0.0f;
					theDraggablePanel.scale = new Vector3(scaleX, scaleY, 0.0f);
					theDraggablePanel.repositionClipping = true;
				}
			}
		} while (false);
		
		if (m_RoundsManager != null)
		{
			// The offset is mirrored on the arrangement axis when inverted and added to this
			// component's own localPosition.
			float	localPositionX = m_RoundsManagerPosition.x * (m_Arrangement == UIGrid.Arrangement.Horizontal && m_Invert ? -1.0f : 1.0f);
			float	localPositionY = m_RoundsManagerPosition.y * (m_Arrangement == UIGrid.Arrangement.Vertical && m_Invert ? -1.0f : 1.0f);
			
			m_RoundsManager.transform.localPosition = transform.localPosition +
				new Vector3(localPositionX, localPositionY, m_RoundsManagerPosition.z);
		}
	}
	
	/// <summary>
	/// The battle mercenary list object.
	/// </summary>
	public GameObject battleMercenaryListObject
	{
		get
		{
			return m_BattleMercenaryListObject;
		}
		set
		{
			m_BattleMercenaryListObject = value;
			invertReactive();
		}
	}
	
	/// <summary>
	/// All battle mercenary list.
	/// </summary>
	public BattleMercenaryList[] battleMercenaryList
	{
		get
		{
			// Returns null without a list object; invertReactive substitutes an empty array.
			if (m_BattleMercenaryListObject == null)
				return null;
			
			return m_BattleMercenaryListObject.GetComponents<BattleMercenaryList>();
		}
	}
	
	/// <summary>
	/// The panel.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			return m_Panel;
		}
		set
		{
			m_Panel = value;
			invertReactive();
		}
	}
	
	/// <summary>
	/// The drag panel.
	/// </summary>
	public UIDraggablePanel dragPanel
	{
		get
		{
			if (m_Panel == null)
				return null;
	
			// Looked up from the panel on each access; null without a panel.
			return m_Panel.GetComponent<UIDraggablePanel>();
		}
	}
	
	/// <summary>
	/// The drag panel grid.
	/// </summary>
	public UIGrid dragPanelGrid
	{
		get
		{
			if (m_Panel == null)
				return null;
			
			// Looked up on each access; every grid-based property treats null here as "no grid".
			return m_Panel.GetComponentInChildren<UIGrid>();
		}
	}
	
	/// <summary>
	/// The width of the size.
	/// </summary>
	public float unitWidth
	{
		get
		{
			UIGrid	theGrid = dragPanelGrid;
			// Returns NaN when there is no grid; the setter then does nothing and skips the
			// relayout.
			if (theGrid == null)
				return float.NaN;
			
			return theGrid.cellWidth;
		}
		set
		{
			UIGrid	theGrid = dragPanelGrid;
			if (theGrid == null)
				return;
			
			theGrid.cellWidth = value;
			invertReactive();
		}
	}
	
	/// <summary>
	/// The height of the size.
	/// </summary>
	public float unitHeight
	{
		get
		{
			UIGrid	theGrid = dragPanelGrid;
			if (theGrid == null)
				return float.NaN;
			
			return theGrid.cellHeight;
		}
		set
		{
			UIGrid	theGrid = dragPanelGrid;
			if (theGrid == null)
				return;
			
			theGrid.cellHeight = value;
			invertReactive();
		}
	}
	
	/// <summary>
	/// 용병 리스트를 배치하는 방향.
	/// </summary>
	public UIGrid.Arrangement arrangement
	{
		get
		{
			return m_Arrangement;
		}
		set
		{
			m_Arrangement = value;
			invertReactive();
		}
	}
	#endregion
	#region functions

	void OnDestroy()
	{
		// Removes the owned rounds manager together with this component.
		Unity3DTools.DestroyGameObject(m_RoundsManager);
	}
	#endregion
}
