/*
 * Shows one bag item as a button. Assigning operateItem refreshes the icon and the equipped mask;
 * the icon atlas loads asynchronously and the sprite is set in its callback. Setting
 * draggablePanel adds a UIDragPanelContents the first time, so the button can scroll its parent
 * panel.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Item;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameData.SQLItem;
using ObleFen.Utilities.Common;

[AddComponentMenu("")]
public class BagItemBtn : MonoBehaviour {
	public UISprite m_Icon;
	public UICheckbox m_CheckBox;
	public GameObject m_StateMaskRoot;
	[HideInInspector]
	private ItemUnit m_OperateItem;
	
	private UIDragPanelContents m_DragPanelContents;
	public ItemUnit operateItem
	{
		get{ return m_OperateItem; }
		set
		{
			m_OperateItem = value;
			// Every assignment reruns the refresh, even when the same item is assigned again.
			updateButtonDetail();
		}
	}
	
	public UIDraggablePanel draggablePanel
	{
		get
		{ 
			// Reading before any set returns null and does not add the component.
			return m_DragPanelContents == null ? null : m_DragPanelContents.draggablePanel;
		}
		set
		{
			if(m_DragPanelContents == null)
			{
				m_DragPanelContents = gameObject.AddComponent<UIDragPanelContents>();
			}
			m_DragPanelContents.draggablePanel = value;
		}
	}
	
	private void updateButtonDetail() 
	{
		_ITEMDATA_ aData = m_OperateItem == null ? null : m_OperateItem.ItemData;
		if(aData == null)
		{
			m_Icon.spriteName = string.Empty;
			m_Icon.atlas = null;
			StopAllCoroutines();
		}
		else
		{
			//道具圖示更新
			DownLoadManage.LoadUnit( this
			                        ,true
			                        ,DownLoadManage.ResourceType.Atlas
			                        ,"Item"
			                        ,aData.pAtlasName
			                        ,"icon"
			                        ,onItemIconAtlasLoadFinish);
		}
		//非空的表示已被傭兵裝備的道具
		Unity3DTools.SetGameObjectActive(m_StateMaskRoot, m_OperateItem != null && m_OperateItem.EquipMercenaryUnit != null );
	}
	
	private void onItemIconAtlasLoadFinish(GameObject receivedActive)
	{
		_ITEMDATA_ aData = m_OperateItem == null ? null : m_OperateItem.ItemData;
		m_Icon.atlas = receivedActive.GetComponent<UIAtlas>();
		// The sprite name inside the loaded atlas is the item's pColor value.
		m_Icon.spriteName = aData.pColor;
		m_Icon.MakePixelPerfect();
	}
}
