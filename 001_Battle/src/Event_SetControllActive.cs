/*
 * Changes the main control frame's status for a scripted step, chosen by name from params1, and
 * remembers the status it replaced so a later FinalStatus package can restore it. The coroutine
 * waits for the frame's mainControll, sets the shared EventFinish flag, subscribes the frame's
 * onFinish to mainControll.SelfOnFinish, then applies the status. SetControllActive is finished
 * here only on the missing-frame or Null-event path, on Destroy, and on a FinalStatus with nothing
 * recorded.
 */
using UnityEngine;
using System;
using System.Collections;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData.SQLEvent;

[AddComponentMenu("ObleFen/Event/SetControllActive")]
public class Event_SetControllActive : MonoBehaviour 
{
	private enum Event_FrameControll
	{
		Default = 0,
		Disappear,
		Show,
		Hide,
		Destroy,
		FinalStatus
	}
	
	/// <summary>
	/// WAIT means this instance has recorded no status, so FinalStatus then only finishes the flow.
	/// </summary>
	private MainControll_Frame.STATUS m_RecordFinalStatus = MainControll_Frame.STATUS.WAIT;
	/// <summary>
	/// Static, so one flag is shared by every instance and readable from other classes.
	/// </summary>
	private static bool m_EventFinish = false;
	public static bool EventFinish 
	{
		get {return m_EventFinish;}
		set {m_EventFinish = value;}
	}
	
	public void calledForActive(EventActivePackage theActiveEventPackage)
	{
		if (theActiveEventPackage == null || EventManager.self == null)
			return;
		
		StopAllCoroutines();
		StartCoroutine(setControllActive(theActiveEventPackage));
	}
	
	private IEnumerator setControllActive(EventActivePackage theActiveEventPackage)
	{
		if (theActiveEventPackage == null || EventManager.self == null)
			yield break;
		
		MainControll_Frame currentMainControllFrame = MainControll_Frame.self;
		if (currentMainControllFrame == null || theActiveEventPackage.eventActive == EventsFlows.Null)
		{
			EventManager.self.FinishEventsFlows(EventsFlows.SetControllActive);
			yield break;
		}
		
		while (currentMainControllFrame.mainControll == null)
			yield return null;
		
		// Empty params1 means Disappear; otherwise Enum.Parse takes a member name or number, and
		// text matching neither throws.
		Event_FrameControll theTargetStatus = (Event_FrameControll)(string.IsNullOrEmpty(theActiveEventPackage.params1) ?
			(int)Event_FrameControll.Disappear : (int)System.Enum.Parse(typeof(Event_FrameControll), theActiveEventPackage.params1));
		Debug.Log("Event call controll Add");
		EventFinish = true;
		currentMainControllFrame.mainControll.SelfOnFinish += currentMainControllFrame.onFinish;
		switch (theTargetStatus)
		{
		case Event_FrameControll.Default:
		// Default, Disappear and Hide all record the current status and set DISAPPEAR; like Show,
		// they do not call FinishEventsFlows here.
		case Event_FrameControll.Disappear:
			m_RecordFinalStatus = currentMainControllFrame.mainStatus;
			currentMainControllFrame.mainStatus = MainControll_Frame.STATUS.DISAPPEAR;
			break;
		case Event_FrameControll.Show:
			m_RecordFinalStatus = currentMainControllFrame.mainStatus;
			currentMainControllFrame.mainStatus = MainControll_Frame.STATUS.SHOW;
			break;
		case Event_FrameControll.Hide:
			m_RecordFinalStatus = currentMainControllFrame.mainStatus;
			currentMainControllFrame.mainStatus = MainControll_Frame.STATUS.DISAPPEAR;
			break;
		case Event_FrameControll.Destroy:
			// Destroy clears the record, so a later FinalStatus finishes the flow without
			// restoring anything.
			m_RecordFinalStatus = MainControll_Frame.STATUS.WAIT;
			currentMainControllFrame.currentSelect = MainControll_Frame.MAINTYPE.None;
			EventManager.self.FinishEventsFlows(EventsFlows.SetControllActive);
			break;
		case Event_FrameControll.FinalStatus:
			if (m_RecordFinalStatus != MainControll_Frame.STATUS.WAIT)
				currentMainControllFrame.mainStatus = m_RecordFinalStatus;
			else
				EventManager.self.FinishEventsFlows(EventsFlows.SetControllActive);
			break;
		}
		yield break;
	}
}
