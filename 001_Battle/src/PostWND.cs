/*
 * Runs the mailbox window, which has two mailbox types, normal and special, shown as radio tabs.
 * startPost shows a processing message and requests the mail data. The reply is copied into the
 * stored PostParams, after which the tabs are built, and choosing a tab sets the current type and
 * rebuilds the mail buttons and count labels. loadBtn discards the current buttons and loads a
 * button template. A coroutine then creates one button per post of the current type, up to that
 * mailbox's maximum, one per frame, and only at the end wires the receive-all button and closes
 * the message. Receive-all posts one request for the current mailbox. Its reply merges
 * mercenaries, push requests and items into GData, removes the claimed posts and decrements the
 * counts, and then the list is rebuilt. A static self points to the newest window, and each button
 * calls back by method name to refresh the layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;

[AddComponentMenu("")]
public partial class PostWND : MonoBehaviour
{
	/// <summary>
	/// Sent to every post button as its target method name on this gameObject; it must stay equal
	/// to the name of upDateBtnList, which is reached only through it.
	/// </summary>
	public const string		UPDATEPOSTLISTETHOD = "upDateBtnList";
	
	public UIDraggablePanel	m_PostDrag = null;
	public UIDraggablePanel	m_PostTypeDrag = null;

	/// <summary>
	/// Its handler is set only after the button list is fully built and is cleared as soon as a
	/// receive-all request is sent.
	/// </summary>
	public UIEventListener	allReceive = null;
	public UILabel	postContent = null;
	public UILabel	postCount = null;

	[HideInInspector]
	private POSTTYPE	m_CurrentExistType = POSTTYPE.NORMAL;	// 當前玩家看樣子的類型
	[HideInInspector]
	private GameObject	m_RecordButtonObject = null;
	/// <summary>
	/// Parallel lists of the built buttons and their post ids; loadBtn empties both before each
	/// rebuild.
	/// </summary>
	private List<PostObjectBtn>	m_CurrentPostObjectBtnList = new List<PostObjectBtn>();
	private List<uint>			m_CurrentPostUnitIDList = new List<uint>();
	
	[HideInInspector]
	private static PostWND g_Self = null;
	public static PostWND self
	{
		get { return g_Self; }
	}
	
	private void Awake()
	{
		// Destroys any earlier window's component so that self always refers to the latest one.
		Unity3DTools.DestroyMonoBehaviour(g_Self);
		g_Self = this;
	}
	
	// 當前的訪問類型
	public POSTTYPE currentExistType
	{
		get { return m_CurrentExistType; }
	}
	
	// 當前讀取的按鈕陣列
	public List<PostObjectBtn> CurrentPostObjectBtnList
	{
		get { return m_CurrentPostObjectBtnList; }
	}
	
	// 當前讀到的UNITID 陣列
	public List<uint> CurrentPostUnitIDList
	{
		get { return m_CurrentPostUnitIDList; }
	}
	
	private void setListener()
	{
		allReceive.onClick = this.btnClick;
	}
	
	private void btnClick(GameObject click)
	{
		GameRecordsParams gamerecordParams = GData.Instance.GetParam<GameRecordsParams>();
		MercenariesParams mercenaryParams = GData.Instance.GetParam<MercenariesParams>();
		AllItemsParams itemParams = GData.Instance.GetParam<AllItemsParams>();;
		
		int giArmsCount = 0;
		int giItemCount = 0;
		foreach (PostObjectBtn btn in m_CurrentPostObjectBtnList)
		{
			if(btn.postType == GETTYPE.ARMS
			   || btn.postType == GETTYPE.JADE
			   || btn.postType == GETTYPE.TALISMAN
			   || btn.postType == GETTYPE.PARTNER
			   || btn.postType == GETTYPE.ARMSPROTOTYPE
			   || btn.postType == GETTYPE.ITEMPACEKAGEPRICETYPE
			   || btn.postType == GETTYPE.MERCENARYPRICETYPE)
				giArmsCount++;
			else if(btn.postType == GETTYPE.COIN
			  	 || btn.postType == GETTYPE.GOLD
			  	 || btn.postType == GETTYPE.ITEM
				 || btn.postType == GETTYPE.BUILDINGMAXITEM
				 || btn.postType == GETTYPE.GUILDBUFFITEM
				 || btn.postType == GETTYPE.GUILDACTCOIN
				 || btn.postType == GETTYPE.GUILDACTGOLD
				 || btn.postType == GETTYPE.NORMALITEMACT
				 || btn.postType == GETTYPE.ITEMPACKAGE
				 || btn.postType == GETTYPE.GUILDACTDRAW)
				giItemCount++;
		}
		
		// Blocks the claim only when both the item bag and the mercenary slots are full. For
		// example, 50 of 50 items and 20 of 20 mercenaries shows a status message and stops, while
		// 49 items lets the request go ahead.
		if(gamerecordParams.maxItemPackageSlot <= itemParams.Count
			&& gamerecordParams.maxMercenariesSlot <= mercenaryParams.Count)
		{
			Message.StatusMessage(this, string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6012), SQLString._STRINGDATA_.GetString(9010)));
			return ;
		}
		
		// The list stays hidden while the request runs; both the success and failure paths show it
		// again.
		Unity3DTools.SetGameObjectActive(m_PostDrag, false);
		Message.processMessage(this, SQLString._STRINGDATA_.GetData(11512).pString, this.onProcessData);
	}
	
	private void onProcessData()
	{
		// Stops repeat taps; the rebuilt list's coroutine reassigns the handler.
		allReceive.onClick = null;
		
		Dictionary<string, string> Params = ClientParams.pushSID();
		Params.Add("posttype", ((int)m_CurrentExistType).ToString());
		
		RequestFlowManager.postRequest("postobjectgetall_.php", Params, this.allReceiveSuccess,
		delegate()
		{
			// On failure the list is shown again and rebuilt from the unchanged stored data.
			Unity3DTools.SetGameObjectActive(m_PostDrag, true);
			this.loadBtn();
			this.setLabel();
		});
	}
	
	/// <summary>
	/// 領取成功
	/// </summary>
	private void allReceiveSuccess(BaseParams receivedParams)
	{
		Unity3DTools.SetGameObjectActive(m_PostDrag, true);
		
		ReceiverAllPostObject getResult = new ReceiverAllPostObject(receivedParams.jsonObject);
		
		// 傭兵
		ArrayParams<RecruitUnit> receivedRecruitUnits = getResult.recruitMercenaries;
		if(receivedRecruitUnits != null)
		{	
			// 加入本地資料
			MercenariesParams mercenaryParams = GData.Instance.GetParam<MercenariesParams>();
			MercenarySkillsParams mercenarySkillList = GData.Instance.GetParam<MercenarySkillsParams>();
			
			// Each recruited mercenary is added to the stored mercenaries together with its
			// skills.
			foreach(RecruitUnit obj in receivedRecruitUnits.GetAll())
			{
				mercenaryParams.Add(obj.recruitMercenary);
				mercenarySkillList.addArray(obj.recruitMercenarySkills.GetLinkedListAll());
			}
		}
		
		// 新推播資訊
		if(getResult.newRequest != null)
		{
			// 新要求只儲存最新的
			NewRequest.AllNewRequestParams saveReceivedData = GData.Instance.GetParam<NewRequest.AllNewRequestParams>();
			saveReceivedData.replace(getResult.newRequest.dataAllNewRequest);
		}
		
		// 更新資料
		AllItemsParams receivedItemParams = getResult.allItemParam;
		if(receivedItemParams != null)
		{
			// The whole stored item collection is replaced by the one in the reply.
			GData.Instance.SetParam<AllItemsParams>(receivedItemParams);
		}
		
		// 當前總郵件
		PostArrayParams allPostArray = getResult.delPosts;
		if(allPostArray != null)
		{
			PostParams postData = GData.Instance.GetParam<PostParams>();
			// Claimed posts are removed, then each one lowers its own mailbox's count, which never
			// goes below zero. For example, a normal count of 2 with three normal posts removed
			// ends at 0.
			postData.allPosts.RemoveArray(allPostArray);
			
			foreach(PostUnit p in allPostArray.GetAll())
			{
				if( p.postExistType == POSTTYPE.NORMAL
				   && postData.uNormalCount > 0)
					postData.uNormalCount--;
				
				if( p.postExistType == POSTTYPE.SPECIAL
				   && postData.uSpecialCount > 0)
					postData.uSpecialCount--;
			}
		}
		
		this.loadBtn();
		this.setLabel();
		
		Message.destroyCurrent();
	}
	
	/// <summary>
	/// The count label is formatted with current and maximum and turns red only when the current
	/// count exceeds the maximum; 31 of 30 is red, while 30 of 30 stays white.
	/// </summary>
	private void setLabel()
	{
		PostParams postParams = GData.Instance.GetParam<PostParams>();
		switch(m_CurrentExistType)
		{
		case POSTTYPE.NORMAL:
			
			SQLString._STRINGDATA_ receivePrintNormalString = SQLString._STRINGDATA_.GetData(17005);
			postCount.text = receivePrintNormalString == null ? string.Empty : string.Format(receivePrintNormalString.pString, postParams.uNormalCount, postParams.uMaxNormalCount);
			
			postCount.color = postParams.uMaxNormalCount < postParams.uNormalCount ? Color.red : Color.white;
			
			receivePrintNormalString = SQLString._STRINGDATA_.GetData(17006);
			postContent.text = receivePrintNormalString == null ? string.Empty : string.Format(receivePrintNormalString.pString, postParams.uMaxNormalCount);
			break;
			
		case POSTTYPE.SPECIAL:
			
			SQLString._STRINGDATA_ receivePrintSpecialString = SQLString._STRINGDATA_.GetData(17005);
			postCount.text = receivePrintSpecialString == null ? string.Empty : string.Format(receivePrintSpecialString.pString, postParams.uSpecialCount, postParams.uMaxSpecialCount);
			
			postCount.color = postParams.uMaxSpecialCount < postParams.uSpecialCount ? Color.red : Color.white;
			
			receivePrintSpecialString = SQLString._STRINGDATA_.GetData(17008);
			postContent.text = receivePrintSpecialString == null ? string.Empty : string.Format(receivePrintSpecialString.pString, postParams.uMaxNormalCount);
			
			break;
		}
	}
	
	void Start()
	{
		UILabel pLabelString = allReceive.GetComponentInChildren<UILabel>();
		if(pLabelString != null)
		{
			// Sets the receive-all button's caption from the string table once at start.
			pLabelString.text = SQLString._STRINGDATA_.GetData(17007).pString;
		}
	}
	
	/// <summary>
	/// Public entry point that opens the window's data load behind a processing message.
	/// </summary>
	public void startPost()
	{
		SQLString._STRINGDATA_ pString = SQLString._STRINGDATA_.GetData(259);
		Message.processMessage(this, pString == null ? string.Empty : pString.pString, this.onProcessStart);
	}
	
	/// <summary>
	/// One tab per mailbox (normal, special), a single-choice group whose current mailbox starts
	/// checked and so lists its mail. The loaded tab is the template and is destroyed.
	/// </summary>
	private void onPostTypeCheckButtonLoadFnish(GameObject receivedActive)
	{
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		UIGrid pGrid = m_PostTypeDrag.GetComponentInChildren<UIGrid>();
		Transform pParent = pGrid == null ? m_PostTypeDrag.transform : pGrid.transform;
		// Old tabs are destroyed first, so a repeated load does not add duplicates.
		foreach (PostTypeCheckButton pOld in pParent.GetComponentsInChildren<PostTypeCheckButton>(true))
			Unity3DTools.DestroyGameObject(pOld);
		foreach (POSTTYPE pType in new POSTTYPE[] { POSTTYPE.NORMAL, POSTTYPE.SPECIAL })
		{
			GameObject pButton = Instantiate(receivedActive) as GameObject;
			pButton.transform.parent = pParent;
			pButton.transform.localPosition = Vector3.zero;
			pButton.AddComponent<UIDragPanelContents>().draggablePanel = m_PostTypeDrag;
			UICheckbox pUICheckbox = pButton.GetComponent<UICheckbox>() ?? pButton.AddComponent<UICheckbox>();
			// A shared radioButtonRoot makes the two tabs exclusive, and optionCanBeNone = false
			// keeps one of them checked.
			pUICheckbox.radioButtonRoot = pParent;
			pUICheckbox.optionCanBeNone = false;
			pUICheckbox.startsChecked = pType == m_CurrentExistType;
			pUICheckbox.onStateChange = onPostTypeCheckButtonSelected;
			pButton.GetComponent<PostTypeCheckButton>().currentSetupType = pType;
			Unity3DTools.SetGameObjectActive(pButton, true);
		}
		if (pGrid != null) pGrid.repositionNow = true;
		Unity3DTools.DestroyGameObject(receivedActive);
	}

	private void onPostTypeCheckButtonSelected(bool bSelectStates)
	{
		// Uncheck events are ignored; only the newly checked tab, taken from UICheckbox.current,
		// changes the mailbox.
		if(bSelectStates == false)
			return ;
		
		UICheckbox pUICheckbox = UICheckbox.current;
		PostTypeCheckButton pPostTypeCheckButton = pUICheckbox.GetComponent<PostTypeCheckButton>();
		
		m_CurrentExistType = pPostTypeCheckButton.currentSetupType;
		
		this.loadBtn();
		this.setLabel();
	}
	
	private void onProcessStart()
	{
		Dictionary<string, string> Params = ClientParams.pushSID();
		// pushNewTime adds its fields to the session parameters; no failure callback is given
		// here.
		RequestFlowManager.postRequest("postdataget_.php", PostsSetParams.pushNewTime(Params),onConnectServerFinish);
	}
	
	private void onConnectServerFinish(BaseParams receivedParams)
	{
		PostsSetParams setParams = new PostsSetParams(receivedParams.jsonObject);
		PostParams receivedPosts = setParams.receivedPosts;
		
		// Limits, counts and posts are copied into the existing stored PostParams in place instead
		// of replacing the object in GData.
		PostParams orgPosts = GData.Instance.GetParam<PostParams>();
		orgPosts.uMaxNormalCount = receivedPosts.uMaxNormalCount;
		orgPosts.uWarningNormalCount = receivedPosts.uWarningNormalCount;
		orgPosts.uMaxSpecialCount = receivedPosts.uMaxSpecialCount;
		orgPosts.uWarningSpecialCount = receivedPosts.uWarningSpecialCount;
		orgPosts.uNormalCount = receivedPosts.uNormalCount;
		orgPosts.uSpecialCount = receivedPosts.uSpecialCount;
		orgPosts.allPosts.Replace(receivedPosts.allPosts);
		
		DownLoadManage.LoadUI(m_PostTypeDrag, true, GLoader.TargetLayer.DEFAULT_UI, "Post", typeof(PostTypeCheckButton).Name, this.onPostTypeCheckButtonLoadFnish);
	}
	
	/// <summary>
	/// Loads the button.
	/// </summary>
	private void loadBtn()
	{
		// Each old button is detached from the scroll panel; the id list is cleared afterwards in
		// any case.
		foreach(PostObjectBtn btn in m_CurrentPostObjectBtnList)
		{
			if(btn.postUnit != null)
				m_CurrentPostUnitIDList.Remove(btn.postUnit.uPostId);
			
			PostObjectBtn.removeSelfFromDragPanel(btn);
		}
		
		m_CurrentPostObjectBtnList.Clear();
		m_CurrentPostUnitIDList.Clear();
		
		// Destroys a template left by a previous load before a new one is requested.
		Unity3DTools.DestroyGameObject(m_RecordButtonObject);
		
		DownLoadManage.LoadUIAsync(m_PostDrag, true, GLoader.TargetLayer.DEFAULT_UI, "Post", typeof(PostObjectBtn).Name, this.onPostObjectBtnLoadFnish, null);
	}
	
	private IEnumerator onPostObjectBtnLoadFnish(GameObject receivedActive)
	{
		m_RecordButtonObject = receivedActive;
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		
		UIGrid gridPanel = m_PostDrag.GetComponentInChildren<UIGrid>();
		
		PostParams getPostData = GData.Instance.GetParam<PostParams>();
		PostArrayParams thePostArray = getPostData.allPosts;
		
		// Only posts of the current mailbox type are listed.
		List<PostUnit> theTargetArray = thePostArray.GetPostWithPostExistType(m_CurrentExistType);
		
		int count = 0;
		
		if(thePostArray != null)
		{
			foreach(PostUnit postUnit in theTargetArray)
			{
				// The list is capped at the mailbox maximum; with a maximum of 30 and 35 normal
				// posts, only the first 30 in the returned order get buttons.
				if(m_CurrentExistType == POSTTYPE.NORMAL && count >= getPostData.uMaxNormalCount)
					break ;
				
				if(m_CurrentExistType == POSTTYPE.SPECIAL && count >= getPostData.uMaxSpecialCount)
					break ;
				
				GameObject instantiateObj = Instantiate(receivedActive) as GameObject;	//加入建立資料的按鈕GameObject
				// The button name combines the post's last-update time, its type number and its
				// id.
				instantiateObj.name = postUnit.lastUpdate.ToString("yyyy/MM/dd HH:mm:ss") + "_" + (int)postUnit.postType + "_" + postUnit.uPostId;
				
				instantiateObj.transform.parent = gridPanel.transform;
				instantiateObj.transform.localPosition = Vector3.zero;
				
				Unity3DTools.SetGameObjectActive(instantiateObj, true);
				
				PostObjectBtn postBtn = instantiateObj.GetComponent<PostObjectBtn>();
				
				// 重取入參數
				postBtn.postUnit = postUnit;
				
				// 帶入可只重取儲存區
				postBtn.recordUIDraggablePanel = m_PostDrag;
				
				// 預備更新必須
				postBtn.SetNeedFixedUpdate();
				
				// 註冊
				postBtn.m_Target = gameObject;
				postBtn.m_TargetMethod = UPDATEPOSTLISTETHOD;
				
				// 資料管理
				m_CurrentPostObjectBtnList.Add(postBtn);
				m_CurrentPostUnitIDList.Add(postUnit.uPostId);
				
				count++;
				
				// Creates one button per frame and repositions the grid after each one.
				yield return null;
				gridPanel.repositionNow = true;
			}
		}
		
		// After the loop the template is destroyed, receive-all is enabled and the processing
		// message is closed.
		Unity3DTools.DestroyGameObject(receivedActive);
		
		this.setListener();

		Message.destroyCurrent ();
	}
	
	/// <summary>
	/// Reached by name from post buttons; it re-lays out the grid and refreshes the count labels.
	/// </summary>
	private void upDateBtnList()
	{
		UIGrid gridPanel = m_PostDrag.GetComponentInChildren<UIGrid>();
		
		gridPanel.repositionNow = true;
		
		this.setLabel();
	}
	
	void OnDestroy()
	{
		// Destroys the template if the window goes away before the button coroutine finishes.
		Unity3DTools.DestroyGameObject(m_RecordButtonObject);
	}
}
