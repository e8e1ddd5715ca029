/*
 * Null-tolerant wrappers around Unity's enable, activate and destroy calls: on a null argument
 * each method returns false or does nothing. The MonoBehaviour overloads forward to the GameObject
 * overloads. Unity's overloaded == treats destroyed objects as null, so they take the same early
 * exit. The untimed destroys pick Destroy in play mode and DestroyImmediate in the editor, where
 * Destroy is not allowed.
 */
using System;
using UnityEngine;
using ObleFen.Utilities.Common;

namespace ObleFen.Utilities.Common
{
	public class Unity3DTools
	{
		// MonoBehaviour Active
		/////////////////////////////////////////////////////////////////////////////////////////////////////
		// *** SetActive ***
		public static void SetMonoBehaviourActive(MonoBehaviour theMonoBehaviour, bool bActive)
		{
			if (theMonoBehaviour == null) {
				return;
			}
			theMonoBehaviour.enabled = bActive;
		}
		/// <summary>
		/// Collider is not a MonoBehaviour but has its own enabled flag, hence a separate overload.
		/// </summary>
		public static void SetMonoBehaviourActive(Collider theMonoBehaviour, bool bActive)
		{
			if (theMonoBehaviour == null) {
				return;
			}
			theMonoBehaviour.enabled = bActive;
		}

		public static bool IsMonoBehaviourActive(MonoBehaviour theMonoBehaviour)
		{
			if (theMonoBehaviour == null) {
				return false;
			}
			return theMonoBehaviour.enabled;
		}

		public static bool IsGameObjectActive(MonoBehaviour theMonoBehaviour)
		{
			if (theMonoBehaviour == null) {
				return false;
			}
			return Unity3DTools.IsGameObjectActive(theMonoBehaviour.gameObject);
		}

		public static bool IsGameObjectActive(GameObject theGameObject)
		{
			if (theGameObject == null) {
				return false;
			}
			// Reports the object's own flag, which can be true while an inactive parent hides it.
			return theGameObject.activeSelf;
		}

		public static bool IsGameObjectActiveInHierarchy(MonoBehaviour theMonoBehaviour)
		{
			if (theMonoBehaviour == null) {
				return false;
			}
			return Unity3DTools.IsGameObjectActiveInHierarchy(theMonoBehaviour.gameObject);
		}

		public static bool IsGameObjectActiveInHierarchy(GameObject theGameObject)
		{
			if (theGameObject == null) {
				return false;
			}
			// Is false if this object or any ancestor is inactive.
			return theGameObject.activeInHierarchy;
		}

		public static void SetGameObjectActive(MonoBehaviour theMonoBehaviour, bool bActive)
		{
			if (theMonoBehaviour == null) {
				return;
			}
			Unity3DTools.SetGameObjectActive(theMonoBehaviour.gameObject, bActive);
		}

		// Without a state the object is shown (callers reactivate windows and new copies this way).
		public static void SetGameObjectActive(GameObject theGameObject) { SetGameObjectActive(theGameObject, true); }

		public static void SetGameObjectActive(GameObject theGameObject, bool bActive)
		{
			if (theGameObject == null) {
				return;
			}
			theGameObject.SetActive(bActive);
		}

		// Destroy
		/////////////////////////////////////////////////////////////////////////////////////////////////////		
		// *** Destroy ***
		public static void DestroyMonoBehaviour(Component theComponent)
		{
			if (theComponent == null) {
				return;
			}
			if (Application.isPlaying == true) {
				UnityEngine.Object.Destroy(theComponent);
			} else {
				UnityEngine.Object.DestroyImmediate(theComponent);
			}
		}
		public static void DestroyGameObject(MonoBehaviour theMonoBehaviour)
		{
			if (theMonoBehaviour == null) {
				return;
			}
			Unity3DTools.DestroyGameObject(theMonoBehaviour.gameObject);
		}

		public static void DestroyGameObject(GameObject theGameObject)
		{
			if (theGameObject == null) {
				return;
			}
			if (Application.isPlaying == true) {
				UnityEngine.Object.Destroy(theGameObject);
			} else {
				UnityEngine.Object.DestroyImmediate(theGameObject);
			}
		}

		public static void DestroyGameObject(MonoBehaviour mono, float time)
		{
			if (mono == null) {
				return;
			}
			Unity3DTools.DestroyGameObject(mono.gameObject, time);
		}

		/// <summary>
		/// Removal waits time seconds and always goes through Destroy, whatever the mode.
		/// </summary>
		public static void DestroyGameObject(GameObject receivedActive, float time)
		{
			if (receivedActive == null) {
				return;
			}
			UnityEngine.Object.Destroy(receivedActive, time);
		}

		public static void DestroyGameObjectImmediate(MonoBehaviour mono)
		{
			if (mono == null) {
				return;
			}
			Unity3DTools.DestroyGameObjectImmediate(mono.gameObject);
		}

		/// <summary>
		/// Destroys at once even in play mode, so references compare equal to null before the frame
		/// ends.
		/// </summary>
		public static void DestroyGameObjectImmediate(GameObject receivedActive)
		{
			if (receivedActive == null) {
				return;
			}
			UnityEngine.Object.DestroyImmediate(receivedActive);
		}
	}
}
