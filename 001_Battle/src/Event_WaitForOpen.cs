/*
 * Waits, in a coroutine that polls every 0.05 seconds, for a condition chosen by an event package,
 * then reports back to EventManager. calledForActive cancels any wait already running on this
 * component and starts a new one. params1 picks what to wait for, and params2 names the scene or
 * object.
 */
using UnityEngine;
using System.Collections;

using ObleFen.GameData;
using ObleFen.GameData.SQLEvent;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/Event/WaitForOpen")]
public class Event_WaitForOpen : MonoBehaviour {

	#region - Enum -
	
	/// <summary>
	/// Numbered from 1, so params1 "1", "2" and "3" select these in order; any other number skips
	/// every wait loop and goes straight to the final report.
	/// </summary>
	private enum WaitType
	{
		theScense = 1,
		theGameObject,
		theInterLudeObjects,
	}
	
	#endregion - Enum - End
	
	#region - define -
	
	private const float fWaitForCheck = (0.05f);
	
	#endregion - define - End

	public Event_WaitForOpen() { }

	///---------------------------------------------------------------------------------------------------
	
	public void calledForActive(EventActivePackage theActiveEventPackage) 
	{
		if (theActiveEventPackage == null || EventManager.self == null) { return; }
		
		StopAllCoroutines();
		StartCoroutine(waitForOpenIEnumerator(theActiveEventPackage));
	}
	
	///---------------------------------------------------------------------------------------------------
	
	private IEnumerator waitForOpenIEnumerator(EventActivePackage theActiveEventPackage) {
		if (EventManager.self == null) {
			yield break;
		}

		// An empty params1 falls back to the scene wait, and a non-numeric one makes
		// Convert.ToInt32 throw. Example: params1 "2" with params2 "Boss" waits until a GameObject
		// named Boss exists.
		WaitType _Type = (WaitType)(string.IsNullOrEmpty(theActiveEventPackage.params1) ? (int)WaitType.theScense : System.Convert.ToInt32(theActiveEventPackage.params1));
		string _WaitName = theActiveEventPackage.params2;
		yield return new WaitForSeconds(fWaitForCheck);

		if (_Type == WaitType.theScense) {
			// An empty or undefined level name becomes -1, which ends the do-while after its first
			// pass instead of waiting for a scene.
			LevelFlows _ToCheckLevel = (string.IsNullOrEmpty(_WaitName) || (System.Enum.IsDefined(typeof(LevelFlows), _WaitName) == false) ? 
															(LevelFlows)(-1) : 
															(LevelFlows)System.Enum.Parse(typeof(LevelFlows), _WaitName));
		
			do
			{
				yield return new WaitForSeconds(fWaitForCheck);
			} while ((int)_ToCheckLevel != -1 && (GLoader.g_CurrentSceneLevel != _ToCheckLevel ||
											    BaseFlow.interLudeObject != null || BaseFlow.interSperateObject != null));
		} else if (_Type == WaitType.theGameObject) {
			do
			{
				yield return new WaitForSeconds(fWaitForCheck);
			} while (string.IsNullOrEmpty(_WaitName) == false && GameObject.Find(_WaitName) == null);
		} else if (_Type == WaitType.theInterLudeObjects) {
			do
			{
				yield return new WaitForSeconds(fWaitForCheck);
			} while (BaseFlow.interLudeObject != null || BaseFlow.interSperateObject != null);
		}
		
		// Called once whichever wait ran, and passes EventsFlows.ERROR to FinishEventsFlows.
		EventManager.self.FinishEventsFlows(EventsFlows.ERROR);
	}
	
	///---------------------------------------------------------------------------------------------------

}
