/*
 * Manages the mercenary list panel's background sprite: its type, pivot and position, and the
 * folder, atlas and sprite names it is loaded from. Changing a name goes through backgroundReset.
 * That method either clears the sprite when a name is missing, or loads the atlas asynchronously
 * and sizes the sprite from its atlas rectangles. reloadFinishCall is raised after clearing and
 * after a load completes.
 */
using UnityEngine;
using System;
using ObleFen.GameManager;

[ExecuteInEditMode]
[AddComponentMenu("ObleFen/Battle/BattleMercenaryList")]
public class BattleMercenaryList : MonoBehaviour
{
	#region Variable
	[HideInInspector][SerializeField]
	UISprite m_Background = null;
	public UISprite background
	{
		get { return this.m_Background; }
		set
		{
			m_Background = value;

			// A newly assigned sprite is only repositioned, or cleared if a name is missing; no
			// atlas load is started.
			backgroundReset(false);
		}
	}

	public UISprite.Type backgroundType
	{
		get
		{ 
			if(this.m_Background == null) 
				return UISprite.Type.Simple; 
			return this.m_Background.type; 
		}
		set
		{ 
			if(this.m_Background == null) return;
			this.m_Background.type = value;
		}
	}

	public UIWidget.Pivot backgroundPivot
	{
		get
		{ 
			if(this.m_Background == null) 
			    return UIWidget.Pivot.Center; 
			return this.m_Background.pivot; 
		}
		set
		{ 
			if(this.m_Background == null) return;
			m_Background.pivot = value;
			// The stored center is re-applied after the pivot changes.
			m_Background.transform.localPosition = m_BackgroundCenter;
		}
	}

	[SerializeField]
	[HideInInspector]
	Vector3 m_BackgroundCenter = Vector3.zero; 
	public Vector3 backgroundCenter
	{
		get
		{
			if(m_Background != null) 
				m_BackgroundCenter = m_Background.transform.localPosition;
			
			return m_BackgroundCenter;
		}
		set
		{
			m_BackgroundCenter = value;
			if(m_Background != null) 
				m_Background.transform.localPosition = m_BackgroundCenter;
		}
	}

	[SerializeField]
	[HideInInspector]
	string m_BackgroundFolder = string.Empty;
	public string backgroundFolder
	{
		get { return this.m_BackgroundFolder; }
		set 
		{
			bool bForceReload = false;
			// Reloads only when the folder actually changes; the atlas name setter below follows
			// the same rule. Setting the same value only repositions the sprite.
			if(m_BackgroundFolder != value) bForceReload = true;

			m_BackgroundFolder = value;
			
			this.backgroundReset(bForceReload);
		}
	}

	[HideInInspector]
	[SerializeField]
	string m_BackgroundAtlasName = string.Empty;
	public string backgroundAtlasName
	{
		get { return this.m_BackgroundAtlasName; }
		set 
		{ 
			bool bForceReload = false;
			if(m_BackgroundAtlasName != value) bForceReload = true;

			m_BackgroundAtlasName = value;
			
			this.backgroundReset(bForceReload);
		}
	}

	[HideInInspector]
	Vector2 m_BaseRectSize = Vector2.zero;
	public Vector2 baseRectSize { get { return m_BaseRectSize; } }

	[SerializeField]
	[HideInInspector]
	string m_BackgroundSpriteName = string.Empty;
	public string backgroundSpriteName
	{
		get { return this.m_BackgroundSpriteName; }
		set 
		{ 
			m_BackgroundSpriteName = value;
			
			// A sprite name change always forces a reload, even when the name is the same.
			this.backgroundReset(true);
		}
	}

	[HideInInspector]
	public GLoader.voidListener reloadFinishCall;
	#endregion

	#region Function
	/// <summary>
	/// Does nothing when no background is assigned, and then does not raise reloadFinishCall
	/// either. With all names set and bReload false, it only repositions.
	/// </summary>
	public void backgroundReset(bool bReload)
	{
		if(m_Background != null)
		{
			m_Background.transform.localPosition = m_BackgroundCenter;

			if(string.IsNullOrEmpty(m_BackgroundFolder) || 
			   string.IsNullOrEmpty(m_BackgroundAtlasName) ||
			   string.IsNullOrEmpty(m_BackgroundSpriteName))
			{
				m_Background.atlas = null;
				m_Background.spriteName = string.Empty;

				if(reloadFinishCall != null)
					reloadFinishCall();
			}
			else
			{
				if(bReload)
				{
					DownLoadManage.LoadUnit(this, true,
					                        DownLoadManage.ResourceType.INGAME_RESOURCE,
					                        m_BackgroundFolder,
					                        m_BackgroundAtlasName,
					                        (GameObject receivedObject) =>
					{
						UIAtlas theAtlas = receivedObject.GetComponent<UIAtlas>();
						m_Background.atlas = theAtlas;
						// The title sprite name is replaced with "garrisonedit" when the world map
						// has no current unit or the current unit is the default town. The field
						// itself is overwritten, so later reloads request the new name.
						if(m_BackgroundSpriteName == "font_select_mercenary_title" && WorldMapManager.self != null)
						{
							if(WorldMapManager.self.currentMapUnit == null) 
								m_BackgroundSpriteName = "garrisonedit";
							else if(WorldMapManager.self.currentMapUnit.worldUnit.ID == (ulong)WorldMapManager.self.UserInfoUI.currentDefaultTown.wId)
								m_BackgroundSpriteName = "garrisonedit";
						}
						m_Background.spriteName = m_BackgroundSpriteName;
						UIAtlas.Sprite theSprite = m_Background.GetAtlasSprite();
						if(theSprite != null)
						{
							Rect theInner = theSprite.inner;
							Rect theOuter = theSprite.outer;
							if(m_Background.type == UISprite.Type.Sliced)
							{
								// A sliced sprite takes the outer width minus the inner width, and
								// the inner height. For example, outer width 100 with an inner 60
								// by 40 gives a base size of (40,40), which becomes the x and y
								// scale.
								m_BaseRectSize = new Vector2(theOuter.width - theInner.width, theInner.height);
								m_Background.transform.localScale = new Vector3(m_BaseRectSize.x, m_BaseRectSize.y, 1.0f);
							}
							else
							{
								m_BaseRectSize = new Vector2(theInner.width, theInner.height);
								m_Background.transform.localScale = new Vector3(m_BaseRectSize.x, m_BaseRectSize.y, 1.0f);
							}
						}
						else
						{
							// If the atlas lacks the sprite, the background is left blank, but the
							// finish callback still runs.
							m_Background.atlas = null;
							m_Background.spriteName = string.Empty;
						}
						m_Background.MakePixelPerfect();

						if(reloadFinishCall != null)
							reloadFinishCall();
					});
				}
			}
		}
	}
	#endregion
}
