/*
 * Plays a mercenary or main-quest completion dialogue in a window, one entry per button press.
 * Assigning mercTalkType to Quest or MainQuest fills a list for TalkGroupNumber, from the
 * mercenary talk table or the quest dialog table, and shows the first entry, so TalkGroupNumber
 * must be set first. Each step sets text and speaker, loads a portrait atlas when the entry names
 * a picture, and advances index once images are applied. isTalking is set only for lists longer
 * than one and cleared when index passes the end. The escape button advances while it holds and
 * otherwise closes the window, whose OnDestroy hides the command panel.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.GameData.SQLLieutenantTalk;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLMercenaryTalk;
using ObleFen.GameData.SQLQuestDialog;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager.User;
using ObleFen.GameManager.GameRecord;
using static ObleFen.GameManager.GLoader;
using System.Text;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;


[AddComponentMenu( "ObleFen/Talk/MercenaryTalkWND" )]
public class MercenaryTalkWND : MonoBehaviour
{
#region variable

	public enum MERCTALKTYPE { None, Quest,  Nice, MainQuest }
	MERCTALKTYPE m_MercTalkType = MERCTALKTYPE.None;
	/// <summary>
	/// The setter does the loading: Quest and MainQuest build their lists and show the first entry,
	/// while None and Nice only store the value.
	/// </summary>
	public MERCTALKTYPE mercTalkType
	{
		get { return m_MercTalkType; }
		set
		{
			m_MercTalkType = value;
			
			if ( m_MercTalkType == MERCTALKTYPE.Quest )
			{
				MissionFinishTalk ();
			}
            else if ( m_MercTalkType == MERCTALKTYPE.MainQuest )
			{
				MainQuestFinishTalk ();
			}
		}
	}

	//Button
	public GameObject m_Skip = null; // -- 构造变量 -- //
	public GameObject m_Next = null; // -- 构造变量 -- //
	public UILabel Talklabel = null;
	public UILabel TalkerName = null;
	public UISprite MercenaryBack = null;
	public UISprite Face = null;
	public UIEventListener EscBtn = null;

	/// <summary>
	/// Group key matched against uTalkGroup for mercenary talks and passed to the quest dialog
	/// lookup; it must be set before mercTalkType.
	/// </summary>
	public uint TalkGroupNumber = 0;
	
	//判断
	bool isTalking = false;

	//对话队列
    List<_MERCENARYTALKDATA_> MercenaryTalkList = new List<_MERCENARYTALKDATA_>();
	List<_QUESTDIALOGDATA_> m_QuestDialogList = new List<_QUESTDIALOGDATA_>();

	// -- Counter --
	private int index = 0;
	/// <summary>
	/// Blocks UpdateTalk and UpdateQuestDialogData while a portrait atlas loads, so index cannot
	/// move past the entry being drawn.
	/// </summary>
	private bool m_MercAtlasLoading = false;
	public MercenaryDetails_Quest mercDetails_Quest = null;
	string m_LieutenantName = string.Empty;
#endregion
	//--------------------------------------------------------------------------------

#region general

	public void SetListener()
	{	
        EscBtn.onClick = onEscButtonClick;
        UIEventListener.Get( m_Skip ).onClick = OnSkipBtnClick;
	}

	/// <summary>
	/// Clearing isTalking first makes the escape handler close the window instead of advancing.
	/// </summary>
	void OnSkipBtnClick( GameObject receivedActive )
	{
		isTalking = false;
		onEscButtonClick( null );
	}

	void onEscButtonClick( GameObject receivedActive )
	{
		// With only one entry, isTalking was never set, so the first press closes the window.
		if ( isTalking  )
		{
			if ( m_MercTalkType == MERCTALKTYPE.Quest )
				UpdateTalk();
            else if ( m_MercTalkType == MERCTALKTYPE.MainQuest )
                UpdateQuestDialogData();
			else
				Unity3DTools.DestroyGameObject(this);
		}
		else
		{
			Unity3DTools.DestroyGameObject(this);
		}


	}

	void Start()
	{
		SetListener();
	}

#endregion

#region Talk

	/// <summary>
	/// Shows the entry at index. index advances right away when there is no picture, and in
	/// OnMercAtlasLoadFinish when there is one.
	/// </summary>
	public void UpdateTalk()
	{
		if ( m_MercAtlasLoading )
			return;

		// Hides skip when the entry about to show is the last one; e.g. with 3 entries, index 2.
		if ( index == MercenaryTalkList.Count -1 )
		{
			Unity3DTools.SetGameObjectActive(m_Skip, false);
		}
		
		_MERCENARYDATA_ mercData = _MERCENARYDATA_.GetData( MercenaryTalkList[index].uMercNumber );
		var userparams = GData.Instance.GetParam<UserParams>();
		
		//對話主要檔
		Talklabel.text = MercenaryTalkList[index].pTalkContent;
		
		// Speaker 1 is the player, 0 shows no name, and any other value shows the mercenary's
		// name.
		if( MercenaryTalkList[index].uTalkNumber == 1 )
		{
			TalkerName.text = userparams.pName;
		}
		else if ( MercenaryTalkList[index].uTalkNumber == 0 )
		{
			TalkerName.text = string.Empty;
		}
		else
		{
			TalkerName.text = mercData.pName;
		}
		
		if ( !string.IsNullOrEmpty( MercenaryTalkList[index].pTalkPic ) )
		{
			string dicKey1 = "Mercenaries";
			string dicKey2 = mercData.MercenariesImageFloader;
			string dicKey3 = "image";
			
			// Key format for the preloaded atlas table; folder "X" gives "Mercenaries,X,image". A
			// hit is applied at once, and a miss falls back to an asynchronous load.
			string dicKey = string.Format( "{0},{1},{2}", dicKey1, dicKey2, dicKey3 );
			AtlasData data = null;
			if ( AtlasPreLoader.AtlasDataList.TryGetValue( dicKey, out data ) )
			{
				
				OnMercAtlasLoadFinish( data.Atlas );
			}else
			{
				m_MercAtlasLoading = true;
				DownLoadManage.LoadUnit( MercenaryBack, DownLoadManage.ResourceType.Atlas, "Mercenaries", mercData.MercenariesImageFloader, "image", ( GameObject x ) =>
				{
					m_MercAtlasLoading = false;
					OnMercAtlasLoadFinish( x.GetComponent<UIAtlas>() );
				} );
				
			}
		}
		else
		{
			MercenaryBack.spriteName = string.Empty;
			MercenaryBack.atlas = null;
			
			Face.spriteName = string.Empty;
			Face.atlas = null;
			
			index++;
			if ( index >= MercenaryTalkList.Count )
			{
				isTalking = false;
			}
		}


		
	}
	
	/// <summary>
	/// Applies the mercenary portrait as a sliced sprite. The face is set only when the entry names
	/// one, otherwise the previous face stays. Then index advances.
	/// </summary>
	void OnMercAtlasLoadFinish( UIAtlas theAtlas )
	{
		MercenaryBack.atlas = theAtlas;
		MercenaryBack.spriteName = "m";
		MercenaryBack.MakePixelPerfect();
		MercenaryBack.type = UISprite.Type.Sliced;
		
		//表情
		if ( !string.IsNullOrEmpty( MercenaryTalkList[index].pMercFace ) )
		{
			Face.atlas = theAtlas;
			Face.spriteName = MercenaryTalkList[index].pMercFace;
			Face.MakePixelPerfect();
		}
		
		
		
		index++;
		if ( index >= MercenaryTalkList.Count )
		{
			isTalking = false;
		}
	}
	

	/// <summary>
	/// Plays the quest-finish sound, then appends every mercenary talk whose group equals
	/// TalkGroupNumber, in GetDataList order.
	/// </summary>
	public void MissionFinishTalk()
    {
		SoundManage.LoadSE( DownLoadManage.SoundEffect.QuestFinish, gameObject, null );
		foreach ( _MERCENARYTALKDATA_ data in _MERCENARYTALKDATA_.GetDataList() )
		{
			if ( data.uTalkGroup == TalkGroupNumber )
			{
				MercenaryTalkList.Add( data );
			}
		}
		
		if ( MercenaryTalkList.Count > 1 )
		{
			isTalking = true;
		}
		
		UpdateTalk();
	}

    /// <summary>
    /// Quest-dialog version of UpdateTalk: speaker 1 is the player, and any other value uses
    /// m_LieutenantName.
    /// </summary>
    void UpdateQuestDialogData()
    {
        if ( m_MercAtlasLoading )
            return;

        if ( index == m_QuestDialogList.Count - 1 )
        {
            Unity3DTools.SetGameObjectActive( m_Skip, false );
        }

        var userparams = GData.Instance.GetParam<UserParams>();

        //對話主要檔
        var TargetQuestDialog = m_QuestDialogList[index];
        Talklabel.text = TargetQuestDialog.pDialogContent;
        
        if (TargetQuestDialog.uTalkerNum == 1)
            TalkerName.text = userparams.pName;
        else
            TalkerName.text = m_LieutenantName;
        
        if (!string.IsNullOrEmpty(TargetQuestDialog.pTalkerPic))
        {
            m_MercAtlasLoading = true;
            // The atlas folder is built from the entry's picture, e.g. pTalkerPic "3" gives
            // "Lieutenant_3".
            DownLoadManage.LoadUnit( MercenaryBack, DownLoadManage.ResourceType.Atlas, typeof( FrameCreateUser.CreateUser ).Name, string.Format("Lieutenant_{0}", TargetQuestDialog.pTalkerPic.ToString()), "select", ( GameObject receivedActive ) =>
            {
                m_MercAtlasLoading = false;
                UIAtlas theAtlas = receivedActive.GetComponent<UIAtlas>();
                MercenaryBack.atlas = theAtlas;
                MercenaryBack.spriteName = "0";
                MercenaryBack.MakePixelPerfect();

                //表情
				if (!string.IsNullOrEmpty(m_QuestDialogList[index].pLieurPic))
                {
                    Face.atlas = theAtlas;
					Face.spriteName = m_QuestDialogList[index].pLieurPic;
                    Face.MakePixelPerfect();
                }

                // Inside the callback index still points at the entry being drawn, because the
                // loading flag blocks any advance until this point.
                index++;
                if ( index >= m_QuestDialogList.Count )
                {
                    isTalking = false;
                }

            } );
        }
        else
        {
            MercenaryBack.spriteName = string.Empty;
            MercenaryBack.atlas = null;

            Face.spriteName = string.Empty;
            Face.atlas = null;

            index++;
            if ( index >= m_QuestDialogList.Count )
            {
                isTalking = false;
            }
        }
    }

	void MainQuestFinishTalk()
	{
		SoundManage.LoadSE( DownLoadManage.SoundEffect.QuestFinish, gameObject, null );
		m_QuestDialogList.Clear();

        // The player's lieutenant value plus 10 selects the dialog trigger and the speaker-name
        // string; e.g. 2 gives 12.
        uint LieutenNum = (uint)GData.Instance.GetParam<UserParams>().lieutenant + 10;

        foreach (_QUESTDIALOGDATA_ data in _QUESTDIALOGDATA_.GetDataForTriggerAndAutoNum( LieutenNum, TalkGroupNumber))
        {
            m_QuestDialogList.Add( data );
        }

		if ( m_QuestDialogList.Count > 1 )
		{
			isTalking = true;
		}

        m_LieutenantName = _STRINGDATA_.GetString( LieutenNum );
        UpdateQuestDialogData();

	}
	
	/// <summary>
	/// Destroys the linked quest details object and sets the main command panel to DISAPPEAR when
	/// this window goes away.
	/// </summary>
	void OnDestroy()
	{
		Unity3DTools.DestroyGameObject( mercDetails_Quest );
		MainControll_Frame.setControllStatus( MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.DISAPPEAR );


	}

#endregion
}
