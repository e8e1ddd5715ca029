/*
 * Keeps a battle flow state as bit flags behind a read-only property.
 */
using UnityEngine;
using System;

public class BattleActiveManager : MonoBehaviour 
{
	[Flags]
	public enum BattleActiveFlowType
	{
		/// <summary>
		/// As zero, this is the field's default and the empty flag set.
		/// </summary>
		BattleFlowAwake      = 0,
		BattleFlowStart      = 1,
		BattleFlowResume     = 1<<1,
		BattleFlowCheck      = 1<<2,
		BattleFlowPause		 = 1<<3,
		BattleFlowEnd		 = 1<<4,
	};
	
	[HideInInspector]
	private BattleActiveFlowType    m_CurrentActiveFlow;
	
	public BattleActiveFlowType currentActiveFlow { get { return m_CurrentActiveFlow;} }
}
