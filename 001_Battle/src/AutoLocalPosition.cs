/*
 * Each LateUpdate, sets this object's local position from GLoader using the follow target and
 * offset.
 */
using UnityEngine;
using ObleFen.GameManager;


public class AutoLocalPosition : MonoBehaviour 
{
	[HideInInspector]
	public GameObject m_FollowTarget;
	[HideInInspector]
	public Vector3 m_Offset = Vector3.zero;



	void LateUpdate()
	{
		transform.localPosition = GLoader.getGameObjectLocalPositionFromPanel(m_FollowTarget, m_Offset);
	}
}
