/*
 * Drives the info panel for the selected town building. While the main frame is showing the
 * BuildInfo tab, LateUpdate copies FrameTown's selected building into currentBuildingUnit, and its
 * setter rewires the buttons and fills the labels. The buttons open the upgrade window, a destroy
 * confirmation, the building's function window, or speed-up and cancel prompts for a queued
 * action. Speed-up, cancel and destroy post to server scripts; their success handlers write the
 * response into the shared GData params (user, default town, buildings, game records), refresh the
 * building object and adjust the BuildingChkTime queue. Dialogs hide the main frame, and their
 * exit paths set it back to SHOW.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.TechnologyForBuild;
using ObleFen.GameManager.Quest;
using ObleFen.GameData;

[AddComponentMenu("ObleFen/MainControll/BuildInfo"), RequireComponent(typeof(MainControll_Base))]
public class MainControll_BuildInfo : MonoBehaviour
{
	/// <summary>
	/// Selected building whose record drives the panel. It is assigned only through
	/// currentBuildingUnit, so the listeners and labels stay in step with it.
	/// </summary>
	[HideInInspector]
	private BuildingUnit m_BuildingUnit;

	/// <summary>
	/// Setting a unit rebuilds the buttons and then the labels. Setting null runs cancelListener,
	/// which clears the function handler and closes the active window.
	/// </summary>
	public BuildingUnit currentBuildingUnit
	{
		get { return m_BuildingUnit; }

		set
		{
			// The old unit is deselected only when a different unit replaces it. Reassigning the
			// same unit, as onConnectServerDoneFinish does, keeps it selected and only rebuilds
			// the buttons and labels.
			if ((m_BuildingUnit != value) && (m_BuildingUnit != null))
				m_BuildingUnit.setSelectStatus(false);

			m_BuildingUnit = value;
			if (m_BuildingUnit != null)
			{
				setListener();
				setInfo();
			}
			else
				cancelListener();
		}
	}

	/// <summary>
	/// Polls FrameTown's selection once per frame, and only while the main frame shows this tab.
	/// </summary>
	private void LateUpdate()
	{
		FrameTown frameTown = FrameTown.self;
		if (frameTown == null)
			return;

		// validate.
		if ((MainControll_Frame.self == null) ||
		(MainControll_Frame.self.mainStatus != MainControll_Frame.STATUS.SHOW) ||
		(MainControll_Frame.self.currentSelect != MainControll_Frame.MAINTYPE.BuildInfo))
			return;

		BuildingUnit selectedBuildingUnit = frameTown.selectedBuildingUnit;
		// Skips work while the same unit is still selected and still has a record, so the
		// listeners are not rebuilt every frame.
		if (((m_BuildingUnit != null) && (m_BuildingUnit == selectedBuildingUnit)) && (selectedBuildingUnit.recordBuildUnit != null))
			return;

		// If the selection is gone or has no record, the panel clears itself, clears FrameTown's
		// selection and closes the active window.
		if ((selectedBuildingUnit == null) || (selectedBuildingUnit.recordBuildUnit == null))
			selfCommandAndShowClear();
		else
			currentBuildingUnit = selectedBuildingUnit;
	}

	/// <summary>
	/// Adapter that matches the GameObject-taking onClick signature used by the esc button and the
	/// town background.
	/// </summary>
	private void selfCommandAndShowClearWithGameObject(GameObject	receivedGameObject)
	{
		selfCommandAndShowClear();
	}

	private void selfCommandAndShowClear()
	{
		currentBuildingUnit = null;
		FrameTown frameTown = FrameTown.self;
		if (frameTown != null)
			frameTown.selectedBuildingUnit = null;

		Unity3DTools.DestroyGameObject(BuildingActiveWND.self);
	}

	public void setListener()
	{
		if (funcButton == null)
			return;

		// The function handler is cleared first, so the button does nothing when there is no
		// record.
		funcButton.onClick = null;
		BuildUnit cBuildUnit = null;
		if ((m_BuildingUnit == null) || ((cBuildUnit = m_BuildingUnit.recordBuildUnit) == null))
			return;

		FrameTown frameTown = FrameTown.self;

		// Pressing esc or clicking the town background both clear the selection.
		escButton.onClick = selfCommandAndShowClearWithGameObject;
		frameTown.backgroundListener.onClick = selfCommandAndShowClearWithGameObject;

		// Visibility is settled in two passes. Interim builds hide the button, otherwise
		// isOpenFunction decides, and then it stays visible only for ESTABLISH. For example, an UP
		// action with isOpenFunction true is shown by the first pass and hidden by the second.
		if (cBuildUnit.QAction == ELOPATOWNGRIDACTIVE.BUILD_INTERIM)
			Unity3DTools.SetGameObjectActive(funcButton, false);
		else
			Unity3DTools.SetGameObjectActive(funcButton, (cBuildUnit.buildingData.isOpenFunction));
		if (funcButton.gameObject.activeSelf)
			Unity3DTools.SetGameObjectActive(funcButton, (cBuildUnit.QAction == ELOPATOWNGRIDACTIVE.ESTABLISH));
		funcButton.onClick = loadFuncWND;

		// A finished building uses the two action buttons as upgrade and destroy. Upgrade is shown
		// only if a next level exists, and destroy is hidden for the Castle. Each click first
		// passes isBuilding.
		if (cBuildUnit.QAction == ELOPATOWNGRIDACTIVE.ESTABLISH)
		{
			Unity3DTools.SetGameObjectActive(upORquickBtn, (cBuildUnit.nextbuildingData != null));
			if (Unity3DTools.IsGameObjectActiveInHierarchy(upORquickBtn))
			{
				UISprite upBtnSprite = upORquickBtn.GetComponentInChildren<UISprite>();
				upBtnSprite.spriteName = "Lvup";
				upORquickBtn.onClick = delegate(GameObject click)
				{
					if (isBuilding(ELOPATOWNGRIDACTIVE.UP))
						loadBuildUpWnd();
				};
			}

			Unity3DTools.SetGameObjectActive(brkORcancelBtn, (cBuildUnit.type != BuildType.Castle));
			if (Unity3DTools.IsGameObjectActiveInHierarchy(brkORcancelBtn))
			{
				UISprite brkBtnSprite = brkORcancelBtn.GetComponentInChildren<UISprite>();
				brkBtnSprite.spriteName = "Dynamite";
				brkORcancelBtn.onClick = delegate(GameObject click)
				{
					if (isBuilding(ELOPATOWNGRIDACTIVE.DESTROY))
						loadDestroyMessage();
				};
			}
		}
		else
		{
			// For a queued build, upgrade or destroy, the same two buttons become speed-up and
			// cancel. Other actions leave the buttons as they were last set.
			if ((cBuildUnit.QAction == ELOPATOWNGRIDACTIVE.BUILD_INTERIM) ||
				(cBuildUnit.QAction == ELOPATOWNGRIDACTIVE.UP) ||
				(cBuildUnit.QAction == ELOPATOWNGRIDACTIVE.DESTROY))
			{
				// speed up client.
				Unity3DTools.SetGameObjectActive(upORquickBtn, true);
				if (Unity3DTools.IsGameObjectActiveInHierarchy(upORquickBtn))
				{
					UISprite upBtnSprite = upORquickBtn.GetComponentInChildren<UISprite>();
					upBtnSprite.spriteName = "Speedup";
					upORquickBtn.onClick = onSpeedUpActiveClick;
				}

				// cancel client.
				Unity3DTools.SetGameObjectActive(brkORcancelBtn, true);
				if (Unity3DTools.IsGameObjectActiveInHierarchy(brkORcancelBtn))
				{
					UISprite brkBtnSprite = brkORcancelBtn.GetComponentInChildren<UISprite>();
					brkBtnSprite.spriteName = "Cancel";
					brkORcancelBtn.onClick = onCancelActiveClick;
				}
			}
		}
	}

	/// <summary>
	/// Speed-up cost comes from the BUILD_SPEED convenience price. A unit with no record is treated
	/// as ESTABLISH, which has no prompt text.
	/// </summary>
	private void onSpeedUpActiveClick(GameObject receivedActive)
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.HIDE);

		BuildUnit cBuildUnit = ((m_BuildingUnit == null) ? null : m_BuildingUnit.recordBuildUnit);
		ConvenienceParams cConvnience = GData.Instance.GetParam<ConvenienceParams>();
		int nSpeedCost = ConvenienceParams.GetPrice(ConvenienceType.BUILD_SPEED, cConvnience.currentConvenienceParams);

		// get message
		string strInfoMessage = getBuildinsSpeedUpString((cBuildUnit == null) ? ELOPATOWNGRIDACTIVE.ESTABLISH : cBuildUnit.QAction, nSpeedCost);
		// getBuildinsSpeedUpString returns the bare cost when the action has no text. If the
		// message equals the cost string, no prompt exists, so status text 3325 is shown instead
		// and closing it restores the frame.
		if (!string.Equals(strInfoMessage, nSpeedCost.ToString()))
			Message.ChooseMessage(this, strInfoMessage, onConfirmSpeedUpActive, onExitButtonClick);
		else
		{
			Message.StatusMessage(this, SQLString._STRINGDATA_.GetString((uint)3325), delegate()
			{
				MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
			});
		}
	}

	/// <summary>
	/// Removes the matching entry from the local BuildingChkTime queue before posting the done
	/// request. Find returns null if the entry is absent, and that null is passed to buildingDone.
	/// pushSID adds the session to the form. Failure goes to doneFailureProcess.
	/// </summary>
	private void onConfirmSpeedUpActive()
	{
		BuildUnit buildUnit = null;
		if (m_BuildingUnit != null)
		{
			if ((buildUnit = m_BuildingUnit.recordBuildUnit) != null)
			{
				Dictionary<string, string> postBuilding = buildUnit.createParams(m_BuildingUnit.ownerTownUnit);

				// building client
				{
					BuildingChkTime cd	= BuildingChkTime.self;
					if (cd != null)
					{
						BuildUnit timeCheckDoneBuilding	= cd.buildDataList.Find((target) => target.id == buildUnit.id);
						cd.buildingDone(timeCheckDoneBuilding);			
					}
				}

				// connect server.
				RequestFlowManager.postRequest("buildingqdone_.php", ClientParams.pushSID(postBuilding), onConnectServerDoneFinish, doneFailureProcess);
			}
		}
	}

	/// <summary>
	/// Applies the done response. It updates the user, the default town, the changed buildings (a
	/// BuildParams set) and the game records, then refreshes the building object.
	/// </summary>
	private void onConnectServerDoneFinish(BaseParams receivedParams)
	{
		BuildServiceResponse cBuildServiceResponse	= new BuildServiceResponse((JToken)receivedParams.jsonObject);

		// update user information.
		UserParams cUserParam	= GData.Instance.GetParam<UserParams>();
		cBuildServiceResponse.updateAboutUserParams(cUserParam);

		// update town information.
		TownParams cTownParams	= GData.Instance.GetParam<TownParams>();
		TownUnit cTownUnit	= cTownParams.GetDefaultTown();
		cBuildServiceResponse.updateAboutTownParams(cTownUnit);

		// update building information.
		BuildParams cBuildParams	= GData.Instance.GetParam<BuildParams>();
		BuildParams updateBuilding	= cBuildServiceResponse.effectbuildings;
		cBuildParams.replace(updateBuilding);

		// update gamerecord information.
		GameRecordsParams cGameRecordsParams	= GData.Instance.GetParam<GameRecordsParams>();
		cGameRecordsParams.replace(cBuildServiceResponse.effectGameRecords);

		if (m_BuildingUnit != null)
			m_BuildingUnit.SelfUpdates();
		// Reassigning the same unit rebuilds the buttons and labels for its new QAction. The frame
		// is then shown again and the prompt is closed.
		currentBuildingUnit = m_BuildingUnit;

		onCancelProcess();

		Message.destroyCurrent();
	}

	/// <summary>
	/// The cancel prompt shows the BUILD_CANCEL price. Confirming posts the cancel, and exiting
	/// restores the frame.
	/// </summary>
	private void onCancelActiveClick(GameObject receivedActive)
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.HIDE);
		string strInfoMessage = getBuildingCancelString();
		Message.ChooseMessage(this, strInfoMessage, onConfirmCancelActive, onExitButtonClick);
	}

	/// <summary>
	/// Joins the action text and text 3326 on two lines, both formatted with the same cost. If
	/// either text is missing, or the action has no case, it returns only the cost, e.g. "50".
	/// </summary>
	public static string getBuildingSpeedUpAndCancelString(ELOPATOWNGRIDACTIVE qAction, int nSpeedCost)
	{
		string strFront = string.Empty;
		switch (qAction)
		{
			case ELOPATOWNGRIDACTIVE.UP:
				strFront = SQLString._STRINGDATA_.GetString((uint)3317);
				break;

			case ELOPATOWNGRIDACTIVE.BUILD_INTERIM:
				strFront = SQLString._STRINGDATA_.GetString((uint)3316);
				break;

			case ELOPATOWNGRIDACTIVE.DESTROY:
				strFront = SQLString._STRINGDATA_.GetString((uint)3318);
				 break;
		}
		string strBack = SQLString._STRINGDATA_.GetString((uint)3326);
		if (string.IsNullOrEmpty(strFront) || string.IsNullOrEmpty(strBack))
			return nSpeedCost.ToString();

		return string.Format(strFront + "\n" + strBack, nSpeedCost);
	}

	/// <summary>
	/// Formats the action text with the cost. ESTABLISH and any other action without a case give
	/// the bare cost, which onSpeedUpActiveClick checks for.
	/// </summary>
	private static string getBuildinsSpeedUpString(ELOPATOWNGRIDACTIVE qAction, int nSpeedCost)
	{
		string strInfoMessage = string.Empty;
		switch (qAction)
		{
			case ELOPATOWNGRIDACTIVE.UP:
				strInfoMessage = SQLString._STRINGDATA_.GetString((uint)3317);
				 break;

			case ELOPATOWNGRIDACTIVE.BUILD_INTERIM:
				strInfoMessage = SQLString._STRINGDATA_.GetString((uint)3316);
				break;

			case ELOPATOWNGRIDACTIVE.DESTROY:
				strInfoMessage = SQLString._STRINGDATA_.GetString((uint)3318);
				break;
		}

		return (string.IsNullOrEmpty(strInfoMessage)) ? nSpeedCost.ToString() : string.Format(strInfoMessage, nSpeedCost);
	}

	/// <summary>
	/// Inserts the BUILD_CANCEL price into text 3326.
	/// </summary>
	private static string getBuildingCancelString()
	{
		ConvenienceParams cConvenience = GData.Instance.GetParam<ConvenienceParams>();
		int nSpeedCost = ConvenienceParams.GetPrice(ConvenienceType.BUILD_CANCEL, cConvenience.currentConvenienceParams);
		string strInfoMessage = string.Format(SQLString._STRINGDATA_.GetString((uint)3326), nSpeedCost);
		return	strInfoMessage;
	}

	/// <summary>
	/// Failure text for a queued action, or an empty string for an action without a case.
	/// </summary>
	public static string getFailureString(ELOPATOWNGRIDACTIVE qAction)
	{
		SQLString._STRINGDATA_ cStrData = null;
		switch (qAction)
		{
			case ELOPATOWNGRIDACTIVE.UP:
				cStrData = SQLString._STRINGDATA_.GetData((uint)3313);
				break;

			case ELOPATOWNGRIDACTIVE.BUILD_INTERIM:
				cStrData = SQLString._STRINGDATA_.GetData((uint)3312);
				break;

			case ELOPATOWNGRIDACTIVE.DESTROY:
				cStrData = SQLString._STRINGDATA_.GetData((uint)3314);
				break;
		}
		return (cStrData == null) ? string.Empty : cStrData.pString;
	}

	/// <summary>
	/// Like speed-up, this drops the local timer entry first and then posts the cancel. No failure
	/// callback is passed.
	/// </summary>
	private void onConfirmCancelActive()
	{
		BuildUnit buildUnit = null;
		if (m_BuildingUnit != null)
		{
			if ((buildUnit = m_BuildingUnit.recordBuildUnit) != null)
			{
				// building client
				{
					BuildingChkTime cd	= BuildingChkTime.self;
					if (cd != null)
					{
						BuildUnit timeCheckDoneBuilding	= cd.buildDataList.Find((target) => target.id == buildUnit.id);
						cd.buildingDone(timeCheckDoneBuilding);			
					}
				}

				Dictionary<string, string> postBuilding = buildUnit.createParams(m_BuildingUnit.ownerTownUnit);

				// connect server.
				RequestFlowManager.postRequest("buildingqcancel_.php", ClientParams.pushSID(postBuilding), onConnectServerFinish);
			}
		}
	}

	/// <summary>
	/// Applies the cancel response, which holds a single building, then refreshes the building
	/// object and marks the town for redraw.
	/// </summary>
	private void onConnectServerFinish(BaseParams receivedParams)
	{
		BuildRequestResponse cBuildRequestResponse	= new BuildRequestResponse((JToken)receivedParams.jsonObject);

		// update user information.
		UserParams cUserParam	= GData.Instance.GetParam<UserParams>();
		cBuildRequestResponse.updateAboutUserParams(cUserParam);

		// update town information.
		TownParams cTownParams	= GData.Instance.GetParam<TownParams>();
		TownUnit cTownUnit	= cTownParams.GetDefaultTown();
		cBuildRequestResponse.updateAboutTownParams(cTownUnit);

		// update building information.
		BuildUnit updateBuilding	= cBuildRequestResponse.buildResponse;
		BuildParams cBuildParams	= GData.Instance.GetParam<BuildParams>();
		cBuildParams.replace(updateBuilding);

		// update gamerecord information.
		GameRecordsParams cGameRecordsParams	= GData.Instance.GetParam<GameRecordsParams>();
		cGameRecordsParams.replace(cBuildRequestResponse.effectGameRecords);

		// update buiding object.
		FrameTown frameTown	= FrameTown.self;
		m_BuildingUnit.SelfUpdates();
		frameTown.setNeedUpdate();

		// cancelListener rebuilds the buttons from the refreshed unit and closes the active
		// window.
		cancelListener();
		Message.destroyCurrent();
	}

	private void onExitButtonClick()
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
		Message.destroyCurrent();
	}

	/// <summary>
	/// Replaces the text of the dialog that is currently open with the failure text for the unit's
	/// queued action. A missing record maps to ESTABLISH and gives an empty string.
	/// </summary>
	private void doneFailureProcess()
	{
		BuildUnit cBuildUnit = ((m_BuildingUnit == null) ? null : m_BuildingUnit.recordBuildUnit);
		string strInfoMessage = getFailureString((cBuildUnit == null) ? ELOPATOWNGRIDACTIVE.ESTABLISH : cBuildUnit.QAction);
		Message.currentExist.MessageLabel.text	= strInfoMessage;
	}

	/// <summary>
	/// With no record, every label is cleared. Otherwise it uses buildingDataWithQAction, the
	/// building data chosen for the current queued action.
	/// </summary>
	public void setInfo()
	{
		BuildUnit cBuildUnit = null;
		if ((m_BuildingUnit == null) || ((cBuildUnit = m_BuildingUnit.recordBuildUnit) == null))
		{
			buildName.text = string.Empty;
			buildLv.text = string.Empty;
			buildNeedPeople.text = string.Empty;
			buildExplanation.text = string.Empty;
			buildFunction.text = string.Empty;
		}
		else
		{
			// The level and people texts are format strings 3321 and 3322, filled with the
			// numbers.
			SQLBuilding._BUILDINGDATA_ cBuildingData	= cBuildUnit.buildingDataWithQAction;
			buildName.text	= cBuildingData.pName;
			buildLv.text	= string.Format(SQLString._STRINGDATA_.GetData((uint)3321).pString, cBuildingData.nLevel.ToString());
			buildNeedPeople.text	= string.Format(SQLString._STRINGDATA_.GetData((uint)3322).pString, cBuildingData.nNeedPeople.ToString());
			buildExplanation.text	= cBuildingData.pDescription;

			// build function in xml.
			switch (cBuildingData.type)
			{
				case BuildType.Farmhouse: /// 2
				case BuildType.Well: /// 3
				case BuildType.Sawmill:	/// 4
				case BuildType.Mine: /// 5
					buildFunction.text = cBuildingData.pParameter + " : " + cBuildingData.uEffect.ToString();
					break;
				case BuildType.House: /// 6
				case BuildType.Storehouse: /// 7
					buildFunction.text = cBuildingData.pParameter + " : " + cBuildingData.nPercentageValue.ToString();
					break;
				case BuildType.Market:	/// 9
					buildFunction.text = cBuildingData.pParameter + " : " + cBuildingData.fPercentage.ToString("P0");
					break;
				case BuildType.Military:	/// 8
				case BuildType.Tent:	///	11
				case BuildType.Forging: /// 12
					buildFunction.text = string.Format(SQLString._STRINGDATA_.GetString((uint)3336), cBuildingData.fPercentTime);
					break;
				case BuildType.Arena: ///	10
				case BuildType.Repair:	///	13
					buildFunction.text = cBuildingData.pParameter + " : " + (cBuildingData.fPercentage / 100).ToString("P0");
					break;
				default:
					buildFunction.text = string.Empty;
					break;
			}
		}
	}

	/// <summary>
	/// For a finished building, upgrading is blocked while a technology task runs in the matching
	/// building: MERC in Forging, UNIT in Military, OCCUPY in Tent. The first match shows its
	/// remaining time and returns.
	/// </summary>
	public void loadBuildUpWnd()
	{
		if (m_BuildingUnit == null)
			return;
		
		// 讀取軍事科技建築相關的開關
		if (((m_BuildingUnit.recordBuildUnit != null) && (m_BuildingUnit.recordBuildUnit.QAction == ELOPATOWNGRIDACTIVE.ESTABLISH)))
		{
			TechnologyForBuildParams cTechnologyForBuildParams	= GData.Instance.GetParam<TechnologyForBuildParams>();
			foreach (TechnologyForBuildUnit cUnit in cTechnologyForBuildParams.GetAll())
			{
				// Entries whose end time equals Localize.ConvertToDateTime(0) are skipped.
				if (cUnit.EndTime.Ticks == Localize.ConvertToDateTime((double)0).Ticks)
					continue;

				if (((cUnit.technologytype == TECHNOLOGYTYPE.MERC) &&
				     (m_BuildingUnit.recordBuildUnit.type == BuildType.Forging)) ||
				    ((cUnit.technologytype == TECHNOLOGYTYPE.UNIT) &&
					(m_BuildingUnit.recordBuildUnit.type == BuildType.Military)) ||
					(cUnit.technologytype == TECHNOLOGYTYPE.OCCUPY) &&
                        (m_BuildingUnit.recordBuildUnit.type == BuildType.Tent))
				{

					// Remaining time is measured against the server UTC clock.
					TimeSpan costTime	= cUnit.EndTime - ClientParams.NOWSERVERUTCTIME;

					string strProductName	= string.Empty;
					if (cUnit.technologytype == TECHNOLOGYTYPE.MERC)
						strProductName	= cUnit.technologyMercXml.pName;
					else if (cUnit.technologytype == TECHNOLOGYTYPE.UNIT)
						strProductName	= cUnit.technoligyUnitXml.pName;
					else if (cUnit.technologytype == TECHNOLOGYTYPE.OCCUPY)
						strProductName	= cUnit.technologyOccupyXml.pName;

					string strInfoMessage = string.Format(SQLString._STRINGDATA_.GetString((uint)3335), m_BuildingUnit.recordBuildUnit.buildingData.pName, strProductName, Localize.ConvertToNeedTime((int)costTime.TotalSeconds));
					Message.StatusMessage(this, strInfoMessage, null);
					return;
				}
			}
		} // if ((m_BuildingUnit.recordBuildUnit != null) &&

		// The frame is hidden, and then the active window is loaded on the active layer, or reused
		// if it already exists. Either way, setBuildingActiveWND opens it.
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.HIDE);

		if (BuildingActiveWND.self == null)
		{
			DownLoadManage.LoadUI(this, TargetLayer.ACTIVE_LAYER, typeof(BuildingActiveWND).Name, setBuildingActiveWND);
		}
		else
			setBuildingActiveWND(null);
	}

	/// <summary>
	/// Opens the window for the current unit. The argument is ignored because the window is read
	/// from BuildingActiveWND.self.
	/// </summary>
	private void setBuildingActiveWND(GameObject receivedActive)
	{
		BuildingActiveWND cBuildingActiveWND	= BuildingActiveWND.self;
		cBuildingActiveWND.openBuildingActiveWND(m_BuildingUnit);
	}

	/// <summary>
	/// Uses the same technology gate as loadBuildUpWnd. The remaining time is shown as total
	/// hours:minutes:seconds, so 1 day 2 h 5 m 9 s becomes "26:5:9".
	/// </summary>
	private void loadDestroyMessage()
	{
		if (m_BuildingUnit == null)
			return;

		// 讀取軍事科技建築相關的開關
		if ((m_BuildingUnit.recordBuildUnit != null) &&
			(m_BuildingUnit.recordBuildUnit.QAction == ELOPATOWNGRIDACTIVE.ESTABLISH))
		{
			TechnologyForBuildParams cTechnologyForBuildParams	= GData.Instance.GetParam<TechnologyForBuildParams>();
			foreach (TechnologyForBuildUnit cUnit in cTechnologyForBuildParams.GetAll())
			{
				if (cUnit.EndTime.Ticks == Localize.ConvertToDateTime((double)0).Ticks)
					continue;
				
				if (((cUnit.technologytype == TECHNOLOGYTYPE.MERC) &&
					(m_BuildingUnit.recordBuildUnit.type == BuildType.Forging)) ||
					((cUnit.technologytype == TECHNOLOGYTYPE.UNIT) &&
					(m_BuildingUnit.recordBuildUnit.type == BuildType.Military)) ||
					(cUnit.technologytype == TECHNOLOGYTYPE.OCCUPY) &&
					(m_BuildingUnit.recordBuildUnit.type == BuildType.Tent))
				{
					
					TimeSpan costTime	= cUnit.EndTime - ClientParams.NOWSERVERUTCTIME;
					
					string strProductName	= string.Empty;
					if (cUnit.technologytype == TECHNOLOGYTYPE.MERC)
						strProductName	= cUnit.technologyMercXml.pName;
					else if (cUnit.technologytype == TECHNOLOGYTYPE.UNIT)
						strProductName	= cUnit.technoligyUnitXml.pName;
					else if (cUnit.technologytype == TECHNOLOGYTYPE.OCCUPY)
						strProductName	= cUnit.technologyOccupyXml.pName;
					
					string strInfoMessage = string.Format(SQLString._STRINGDATA_.GetString((uint)3335), m_BuildingUnit.recordBuildUnit.buildingData.pName, strProductName, string.Format("{0:D1}:{1:D1}:{2:D1}", (costTime.Days * 24) + costTime.Hours, costTime.Minutes, costTime.Seconds));
					Message.StatusMessage(this, strInfoMessage, null);
					return;
				}
			}
		} // if ((m_BuildingUnit.recordBuildUnit != null) &&

		MainControll_Frame.setStatus(MainControll_Frame.STATUS.HIDE);

		// The destroy prompt fills text 3106 with the current level's needTime and appends text
		// 3319. Confirming posts the destroy, and cancelling restores the frame.
		BuildUnit cBuildUnit	= null;
		string strUsingTime	= string.Empty;
		if (m_BuildingUnit != null)
		{
			if ((cBuildUnit = m_BuildingUnit.recordBuildUnit) != null)
			{
				strUsingTime	= cBuildUnit.buildingData.needTime;
			}
		}
		Message.ChooseMessage(this, string.Format(SQLString._STRINGDATA_.GetData((uint)3106).pString, strUsingTime) + "\n" +
		                      SQLString._STRINGDATA_.GetData((uint)3319).pString, onConfirmDestroyActive, onCancelProcess, false);
	}

	/// <summary>
	/// A destroy is added to the build queue with createParamsWithType and the DESTROY action.
	/// </summary>
	private void onConfirmDestroyActive()
	{
		BuildUnit buildUnit = null;
		if (m_BuildingUnit != null)
		{
			if ((buildUnit = m_BuildingUnit.recordBuildUnit) != null)
			{
				Dictionary<string, string> postBuilding = buildUnit.createParamsWithType(m_BuildingUnit.ownerTownUnit, ELOPATOWNGRIDACTIVE.DESTROY);

				// connect server.
				RequestFlowManager.postRequest("buildingqadd_.php", ClientParams.pushSID(postBuilding), onConnectServerAddFinish);
			}
		}
	}

	/// <summary>
	/// Applies the queue-add response and tracks the stored building in BuildingChkTime.
	/// </summary>
	private void onConnectServerAddFinish(BaseParams receivedParams)
	{
		BuildRequestResponse cBuildRequestResponse	= new BuildRequestResponse((JToken)receivedParams.jsonObject);

		// update user information.
		UserParams cUserParam	= GData.Instance.GetParam<UserParams>();
		cBuildRequestResponse.updateAboutUserParams(cUserParam);

		// update town information.
		TownParams cTownParams	= GData.Instance.GetParam<TownParams>();
		TownUnit cTownUnit	= cTownParams.GetDefaultTown();
		cBuildRequestResponse.updateAboutTownParams(cTownUnit);

		// update building information.
		BuildUnit updateBuilding	= cBuildRequestResponse.buildResponse;
		BuildParams cBuildParams	= GData.Instance.GetParam<BuildParams>();
		// replace returns the building as it is stored in BuildParams. That stored object is the
		// one added to the timer list below.
		BuildUnit replacedBuilding	= cBuildParams.replace(updateBuilding);

		BuildingChkTime timeChk	= BuildingChkTime.self;
		// If the timer component does not exist yet, it is created on the SQLiteManager object.
		if (timeChk == null)
			timeChk = SQLiteManager.self.gameObject.AddComponent<BuildingChkTime>();

		timeChk.buildDataList.Add(replacedBuilding);
		timeChk.UpdateList();

		// update building object.
		FrameTown frameTown	= FrameTown.self;
		m_BuildingUnit.SelfUpdates();
		frameTown.setNeedUpdate();
		
		cancelListener();
		Message.destroyCurrent();
	}

	/// <summary>
	/// Returns true when the action may be queued. Status text is shown otherwise.
	/// </summary>
	public bool isBuilding(ELOPATOWNGRIDACTIVE buildState)
	{
		DateTime m_Now	= ClientParams.NOWSERVERUTCTIME;
		string strState	= string.Empty;
		// Non-destroy actions first get any level-up failure text from comparing the current and
		// next building data.
		if (buildState != ELOPATOWNGRIDACTIVE.DESTROY)
		{
			BuildUnit cBuildUnit = null;
			if (m_BuildingUnit != null)
			{
				if ((cBuildUnit = m_BuildingUnit.recordBuildUnit) != null)
				{
					strState = SQLBuilding._BUILDINGDATA_.buildingFailedMessage(cBuildUnit.buildingData, cBuildUnit.nextbuildingData);
				}
			}
		}

		GameRecordsParams cGameRecordFactory	= GData.Instance.GetParam<GameRecordsParams>();
		// The queue limit comes from the game records at the current server time. For example,
		// with a limit of 2 and two queued entries the check fails and text 3307 is shown. A
		// missing BuildingChkTime counts as an empty queue.
		uint nBuildingLvMax = cGameRecordFactory.townbuildingQueuesCount(m_Now);

		BuildingChkTime cd	= BuildingChkTime.self;
		if (((cd == null) || (cd.buildDataList.Count < nBuildingLvMax)) && (string.IsNullOrEmpty(strState)))
			return true;

		Message.StatusMessage(this, string.IsNullOrEmpty(strState) ? SQLString._STRINGDATA_.GetData((uint)3307).pString : strState, onCancelProcess);
		return false;
	}

	/// <summary>
	/// Shared exit path that shows the main frame again.
	/// </summary>
	private void onCancelProcess()
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
	}

	/// <summary>
	/// The frame goes to DISAPPEAR while the building's own window loads. Its prefab name is the
	/// type plus "WND", e.g. "MarketWND", from the "Build" group on the back layer.
	/// </summary>
	private void loadFuncWND(GameObject receivedActive)
	{
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);

		BuildUnit cBuildUnit = null;
		if (m_BuildingUnit != null)
		{
			if ((cBuildUnit = m_BuildingUnit.recordBuildUnit) != null)
			{
				DownLoadManage.LoadUI(this, TargetLayer.BACK_LAYER, "Build", cBuildUnit.type.ToString() + "WND", onFuncWNDLoadFinish);
			}
		}
	}

	/// <summary>
	/// If the selection was cleared during loading, the loaded window is destroyed. Otherwise it
	/// receives the building and FrameTown's selected town, or null if there is no FrameTown.
	/// </summary>
	private void onFuncWNDLoadFinish(GameObject receivedActive)
	{
		if (m_BuildingUnit != null)
		{
			FuncBase funcBase = receivedActive.GetComponent<FuncBase>();
			funcBase.calledBuildingUnit = m_BuildingUnit;

			FrameTown frameTown = FrameTown.self;
			if (frameTown == null)
				funcBase.calledTownUnit = null;
			else
				funcBase.calledTownUnit = frameTown.selectedTownUnit;
		}
		else
			Unity3DTools.DestroyGameObject(receivedActive);
	}

	/// <summary>
	/// Rebuilds the buttons from the current unit, then closes the active window. With no unit,
	/// setListener only clears the function handler.
	/// </summary>
	public void cancelListener()
	{
		setListener();
		Unity3DTools.DestroyGameObject(BuildingActiveWND.self);
	}

	/// <summary>
	/// Buttons rewired by setListener. upORquickBtn and brkORcancelBtn swap their sprite and
	/// handler between upgrade/destroy and speed-up/cancel.
	/// </summary>
	public UIEventListener escButton;
	public UIEventListener funcButton;
	public UIEventListener upORquickBtn;
	public UIEventListener brkORcancelBtn;

	/// <summary>
	/// Labels filled by setInfo.
	/// </summary>
	public UILabel buildName;
	public UILabel buildLv;
	public UILabel buildNeedPeople;
	public UILabel buildFunction;
	public UILabel buildExplanation;
}
