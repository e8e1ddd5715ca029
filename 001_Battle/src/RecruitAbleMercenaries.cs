using ObleFen.GameData;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;
using UnityEngine;

/// <summary>
/// 모집에서 Able 시스템.
/// </summary>
[AddComponentMenu("ObleFen/Recruit/AbleMercenaries")]
public class RecruitAbleMercenaries : MonoBehaviour 
{
    /// <summary>
    /// 드래그 가능한 패널.
    /// </summary>
    public UIDraggablePanel m_DragPanel;
    /// <summary>
    /// 드래그 가능한 패널 그리드.
    /// </summary>
    public UIGrid m_DragPanelGrid;
    /// <summary>
    /// 리턴용 버튼.
    /// </summary>
    public UIEventListener m_ReturnButton;
    /// <summary>
    /// 희귀도 라벨.
    /// </summary>
    public UILabel m_RarityLabel;
    /// <summary>
    /// 이름 라벨.
    /// </summary>
    public UILabel m_NameLabel;
    /// <summary>
    /// 인종 라벨 (백인,아시아인,싱글인).
    /// </summary>
    public UILabel m_RaceLabel;
    /// <summary>
    /// 군병과(보병,궁병,기병,공병,수군).
    /// </summary>
    public UILabel m_ArmyLabel;

    /// <summary>
    /// 개체중인 해당 인스턴스의 뽑기값.
    /// </summary>
    [HideInInspector]
    private CurrencyType m_CurrentType;
    /// <summary>
    /// 모집 가능한 복합 용병 객체 .
    /// </summary>
    [HideInInspector]
    private RecruitComplexAbleMercenary m_RecruitComplexAbleMercenary;
    /// <summary>
    /// 모집 용병을 보여 주는 곳.
    /// </summary>
    public RecruitMercenaryShow m_RecruitMercenaryShow;

    /// <summary>
    /// 모집 가능한 UI를 엽니다.
    /// </summary>
    /// <param name="openType">열림 형태.</param>
    public void openWith(CurrencyType openType)
    {
        // Each caption comes from the string table by id; a missing entry shows an empty label
        // instead of failing.
        var nameData = _STRINGDATA_.GetData(11501);
        m_NameLabel.text = nameData == null ? string.Empty : nameData.pString;
        var raceData = _STRINGDATA_.GetData(11503);
        m_RaceLabel.text = raceData == null ? string.Empty : raceData.pString;
        var rarityData = _STRINGDATA_.GetData(9067);
        m_RarityLabel.text = rarityData == null ? string.Empty : rarityData.pString;
        var armyData = _STRINGDATA_.GetData(9068);
        m_ArmyLabel.text = armyData == null ? string.Empty : armyData.pString;

        // The return handler and currency type must be set before setListener, because the server
        // request reads m_CurrentType.
        m_ReturnButton.onClick = onReturnButtonClick;
        m_CurrentType = openType;

        setListener();
    }

    /// <summary>
    /// 리스너 설정.
    /// </summary>
    private void setListener()
    {
        // Rows from an earlier opening are destroyed first, so reopening never duplicates the
        // list.
        foreach (var component in m_DragPanel.GetComponentsInChildren<RecruitAbleUnit>(true))
        {
            Unity3DTools.DestroyGameObject(component);
        }
        var processData = _STRINGDATA_.GetData(259);
        // The request runs from the processing message's callback, so the message is up while
        // waiting and is closed at the end of the load callback.
        Message.processMessage(this, processData == null ? string.Empty : processData.pString, onProcessStart);
    }

    private void onProcessStart()
    {
        var sendData = ClientParams.pushSID();
        // The currency type goes to the server as its unsigned numeric value, for example 2
        // becomes "2".
        sendData.Add("currencytype", ((uint)m_CurrentType).ToString());
        RequestFlowManager.postRequest("merccomplexrecruitable_.php", sendData, onConnectServerFinish);
    }
    /// <summary>
    ///  서버통신 완료.
    /// </summary>
    /// <param name="receivedParams"></param>
    private void onConnectServerFinish(BaseParams receivedParams)
    {
        m_RecruitComplexAbleMercenary = new RecruitComplexAbleMercenary(receivedParams.jsonObject);
        // The row prefab is loaded only after the reply is parsed, because its callback needs the
        // recruitable id list.
        DownLoadManage.LoadUI(this, GLoader.TargetLayer.Instance, "Recruit", typeof(RecruitAbleUnit).Name, onRecruitAbleUnitLoadFinish, null);
    }
    /// <summary>
    /// , 리크루트 가능한 유닛 로드 완료.
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onRecruitAbleUnitLoadFinish(GameObject receivedActive)
    {
        // The loaded template is kept inactive and only cloned; it is destroyed once every clone
        // exists.
        receivedActive.SetActive(false);

        var instanceString = typeof (RecruitAbleUnit).Name;
        var allRecruitablemercList = _MERCENARYDATA_.GetDataList(m_RecruitComplexAbleMercenary.allrecruitablemerc);

        // Start Sorting 시작
        RecruitAbleUnit centerObject = null;
        foreach (var mercenaryData in allRecruitablemercList)
        {
            var clone = Instantiate(receivedActive) as GameObject;

            // The name carries rarity and id, for example rarity 3 and id 120 give
            // "RecruitAbleUnit_3+120".
            clone.name = instanceString + "_" + (int)mercenaryData.rarity + "+" + mercenaryData.uId;

            // Clones are parented under the grid at the origin; the grid places them when
            // repositionNow is set after the loop.
            clone.transform.parent = m_DragPanelGrid.transform;
            clone.transform.localPosition = Vector3.zero;

            // Each row forwards drags to the panel so the list scrolls when a row is dragged.
            var dragPanelContents = clone.AddComponent<UIDragPanelContents>();
            dragPanelContents.draggablePanel = m_DragPanel;
            clone.SetActive(true);

            var recruitAbleUnit = clone.GetComponent<RecruitAbleUnit>();
            recruitAbleUnit.currentMercenary = mercenaryData;
			recruitAbleUnit.SetRecuitMercenaryShow(m_RecruitMercenaryShow);

            // The first row starts as the pick; later rows replace it when their rarity is lower,
            // or equal with a lower id, and rarity -1 never wins through these comparisons.
            if (centerObject == null)
                centerObject = recruitAbleUnit;

            // 편의성을 위해 매번 처리됨....
            // 현재 뽑기 가능한 타입에 대한 결과......
            if (mercenaryData.rarity < centerObject.currentMercenary.rarity && (int)mercenaryData.rarity != -1)
                centerObject = recruitAbleUnit;
            else if (mercenaryData.rarity == centerObject.currentMercenary.rarity
               && (int)mercenaryData.rarity != -1 && mercenaryData.uId < centerObject.currentMercenary.uId)
                centerObject = recruitAbleUnit;

            // Able Unit의 Button으로 UIEvent Listener 추가.
            var cloneEventListener = clone.AddComponent<UIEventListener>();
            cloneEventListener.onClick = recruitAbleUnit.onButtonClick;
        }

        // Repositioning is requested once after all rows exist instead of per clone.
        m_DragPanelGrid.repositionNow = true;
        // 최초로 표시되어 있는 모집 가능 표시 부문.
        if (centerObject != null)
            centerObject.onButtonClick(centerObject.gameObject);
        // End Sorting 종료

        Unity3DTools.DestroyGameObject(receivedActive);

        // Closes the processing message opened in setListener; it closes only if the load callback
        // reaches this point.
        Message.destroyCurrent();
    }

    /// <summary>
    /// 리턴 버튼.
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onReturnButtonClick(GameObject receivedActive)
    {
        // This screen is destroyed and the recruit bar is shown again and restarted with the
        // default currency type.
        Unity3DTools.DestroyGameObject(this);
        Unity3DTools.SetGameObjectActive(RecruitBar.self, true);

        var object_RecruitBar = RecruitBar.self;
        if (object_RecruitBar != null)
            object_RecruitBar.StartWithType(default(CurrencyType));
    }
}
