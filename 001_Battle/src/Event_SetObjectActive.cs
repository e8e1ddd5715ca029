/*
 * Shows or hides a scene object named in params1 for a scripted step, optionally sending a message
 * to it or to one named descendant, then finishes the SetObjectActive flow. Objects this component
 * hides are kept in a list because a name lookup in the scene does not find inactive objects. The
 * list lets a later package find and show them again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData.SQLEvent;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/Event/SetObjectActive")]
public class Event_SetObjectActive : MonoBehaviour 
{
	/// <summary>
	/// Objects this instance has deactivated; an entry is removed when that object is shown again.
	/// </summary>
	private List<GameObject> m_DisableLists = new List<GameObject>();
	public void calledForActive(EventActivePackage theActiveEventPackage)
	{
		if (theActiveEventPackage == null || EventManager.self == null)
			return;
		
		StopAllCoroutines();
		StartCoroutine(setObjectActiveIEnumerator(theActiveEventPackage));
	}
	
	private IEnumerator setObjectActiveIEnumerator(EventActivePackage theActiveEventPackage)
	{
		// params1 names the object, params2 "1" shows it, params3 is an optional descendant name
		// and params4 the message to send.
		string targetName = theActiveEventPackage.params1;
		string findObjectName = theActiveEventPackage.params3;
		string findObjectMethod = theActiveEventPackage.params4;
		GameObject findTarget = null;
		findTarget = GameObject.Find(targetName);
		yield return findTarget;
		
		if (findTarget == null)
		{
			// Fallback for objects hidden earlier by this component; the first entry with a
			// matching name wins.
			foreach (var eachObject in m_DisableLists)
				if (eachObject != null && eachObject.name.Equals(targetName))
				{
					findTarget = eachObject;
					break;
				}
		}
		
		if (findTarget != null)
		{
			// Only the exact text "1" shows the object; empty or any other value hides it.
			bool bSetActive = string.IsNullOrEmpty(theActiveEventPackage.params2) ? false : theActiveEventPackage.params2 == "1";
			if (bSetActive)
			{
				m_DisableLists.Remove(findTarget);
				Unity3DTools.SetGameObjectActive(findTarget, bSetActive);
				
				// The object is shown before the message goes out; with no params4, nothing is
				// sent.
				if (!string.IsNullOrEmpty(findObjectMethod) && string.IsNullOrEmpty(findObjectName))
					findTarget.SendMessage(findObjectMethod, SendMessageOptions.DontRequireReceiver);
				else if (!string.IsNullOrEmpty(findObjectMethod) && !string.IsNullOrEmpty(findObjectName))
				{
					// The search includes inactive children and the target itself, and stops at
					// the first name match.
					foreach (Transform eachTransform in findTarget.GetComponentsInChildren<Transform>(true))
					{
						if (eachTransform.name.Equals(findObjectName))
						{
							eachTransform.SendMessage(findObjectMethod, SendMessageOptions.DontRequireReceiver);
							break;
						}
					}
				}
			}
			else
			{
				// When hiding, the message is sent while the object is still active, and only then
				// is it recorded and hidden.
				if (!string.IsNullOrEmpty(findObjectMethod) && string.IsNullOrEmpty(findObjectName))
					findTarget.SendMessage(findObjectMethod, SendMessageOptions.DontRequireReceiver);
				else if (!string.IsNullOrEmpty(findObjectMethod) && !string.IsNullOrEmpty(findObjectName))
				{
					foreach (Transform eachTransform in findTarget.GetComponentsInChildren<Transform>(true))
					{
						if (eachTransform.name.Equals(findObjectName))
						{
							eachTransform.SendMessage(findObjectMethod, SendMessageOptions.DontRequireReceiver);
							break;
						}
					}
				}
				m_DisableLists.Add(findTarget);
				Unity3DTools.SetGameObjectActive(findTarget, bSetActive);
			}
		}
		
		// Runs whether or not an object was found, so the flow does not stay open here.
		if (EventManager.self != null)
			EventManager.self.FinishEventsFlows(EventsFlows.SetObjectActive);
		
		yield break;
	}
}
