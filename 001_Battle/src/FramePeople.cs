/*
 * Shows a tooltip while this frame is pressed, filling the population string with the current and
 * maximum people label texts, and clears it on release.
 */
using UnityEngine;

using ObleFen.GameData;

public class FramePeople : MonoBehaviour {

	#region - Public define -

	public UILabel nowPeople;
	public UILabel maxPeople;
	
	#endregion - Public define - End

	/// <c> ----------- Tooltip function(Unity Event) ----------- </c>

	void OnPress(bool bReceived)
	{
		if (bReceived == false) {
			UITooltip.ShowText(string.Empty);
		} else {
			string _String = string.Format(SQLString._STRINGDATA_.GetData((uint)SQLString.PUBLIC.FRAMEUNIT_SHOW_POPULATION).pString, nowPeople.text, maxPeople.text);
			UITooltip.ShowText(_String);
		}
	}
}
