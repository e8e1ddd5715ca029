/*
 * Shows details of the world-map unit selected in WorldMapManager while the frame's WorldLordsInfo
 * panel is active. LateUpdate compares the manager's selection with the unit last displayed: a
 * cleared selection sends the frame back to the Command panel, and a new selection refills the
 * labels, picture and action button. The action button checks the garrison on units of another
 * country, replaces the garrison on the player's default town, and is hidden for same-country,
 * countryless or unlisted units. Exit only clears the selection, and LateUpdate then closes the
 * panel.
 */
using UnityEngine;
using System.Security;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Client;
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.Utilities;

[RequireComponent (typeof (MainControll_Base))]
[AddComponentMenu("ObleFen/MainControll/WorldLordsInfo")]
public class MainControll_WorldLordsInfo : MonoBehaviour 
{
	public UIEventListener ExitButton;
	
	public UIEventListener AttackButton;
	
	public UILabel m_TownLevelLabel;
	
	public UILabel m_TownNameLabel;
	
	public UILabel m_OwnerNameLabel;
	
	public UILabel m_OwnerLevelLabel;
	
	public UILabel m_OwnerGuildNameLabel;
	
	public UILabel TimeLabel;
	
	public UILabel CoordinateLabel;
	
	public UISprite Pic;
	
	public UISprite m_AttackButtonPic;
	
	/// <summary>
	/// Last unit shown. It is compared every frame, so the panel is refilled only when the
	/// selection changes.
	/// </summary>
	private WorldMapUnit m_DisplayWordMapUnit;
	
	/// <summary>
	/// Read once at Start; its wId is compared with world unit IDs to find the player's own town.
	/// </summary>
	private TownUnit m_CurrentDefaultTown;
	
	private void Start()
	{
		TownParams townParam = GData.Instance.GetParam<TownParams>();
		m_CurrentDefaultTown = townParam.GetDefaultTown();
		setListener();
		clearAllDetail();
	}
	
	private void clearAllDetail()
	{
		m_OwnerNameLabel.text = string.Empty;
		m_OwnerLevelLabel.text = string.Empty;
		m_OwnerGuildNameLabel.text = string.Empty;
		m_TownNameLabel.text = string.Empty;
		m_TownLevelLabel.text = string.Empty;
		CoordinateLabel.text = string.Empty;
		TimeLabel.text = string.Empty;
	}
	
	private void setListener()
	{
		if(ExitButton != null)
		{
			// Exit does not close the panel itself; clearing the selection makes LateUpdate switch
			// to Command on the next frame.
			ExitButton.onClick = (click) =>
			{
				WorldMapManager mapManager = WorldMapManager.self;
				if(mapManager != null)
				{
					mapManager.currentMapUnit = null;
				}
			};
		}
	}
	
	private void LateUpdate()
	{
		MainControll_Frame mainControll = MainControll_Frame.self;
		if(mainControll == null || mainControll.currentSelect != MainControll_Frame.MAINTYPE.WorldLordsInfo) return;
		WorldMapManager mapManager = WorldMapManager.self;
		// Equal references, including both being null, mean there is nothing to update.
		if(mapManager == null || mapManager.currentMapUnit == m_DisplayWordMapUnit) return;
		if(mapManager.currentMapUnit == null)
		{
			m_DisplayWordMapUnit = null;
			MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command,MainControll_Frame.STATUS.SHOW);
		}
		else
		{
			m_DisplayWordMapUnit = mapManager.currentMapUnit;
			setupWildMapDetail();	
		}
	}
	
	private void setupWildMapDetail()
	{
		// Incomplete unit data blanks the labels and leaves the button and picture as they were.
		if(m_DisplayWordMapUnit == null || m_DisplayWordMapUnit.worldUnit == null || m_DisplayWordMapUnit.worldUnit.displayUnit == null)
		{
			clearAllDetail();
			return;
		}
		WorldUnit worldUnit = m_DisplayWordMapUnit.worldUnit;
		DisplayUnitParams displayUnit = worldUnit.displayUnit;
		Build.BuildUnit castUnit = displayUnit.CastleData;
		
		// Starts as the attack button; the branches below can swap its sprite, click handler and
		// tooltip, or hide it.
		m_AttackButtonPic.spriteName = "Attack";
		var tooltip = WorldMapTooltip.Get(AttackButton.gameObject);
		Common.Unity3DTools.SetGameObjectActive(AttackButton,true);
		WorldMapUnit localWorldMapUnit = null;
		if(WorldMapManager.self != null && worldUnit.uCountry > 0)
		{
			if(WorldMapManager.self.WorldMapUnitList.TryGetValue(worldUnit.ID,out localWorldMapUnit))
			{
				
				// The player's own town gets the replace-garrison action. Other towns get the
				// check-garrison action only when their country differs from the map's current
				// country.
				if(m_CurrentDefaultTown.wId != (long)worldUnit.ID)
				{
					if(WorldMapManager.self.CurrentCountry != worldUnit.uCountry)
					{
						m_AttackButtonPic.spriteName = "garrison01";
						AttackButton.onClick = localWorldMapUnit.GetGarrison;
						tooltip.Info = WorldMapTooltip.InfoType.CheckGarrison;
					}
					else
					{
						Common.Unity3DTools.SetGameObjectActive(AttackButton,false);
					}
				}	
				else
				{
					m_AttackButtonPic.spriteName = "garrison02";
					AttackButton.onClick = WorldMapManager.self.OpenGarrison;
					tooltip.Info = WorldMapTooltip.InfoType.ReplaceGarrison;
				}
			}
			else
			{
				Common.Unity3DTools.SetGameObjectActive(AttackButton,false);
			}
		}
		else
		{
			Common.Unity3DTools.SetGameObjectActive(AttackButton,false);
		}
		// A tooltip still at Default after the branches above shows the attack-territory text.
		if(tooltip.Info == WorldMapTooltip.InfoType.Default)
		{
			tooltip.Info = WorldMapTooltip.InfoType.AttackTerrtory;
		}
		m_TownNameLabel.text = displayUnit.townName;
		m_TownLevelLabel.text = string.Format(_STRINGDATA_.GetData(5007).pString,castUnit.buildinglevel);
		m_OwnerNameLabel.text = _STRINGDATA_.GetData(5002).pString+displayUnit.ownerName;
		m_OwnerLevelLabel.text = string.Format(_STRINGDATA_.GetData(10011).pString,displayUnit.ownerLevel);
		// The guild label is hidden when the guild name is empty, but its text is still set.
		Common.Unity3DTools.SetGameObjectActive(m_OwnerGuildNameLabel,!string.IsNullOrEmpty(displayUnit.guildName));
		m_OwnerGuildNameLabel.text = _STRINGDATA_.GetData(5004).pString+displayUnit.guildName;
		CoordinateLabel.text = worldUnit.Coord;
		TimeLabel.text = worldUnit.moveTime;
		string picPath = worldUnit.PicName;
		// The picture is shown only when a sprite name exists; the sprite comes from the
		// "WorldCity" atlas, which loads asynchronously.
		Common.Unity3DTools.SetGameObjectActive(Pic,!string.IsNullOrEmpty(picPath));
		if(!string.IsNullOrEmpty(picPath))
		{
			DownLoadManage.LoadUnit(this,DownLoadManage.ResourceType.Atlas, "World_Common","WorldCity",atlas => {
				Pic.atlas = atlas.GetComponent<UIAtlas>();
				Pic.spriteName = picPath;
				Pic.MakePixelPerfect();
			});
		}
		else
		{
			Pic.atlas = null;
			Pic.spriteName = string.Empty;
		
		}
	}
	
}
