/*
 * Drives one row of the post list: a PostUnit assigned from outside becomes labels and an icon,
 * and the row's two buttons let the player claim the post or delete it. Setup is deferred:
 * SetNeedFixedUpdate flags the row, and the next FixedUpdate runs loadUnit and then setListener
 * once. Claiming and deleting each go through a processing message and a server request. On
 * success the row adds a copy of itself for the next unshown post of the window's current kind. It
 * then drops the removed post from PostParams and PostWND's ID list, destroys itself, and calls
 * the named method on m_Target.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ObleFen.GameData;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;

[AddComponentMenu(null)]
public class PostObjectBtn : MonoBehaviour
{

	public UIEventListener clickBtn;
	public UISprite m_Icon;
	public UILabel typeLabel;
	public UILabel nameLabel;
	public UILabel updateTimeLabel;
	public UIEventListener destroyButton;
	public UILabel destroyLabel;

	
	/// <summary>
	/// Receiver told about a removal by sendMessage, which calls m_TargetMethod through Unity's
	/// SendMessage with no argument. ResetPostBtnAfterRemove copies both values onto any
	/// replacement row.
	/// </summary>
	[HideInInspector]
	public GameObject m_Target;
	                       [HideInInspector]
	                  public string m_TargetMethod = string.Empty;
	/// <summary>
	/// Post shown by this row; when null, loadUnit leaves every label empty and postType reports
	/// UNDEFINED_TYPE.
	/// </summary>
	[HideInInspector]
	private PostUnit m_PostUnit;
	[HideInInspector]
	private UIDragPanelContents m_RecordUIDraggablePanelContents;

	public GETTYPE postType
	{
		get { return m_PostUnit == null ? GETTYPE.UNDEFINED_TYPE : m_PostUnit.postType; }
	}

	/// <summary>
	/// Setting the unit does not redraw the row; SetNeedFixedUpdate must follow, as
	/// ResetPostBtnAfterRemove does for copies.
	/// </summary>
	public PostUnit postUnit
	{
		get { return m_PostUnit; }
		set { m_PostUnit = value; }
	}

	public UIDraggablePanel recordUIDraggablePanel
	{
		get { return m_RecordUIDraggablePanelContents == null ? null : m_RecordUIDraggablePanelContents.draggablePanel; }
		// The drag-contents component is reused if the object already has one and added otherwise,
		// so later assignments reuse it and a copied row carries the same panel.
		set
		{
			if(m_RecordUIDraggablePanelContents == null)
			{
				m_RecordUIDraggablePanelContents = gameObject.GetComponent<UIDragPanelContents>();
			}
			if(m_RecordUIDraggablePanelContents == null)
			{
				m_RecordUIDraggablePanelContents = gameObject.AddComponent<UIDragPanelContents>();
			}
			m_RecordUIDraggablePanelContents.draggablePanel = value;
		}
	}

	/// <summary>
	/// One-shot flag, so a row flagged several times before the next physics step is rebuilt only
	/// once.
	/// </summary>
	private bool m_NeedFixUpdate = false;

	public void SetNeedFixedUpdate()
	{
		m_NeedFixUpdate = true;
	}

	void FixedUpdate()
	{
		// The flag is cleared before rebuilding, so an exception in the rebuild does not repeat on
		// every step. setListener runs second because loadUnit clears both button handlers first.
		if(m_NeedFixUpdate == false)
		{
			return;
		}
		m_NeedFixUpdate = false;
		loadUnit();
		setListener();
	}

	private void loadUnit()
	{
		// Every label and both handlers are reset first, so a reused row keeps nothing from its
		// previous post.
		clickBtn.onClick = null;
		typeLabel.text = string.Empty;
		nameLabel.text = string.Empty;
		updateTimeLabel.text = string.Empty;
		destroyButton.onClick = null;
		destroyLabel.text = string.Empty;
		if(m_PostUnit == null)
		{
			return;
		}

		// Each case fills these values. The atlas folder and property name are fixed per group,
		// while the atlas path, and for items the sprite name, come from the data rows. A type
		// matched by no case leaves them empty and the name and type labels blank.
		var theAtlasFolder = string.Empty;
		var theAtlasPath = string.Empty;
		var propertyName = string.Empty;
		var spriteName = string.Empty;

		switch(m_PostUnit.postType)
		{
		// Mercenary posts share a fixed sprite name and take only the atlas path from the
		// mercenary data.
		case GETTYPE.ACCEPT_MERCENARY:
		case GETTYPE.ACCEPT_MERCENARY_SUPPORT:
		case GETTYPE.ACCEPT_MERCENARY_DEFENSE:
		case GETTYPE.ACCEPT_MERCENARY_PATROL:
		case GETTYPE.ACCEPT_MERCENARY_DETECTION:
		case GETTYPE.ACCEPT_MERCENARY_MATERIAL_PLUNDER:
		case GETTYPE.ACCEPT_MERCENARY_BLACK_MARKET:
		case GETTYPE.ACCEPT_MERCENARY_GUILD_WAREHOUSE:
		case GETTYPE.ACCEPT_MERCENARY_CONCURRENT_WORK:
		case GETTYPE.ACCEPT_MERCENARY_VIP:
			theAtlasFolder = "Mercenaries";
			propertyName = "image";
			spriteName = "s";

			mercenarPostDetail
			(
				this,
				17001u,
				17002u,
				ref theAtlasPath
			);
			break;

		// The item cases differ only in the string ID passed for the type label.
		case GETTYPE.BUY_ITEM:
		case GETTYPE.BUY_SPECIAL_ITEM:
			theAtlasFolder = "Item";
			propertyName = "icon";
			itemPostDetail
			(
				this,
				17001u,
				17003u,
				ref spriteName,
				ref theAtlasPath
			);
			break;
		case GETTYPE.BUY_BLACK_MARKET_ITEM:
			theAtlasFolder = "Item";
			propertyName = "icon";
			itemPostDetail
			(
				this,
				17001u,
				14001u,
				ref spriteName,
				ref theAtlasPath
			);
			break;
		case GETTYPE.SELL_MATERIAL_BY_ITEM_DROP:
		case GETTYPE.SELL_MATERIAL:
			theAtlasFolder = "Item";
			propertyName = "icon";
			itemPostDetail
			(
				this,
				17001u,
				17012u,
				ref spriteName,
				ref theAtlasPath
			);
			break;
		case GETTYPE.CRAFT_ITEM:
			theAtlasFolder = "Item";
			propertyName = "icon";
			itemPostDetail
			(
				this,
				17001u,
				17014u,
				ref spriteName,
				ref theAtlasPath
			);
			break;
		case GETTYPE.BUY_PLUGIN:
			theAtlasFolder = "Item";
			propertyName = "icon";
			itemPostDetail
			(
				this,
				17001u,
				17016u,
				ref spriteName,
				ref theAtlasPath
			);
			break;
		}

		// The timestamp uses a fixed year-first, 24-hour pattern; the same pattern begins the
		// object names of copied rows.
		updateTimeLabel.text = m_PostUnit.lastUpdate.ToString("yyyy/MM/dd HH:mm:ss");

		var _destroyData_ = _STRINGDATA_.GetData(6002u);
		// A missing string entry gives an empty delete label instead of an exception.
		destroyLabel.text = _destroyData_ == null ? string.Empty : _destroyData_.pString;

		// The atlas arrives through a callback, which applies the sprite name chosen above and
		// resizes the icon to the sprite's pixel size. Until that callback runs, the icon keeps
		// whatever it showed before.
		DownLoadManage.LoadUnit
		(
			this,
			DownLoadManage.ResourceType.UI_ATLAS,
			theAtlasFolder,
			theAtlasPath,
			propertyName,
			receivedAtlas =>
			{
				m_Icon.atlas = receivedAtlas.GetComponent<UIAtlas>();
				m_Icon.spriteName = spriteName;
				m_Icon.MakePixelPerfect();
			}
		);
	}

	/// <summary>
	/// mercenarPostDetail
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="uNameStringID">U name string I.</param>
	/// <param name="uTypeStringID">U type string I.</param>
	private static void mercenarPostDetail(PostObjectBtn target, uint uNameStringID,
		uint uTypeStringID, ref string pAtlasFolder)
	{
		if(target == null)
		{
			return;
		}
		// The post number is looked up as a mercenary ID. The name string ID is a format taking
		// the mercenary name as {0} and the post count as {1}. A non-empty post description
		// replaces the type string, and the mercenary's image folder comes back through the ref
		// argument for loadUnit's atlas path.
		var _data = _MERCENARYDATA_.GetData(target.postUnit.uPostNumber);
		target.nameLabel.text = string.Format(_STRINGDATA_.GetData(uNameStringID).pString, _data.pName, target.postUnit.nPostCount);
		target.typeLabel.text = string.IsNullOrEmpty(target.postUnit.description) ? _STRINGDATA_.GetData(uTypeStringID).pString : target.postUnit.description;
		pAtlasFolder = _data.MercenariesImageFloader;
	}

	/// <summary>
	/// itemPostDetail
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="uNameStringID">U name string I.</param>
	/// <param name="uTypeStringID">U type string I.</param>
	private static void itemPostDetail(PostObjectBtn target, uint uNameStringID, uint uTypeStringID,
		ref string pSpriteName, ref string pAtlasFolder)
	{
		if(target == null)
		{
			return;
		}
		// Same flow as the mercenary version, except that the item row also supplies the sprite
		// name from its pColor field and the atlas name through the second ref argument.
		var _data = _ITEMDATA_.GetData(target.postUnit.uPostNumber);
		target.nameLabel.text = string.Format(_STRINGDATA_.GetData(uNameStringID).pString, _data.pName, target.postUnit.nPostCount);
		target.typeLabel.text = string.IsNullOrEmpty(target.postUnit.description) ? _STRINGDATA_.GetData(uTypeStringID).pString : target.postUnit.description;
		pSpriteName = _data.pColor;
		pAtlasFolder = _data.pAtlasName;
	}

	private void setListener()
	{
		// Each group gets its own claim handler, and both groups share the delete handler. Types
		// outside both groups keep the null handlers loadUnit set, so such a row ignores clicks.
		switch(m_PostUnit.postType)
		{
		case GETTYPE.ACCEPT_MERCENARY:
		case GETTYPE.ACCEPT_MERCENARY_SUPPORT:
		case GETTYPE.ACCEPT_MERCENARY_DEFENSE:
		case GETTYPE.ACCEPT_MERCENARY_PATROL:
		case GETTYPE.ACCEPT_MERCENARY_DETECTION:
		case GETTYPE.ACCEPT_MERCENARY_MATERIAL_PLUNDER:
		case GETTYPE.ACCEPT_MERCENARY_BLACK_MARKET:
		case GETTYPE.ACCEPT_MERCENARY_GUILD_WAREHOUSE:
		case GETTYPE.ACCEPT_MERCENARY_CONCURRENT_WORK:
		case GETTYPE.ACCEPT_MERCENARY_VIP:
			clickBtn.onClick = postMercenariesClick;
			destroyButton.onClick = destroyPostClick;
			break;
		case GETTYPE.BUY_ITEM:
		case GETTYPE.BUY_BLACK_MARKET_ITEM:
		case GETTYPE.SELL_MATERIAL_BY_ITEM_DROP:
		case GETTYPE.SELL_MATERIAL:
		case GETTYPE.BUY_SPECIAL_ITEM:
		case GETTYPE.CRAFT_ITEM:
		case GETTYPE.BUY_PLUGIN:
			clickBtn.onClick = postItemClick;
			destroyButton.onClick = destroyPostClick;
			break;
		}
	}

	/// <summary>
	/// errorMessage
	/// </summary>
	private void errorMessage(GameObject click)
	{
		uint errorMessageStringID = 0;
		// The status text is chosen by post group. This runs when storage is already full before a
		// claim, or when a claim reply offers nothing that fits.
		switch(m_PostUnit.postType)
		{
		case GETTYPE.ACCEPT_MERCENARY:
		case GETTYPE.ACCEPT_MERCENARY_SUPPORT:
		case GETTYPE.ACCEPT_MERCENARY_DEFENSE:
		case GETTYPE.ACCEPT_MERCENARY_PATROL:
		case GETTYPE.ACCEPT_MERCENARY_DETECTION:
		case GETTYPE.ACCEPT_MERCENARY_MATERIAL_PLUNDER:
		case GETTYPE.ACCEPT_MERCENARY_BLACK_MARKET:
		case GETTYPE.ACCEPT_MERCENARY_GUILD_WAREHOUSE:
		case GETTYPE.ACCEPT_MERCENARY_CONCURRENT_WORK:
		case GETTYPE.ACCEPT_MERCENARY_VIP:
			errorMessageStringID = 9010u;
			break;
		case GETTYPE.BUY_ITEM:
		case GETTYPE.BUY_BLACK_MARKET_ITEM:
		case GETTYPE.SELL_MATERIAL_BY_ITEM_DROP:
		case GETTYPE.SELL_MATERIAL:
		case GETTYPE.BUY_SPECIAL_ITEM:
		case GETTYPE.CRAFT_ITEM:
		case GETTYPE.BUY_PLUGIN:
			errorMessageStringID = 6012u;
			break;
		}
		var _data = _STRINGDATA_.GetData(errorMessageStringID);
		Message.StatusMessage(this, _data == null ? string.Empty : _data.pString, null);
	}

	private void postItemClick(GameObject click)
	{
		var _gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
		var _itemParams = GData.Instance.GetParam<AllItemsParams>();
		// A claim is offered only while the item count is below the package limit. For example,
		// with 50 slots and 50 items, the code goes to errorMessage and sends no request.
		if((long)_gameRecordParams.maxItemPackageSlot > _itemParams.Count)
		{
			var _data = _STRINGDATA_.GetData(11512u);
			Message.processMessage(this, _data == null ? string.Empty : _data.pString, onPostItemProcessData);
		}
		else
		{
			errorMessage(null);
		}
	}

	private void postMercenariesClick(GameObject click)
	{
		var _gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
		var _mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
		// Rented mercenaries are excluded from the count. With 30 slots, 32 mercenaries and 3 of
		// them rented, 29 is below 30, so the claim proceeds.
		if((long)_gameRecordParams.maxMercenariesSlot > _mercenariesParams.Count - _mercenariesParams.RentMercenaries.Count)
		{
			var _data = _STRINGDATA_.GetData(11512u);
			Message.processMessage(this, _data == null ? string.Empty : _data.pString, onPostItemProcessData);
		}
		else
		{
			errorMessage(null);
		}
	}
	
	private void onPostItemProcessData()
	{
		// add prevent touch
		clickBtn.onClick = null;
		destroyButton.onClick = null;
		// Only the post ID is sent. The parameters pass through ClientParams.pushSID before
		// posting, and onConnectServerGetPostSuccess handles the reply.
		var theP = new Dictionary<string, string>();

		theP.Add("postid", m_PostUnit.uPostId.ToString());

		RequestFlowManager.postRequest("postobjectgetone_.php", ClientParams.pushSID(theP), onConnectServerGetPostSuccess);
	}
	/// <summary>
	/// onConnectServerGetPostSuccess
	/// </summary>
	private void onConnectServerGetPostSuccess(BaseParams receivedParams)
	{
		// The claim and delete replies are both read by ReceiverPostObject. Its delPost, not this
		// row's unit, decides which post is removed from storage and whether the target is
		// notified.
		var _paser = new ReceiverPostObject(receivedParams.jsonObject);
		var _recruitMercenary = _paser.recruitMercenary;
		var _mercenaryUnit = _recruitMercenary.recruitMercenary;
		var _itemsParams = _paser.allItemParams;

		var _newRequestesParams = _paser.newRequest;
		// Any new-request list in the reply replaces the stored one, whatever the claim outcome.
		if(_newRequestesParams != null)
		{
			var _allNewRequestParam = GData.Instance.GetParam<AllNewRequestParams>();
			_allNewRequestParam.replace(_newRequestesParams.dataAllNewRequest);
		}

		// A mercenary result is checked before items. It is added, with any skills, only when the
		// reply reports mercenary space. Otherwise an item list with enough space replaces the
		// stored item params as a whole. With neither, the error message shows and the row stays.
		if(_mercenaryUnit != null && _paser.isMercSpaceEnough)
		{
			var _mercenariesParams = GData.Instance.GetParam<MercenariesParams>();
			_mercenariesParams.Add(_mercenaryUnit);
			var _mercenarySkillsParams = _recruitMercenary.recruitMercenarySkills;
			if(_mercenarySkillsParams != null)
			{
				var _mercenarySkillsAllParams = GData.Instance.GetParam<MercenarySkillsParams>();
				_mercenarySkillsAllParams.addArray(_mercenarySkillsParams.GetLinkedListAll());
			}
		}
		else if(_itemsParams != null && _paser.isItemSpaceEnough)
		{
			GData.Instance.SetParam(_itemsParams);
		}
		else
		{
			errorMessage(null);
			return;
		}

		// The replacement row is built while this post is still in allPosts and PostWND's ID list,
		// so Find cannot pick the post being removed. The message then closes, this post and row
		// are removed, and the target is notified last.
		ResetPostBtnAfterRemove(this);
		Message.destroyCurrent();
		removeSelfFromDragPanelAndDataBase(this, _paser.delPost);
		sendMessage(this, _paser.delPost);
	}

	/// <summary>
	/// destroyPostClick
	/// </summary>
	private void destroyPostClick(GameObject click)
	{
		// The confirmation formats the row's current name label into string 6004. Confirming opens
		// a processing message whose callback sends the delete request.
		Message.ChooseMessage(this,
			string.Format(_STRINGDATA_.GetString(6004u), nameLabel.text),
			OnConfirmDeletePostItem,
			null,
			true
		);
	}

	private void OnConfirmDeletePostItem()
	{
		var _data = _STRINGDATA_.GetData(11512u);
		Message.processMessage(this, _data == null ? string.Empty : _data.pString, onDestroyPostProcessData);
	}

	/// <summary>
	/// onDestroyPostProcessData
	/// </summary>
	private void onDestroyPostProcessData()
	{
		// add prevent touch
		clickBtn.onClick = null;
		destroyButton.onClick = null;
		// This request has the same shape as the claim path but goes to the delete endpoint. Its
		// success handler does not inspect the reply for an outcome before removing the row.
		var theP = new Dictionary<string, string>();

		theP.Add("postid", m_PostUnit.uPostId.ToString());

		RequestFlowManager.postRequest("postdatadel_.php", ClientParams.pushSID(theP), onConnectServerDestroyPostSuccess);
	}

	private void onConnectServerDestroyPostSuccess(BaseParams receivedParams)
	{
		var _paser = new ReceiverPostObject(receivedParams.jsonObject);
		ResetPostBtnAfterRemove(this);
		Message.destroyCurrent();
		removeSelfFromDragPanelAndDataBase(this, _paser.delPost);
		sendMessage(this, _paser.delPost);
	}

	private static void ResetPostBtnAfterRemove(PostObjectBtn removeTarget)
	{
		// Fills the gap left by a removed row. The first post in allPosts of the window's current
		// kind with no row yet gets a copy of removeTarget. Nothing is added when the window is
		// absent or every post of that kind already has a row.
		var _postParams = GData.Instance.GetParam<PostParams>();

		if(PostWND.self != null)
		{
			var newPostUnit = _postParams.allPosts.Find(x => false == PostWND.self.CurrentPostUnitIDList.Contains(x.uPostId) && x.postExistType == PostWND.self.currentExistType);
			if(newPostUnit != null)
			{
				// The clone reuses this row's layout and components. The post, panel, target and
				// method are then assigned explicitly, and the deferred rebuild redraws the
				// labels.
				var copyObj = Instantiate(removeTarget.gameObject) as GameObject;

				// The name joins update time, numeric post type and post ID with underscores; for
				// example, type 3 and ID 120 give "<time>_3_120".
				copyObj.name = newPostUnit.lastUpdate.ToString("yyyy/MM/dd HH:mm:ss") + "_" + (int)newPostUnit.postType + "_" + newPostUnit.uPostId;
				copyObj.transform.parent = removeTarget.transform.parent;
				copyObj.transform.localPosition = Vector3.zero;

				Unity3DTools.SetGameObjectActive(copyObj, true);

				var copyPostData = copyObj.GetComponent<PostObjectBtn>();
				copyPostData.postUnit = newPostUnit;
				copyPostData.recordUIDraggablePanel = removeTarget.recordUIDraggablePanel;
				copyPostData.SetNeedFixedUpdate();
				copyPostData.m_Target = removeTarget.m_Target;
				copyPostData.m_TargetMethod = removeTarget.m_TargetMethod;

				// Registering the ID keeps the next Find from choosing the same post for another
				// row.
				PostWND.self.CurrentPostObjectBtnList.Add(copyPostData);
				PostWND.self.CurrentPostUnitIDList.Add(newPostUnit.uPostId);
			}
		}
	}

	private static void removeSelfFromDragPanelAndDataBase(PostObjectBtn removeTarget, PostUnit removeUnitData)
	{
		if(removeTarget == null || removeTarget.postUnit == null)
		{
			return;
		}

		// The removed post comes from the server reply. Its kind decides which counter drops by
		// one, and the special counter drops only while it is above zero.
		var _postParams = GData.Instance.GetParam<PostParams>();
		_postParams.allPosts.Remove(removeUnitData.uPostId);
		if(removeUnitData.postExistType == POSTTYPE.POST_NORMAL && _postParams.uMaxNormalCount > 0)
		{
			_postParams.uNormalCount--;
		}
		if(removeUnitData.postExistType == POSTTYPE.POST_SPECIAL && _postParams.uSpecialCount > 0)
		{
			_postParams.uSpecialCount--;
		}
		PostWND.self.CurrentPostUnitIDList.Remove(removeUnitData.uPostId);
		removeSelfFromDragPanel(removeTarget);
	}

	/// <summary>
	/// The row is detached from its parent and its drag panel before being destroyed. Because
	/// ResetPostBtnAfterRemove clones the row, it must run before this.
	/// </summary>
	public static void removeSelfFromDragPanel(PostObjectBtn removeTarget)
	{
		if(removeTarget == null)
		{
			return;
		}
		removeTarget.transform.parent = null;
		if(removeTarget.m_RecordUIDraggablePanelContents != null)
		{
			removeTarget.m_RecordUIDraggablePanelContents.draggablePanel = null;
		}
		Unity3DTools.DestroyGameObject(removeTarget);
	}

	private static void sendMessage(PostObjectBtn removeTarget, PostUnit removeUnitData)
	{
		// An unset target or empty method name sends nothing. Receivers lacking the method are
		// tolerated through DontRequireReceiver.
		if(removeTarget == null || removeUnitData == null)
		{
			return;
		}
		if(removeTarget != null && removeTarget.m_Target != null)
		{
			if(false == string.IsNullOrEmpty(removeTarget.m_TargetMethod))
			{
				removeTarget.m_Target.SendMessage(removeTarget.m_TargetMethod, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
