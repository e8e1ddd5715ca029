/*
 * Positions a mercenary's sprite animation inside its cell. The stored center is applied when the
 * animation is assigned and again whenever the center changes.
 */
using UnityEngine;

[AddComponentMenu("ObleFen/Battle/BattleMercenary")]
public class BattleMercenary : MonoBehaviour
{
	#region differ resource
	/// <summary>
	/// Each action flag occupies its own bit, so flags can be combined with bitwise OR and tested
	/// with AND.
	/// </summary>
	[System.Flags]
	public enum MercenaryActiveFlows
	{
		DONOTHING		= 0,
		MOVEACTIVE		= 1,
		ATTACKACTIVE	= 1 << 4,
		DEFINEACTIVE	= 1 << 8,
		FINISHACTIVE	= 1 << 28,
		STANDBY			= 0x11111111
	}
	#endregion

	#region Variable
	[SerializeField]
	[HideInInspector]
	UIControllSpriteAnimation m_ControllAnimation = null;
	public UIControllSpriteAnimation controllAnimation
	{
		get { return this.m_ControllAnimation; }
		set
		{
			m_ControllAnimation = value;
			if(m_ControllAnimation != null) 
				m_ControllAnimation.transform.localPosition = m_MercenaryCenter;
		}
	}
	
	[HideInInspector][SerializeField]
	Vector3 m_MercenaryCenter = Vector3.zero;
	public Vector3 mercenaryCenter
	{
		get
		{
			return m_MercenaryCenter;
		}
		set
		{
			m_MercenaryCenter = value;
			if(m_ControllAnimation != null) 
				m_ControllAnimation.transform.localPosition = m_MercenaryCenter;
		}
	}
	#endregion
}
