/*
 * Holds inspector references for a guild text input: send button, mask and input field.
 */
using UnityEngine;
using ObleFen.GameManager;

[AddComponentMenu("ObleFen/Guild_Controll/GuildInfo_Input")]
public class GuildInfo_Input : MonoBehaviour
{
		public UIEventListener	SendBtn;
		public GameObject m_Mask;
		public UIInput		InFo_Input;
		
	
}
