/*
 * Shows patch download progress each frame from InternetManager.currentPatchManage, and hides the
 * label and slider when there is nothing to process.
 */
using UnityEngine;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/Interlude/InterludeAnima")]
public class InterludeAnima : MonoBehaviour
{	
	public UILabel		m_UpdateLabel		= null;
	public UISlider 	m_UpdateSlider 		= null;
	public UILabel 		m_UpdateSliderLabel = null;
//------------------------------------------------
// 针对更新的刷新
//------------------------------------------------
	private void Update()
	{		
		InternetManager currentPatchManage	= InternetManager.currentPatchManage;
		if(currentPatchManage == null)
			return;
			
		// With no patch manager nothing is touched; a zero process count hides both widgets and
		// skips the text updates.
		if(currentPatchManage.totalProcessCount == 0)
		{
			Unity3DTools.SetGameObjectActive(m_UpdateLabel,false);
			Unity3DTools.SetGameObjectActive(m_UpdateSlider,false);
			return;
		}
		else
		{
			Unity3DTools.SetGameObjectActive(m_UpdateLabel,true);
			Unity3DTools.SetGameObjectActive(m_UpdateSlider,true);
		}
		
		m_UpdateLabel.text 			= currentPatchManage.processLabel;

		float currentDownLoadRate	= currentPatchManage.currentDownLoadRate;
		m_UpdateSlider.sliderValue 	= currentDownLoadRate;
		// P1 formats the 0–1 rate as a percent with one decimal, so 0.375 shows as 37.5%.
		m_UpdateSliderLabel.text	= currentDownLoadRate.ToString("P1");
	}
}
