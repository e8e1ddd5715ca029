/*
 * Runs the reports window as a Unity component. Awake registers the single instance and makes sure
 * a Report_Frame sits on the same object. Start wires the tab and exit buttons and posts the fetch
 * request, and onReportsReceived stores both report lists and switches the frame to the
 * all-reports tab. The tab lists filter the stored battle reports by report type on every read.
 * Read and delete marks go to the server one report at a time through pushDeal.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ObleFen.Common.REPORT_DEFINE;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Report
{
	/// <summary>
	/// The reports window: fetches the player's battle and adventure reports, shows them by tab
	/// (all, world attacks, army battles, adventures) through its Report_Frame, and tells the
	/// server which reports were read or deleted.
	/// </summary>
	[AddComponentMenu("ObleFen/Report/ReportWND")]
	public class ReportWND : MonoBehaviour
	{
		public const string BATTLEREPORTS = "databattlereports";
		public const string ADVENTUREREPORTS = "dataadventurereports";

		public UIEventListener m_AllReportBtn;
		public UIEventListener m_AtkReportBtn;
		public UIEventListener m_ArmyReportBtn;
		public UIEventListener m_AdvReportBtn;
		public UIEventListener m_ExitBtn;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy only while it still points here, so destroying an
		/// older window does not unset a newer one.
		/// </summary>
		private static ReportWND g_Self = null;
		public static ReportWND self { get { return g_Self; } }

		private ArrayParams<BattleReportUnit> m_AllBattleReport = null;
		private ArrayParams<AdventureReportUnit> m_AllAdventureReport = null;

		/// <summary>
		/// Both lists stay null until the fetch reply arrives.
		/// </summary>
		public ArrayParams<BattleReportUnit> currentAllBattleReport { get { return m_AllBattleReport; } }
		public ArrayParams<AdventureReportUnit> currentAllAdventureReport { get { return m_AllAdventureReport; } }
		/// <summary>Reports of army (campaign) battles.</summary>
		public List<BattleReportUnit> currentArmyBattleReport { get { return battleReportsOf(REPORTTYPE.ArmyBattleReport, REPORTTYPE.ArmyBattleReport); } }
		/// <summary>Reports of world map attacks and occupations.</summary>
		public List<BattleReportUnit> currentAttackBattleReport { get { return battleReportsOf(REPORTTYPE.WorldATKReport, REPORTTYPE.WorldOccupiedReport); } }

		void Awake()
		{
			g_Self = this;
			// Added here so that the frame exists before the buttons or the reply switch its tab.
			if (GetComponent<Report_Frame>() == null) gameObject.AddComponent<Report_Frame>();
		}

		void OnDestroy()
		{
			if (g_Self == this) g_Self = null;
		}

		void Start()
		{
			setTab(m_AllReportBtn, Report_Frame.MAINTYPE.AllReport);
			setTab(m_AtkReportBtn, Report_Frame.MAINTYPE.AtkReport);
			setTab(m_ArmyReportBtn, Report_Frame.MAINTYPE.ArmyReport);
			setTab(m_AdvReportBtn, Report_Frame.MAINTYPE.AdvReport);
			if (m_ExitBtn != null) m_ExitBtn.onClick = onExitClick;
			// The reply arrives later through onReportsReceived, and the report lists stay null
			// until then.
			RequestFlowManager.postRequest(ReportPostDomain.REPORTALLGETSERVICE, ClientParams.pushSID(), onReportsReceived);
		}

		void setTab(UIEventListener button, Report_Frame.MAINTYPE page)
		{
			// Each delegate captures its own page, so a click sets the frame's tab to that
			// button's page.
			if (button != null) button.onClick = delegate(GameObject go) { Report_Frame.self.currentSelect = page; };
		}

		void onReportsReceived(BaseParams receivedParams)
		{
			JToken battles, adventures;
			// A missing key or a value that is not an array is passed on as null.
			m_AllBattleReport = new ArrayParams<BattleReportUnit>(receivedParams.tryGetValue(BATTLEREPORTS, out battles) ? battles as JArray : null);
			m_AllAdventureReport = new ArrayParams<AdventureReportUnit>(receivedParams.tryGetValue(ADVENTUREREPORTS, out adventures) ? adventures as JArray : null);
			// Switched only after both lists are stored, so the frame has data on the first
			// switch.
			Report_Frame.self.currentSelect = Report_Frame.MAINTYPE.AllReport;
		}

		List<BattleReportUnit> battleReportsOf(REPORTTYPE first, REPORTTYPE second)
		{
			// Returns null, not an empty list, before the reply, so callers must check.
			if (m_AllBattleReport == null) return null;
			return m_AllBattleReport.FindAll(each =>
			{
				JToken type = each.jsonObject[ReportPostKey.REPORTTYPE];
				// A report with no type field is read as 0.
				int value = type == null ? 0 : (int)type;
				// Army reports pass the same type twice, so only that one type matches.
				return value == (int)first || value == (int)second;
			});
		}

		public void pushBattleRead(uint uReportBattleId) { pushDeal(ReportPostKey.READBATTLEREPORT, uReportBattleId); }
		public void pushAdventureRead(uint uReportAdventureId) { pushDeal(ReportPostKey.READADVENTUREREPORT, uReportAdventureId); }
		public void pushBattleDelete(uint uReportBattleId) { pushDeal(ReportPostKey.DELBATTLEREPORT, uReportBattleId); }
		public void pushAdventureDelete(uint uReportAdventureId) { pushDeal(ReportPostKey.DELADVENTUREREPORT, uReportAdventureId); }

		void pushDeal(string key, uint id)
		{
			Dictionary<string, string> postData = ClientParams.pushSID();
			// Add is used rather than the indexer, so the key must not already be among the
			// session fields or it throws.
			postData.Add(key, id.ToString());
			// No callback is given, so nothing here reacts to the server's answer.
			RequestFlowManager.postRequest(ReportPostDomain.REPORTDEALSERVICE, postData);
		}

		void onExitClick(GameObject receivedActive)
		{
			// Cleared first so that a second click cannot start the closing coroutine again.
			m_ExitBtn.onClick = null;
			StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, BaseFlow.BackToLastScenes));
		}
	}
}
