/*
 * Recruit bar scene flow: reuses or loads the shared loading overlay, fetches the recruitable
 * mercenaries, loads the background and then the RecruitBar window, and at the end removes the
 * overlay before the base teardown.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameData;
using ObleFen.GameManager.Purchase;
using Newtonsoft.Json;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/BaseFlow/GameBar")]
public class GameBar : BaseFlow
{
    #region Const
    public const string TARGETATLASFLODER = "RecruitGUI";
    public const string TARGETFLODER = "Recruit";
    #endregion

    /// <summary>
    /// Currency the bar opens with; it is read when the window loads, so it must be set before this
    /// flow reaches STARTLOADING.
    /// </summary>
    public static CurrencyType g_RecordCurrencyType;
    public override void initializeingVirtualFunction()
    {
        SoundManage.LoadBGM(DownLoadManage.SoundPath.normal, null);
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
    /// Chain: request, store PurchaseableResponse in GData, load the background, load RecruitBar
    /// and start it, then finish STARTLOADING.
    /// </summary>
    public override void startloadingVirtualFunction()
    {
        RequestFlowManager.postRequest("mercenariesrecruitable_.php", ClientParams.pushSID(), onConnectServerFinish);
    }

    private void onConnectServerFinish(BaseParams receovedParams)
    {
        PurchaseableResponse purchaseableResponse = new PurchaseableResponse(receovedParams.jsonObject);
        GData.Instance.SetParam<PurchaseableResponse>(purchaseableResponse);
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.BACK, TARGETFLODER, "RecruitBarBackground", loadRecruitBarBackgroundFinish, null);
    }

    private void loadRecruitBarBackgroundFinish(GameObject receivedActive)
    {
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.FRONT, TARGETFLODER, typeof(RecruitBar).Name, delegate(GameObject received)
        {
            RecruitBar recruitBar = received.GetComponent<RecruitBar>();

            recruitBar.StartWithType(g_RecordCurrencyType);

            this.FinishBaseFlows(BASEFLOWSTATUS.STARTLOADING);
        }, null);
    }

	/// <summary>
	/// Removes the shared overlay, then the base clears FINISH and destroys this object.
	/// </summary>
	public override void finishVirtualFunction()
	{
        Unity3DTools.DestroyGameObject(interLudeObject);
        base.finishVirtualFunction();
	}
}
