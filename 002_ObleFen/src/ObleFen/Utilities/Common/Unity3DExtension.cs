using System;
using UnityEngine;

namespace ObleFen.Utilities.Common
{
	/// <summary>
	/// The Unity3DTools and Localize helpers as extension methods of the objects they act on.
	/// </summary>
	public static class Unity3DExtension
	{
		public static void SetGameObjectActive(this GameObject theGameObject, bool bActive = true)
		{
			Unity3DTools.SetGameObjectActive(theGameObject, bActive);
		}

		public static void SetGameObjectActive(this Component theComponent, bool bActive = true)
		{
			if (theComponent != null) Unity3DTools.SetGameObjectActive(theComponent.gameObject, bActive);
		}

		public static bool IsGameObjectActiveInHierarchy(this Component theComponent)
		{
			return theComponent != null && Unity3DTools.IsGameObjectActiveInHierarchy(theComponent.gameObject);
		}

		/// <summary>
		/// Toggles the component only; its GameObject keeps its own active state.
		/// </summary>
		public static void SetMonoBehaviourActive(this Behaviour theBehaviour, bool bActive)
		{
			if (theBehaviour != null) theBehaviour.enabled = bActive;
		}

		public static void SetMonoBehaviourActive(this Collider theCollider, bool bActive)
		{
			Unity3DTools.SetMonoBehaviourActive(theCollider, bActive);
		}

		public static void DestroyGameObject(this GameObject theGameObject)
		{
			Unity3DTools.DestroyGameObject(theGameObject);
		}

		public static void DestroyGameObject(this Component theComponent)
		{
			if (theComponent != null) Unity3DTools.DestroyGameObject(theComponent.gameObject);
		}

		/// <summary>
		/// Where the object sits on its layer's panel, plus offset (GLoader).
		/// </summary>
		public static Vector3 getGameObjectLocalPositionFromPanel(this GameObject checkTarget, Vector3 offset)
		{
			return ObleFen.GameManager.GLoader.getGameObjectLocalPositionFromPanel(checkTarget, offset);
		}

		public static DateTime ConvertToDateTime(this string timestamp)
		{
			return Localize.ConvertToDateTime(timestamp);
		}

		public static string GenerateTimeStamp(this DateTime selectDateTime)
		{
			return Localize.GenerateTimeStamp(selectDateTime);
		}
	}
}
