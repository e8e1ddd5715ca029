/*
 * Detail dialog for upgrading one technology. setLabel fills in the name, resource costs, time,
 * and current and next level and effect; OnEnable sets the section titles. lvUp posts the upgrade
 * and, on success, merges the returned unit into TechnologyForBuildParams. A still-running upgrade
 * is tracked in TechnologyTimer. The reply's game record, town and user changes are applied, every
 * Technology item in the panel is refreshed, and the dialog closes. Both the escape path and the
 * success path reach those items through the panel set by updateDragPanel, so it must be assigned
 * before either runs.
 */
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Technology;
using ObleFen.GameManager.TechnologyForBuild;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;

[RequireComponent(typeof(FuncBase))]
[AddComponentMenu(null)]
public class TechnologyWND : MonoBehaviour
{
    public UIEventListener EscBtn;
    public UIEventListener LvUpBtn;

    public UILabel technologyName;
    public UISprite lvChangeSprite;
    public UILabel lvLabel1;
    public UILabel lvLabel2;

    public UILabel resourceTitleLabel;
    public UILabel foodLabel;
    public UILabel waterLabel;
    public UILabel woodLabel;
    public UILabel materialLabel;

    public UILabel timeTitleLabel;
    public UILabel timeLabel;

    public UILabel effectTitleLabel;
    public UILabel effectName;
    public UILabel effectLabel1;
    public UILabel effectLabel2;

    public Technology techBtn;

    /// <summary>
    /// Set by the first escape press and never cleared, so the close sequence runs once per dialog
    /// instance.
    /// </summary>
    private bool m_ButtonLock = false;

    private UIDragPanelContents m_RecordUIDragPanelContents;
    public UIDraggablePanel updateDragPanel
    {
        get
        {
            return m_RecordUIDragPanelContents == null ? null : m_RecordUIDragPanelContents.draggablePanel;
        }
        set
        {
            if (m_RecordUIDragPanelContents == null)
            {
                m_RecordUIDragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
            }
            m_RecordUIDragPanelContents.draggablePanel = value;
        }
    }

    public void setListener()
    {
        if (EscBtn != null)
        {
            EscBtn.onClick = delegate (GameObject click)
            {
                if (m_ButtonLock)
                {
                    return;
                }
                m_ButtonLock = true;

                // The true argument includes inactive items, so every Technology in the panel gets
                // its listeners set again before the dialog closes.
                Technology[] tmplist = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<Technology>(true);
                foreach (Technology tmp in tmplist)
                {
                    tmp.setListener();
                }
                StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject));
            };
        }
    }

    void OnEnable()
    {
        //所需資源
        STRINGDATA _needResource = STRINGDATA.GetData(14507);
        resourceTitleLabel.text = _needResource == null ? string.Empty : _needResource.pString;
        //所需時間
        STRINGDATA _needTime = STRINGDATA.GetData(14508);
        timeTitleLabel.text = _needTime == null ? string.Empty : _needTime.pString;
        //增益效果
        STRINGDATA _incomeEffect = STRINGDATA.GetData(14509);
        effectTitleLabel.text = _incomeEffect == null ? string.Empty : _incomeEffect.pString;
    }

    /// <summary>
    /// Plain assignment of preformatted strings; no values are computed here.
    /// </summary>
    public void setLabel(string name, string needFood, string needWater,
        string needWood, string needMaterial, string needTime,
        string nowLv, string nextLv, string effect, string nowEffect, string nextEffect)
    {
        technologyName.text = name;
        foodLabel.text = needFood;
        waterLabel.text = needWater;
        woodLabel.text = needWood;
        materialLabel.text = needMaterial;
        timeLabel.text = needTime;
        lvLabel1.text = nowLv;
        lvLabel2.text = nextLv;
        effectName.text = effect;
        effectLabel1.text = nowEffect;
        effectLabel2.text = nextEffect;
    }

    /// <summary>
    /// 升級
    /// </summary>
    public void lvUp(int technologyType, int type, int unitType)
    {  //lv up 鎖住
        // Clearing the handler blocks a second level-up request; it is restored when the request
        // fails, and the dialog is destroyed on success.
        var prevLvUpClick = LvUpBtn.onClick;
        LvUpBtn.onClick = null;
        // Fetched before posting, so the success callback merges into this same store instance.
        TechnologyForBuildParams getTechnoData = GData.Instance.GetParam<TechnologyForBuildParams>();
        Dictionary<string, string> sendParams = new Dictionary<string, string>();
        sendParams.Add("technologytype", technologyType.ToString()); //1.科技類型 　
        sendParams.Add("type", type.ToString()); //2.兵種類型　
        sendParams.Add("unittype", unitType.ToString()); //3.建築類型
        RequestFlowManager.postRequest("technologyforbuildup_.php",
            ClientParams.pushSID(sendParams),
            delegate (BaseParams receivedParams)
            {
                //這是傳回來的compareParams
                TechnologyLevelUpParams tParams = new TechnologyLevelUpParams(receivedParams.jsonObject);

                //取得托回來的技能unit
                TechnologyForBuildUnit newParams = tParams.datatechnologyForBuild;
                // Looks up by uId. An existing unit is reloaded in place from the new JSON and
                // passed to Add; otherwise the new unit is added and the reference Add returns is
                // used from then on.
                TechnologyForBuildUnit oldParams = getTechnoData.GetTechnology(newParams.uId);
                //取代技能unitlist
                if (oldParams != null)
                {
                    oldParams.JSONReload(newParams.jsonObject);
                    getTechnoData.Add(oldParams);
                }
                else
                {
                    oldParams = getTechnoData.Add(newParams);
                }

                TechnologyTimer timer1 = SQLiteManager.self.GetComponent<TechnologyTimer>();
                // Only upgrades whose EndTime is still in the future go to the timer. The
                // TechnologyTimer component is added to the SQLiteManager object the first time
                // one is needed.
                if (ClientParams.NOWSERVERUTCTIME < oldParams.EndTime)
                {
                    if (timer1 == null)
                        timer1 = SQLiteManager.self.gameObject.AddComponent<TechnologyTimer>();

                    timer1.technologyForBuildUnitList.Add(oldParams);
                    timer1.UpdateList();
                }

                //取得更新到遊戲紀錄的歷程改新回來的是compareParams
                GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
                // The records returned with the upgrade replace the matching entries in the shared
                // game record store.
                gameRecordParams.replace(tParams.effectGameRecords);
                //取得更新town的假資源池
                TownParams townParams = GData.Instance.GetParam<TownParams>();
                TownUnit tempTown = townParams.GetDefaultTown();
                // Town-side changes are applied only to the default town.
                tParams.updateAboutTownParams(tempTown);
                //取得user狀態
                UserParams userParams = GData.Instance.GetParam<UserParams>();
                tParams.updateAboutUserParams(userParams);

                //所有的科技都要更新
                Technology[] techList = m_RecordUIDragPanelContents.draggablePanel.GetComponentsInChildren<Technology>(true);
                foreach (Technology technos in techList)
                {
                    // Each item reloads its own data so levels and costs reflect the upgrade;
                    // inactive items are included.
                    technos.updateSelfData();
                }
                Unity3DTools.DestroyGameObject(this.gameObject);
            },
            delegate { LvUpBtn.onClick = prevLvUpClick; });
    }
}
