using UnityEngine;
using ObleFen.Utilities.Common;
using static ObleFen.GameManager.GLoader;

/// <summary>
/// Holds the store page of the selected tab: setting storeSelect replaces the page with
/// Store/Store_&lt;type&gt; (DIA, the type remembered before any tab was chosen, opens the
/// Convenient page).
/// </summary>
[AddComponentMenu("ObleFen/Store/Store_Frame")]
public class Store_Frame : MonoBehaviour
{
	private const string STORETITLE = "Store_";

	/// <summary>Tabs 1 to 3 are the store window's first three tab buttons.</summary>
	public enum MAINTYPE : byte
	{
		None = 0,
		Convenient,
		Equip,
		VIP,
		RentMerc,
		WorldBattle,
		Gold,
		DIA
	}

	private static Store_Frame g_Self = null;
	/// <summary>
	/// The frame of the open store, made on first use.
	/// </summary>
	public static Store_Frame self
	{
		get
		{
			if (g_Self == null)
				new GameObject(typeof(Store_Frame).Name).AddComponent<Store_Frame>();
			return g_Self;
		}
	}

	private GameObject m_Store = null;
	private MAINTYPE m_StoreSelect = MAINTYPE.None;

	public MAINTYPE storeSelect
	{
		get { return m_StoreSelect; }
		set
		{
			if (value == MAINTYPE.None || (value == m_StoreSelect && m_Store != null)) return;
			m_StoreSelect = value;
			Unity3DTools.DestroyGameObject(m_Store);
			m_Store = null;
			MAINTYPE page = value == MAINTYPE.DIA ? MAINTYPE.Convenient : value;
			DownLoadManage.LoadUI(this, TargetLayer.UI, "Store", STORETITLE + page, delegate(GameObject received)
			{
				// A later tab may have been chosen while this page loaded.
				if (m_StoreSelect != value) { Unity3DTools.DestroyGameObject(received); return; }
				m_Store = received;
			}, null);
		}
	}

	void Awake()
	{
		g_Self = this;
	}

	void OnDestroy()
	{
		Unity3DTools.DestroyGameObject(m_Store);
		if (g_Self == this) g_Self = null;
	}
}
