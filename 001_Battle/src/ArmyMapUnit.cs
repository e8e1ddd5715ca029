/*
 * Holds the icon sprite and progress mark of one map point.
 */
using UnityEngine;

public class ArmyMapUnit : MonoBehaviour 
{
	public GameObject m_Mark;
	public UISprite m_Icon;
}
