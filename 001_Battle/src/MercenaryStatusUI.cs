/*
 * Holds the force-type icon, HP slider and HP label of a mercenary force's compact status display.
 * The icon and the slider each have a stored local position that is kept in step with their
 * transform. Setting the position moves the widget if it exists. Reading the position refreshes
 * the stored value from the widget's current transform. Assigning a widget moves it to the stored
 * position.
 */
using UnityEngine;

/// <summary>
/// 傭兵兵団簡易ステータスUI
/// </summary>
[AddComponentMenu("ObleFen/Battle/MercenaryStatusUI")]
public class MercenaryStatusUI : MonoBehaviour
{
	[SerializeField][HideInInspector]private UISprite m_MercenaryForceSprite;			// 兵種アイコン
	[HideInInspector][SerializeField]private Vector3  m_MercenaryForceSpritePosition = Vector3.zero;			
	public Vector3 mercenaryForceSpritePosition { 
		set{ 
			m_MercenaryForceSpritePosition = value;
			if(m_MercenaryForceSprite != null){
				m_MercenaryForceSprite.transform.localPosition = m_MercenaryForceSpritePosition;
			}
		} 
		get{
			if(m_MercenaryForceSprite != null){
				// Reading copies the live position back, so a widget that was moved elsewhere
				// shows up in the serialized value.
				m_MercenaryForceSpritePosition = m_MercenaryForceSprite.transform.localPosition;
			}
			return m_MercenaryForceSpritePosition;
		}
	}
	public UISprite mercenaryForceSprite { 
		set{ 
			// Example: set the position to (10,0,0) while no sprite is assigned, then assign a
			// sprite, and it is placed at (10,0,0).
			m_MercenaryForceSprite = value;
			if(m_MercenaryForceSprite != null){
				m_MercenaryForceSprite.transform.localPosition = m_MercenaryForceSpritePosition;
			}
		} 
		get{ return m_MercenaryForceSprite; }
	}

	[HideInInspector][SerializeField]private UISlider m_MercenaryHPSlider;					// HPスライダー
	[HideInInspector][SerializeField]private Vector3  m_MercenaryHPSliderPosition = Vector3.zero;
	public Vector3 mercenaryHPSliderPosition { 
		set{ 
			m_MercenaryHPSliderPosition = value;
			if(m_MercenaryHPSlider != null){
				m_MercenaryHPSlider.transform.localPosition = m_MercenaryHPSliderPosition;
			}
		} 
		get{
			if(m_MercenaryHPSlider != null){
				m_MercenaryHPSliderPosition = m_MercenaryHPSlider.transform.localPosition;
			}
			return m_MercenaryHPSliderPosition;
		}
	}
	public UISlider mercenaryHPSlider{ 
		set{ 
			m_MercenaryHPSlider = value; 
			if(m_MercenaryHPSlider != null){
				m_MercenaryHPSlider.transform.localPosition = m_MercenaryHPSliderPosition;
			}
		} 
		get{ return m_MercenaryHPSlider; }
	}
	
	[HideInInspector][SerializeField]private UILabel m_MercenaryHPLabel;					// HP表示ラベル
	public UILabel mercenaryHPLabel { 
		set{ m_MercenaryHPLabel = value; } 
		get{ return m_MercenaryHPLabel; }
	}
}
