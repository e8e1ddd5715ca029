/*
 * Counts down, on this object's UILabel, the time left until a mercenary's adventure ends. It
 * measures against the server UTC clock each frame. When the time runs out it asks the mercenary
 * details panel to refresh, drops both references and hides itself. Nothing runs while the end
 * time still equals DateTime.MinValue.
 */
using UnityEngine;
using System;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.User;
using ObleFen.GameData;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;

[AddComponentMenu("")]
public class AdventureTime : MonoBehaviour
{

    [HideInInspector]
    MercenaryUnit m_MercData;

    [HideInInspector]
    MercenaryDetails_Activits m_MercDetailActivits;

    [HideInInspector]
    DateTime AdventOverTime = DateTime.MinValue;

    public MercenaryUnit mercData
    {
        get
        {
            return m_MercData;
        }
        set
        {
            m_MercData = value;
            // A new mercenary resets the end time to MinValue, so Update stays idle until an end
            // time is held again.
            AdventOverTime = DateTime.MinValue;
        }
    }

    public MercenaryDetails_Activits mercDetailActivits
    {
        set
        {
            m_MercDetailActivits = value;
        }
    }

    void Update()
    {
        if (m_MercDetailActivits == null || m_MercData == null || AdventOverTime == DateTime.MinValue) return;
        var ServerTime = ClientParams.NOWSERVERUTCTIME;
        if (AdventOverTime > ServerTime)
        {
            TimeSpan OverTime = AdventOverTime - ServerTime;
            // The remaining span is added as seconds to DateTime's zero value so that "HH:mm:ss"
            // can format it. For example, 3725 seconds shows as 01:02:05. The day part is not
            // shown, so a span of a day or more wraps.
            DateTime time = (default(DateTime)).AddSeconds(OverTime.TotalSeconds);
            gameObject.GetComponent<UILabel>().text = time.ToString("HH:mm:ss");
        }
        else if (AdventOverTime <= ServerTime)
        {

            MercenaryDetails itemDetail = MercenaryDetails.self;
            if (itemDetail != null) itemDetail.mercUpDate();

            m_MercDetailActivits = null;
            m_MercData = null;
            Unity3DTools.SetGameObjectActive(gameObject, false);
        }
    }
}
