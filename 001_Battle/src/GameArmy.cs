/*
 * Army scene flow: reuses or loads the shared loading overlay, loads the army background, fetches
 * campaign records from the server into GData, and finally opens the ArmyWND window. Each override
 * ends its stage from inside a load or request callback, so BaseFlow waits on it before moving on.
 */
using UnityEngine;
using ObleFen.GameManager.GameActivityRecord;
using ObleFen.GameManager.UserBattle;
using ObleFen.GameManager.Client;
using Newtonsoft.Json;
using ObleFen.Utilities.Common;

#region string_Seperator_StoreGame
using ObleFen.GameManager.Purchase;
using ObleFen.GameData;
using ObleFen.GameManager;
using Newtonsoft.Json.Linq;
#endregion

[AddComponentMenu("ObleFen/BaseFlow/GameArmy")]
public class GameArmy :BaseFlow
{
    #region Const
    public const string TARGETFLODER = "Army";
    #endregion

    /// <summary>
    /// Plays the map BGM, then finishes at once if an earlier flow left the interlude in place;
    /// otherwise loads it onto the MASK layer and stores it in the shared static before finishing.
    /// </summary>
    public override void initializeingVirtualFunction()
    {
        SoundManage.LoadBGM(DownLoadManage.SoundPath.map, null);
        if (interLudeObject != null)
        {
            this.FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
        }
        else
        {
            DownLoadManage.LoadUI(this, GLoader.TargetLayer.MASK, "Interlude", "Loading", delegate(GameObject received)
            {
                interLudeObject = received;
                this.FinishBaseFlows(BASEFLOWSTATUS.INITIALIZEING);
            }, null);
        }
    }

    /// <summary>
    /// Loads the background on the BACK layer; the server request starts only after it arrives.
    /// </summary>
    public override void startloadingVirtualFunction()
    {
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.BACK, TARGETFLODER, "ArmyBackground", delegate(GameObject receivedActive){
            onLoadArmyBackgroundFinish(receivedActive);
        }, null);
    }

    void onLoadArmyBackgroundFinish(GameObject receivedActive)
    {


        // One response, sent with the session id, is read three ways: activity record, event
        // campaign units and records, and normal campaign units and records; STARTLOADING ends
        // only after all are stored.
        RequestFlowManager.postRequest("campaignrecordget_.php", ClientParams.pushSID(),
        delegate(BaseParams receivedParams)
        {
            //讀取活動紀錄
            GameActivityRecordResponseParams branchActiveParams = new GameActivityRecordResponseParams(receivedParams.jsonObject);
            GData.Instance.SetParam<GameActivityRecordParams>(branchActiveParams.gameActivityParam);

            //讀取任務解鎖
            CampaignEventRecordParams campaignEventRecordParams = new CampaignEventRecordParams(receivedParams.jsonObject);

            CampaignEventUnitsParams campaignEventUnitsParams = GData.Instance.GetParam<CampaignEventUnitsParams>();
            // Replaces the open event units inside the object GData already holds instead of
            // storing a new one, so GData must already hold CampaignEventUnitsParams here.
            campaignEventUnitsParams.replaceAll(campaignEventRecordParams.openCampaignUnits);
            GData.Instance.SetParam<CampaignEventUnitRecordsParams>(campaignEventRecordParams.getCampaignRecordDatas);

            //新任務系統
            CampaignNormalRecordParams campaignNormalRecordParams = new CampaignNormalRecordParams(receivedParams.jsonObject);
            GData.Instance.SetParam<CampaignNormalUnitsParams>(campaignNormalRecordParams.openCampaignUnits);
            GData.Instance.SetParam<CampaignNormalUnitRecordsParams>(campaignNormalRecordParams.getCampaignRecordDatas);
               
            this.FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
        });
    }

    /// <summary>
    /// Skips the base method; its callback does the teardown itself, removing the overlay and this
    /// flow's object, starting the window's listener, then clearing FINISH so the flow stops.
    /// </summary>
    public override void finishVirtualFunction()
    {

        DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, TARGETFLODER, typeof(ArmyWND).Name, delegate(GameObject received) {

            #region Destroy Interlude
            Unity3DTools.DestroyGameObject(interLudeObject);//Destroy Interlude
            #endregion
            #region Destroy Army

            Unity3DTools.DestroyGameObject(this.gameObject);//Destroy Army
            #endregion

            ArmyWND armyWnd = received.GetComponent<ArmyWND>();
            armyWnd.startListener();
            this.FinishBaseFlows(BASEFLOWSTATUS.FINISH);
        }, null);

    }
}
