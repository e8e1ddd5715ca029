/*
 * Shows the world broadcast window. Start wires the close button and begins a refresh: old entries
 * are cleared, a message step runs, then RequesBroadCast posts the session parameters to the
 * broadcast endpoint. The response is stored globally in GData and the time-range label is set. If
 * any broadcasts came back, the entry prefab is loaded so that OnLoadBroadcastUnitSuccess can
 * clone one entry per broadcast into the grid.
 */
using UnityEngine;
using System;
using Utilities.GUI.Common;
using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using System.Collections.Generic;

public class WorldBroadCastUI : UIBase<WorldBroadCastUI> {

    public GameObject m_BtnClose;
    public UILabel m_RangeTime;
    public UIGrid m_Grid;

    private List<WorldBroadCastListUnit> m_BroadCastUnitList = new List<WorldBroadCastListUnit>();
    string pTitle = string.Empty;

    void Awake()
    {
        // Awake runs before Start, so the title is ready before any response can arrive.
        pTitle = SQLString._STRINGDATA_.GetString(5229u);
    }

	// Use this for initialization
	void Start () {
        InitializeData();
	}

    void InitializeData()
    {
        SetListener();
        UpdateWorldMapBroadCast();
    }

    void SetListener()
    {
        UIEventListener.Get(m_BtnClose).onClick = OnCloseBtnClick;
    }

    void UpdateWorldMapBroadCast()
    {
        CleanUpBroadCastUnit();
        Message.processMessage(this, SQLString._STRINGDATA_.GetString(259u), RequesBroadCast);
    }

    void CleanUpBroadCastUnit()
    {
        foreach (WorldBroadCastListUnit currentUnit in m_BroadCastUnitList)
            Unity3DTools.DestroyGameObject(currentUnit);
        m_BroadCastUnitList.Clear();
    }

    void RequesBroadCast()
    {
        Dictionary<string, string> postData = ClientParams.pushSID();
        RequestFlowManager.postRequest("worldbroadcast_.php", postData, ResponseBroadCaseSuccess);
    }

    void ResponseBroadCaseSuccess(BaseParams receivedParams)
    {
        WorldParamsData warParams = new WorldParamsData(receivedParams.jsonObject);
        // Later reads through GData.GetParam, including the clone loop, see this stored list
        // rather than the local warParams.
        GData.Instance.SetParam<WorldBroadcastParams>(warParams.DATAWORLDBROADCAST);
        if (WorldMapManager.self != null && WorldMapManager.self.UserInfoUI != null)
        {
            WorldMapManager.self.UserInfoUI.StopAllCoroutines();
            WorldMapManager.self.UserInfoUI.StartBroadcastEffect();
        }
        // 18000000000 ticks at 100 ns each is 1800 seconds, so the label spans the last 30 minutes
        // of server UTC time, e.g. 13:35:00~14:05:00.
        var startTime = new DateTime(ClientParams.NOWSERVERUTCTIME.Ticks - 18000000000L);
        var endTime = ClientParams.NOWSERVERUTCTIME;
        m_RangeTime.text = string.Format("{0}:{1}~{2}", pTitle, startTime.ToString("HH:mm:ss"), endTime.ToString("HH:mm:ss"));
        if (warParams.DATAWORLDBROADCAST.Count > 0)
            DownLoadManage.LoadUI(this, GLoader.TargetLayer.WINDOW, "WorldMap", typeof(WorldBroadCastListUnit).Name, OnLoadBroadcastUnitSuccess);
        // Runs whether or not entries were requested; the prefab load completes later in its own
        // callback.
        Message.destroyCurrent();
    }

    void OnLoadBroadcastUnitSuccess(GameObject receivedActive)
    {
        // Clones copy the template's inactive state, so each one is activated only after it is
        // placed.
        receivedActive.SetGameObjectActive(false);
        WorldBroadcastParams broadCastParams = GData.Instance.GetParam<WorldBroadcastParams>();
        List<WorldBroadcastUnit> broadCastList = broadCastParams.GetAll();
        foreach (WorldBroadcastUnit currentBroadCast in broadCastList)
        {
            GameObject newBroadCastUnit = Instantiate(receivedActive) as GameObject;
            WorldBroadCastListUnit unit = newBroadCastUnit.GetComponent<WorldBroadCastListUnit>();
            // A clone without the entry component is destroyed and skipped, so it never joins the
            // grid.
            if (unit == null)
            {
                newBroadCastUnit.DestroyGameObject();
                continue;
            }
            unit.transform.parent = m_Grid.transform;
            unit.transform.localPosition = Vector3.zero;
            unit.SetGameObjectActive(true);
            unit.InitializeData(currentBroadCast);
        }
        // Lays out all children once, after every clone has been parented.
        m_Grid.Reposition();
        receivedActive.DestroyGameObject();
    }

    void OnCloseBtnClick(GameObject receivedActive)
    {
        // Removing the handler first stops a second click from starting another close.
        UIEventListener.Get(receivedActive).onClick = null;
        StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, null));
    }

    /// <summary>
    /// Hides the base Create and loads this window as a root UI on the window layer from the
    /// WorldMap group.
    /// </summary>
    public static new void Create(MonoBehaviour mono, Transform parentTransForm)
    {
        UIBase<WorldBroadCastUI>.CreateRootUI(mono, false, GLoader.TargetLayer.WINDOW, "WorldMap", typeof(WorldBroadCastUI).Name);
    }
}
