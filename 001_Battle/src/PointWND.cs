/*
 * Lets the player spend a mercenary's free points on attack and defence, with the changes held on
 * a copy until they are confirmed. Setting operateMercenary builds the copy, gives it to every
 * MercenaryAbility in the list, and refreshes the labels. The abilities edit the copy and call
 * back into updateLabels and UpdateBar. The Enter button sends the spent points to the server only
 * when the copy has fewer points left than the source. The window is destroyed on every outcome,
 * and OnDestroy then refreshes MercenaryDetails if it is open.
 */
using UnityEngine;
using System.Collections.Generic;

using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GLoader;

[AddComponentMenu("ObleFen/Mercenary/PointWND")]
public class PointWND : UIBase<PointWND>
{
	public UIEventListener EnterBtn;
	public UIEventListener EscBtn;
	public UILabel AllPointLabel;
	public List<MercenaryAbility> m_AllMercenaryAbilitys = new List<MercenaryAbility>();
	[HideInInspector]
	private MercenaryUnit m_OperateMercenary;
	/// <summary>
	/// A null value closes the window at once. Otherwise the copy is made by reloading the source's
	/// ToString text into a new unit, and startPointWnd wires the abilities to both units.
	/// </summary>
	public MercenaryUnit operateMercenary
	{
		get { return m_OperateMercenary; }
		set { 
			m_OperateMercenary = value;
			if (m_OperateMercenary == null)
			{
				Unity3DTools.DestroyGameObject(gameObject);
				return;
			}
			m_OperateCloneMercenary = new MercenaryUnit(); 
			string source = m_OperateMercenary.ToString();
			m_OperateCloneMercenary.JSONReload(source);//克隆一个 佣兵
			startPointWnd();
		}
	}

	[HideInInspector]
	private MercenaryUnit m_OperateCloneMercenary;

	/// <summary>
	/// Refreshes the details view, if one exists, so it shows the points after this window closes.
	/// </summary>
	void OnDestroy () 
	{
		MercenaryDetails mercDeail = MercenaryDetails.self;
		if(mercDeail != null)
		{
			mercDeail.mercUpDate();
		}
	}

	/// <summary>
	/// Stops every ability's coroutines before redrawing the labels from the copy.
	/// </summary>
	public void onActiveFirst()
	{
		foreach(MercenaryAbility ability in m_AllMercenaryAbilitys)
		{
			ability.StopAllCoroutines();
		}
		updateLabels();
	}
	
	//每次关闭窗口重置这些按钮
	void ResetAllBtn()
	{
		EnterBtn.onClick = null;
		EscBtn.onClick = null;
	}

	/// <summary>
	/// Must run after the copy exists, because each ability is handed both the source and the copy.
	/// </summary>
	private void setListener()
	{
		foreach(MercenaryAbility ability in m_AllMercenaryAbilitys)
		{
			ability.currentPointWnd = this;
			ability.sourceMercenary = m_OperateMercenary;
			ability.cloneMercenary = m_OperateCloneMercenary;
			ability.setListener();
		}

		if(EnterBtn != null)
		{
			EnterBtn.onClick = delegate(GameObject enter)
			{   
				
				// Both handlers are cleared first so a second click does nothing while the window
				// closes or the request is pending.
				ResetAllBtn();
				// Fewer points left on the copy means points were spent. For example, source 5 and
				// copy 2 means 3 points are sent; if they are equal, the window just closes.
				if(m_OperateMercenary.uLeftPoints>m_OperateCloneMercenary.uLeftPoints)
				{
					Dictionary<string, string> addpoint = m_OperateMercenary.getAddPoints(m_OperateCloneMercenary);
					RequestFlowManager.postRequest("mercpointadd_.php", ClientParams.pushSID(addpoint), 
					                               (BaseParams receivedParams) => 
					{
						// Only attack and defence points are copied back on success, and a failed
						// request also closes the window.
						m_OperateMercenary.uAttackPoints = m_OperateCloneMercenary.uAttackPoints;
						m_OperateMercenary.uDefencePoints = m_OperateCloneMercenary.uDefencePoints;
						Unity3DTools.DestroyGameObject(gameObject);
					}, 
					                                     () => 
					{
						Unity3DTools.DestroyGameObject(gameObject);
					});
				}
				else 
				{
					Unity3DTools.DestroyGameObject(gameObject);
				}
				
			}; 
		}

		if(EscBtn != null)
		{
			EscBtn.onClick = delegate(GameObject Esc)
			{   
				ResetAllBtn();
				Unity3DTools.DestroyGameObject(gameObject);
			}; 
		}
	}

	private void startPointWnd() 
	{
		setListener();

        updateLabels();
	}
        
	public void updateLabels()
	{
		uint leftpoint = m_OperateCloneMercenary.uLeftPoints;
		AllPointLabel.text = leftpoint.ToString();//属性点

		foreach(MercenaryAbility ability in m_AllMercenaryAbilitys)
		{
			ability.checkSelf();
		}

		// Enter is shown only while at least one point has been spent on the copy.
		Unity3DTools.SetGameObjectActive (EnterBtn, (m_OperateMercenary.uLeftPoints>m_OperateCloneMercenary.uLeftPoints));
	}

	/// <summary>
	/// Redraws the bar of the opposite ability: attack refreshes defense, and any other type
	/// refreshes attack.
	/// </summary>
	public void UpdateBar(MercenaryAbility.AbilityType type)
	{
		MercenaryAbility otherAbility = null;
		if(type == MercenaryAbility.AbilityType.attack)
		{
			otherAbility = m_AllMercenaryAbilitys.Find((MercenaryAbility x) => x.m_AbilityType == MercenaryAbility.AbilityType.defense);
	
		}else
			otherAbility = m_AllMercenaryAbilitys.Find((MercenaryAbility x) => x.m_AbilityType == MercenaryAbility.AbilityType.attack);

		if(otherAbility != null)
		{
			otherAbility.UpdatePointBar();
		}
	}

	public static void Create(MonoBehaviour mono, bool bStopAll, System.Action funcAfterLoadFinish)
	{
		CreateRootUI(mono, bStopAll, TargetLayer.UI, "MercenaryPrefab", typeof(PointWND).Name, null, funcAfterLoadFinish);
	}

	private static PointWND OnLoadSelfFinish(GameObject receivedActive)
	{
		PointWND pointWnd = receivedActive.GetComponent<PointWND>();
		Unity3DTools.SetGameObjectActive(receivedActive, true);
		return pointWnd;
	}
}
