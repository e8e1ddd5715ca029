/*
 * Shows the time left until endTime, measured against server time, in a label every frame. Once
 * endTime is unset or has passed, updates stop and the label keeps its last text.
 */
using System;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using static ObleFen.GameManager.GLoader;
using UnityEngine;

public class CountdownTimers : MonoBehaviour {

	public UILabel countdownTimers;
	public DateTime endTime = DateTime.MinValue;

	public string stringData = string.Empty;

	private string pTimeDay = string.Empty;
	void Awake()
	{
		pTimeDay = SQLString._STRINGDATA_.GetString(103);
	}
	void Update()
	{
		DateTime now = ClientParams.NOWSERVERUTCTIME;
		if(endTime == DateTime.MinValue || countdownTimers == null || endTime.Ticks < now.Ticks) return;

		TimeSpan ts = endTime - now; 
		// With 1 day and 2:03:04 left, the day count fills the pTimeDay format and the rest reads
		// 02:03:04. With under a day left, the day part is dropped.
		countdownTimers.text = ts.Days > 0 ? string.Format("{0} {1} {2}:{3}:{4}", stringData, string.Format(pTimeDay,ts.Days), ts.Hours.ToString("D2"), ts.Minutes.ToString("D2"), ts.Seconds.ToString("D2")) : 
			string.Format("{0} {1}:{2}:{3}", stringData, ts.Hours.ToString("D2"), ts.Minutes.ToString("D2"), ts.Seconds.ToString("D2"));
	}
}
