/*
 * Shows a scrollable grid of twenty emote icons and reports the one that is picked. SetEmot loads
 * the EmotIcon prefab. Its callback removes the icons left from any earlier call, clones the
 * prefab into the grid and names each clone after its sprite. A click sends that name to
 * m_Target's m_TargetMethod when both are set, then hides the panel without destroying it, so
 * SetEmot can run again.
 */
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

#region EmotScroll
[AddComponentMenu(null)]
public class EmotScroll : MonoBehaviour
{
    /// <summary>
    /// 表情Panel
    /// </summary>
    public UIDraggablePanel m_Darg;

    /// <summary>
    /// 可為 null
    /// </summary>
    [HideInInspector]
    public GameObject m_Target = null;

    /// <summary>
    /// 可為 null
    /// </summary>
    [HideInInspector]
    public String m_TargetMethod = null;

    /// <summary>
    /// 當前表情Icon物件列表
    /// </summary>
    private List<GameObject> m_CurrentEmotIconList = new List<GameObject>();

    public void SetEmot()
    {
        DownLoadManage.LoadUI(
            this, GLoader.TargetLayer.MessageLayerOne, "Chat",
            "EmotIcon",
            onAtlasEmotIconLoadFinsih);
    }

    private void onAtlasEmotIconLoadFinsih(GameObject receivedActive)
    {
        //清理舊的已載入列表
        foreach (GameObject tempGObj in m_CurrentEmotIconList)
        {
            Unity3DTools.DestroyGameObject(tempGObj);
        }
        m_CurrentEmotIconList.Clear();

        Unity3DTools.SetGameObjectActive(receivedActive, false);

        UIGrid grid = m_Darg.GetComponentInChildren<UIGrid>();

        // i runs from 1 to 20 and D2 pads it, so the names go e_101, e_102 … e_120. The sprite and
        // the GameObject share the name so onConfirm can read it back from the clicked object.
        for (int i = 1; i <= 20; i++)
        {
            GameObject tempGObj = Instantiate(receivedActive) as GameObject;
            {
                tempGObj.transform.parent = grid.transform;
                tempGObj.transform.localPosition = Vector3.zero;

                UIDragPanelContents tempUIDragPanelContent = tempGObj.AddComponent<UIDragPanelContents>();
                tempUIDragPanelContent.draggablePanel = m_Darg;

                UIEventListener tempUIEventListener = tempGObj.AddComponent<UIEventListener>();
                tempUIEventListener.onClick = onConfirm;

                Unity3DTools.SetGameObjectActive(tempGObj);

                string tempName = string.Format("e_1{0:D2}", i);

                tempGObj.GetComponentInChildren<UISprite>().spriteName = tempName;

                tempGObj.name = tempName;

                //記錄以便下次清理
                m_CurrentEmotIconList.Add(tempGObj);
            }
        }
        Unity3DTools.DestroyGameObject(receivedActive);

        grid.repositionNow = true;
    }

    /// <summary>
    /// 確認
    /// </summary>
    /// <param name="receivedActive"></param>
    private void onConfirm(GameObject receivedActive)
    {
        #region 送表情得指定方法
        if (m_Target != null && !String.IsNullOrEmpty(m_TargetMethod))
        {
            // No SendMessageOptions is given, so Unity's default RequireReceiver applies and logs
            // an error if the target lacks the method.
            m_Target.SendMessage(
                m_TargetMethod, receivedActive.name);
        }
        #endregion

        Unity3DTools.SetGameObjectActive(this.gameObject, false);
    }
}
#endregion
