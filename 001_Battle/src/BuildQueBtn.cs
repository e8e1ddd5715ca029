/*
 * A Unity button that stands for one queued building job and shows its name, its status and a
 * countdown to its end time. Assigning currentBuildUnit comes first, because that fills the labels
 * and attaches the click handler. A click opens a message that gets three callbacks: one finishes
 * the job early, one cancels it, and one closes the message. The finish and cancel callbacks post
 * a server request. On success they write the response into the shared GData parameters, refresh
 * the town view and remove the button when a BuildingChkTime instance exists.
 */
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;

using UnityEngine;

using ObleFen.GameManager;
using ObleFen.GameManager.Client;

using ObleFen.GameManager.Town;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Convenience;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.User;
using ObleFen.GameManager.GameRecord;

using ObleFen.Utilities.Common;

[AddComponentMenu ("ObleFen/Town/BuildQueBtn")]
public class BuildQueBtn : MonoBehaviour {
    [HideInInspector]
    BuildUnit m_CurrentBuildUnit = null;
    /// <summary>
    /// Every assignment re-runs SetLabel and SetListener. Assigning null leaves the old label text
    /// as it is, because SetLabel only writes when a unit is present.
    /// </summary>
    public BuildUnit currentBuildUnit {
        get { return m_CurrentBuildUnit; }
        set { m_CurrentBuildUnit = value;

            SetLabel();
            SetListener();
}
    }

    public UILabel	Name;
    public UILabel Status;
    public UILabel Reciprocal;

    #region EventsHandle
    /// <summary>
    /// GetComponent returns null when no UIEventListener is attached, so that component must be on
    /// the same GameObject.
    /// </summary>
    public void SetListener() {
        GetComponent<UIEventListener>().onClick = click;
    }
    #endregion

    /// <summary>
    /// With no unit, the BLANK action is passed so the prompt text can still be built. The price is
    /// the current BuildingQMME convenience price.
    /// </summary>
    void click(GameObject Open) {
        ConvenienceParams currentConveniences = GData.Instance.GetParam<ConvenienceParams>();
        int price = ConvenienceParams.GetPrice(ConvenienceType.BuildingQMME, currentConveniences.currentConvenienceParams);
        string formatString = MainControll_BuildInfo.getBuildingSpeedUpAndCancelString(m_CurrentBuildUnit != null ? m_CurrentBuildUnit.QAction : ELOPATOWNGRIDACTIVE.BLANK, price);
        Message.QuickMessage(this, formatString
            , messageEnter
            , messageCancel
            , onExitButtonClick
            );
    }

    /// <summary>
    /// The request arguments come from the unit together with the town data of the survey currently
    /// selected in FrameTown.
    /// </summary>
    void messageEnter() {
        if(m_CurrentBuildUnit == null) {
            return;
        }
        FrameTown currentFrame = FrameTown.self;
        BuildUnitSurvey builUnit = currentFrame.selectedBuildDataSuvery;
        Dictionary<string, string>	args = m_CurrentBuildUnit.createParams(builUnit.townData);
        BuildingChkTime buildChkTime = BuildingChkTime.self;
        if(buildChkTime != null) {
            // Find matches by id and yields null when nothing matches. buildingDone runs before
            // the request is posted, so it does not wait for the server's answer.
            BuildUnit qbUnit = buildChkTime.buildDataList.Find((target) => {
                return target.id == m_CurrentBuildUnit.id;
            }
        );
            buildChkTime.buildingDone(qbUnit);
        }
        // pushSID adds the session to the arguments. Success goes to onConnectServerDoneFinish and
        // failure goes to doneFailureProcess.
        RequestFlowManager.postRequest ("buildingqdone_.php", ClientParams.pushSID (args), onConnectServerDoneFinish, doneFailureProcess);
    }

    /// <summary>
    /// The response is applied in a fixed order: user params, then the default town, then the
    /// replaced buildings, then game records, and only then the view.
    /// </summary>
    void onConnectServerDoneFinish(BaseParams receivedParams) {
        BuildServiceResponse	buildResponse = new BuildServiceResponse (receivedParams.jsonObject);
        UserParams	sender	= GData.Instance.GetParam<UserParams> ();
        buildResponse.updateAboutUserParams (sender);
        TownParams	currentTowns 	= GData.Instance.GetParam<TownParams> ();
        TownUnit	currentTown = currentTowns.GetDefaultTown ();
        buildResponse.updateAboutTownParams (currentTown);
        BuildParams	currentBuilds = GData.Instance.GetParam<BuildParams> ();
        BuildParams	responseBuildings = buildResponse.effectbuildings;
        currentBuilds.replace (responseBuildings);
        GameRecordsParams	records = GData.Instance.GetParam<GameRecordsParams>();
        records.replace (buildResponse.effectGameRecords);

        //	update view
        FrameTown	currentFrame = FrameTown.self;
        if(currentFrame != null) {
            BuildingUnit	buildingUnit = currentFrame.findBuildingUnit (m_CurrentBuildUnit);
            if(buildingUnit != null) {
                buildingUnit.SelfUpdates();
                // Setting the field directly, rather than the property, rebinds the button to the
                // refreshed record without rewriting the labels.
                m_CurrentBuildUnit = buildingUnit.recordBuildUnit;
            }
            currentFrame.setNeedUpdate ();
        }else{
            m_CurrentBuildUnit = null;
        }
        // The button removes itself only while a BuildingChkTime instance exists. Otherwise it
        // stays in the list.
        BuildingChkTime buildChkTime = BuildingChkTime.self;
        if(buildChkTime != null) {
            destory();
        }
    }

    void messageCancel() {
        if(m_CurrentBuildUnit == null) {
            return;
        }
        FrameTown currentFrame = FrameTown.self;
        BuildUnitSurvey builUnit = currentFrame.selectedBuildDataSuvery;
        Dictionary<string, string>	args = m_CurrentBuildUnit.createParams(builUnit.townData);
        BuildingChkTime buildChkTime = BuildingChkTime.self;
        if(buildChkTime != null) {
            BuildUnit qbUnit = buildChkTime.buildDataList.Find((target) => {
                return target.id == m_CurrentBuildUnit.id;
            }
        );
            buildChkTime.buildingDone(qbUnit);
        }

        // The cancel request registers no failure callback.
        RequestFlowManager.postRequest ("buildingqcancel_.php", ClientParams.pushSID (args), onConnectServerCancelFinish);
    }
    void onExitButtonClick() {
        Message.destroyCurrent();
    }
    void onConnectServerCancelFinish(BaseParams receivedParams) {
        BuildRequestResponse	request = new BuildRequestResponse (receivedParams.jsonObject);

        UserParams	sender	= GData.Instance.GetParam<UserParams> ();
        request.updateAboutUserParams (sender);

        TownParams	currentTowns 	= GData.Instance.GetParam<TownParams> ();
        TownUnit	currentTown = currentTowns.GetDefaultTown ();
        request.updateAboutTownParams (currentTown);

        BuildUnit	responseBuildUnit = request.buildResponse;
        BuildParams	currentBuilds = GData.Instance.GetParam<BuildParams> ();
        // replace returns the stored unit, and this button keeps tracking that unit instead of the
        // raw response.
        BuildUnit	updateBuildUnit = currentBuilds.replace (responseBuildUnit);
        m_CurrentBuildUnit = updateBuildUnit;
        //	update
        GameRecordsParams	records = GData.Instance.GetParam<GameRecordsParams>();
        records.replace (request.effectGameRecords);

        //	update view
        FrameTown	currentFrame = FrameTown.self;
        if(currentFrame != null) {
            BuildingUnit	buildingUnit = currentFrame.findBuildingUnit (updateBuildUnit);
            if(buildingUnit != null) {
                buildingUnit.SelfUpdates();
            }
            currentFrame.setNeedUpdate ();
        }
        BuildingChkTime buildChkTime = BuildingChkTime.self;
        if(buildChkTime != null) {
            destory();
        }
    }

    /// <summary>
    /// The text of the message that is already open is overwritten, so no second dialog is created.
    /// </summary>
    void doneFailureProcess() {
        string	description	= MainControll_BuildInfo.getFailureString(m_CurrentBuildUnit != null ? m_CurrentBuildUnit.QAction : ELOPATOWNGRIDACTIVE.BLANK);
        Message.currentExist.MessageLabel.text = description;
    }

    #region UserInterfaceUpdate
    /// <summary>
    /// CREATE takes its name from qBuildingData and UPDATE and CANCEL take it from buildingData.
    /// For an upgrade from level 3 with QLevel 4, Status shows "Lv3-Lv4". Any other action leaves
    /// both labels unchanged.
    /// </summary>
    void SetLabel() {
        if(m_CurrentBuildUnit != null) {
            if(m_CurrentBuildUnit.QAction == ELOPATOWNGRIDACTIVE.CREATE) {
                Name.text = m_CurrentBuildUnit.qBuildingData.pName;
                Status.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData(3311).pString;
            }else if(m_CurrentBuildUnit.QAction == ELOPATOWNGRIDACTIVE.UPDATE) {
                Name.text = m_CurrentBuildUnit.buildingData.pName;
                Status.text = "Lv" + m_CurrentBuildUnit.buildinglevel.ToString() + "-" + "Lv" + m_CurrentBuildUnit.QLevel.ToString();
            }else if(m_CurrentBuildUnit.QAction == ELOPATOWNGRIDACTIVE.CANCEL) {
                Name.text = m_CurrentBuildUnit.buildingData.pName;
                Status.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData(3310).pString;
            }

        }
    }
    void Update() {
        if(m_CurrentBuildUnit == null) {
            return;
        }
        DateTime	now = ClientParams.NOWSERVERUTCTIME;
        if(m_CurrentBuildUnit != null) {
            // Only Hours, Minutes and Seconds are shown, so 1 day 2 h 5 min 9 s remaining displays
            // "02:05:09". Once EndTime has passed, the last text stays on screen.
            if(m_CurrentBuildUnit.EndTime > now) {
                TimeSpan	value = m_CurrentBuildUnit.EndTime - now;
                this.Reciprocal.text = value.Hours.ToString ("D2") + ":" + value.Minutes.ToString ("D2") + ":" + value.Seconds.ToString ("D2");
            }
        }
    }
    #endregion
    /// <summary>
    /// Asking the parent grid to reposition lets the remaining queue entries close the gap before
    /// this object is destroyed.
    /// </summary>
    void destory() {
        UIDragPanelContents panelContents = gameObject.GetComponent<UIDragPanelContents>();

        if(panelContents != null && panelContents.draggablePanel != null) {
            UIGrid		grid	= panelContents.draggablePanel.GetComponentInChildren<UIGrid>();
            grid.repositionNow = true;
        }
        ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject(gameObject);
    }

    /// <summary>
    /// Closing the current message here keeps a dialog from staying open after the button that
    /// opened it is gone.
    /// </summary>
    void OnDestroy() {
        Message.destroyCurrent();
    }
}
