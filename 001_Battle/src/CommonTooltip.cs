/*
 * Attaches a press-driven tooltip to a GameObject. Create adds the component or reuses the one
 * already there, then stores the message and placement flag. It also adds a trigger BoxCollider
 * when the object has none. OnPress then passes either the message or an empty string to
 * UITooltip. CreateTipWithBoxPosSize sizes that collider, and the two label helpers work out
 * collider values from a UILabel. Remove takes away only the tooltip component.
 */
using UnityEngine;

using ObleFen.Communication;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;


using ObleFen.GameManager;


public class CommonTooltip : MonoBehaviour
{
    private string m_Message= string.Empty;
    /// <summary>
    /// Picks the UITooltip call in OnPress: true uses ShowText, false uses ShowTextUnderObj.
    /// </summary>
    private bool m_bDefault = true;

    /// <summary>
    /// A true argument shows the stored message. A false argument sends an empty string through the
    /// same call.
    /// </summary>
    private void OnPress(bool bReceived)
    {
        string sTmpString = string.Empty;
        if (true == bReceived)
        {
            sTmpString = m_Message;
        }

        if (true == m_bDefault)
        {
            UITooltip.ShowText(sTmpString);
        }else{
            UITooltip.ShowTextUnderObj(sTmpString);
        }
    }

    static public CommonTooltip Create(GameObject receivedActive, string pMessage) { return Create(receivedActive, pMessage, true); }

    static public CommonTooltip Create(GameObject receivedActive, string pMessage, bool defaultlocation)
    {
        // A null object or an empty message returns null and adds nothing.
        if (null == receivedActive || string.Empty == pMessage)
        {
            return null;
        }

        CommonTooltip sTmp = receivedActive.GetComponent<CommonTooltip>();
        if (null == sTmp)
        {
            sTmp = receivedActive.AddComponent<CommonTooltip>();
        }
        sTmp.m_Message = pMessage;
        sTmp.m_bDefault = defaultlocation;

        BoxCollider sBox = receivedActive.GetComponent<BoxCollider>();
        // The z center of -1 is set only on a collider added here. A collider that is already
        // there keeps its own settings.
        if (sBox == null)
        {
            sBox = receivedActive.AddComponent<BoxCollider>();
            sBox.isTrigger = true;
            sBox.center = new Vector3(sBox.center.x, sBox.center.y, -1);
        }

        return sTmp;
    }

    static public CommonTooltip CreateTipWithBoxPosSize(GameObject receivedActive, string pMessage, bool defaultlocation, Vector3 boxsize, Vector3 boxpos)
    {
        // A collider that Create has just added is reused here, and the size and center below
        // overwrite its -1 z center.
        CommonTooltip sTmp = Create(receivedActive, pMessage, defaultlocation);

        BoxCollider sBox = receivedActive.GetComponent<BoxCollider>();
        if (sBox == null)
        {
            sBox = receivedActive.AddComponent<BoxCollider>();
            sBox.isTrigger = true;
        }

        sBox.size = boxsize;
        sBox.center = boxpos;
        
        return sTmp;
    }

    static public void Remove(GameObject receivedActive)
    {
        if (null == receivedActive)
        {
            return;
        }

        CommonTooltip sTmp = receivedActive.GetComponent<CommonTooltip>();
        if (null == sTmp)
        {
            return;
        }

        // The BoxCollider added by Create stays on the object.
        Unity3DTools.DestroyMonoBehaviour(sTmp);
    }

    static public Vector3 GetLabelTipBoxSize(UILabel label)
    {
        return new Vector3(label.relativeSize.x, label.relativeSize.y, 1);
    }

    /// <summary>
    /// Multiplies across axes and uses a fixed z of -20. For example, relativeSize (4, 1) with
    /// pivotOffset (0.5, -0.5) gives (-2, 0.5, -20).
    /// </summary>
    static public Vector3 GetLabelTipBoxPos(UILabel label)
    {
        return new Vector3(label.relativeSize.x * label.pivotOffset.y, label.relativeSize.y * label.pivotOffset.x, -20);
    }
}
