using UnityEngine;
using ObleFen.GameManager;

/// <summary>
/// Base of the windows that exist once at a time: Self is the open window of type T (null when
/// none is open), CreateRootUI loads it from its prefab unless it is already open.
/// </summary>
public class UIBase<T> : MonoBehaviour where T : UIBase<T>
{
	private static T m_Self = null;
	public static T Self { get { return m_Self; } }

	void Awake()
	{
		m_Self = this as T;
	}

	void OnDestroy()
	{
		DestroyFunction();
	}

	/// <summary>
	/// Runs when the window is destroyed; derived windows clear their own statics here too.
	/// </summary>
	protected virtual void DestroyFunction()
	{
		if (m_Self == this)
			m_Self = null;
	}

	/// <summary>
	/// Calls alreadyExist when the window is open, otherwise loads folder/name on the layer and
	/// calls loadFinish once Self points at the new window.
	/// </summary>
	public static void CreateRootUI(MonoBehaviour mono, bool bStopAll, GLoader.TargetLayer layer, string folder, string name,
	                                System.Action alreadyExist = null, System.Action loadFinish = null)
	{
		if (m_Self != null)
		{
			if (alreadyExist != null)
				alreadyExist();
			return;
		}
		DownLoadManage.LoadUI(mono, bStopAll, layer, folder, name, delegate(GameObject received)
		{
			m_Self = received.GetComponent<T>();
			if (loadFinish != null)
				loadFinish();
		}, null);
	}
}
