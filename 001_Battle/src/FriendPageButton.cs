/*
 * A tab button for the friend window. Setting targetType loads the word atlas and shows the label
 * sprite named after that page type. The static onSelected handler swaps the tab background
 * between the "Positive" and "Negative" sprites when the friend window exists. When a tab is
 * selected, it also hands that tab's page type to the window.
 */
using System;
using UnityEngine;

using ObleFen.GameManager;
using ObleFen.GameManager.Friend;

[AddComponentMenu("ObleFen/Friend/PageButton")]
public class FriendPageButton : MonoBehaviour {
	
	public UISprite m_TheBackgroundSprite	= null;
	public UISprite m_TheLabelSprite		= null;
	[HideInInspector]
	private FriendPageType m_TargetType;
	public FriendPageType targetType {
		get { return m_TargetType; }
		set {
			m_TargetType = value;
			setSprite();
		}
	}
	
	#region Methods
	void setSprite() {
		DownLoadManage.LoadUnit(	m_TheLabelSprite,
								true,
								DownLoadManage.ResourceType.IMAGEFONT,
								"PictureFont",
								FriendWND.TargetFloder,
								"Word",
								onLabelSpriteAtlasLoadFinish);
	}
	
	private void onLabelSpriteAtlasLoadFinish(GameObject receivedActive) {
		UIAtlas sourceAtals = receivedActive.GetComponent<UIAtlas>() as UIAtlas;
		
		m_TheLabelSprite.atlas = sourceAtals;
		// The sprite name is the enum member's name, so each FriendPageType value needs a sprite
		// of exactly that name in the word atlas.
		m_TheLabelSprite.spriteName = Enum.GetName(typeof(FriendPageType), m_TargetType);
		
		m_TheLabelSprite.MakePixelPerfect();
	}
	
	#endregion
	
	#region FriendPageButton.Event
	public static void onSelected(bool bSelect) {
		// The handler is static and finds its tab through the checkbox that raised the current
		// event, then reads the FriendPageButton on that checkbox's game object.
		UICheckbox 			current = UICheckbox.current as UICheckbox;
		FriendPageButton		theFriendPageButton = current.gameObject.GetComponent<FriendPageButton>() as FriendPageButton;
		
		if(FriendWND.self != null) {
			bool	bIsSelected = bSelect;
			DownLoadManage.LoadUnit(	theFriendPageButton.m_TheBackgroundSprite,
									true,
									DownLoadManage.ResourceType.TEXTURE,
									"Common",
									"ActiveButton",
								(GameObject receivedActive) => {
	
									UIAtlas sourceAtals = receivedActive.GetComponent<UIAtlas>() as UIAtlas;
									
									theFriendPageButton.m_TheBackgroundSprite.atlas = sourceAtals;
									theFriendPageButton.m_TheBackgroundSprite.spriteName	= (bIsSelected)? "Positive" : "Negative";
									
									theFriendPageButton.m_TheBackgroundSprite.MakePixelPerfect();
									});
			
			// The window's page type changes at once, without waiting for the background atlas
			// load; deselecting a tab leaves selectedType unchanged.
			if(bIsSelected) {
				FriendWND.self.selectedType = theFriendPageButton.m_TargetType;
			}
		}
	}
	#endregion
}
