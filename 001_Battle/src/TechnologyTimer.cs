/*
 * A MonoBehaviour follows a list of technology build units and targets the one whose EndTime comes
 * first. Each frame, once server UTC time passes that EndTime, it posts a single check request; on
 * success the unit levels up, leaves the list, the next earliest is targeted, and the component
 * destroys itself when none remain.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.TechnologyForBuild;
using UnityEngine;
using System;
using System.Collections.Generic;
using ObleFen.Utilities.Common;

public class TechnologyTimer : MonoBehaviour {
	
	private TechnologyForBuildUnit m_TechnologyForBuildUnit = null;
	
	private DateTime EndTime = DateTime.MinValue;
	
	private bool m_bStarted =false;
	
	public List<TechnologyForBuildUnit> technologyForBuildUnitList= new List<TechnologyForBuildUnit>();
	
	/// <summary>
	/// Gates the check so only one request is outstanding; both the success and failure callbacks
	/// set it back.
	/// </summary>
	private bool bCHk = true;
	
	public TechnologyForBuildUnit technologyForBuildUnit {
		get {
			return m_TechnologyForBuildUnit;
		}
		set {
			m_TechnologyForBuildUnit = value;
			// Copies the unit's EndTime; Update stays idle until this setter first runs.
			EndTime = m_TechnologyForBuildUnit.EndTime;
			m_bStarted = true;
		}
	}
	
	public void UpdateList()
	{
		if(technologyForBuildUnitList.Count > 0)
		{
			technologyForBuildUnitList.Sort(new IcpTechnologyTimeList());
			technologyForBuildUnit = technologyForBuildUnitList[0];
		}
	}
	
	private void technologyChk()
	{
		Dictionary<string,string> tfbChkParams = new Dictionary<string, string>();
		tfbChkParams.Add("technologytype",((int)m_TechnologyForBuildUnit.technologytype).ToString());
		tfbChkParams.Add("type",m_TechnologyForBuildUnit.type.ToString());
		tfbChkParams.Add("unittype",((int)m_TechnologyForBuildUnit.unitType).ToString());
		
		RequestFlowManager.postRequest("technologyforbuildchk_.php", ClientParams.pushSID(tfbChkParams), 
		                               delegate(BaseParams receivedParams) {
			if(receivedParams.Result)
			{
				m_TechnologyForBuildUnit.EndTime = DateTime.MinValue;
				m_TechnologyForBuildUnit.uTechnologyLV++;
				
				// Removing first lets UpdateList pick the next earliest unit; with an empty list
				// the old target remains until destruction.
				technologyForBuildUnitList.Remove(technologyForBuildUnit);
				UpdateList();
				if(technologyForBuildUnitList.Count <= 0)
				{
					Unity3DTools.DestroyMonoBehaviour(this);
				}
				
				TechnologyAllUITools.UpdateAllCheck();
			}
			bCHk = true;
		}, delegate() { bCHk = true; });
	}
	
	void Start () {
		
	}
	
	void Update () {
		if( !m_bStarted ) return;
		if( ClientParams.NOWSERVERUTCTIME >= EndTime && bCHk )
		{
			technologyChk ();
			bCHk = false;
		}
	}
}

public class IcpTechnologyTimeList : IComparer<TechnologyForBuildUnit>
{
	public int Compare(TechnologyForBuildUnit x, TechnologyForBuildUnit y)
	{
		// Ascending order, so index 0 is the earliest finish.
		return x.EndTime.CompareTo(y.EndTime);  
	}
	
}
