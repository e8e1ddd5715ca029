/*
 * Stores a page number and a click state; changing the click state animates the root's scale.
 */
using UnityEngine;

[AddComponentMenu(null)]
public class PageBtn : MonoBehaviour 
{
	private int m_nPage;
	public GameObject	m_TweenRoot;
	private bool m_IsClick;
	public int page
	{
		get
		{
			return m_nPage;
		}
		set
		{
			m_nPage = value;
		}
	}
	
	public bool isClick
	{
		get
		{
			return m_IsClick;
		}
		set
		{
			m_IsClick = value;
			// A clicked button scales to 0.8 and an unclicked one to 0.5, over half a second.
			TweenScale.Begin(m_TweenRoot, 0.5f, m_IsClick ? Vector3.one * 0.8f : Vector3.one * 0.5f);
		}
	}
}
