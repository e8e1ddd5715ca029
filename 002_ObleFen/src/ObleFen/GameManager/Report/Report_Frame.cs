using UnityEngine;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Report
{
	/// <summary>
	/// Holds the report page of the selected tab (Report/Report_&lt;type&gt;); mainControll is that
	/// page, hidden while a single report is read.
	/// </summary>
	[AddComponentMenu("ObleFen/Report/Report_Frame")]
	public class Report_Frame : MonoBehaviour
	{
		private const string REPORTTITLE = "Report_";

		public enum MAINTYPE : byte { None = 0, AllReport, AtkReport, ArmyReport, AdvReport }

		private static Report_Frame g_Self = null;
		public static Report_Frame self { get { return g_Self; } }

		private GameObject m_Report = null;
		private MAINTYPE m_CurrentSelect = MAINTYPE.None;

		public GameObject mainControll { get { return m_Report; } }

		public MAINTYPE currentSelect
		{
			get { return m_CurrentSelect; }
			set
			{
				if (value == m_CurrentSelect || value == MAINTYPE.None) return;
				m_CurrentSelect = value;
				Unity3DTools.DestroyGameObject(m_Report);
				m_Report = null;
				DownLoadManage.LoadUI(this, GLoader.TargetLayer.UI, "Report", REPORTTITLE + value, delegate(GameObject received)
				{
					// Another tab may have been chosen while this page loaded.
					if (m_CurrentSelect != value) { Unity3DTools.DestroyGameObject(received); return; }
					m_Report = received;
					received.SendMessage("setListener", SendMessageOptions.DontRequireReceiver);
				}, null);
			}
		}

		void Awake()
		{
			Unity3DTools.DestroyGameObject(g_Self);
			g_Self = this;
		}

		void OnDestroy()
		{
			Unity3DTools.DestroyGameObject(m_Report);
			if (g_Self == this) g_Self = null;
		}
	}
}
