/*
 * Counts down to a collection end time on the UILabel of the same object, and hides the object
 * once the server's UTC time reaches that end time.
 */
using System;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Mercenary;
using UnityEngine;

[AddComponentMenu("ObleFen/Mercenary/ConscriptTime")]
public class ConscriptTime : MonoBehaviour
{
    private MercenaryUnit m_MercData;
    
    public MercenaryUnit mercData
    {
        get { return m_MercData; }
        set { m_MercData = value; }
    }
    
    [HideInInspector]
    private MercenaryDetails_Activits m_MercDetail;
    public MercenaryDetails_Activits mercDetail
    {
        set { m_MercDetail = value;}
    }

    //征收结束的时间
    DateTime ConscriptOverTime = DateTime.MinValue;

    /// <summary>
    /// Nothing happens until the detail view, the mercenary and an end time other than
    /// DateTime.MinValue are all set.
    /// </summary>
    void Update()
    {
        //向创建者查询过数据，才开始刷新时间
        if (m_MercDetail == null || m_MercData == null || ConscriptOverTime == DateTime.MinValue)
        {
            return;
        }
        
        DateTime _ServrTimeNow = ClientParams.NOWSERVERUTCTIME;
        //剩余时间
        if (ConscriptOverTime > _ServrTimeNow)
        {
            var span = ConscriptOverTime - _ServrTimeNow;
            // The span is added to DateTime.MinValue so that HH:mm:ss can print it. For example,
            // 3725 s shows 01:02:05. Only the hours within a day appear, so 90000 s shows
            // 01:00:00.
            this.gameObject.GetComponent<UILabel>().text = DateTime.MinValue.AddSeconds(span.TotalSeconds).ToString("HH:mm:ss");
        }
        //要是到结束时间了就关闭页面
        else if (ConscriptOverTime <= _ServrTimeNow)
        {
            // Clearing both references makes later Update calls return at the first check.
            m_MercDetail = null;
            m_MercData = null;
            gameObject.SetActive(false);
        }
    }
}
