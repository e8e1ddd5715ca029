/*
 * Shows a buff's end time in a label when that time is still later than the server clock.
 */
using UnityEngine;
using System;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.Client;

[AddComponentMenu("ObleFen/Store/ItemBtnInfo")]
public class ItemBtnInfo : MonoBehaviour
{

    public UILabel InfoLabel;

    private _STRINGDATA_ StringData;

    public DateTime BuffTime;

    void Start()
    {
        StringData = _STRINGDATA_.GetData(13018);

        // Time already passed leaves the label text unchanged.
        if (BuffTime > ClientParams.NOWSERVERUTCTIME)
        {
            InfoLabel.text = string.Format(StringData.pString, BuffTime.ToString("yyyy/MM/dd HH:mm:ss"));
        }
    }
}
