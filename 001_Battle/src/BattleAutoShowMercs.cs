/*
 * Builds and plays the stack of mercenary rows shown before an automatic battle. Setting
 * battleType to Assault or Enemy downloads the BattleAutoShowMercInfo prefab and clones it once
 * per unit in the matching list, placing each clone on a fixed vertical slot. Each clone
 * increments shared counters when its atlas loads and when its tween ends. Update polls those
 * counters and starts every row's animation together once all atlases are in. It then calls
 * finishCall and destroys this object when all rows have finished.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager.Mercenary;
using ObleFen.Common.BATTLE_DEFINE;
using ObleFen.Utilities.Common;

public class BattleAutoShowMercs : MonoBehaviour 
{
	/// <summary>
	/// Fill the list that matches the battle type before setting battleType, because the load
	/// callback iterates that list.
	/// </summary>
	public List<MercenaryUnit> 			assaultMercUnit 		= new List<MercenaryUnit>();
	public List<EnemyMercenaryUnit>		enemyMercUnit 			= new List<EnemyMercenaryUnit>();

	public List<BattleAutoShowMercInfo> battleAutoShowMercInfoList 		= new List<BattleAutoShowMercInfo>();
	
	/// <summary>
	/// Vertical slots indexed by unit order: centre, then 130 above, 130 below, 260 above and 260
	/// below.
	/// </summary>
	private Vector3[] 					mercInfoPos 			=  new Vector3[] 
																		{ new Vector3(0, 0, 0),
																		  new Vector3(0, 130f, 0), 
																		  new Vector3(0, -130f, 0),
																		  new Vector3(0, 260f, 0),
																		  new Vector3(0, -260f, 0) };
	
	private BattleType 					m_BattleType;
	
	public ObleFen.GameManager.GLoader.voidListener finishCall;
	
	/// <summary>
	/// Stays false until the rows exist, so Update does not compare the counters against an empty
	/// list too early.
	/// </summary>
	private bool						m_bSetNeedUpdate		= false;
	
	/// <summary>
	/// Incremented by each row's callbacks; Update compares both counters to the row count.
	/// </summary>
	private int 						atlasLoadFinish			= 0;
	private int							tweenFinish				= 0;
	
	private bool 						bStartTween				= false;
	
	public BattleType battleType
	{
		get { return m_BattleType; }
		set 
		{
			// Only Assault and Enemy trigger a load. Any other value just stores the type.
			m_BattleType = value;
			if(value == BattleType.Assault)
			 loadAssaultAutoShowMercInfo();
			else if(value == BattleType.Enemy)
			 loadEnemyAutoShowMercInfo();
		}
	}
	
	public void loadAssaultAutoShowMercInfo()
	{
		DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.BattleLayer, 
		                      "BattleMain", 
		                      typeof(BattleAutoShowMercInfo).Name, 
		                      delegate(GameObject info)
		{
			int count = 0;
			foreach(MercenaryUnit mercUnit in assaultMercUnit)
			{
				GameObject child 								= Instantiate(info) as GameObject;
				BattleAutoShowMercInfo 	
					mercInfoItemUI								= child.GetComponent<BattleAutoShowMercInfo>();
				mercInfoItemUI			.transform				.parent = this.transform;
				mercInfoItemUI			.assaultMercUnit		= mercUnit;
				// Units 1 and 2 sit just above and below the centre and use Even rows, which slide
				// from the right. Units 0, 3 and 4 use Odd rows, which slide from the left.
				if(count == 1 || count == 2) 
					mercInfoItemUI		.rowType 				= BattleAutoShowMercInfo.RowType.Even;
				else 				
					mercInfoItemUI		.rowType 				= BattleAutoShowMercInfo.RowType.Odd;
				mercInfoItemUI			.transform				.localPosition = mercInfoPos[count];
				mercInfoItemUI			.battletype 			= m_BattleType;
				mercInfoItemUI			.loadAtlasfinishCall 	= delegate {atlasLoadFinish++;};
				mercInfoItemUI			.tweenfinishCall	 	= delegate {tweenFinish++;};
				
				battleAutoShowMercInfoList
										.Add(mercInfoItemUI);
				count++;
			}
			// The downloaded template is only a source for clones and is destroyed once every row
			// is built.
			Unity3DTools.DestroyGameObject(info);
			m_bSetNeedUpdate = true;
		},null);
	}
	
	public void loadEnemyAutoShowMercInfo()
	{
		DownLoadManage.LoadUI(this, ObleFen.GameManager.GLoader.TargetLayer.BattleLayer, 
		                      "BattleMain", 
		                      typeof(BattleAutoShowMercInfo).Name, 
		                      delegate(GameObject info)
		{
			int count = 0;
			foreach(EnemyMercenaryUnit enemyUnit in enemyMercUnit)
			{
				GameObject child 								= Instantiate(info) as GameObject;
				BattleAutoShowMercInfo mercInfoItemUI			= child.GetComponent<BattleAutoShowMercInfo>();
				mercInfoItemUI			.transform				.parent = this.transform;
				mercInfoItemUI			.enemyMercUnit			= enemyUnit;
				if(count == 1 || count == 2) 
					mercInfoItemUI		.rowType 				= BattleAutoShowMercInfo.RowType.Even;
				else 				
					mercInfoItemUI		.rowType 				= BattleAutoShowMercInfo.RowType.Odd;
				mercInfoItemUI			.transform				.localPosition = mercInfoPos[count];
				mercInfoItemUI			.battletype 			= m_BattleType;
				mercInfoItemUI			.loadAtlasfinishCall 	= delegate {atlasLoadFinish++;};
				mercInfoItemUI			.tweenfinishCall	 	= delegate {tweenFinish++;};
				
				battleAutoShowMercInfoList
										.Add(mercInfoItemUI);
				count++;
			}
			Unity3DTools.DestroyGameObject(info);
			m_bSetNeedUpdate = true;
		},null);
	}
	
	private void Update()
	{
		// For an empty unit list, both counters equal the count of 0 on the first polled frame, so
		// the rows start and finishCall fires in that same frame.
		if(!m_bSetNeedUpdate) return;
		
		// bStartTween makes sure the animations start only once, even though this check runs every
		// frame.
		if(atlasLoadFinish == battleAutoShowMercInfoList.Count && !bStartTween)
		{
			bStartTween = true;
			animaStart();
		}
		
		if(tweenFinish == battleAutoShowMercInfoList.Count)
		{
			if(finishCall != null) finishCall();
			Unity3DTools.DestroyGameObject(this.gameObject);
		}
	}
	
	private void animaStart()
	{
		foreach(BattleAutoShowMercInfo battleAutoShowMercInfo in battleAutoShowMercInfoList)
		{
			battleAutoShowMercInfo.animaStart();
		}
	}
}
