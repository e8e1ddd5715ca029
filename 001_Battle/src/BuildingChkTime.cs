/*
 * Watches the building queue and asks the server to confirm each building once its end time has
 * passed. UpdateList sorts buildDataList by end time and makes the earliest entry the watched one.
 * Update polls that entry every frame, and TimeEnd posts the check. The response handler refreshes
 * user, town, building and record data, then buildingDone moves on to the next entry. A single
 * instance is held in a static reference, and bCHk blocks repeat requests while one is in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.TechnologyForBuild;
using System;
[AddComponentMenu("ObleFen/Time/BuildingChkTime")]
public class BuildingChkTime : MonoBehaviour
{
	[HideInInspector]
	BuildUnit m_BuildData = null;
	bool m_bStarted =false;
	[HideInInspector]
	static BuildingChkTime g_Self = null;
	public static BuildingChkTime self {
		get {
			return g_Self;
		}
	}
	void Awake()
	{
		// Any earlier instance is handed to DestroyMonoBehaviour before this one takes over the
		// static reference.
		Unity3DTools.DestroyMonoBehaviour (g_Self);
		g_Self = this;
	}
	public List<BuildUnit> buildDataList= new List<BuildUnit>();
	bool bCHk = true;
	public BuildUnit buildData {
		get {
			return m_BuildData;
		}
		set {
			m_BuildData = value;
			// Assigning null leaves m_bStarted unchanged, and the null check in Update then stops
			// polling.
			if(m_BuildData != null)
			{
				m_bStarted = true;
			}
		}
	}
	public void UpdateList()
	{
		if(buildDataList.Count > 0)
		{
			// Sorts ascending by EndTime: entries ending at 10:05 and 10:02 put the 10:02 one
			// first.
			buildDataList.Sort(new IcpBuildDataTimeList());
			buildData = buildDataList[0];
			FrameTown ft = FrameTown.self;
			if(ft != null)
			{
				Unity3DTools.SetGameObjectActive(ft.m_QueOpenBtn,true);
			}
		}
	}
	void Update()
	{
		if( !m_bStarted || m_BuildData == null ) return;
		if(m_BuildData.EndTime <= ClientParams.NOWSERVERUTCTIME && bCHk)
		{
			TimeEnd();
			// Stays cleared until the server answers, so the frames between request and response
			// send no duplicate requests.
			bCHk = false;
		}
	}
	public void TimeEnd()
	{	
		TownParams getTownParams = GData.Instance.GetParam<TownParams>();
		TownUnit baseBuidlingTown = getTownParams.GetDefaultTown();
		
		var postdata = m_BuildData.createParams(baseBuidlingTown);
		RequestFlowManager.postRequest("buildingqchk_.php", ClientParams.pushSID(postdata), onConnectServerFinish);
		
	}
	void onConnectServerFinish(BaseParams receivedParams)
	{
		var result = new BuildServiceResponse(receivedParams.jsonObject);
		UserParams initUserParams = GData.Instance.GetParam<UserParams>();
		result.updateAboutUserParams(initUserParams);
		
		TownParams getTownParams = GData.Instance.GetParam<TownParams>();
		TownUnit baseBuidlingTown = getTownParams.GetDefaultTown();
		result.updateAboutTownParams(baseBuidlingTown);
		
		BuildParams initBuildinsParams = GData.Instance.GetParam<BuildParams>();
		BuildParams serverBuildinsParams = result.effectbuildings;
		initBuildinsParams.replace(serverBuildinsParams);
		
		GameRecordsParams initGameRecordsParams = GData.Instance.GetParam<GameRecordsParams>();
		{
			initGameRecordsParams.replace(result.effectGameRecords);
		}
		FrameTown ft = FrameTown.self;
		if(ft != null)
		{
			var buildingUnit = ft.findBuildingUnit(m_BuildData);
			if(buildingUnit != null)
			{
				buildingUnit.SelfUpdates();
			}
		}

		buildingDone( m_BuildData );
		// Re-armed after buildingDone has picked the next entry, so a next entry that has already
		// expired is checked on the following frame.
		bCHk = true;
		
	}
	
	
	public void buildingDone( BuildUnit targetData )
	{
		buildDataList.Remove(targetData);
		UpdateList();
		if(buildDataList.Count <= 0)
		{
			Unity3DTools.DestroyMonoBehaviour(this);
			
			FrameTown ft = FrameTown.self;
			if(ft != null)
			{
				Unity3DTools.DestroyGameObject(ft.m_QueWnd);
				Unity3DTools.SetGameObjectActive(ft.m_QueOpenBtn,false);
			}
		}
		
	}
	
	
	
}

public class IcpBuildDataTimeList : IComparer<BuildUnit>
{
	public int Compare(BuildUnit x, BuildUnit y)
	{
		return x.EndTime.CompareTo(y.EndTime);  
	}
	
}
