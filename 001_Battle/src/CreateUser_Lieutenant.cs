/*
 * Lets the new player pick a lieutenant during user creation. Each checked card shows the
 * lieutenant's portrait, words, a random standby line and a voice clip, and the choice is kept in
 * a static field that outlives this component. Awake hides the details root, the activity's
 * children and the frame's buttons, and Start requests the title atlas and the card template and
 * binds Back and Next. Next moves the frame to the mercenary step and Back returns it to the
 * details step, each destroying this component, whose OnDestroy clears the activity's objects.
 */
using UnityEngine;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData;
using System;
using System.Collections.Generic;

[AddComponentMenu("ObleFen/Frame/CreateUser_Lieutenan"), RequireComponent(typeof(FrameCreateUser))]
public partial class CreateUser_Lieutenant : MonoBehaviour
{
    private const string URL = "CreateUser_Common";
    private const string TITLE = "Lieutenant_Select";

    /// <summary>
    /// Static, so the choice survives this component; returning to the page makes onCardLoadFinish
    /// check the same card again.
    /// </summary>
    [SerializeField, HideInInspector]
    private static SQLLieutenantTalk.Lieutenants g_CurrentSelect = SQLLieutenantTalk.Lieutenants.Celia;
    public static SQLLieutenantTalk.Lieutenants currentSelect
    {
        get
        {
            return g_CurrentSelect;
        }
    }    

    /// <summary>
    /// Hides the details step's root and the activity's children left from the previous step, and
    /// keeps the frame's buttons hidden until Start binds them.
    /// </summary>
    void Awake()
    {
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            NGUITools.SetActive(_activity.detailRoot, false);
            NGUITools.SetActiveChildren(_activity.gameObject, false);
        }
        FrameCreateUser _frameCreateUser = FrameCreateUser.self;
        if (_frameCreateUser != null)
        {
            NGUITools.SetActive(_frameCreateUser.previousListener.gameObject, false);
            NGUITools.SetActive(_frameCreateUser.nextListener.gameObject, false);
        }
    }

    /// <summary>
    /// Callback given to LoadUnit in Start; it shows the loaded atlas's title sprite at native
    /// size.
    /// </summary>
    void onActivitySubTitleLoadFinish(GameObject receivedActive)
    {
        if (FrameCreateUser.theActivity != null)
        {
            CreateUser_Activity _activity = FrameCreateUser.theActivity;
            _activity.activityTitle.atlas = receivedActive.GetComponent<UIAtlas>();
            _activity.activityTitle.spriteName = TITLE;
            _activity.activityTitle.MakePixelPerfect();

            NGUITools.SetActive(_activity.activityTitle.gameObject, true);
        }
    }

    /// <summary>
    /// One card per lieutenant, a single-choice group; the stored lieutenant's card starts
    /// checked. The loaded card is the template and is destroyed.
    /// </summary>
    void onCardLoadFinish(GameObject receivedActive)
    {
        // The template is hidden so its clones start inactive until each is set up and activated.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            NGUITools.SetActive(_activity.activityDragPanel.gameObject, true);
            // Walks the enum by numeric value from Celia to Cervantes inclusive. Each value
            // becomes the card code and the sprite suffix, for example "Lieutenant_" plus the
            // value.
            for (var each = SQLLieutenantTalk.Lieutenants.Celia; each <= SQLLieutenantTalk.Lieutenants.Cervantes; each++)
            {
                int code = (int)each;
                GameObject _cardObject = Instantiate(receivedActive) as GameObject;
                _cardObject.name = typeof(CreateUser_Card).Name + "_" + code;
                _cardObject.transform.parent = _activity.activityGrid.transform;
                _cardObject.transform.localPosition = Vector3.zero;
                _cardObject.AddComponent<UIDragPanelContents>().draggablePanel = _activity.activityDragPanel;
                Unity3DTools.SetGameObjectActive(_cardObject, true);
                CreateUser_Card _card = _cardObject.GetComponent<CreateUser_Card>();
                _card.currentCode = code;
                _card.cardSpriteName = "Lieutenant_" + code;
                UICheckbox _check = _cardObject.GetComponent<UICheckbox>();
                _check.radioButtonRoot = _activity.activityGrid.transform;
                // Only the card equal to the stored lieutenant starts checked. The grid transform
                // as radio root keeps a single card checked.
                _check.startsChecked = each == g_CurrentSelect;
                _check.onStateChange = onSwitchCard;
            }
            _activity.activityGrid.repositionNow = true;
        }
        Unity3DTools.DestroyGameObject(receivedActive);
    }

    /// <summary>
    /// Raised by each card's checkbox on a state change; UICheckbox.current identifies which card
    /// raised it.
    /// </summary>
    void onSwitchCard(bool bReceived)
    {
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {            
            CreateUser_Card _card = UICheckbox.current.GetComponent<CreateUser_Card>();
            TweenAlpha.Begin(_card.m_UnselectSprite.gameObject, 0.5f, bReceived ? 0.0f : 1.0f);
            if (bReceived == true)
            {
                // Turns the card code back into the lieutenant value assigned in onCardLoadFinish.
                g_CurrentSelect = (SQLLieutenantTalk.Lieutenants)_card.currentCode;
                NGUITools.SetActive(_activity.activitySelectRoot.gameObject, true);
                _activity.activityOwnerSpriteName = "Lieutenant_" + Convert.ToString(_card.currentCode);
                _activity.setActivityOwnerWord(
                    "Lieutenant_" + SQLiteManager.self.m_PathVerisonType.ToString(),
                    "Word_" + Convert.ToString(_card.currentCode));

                NGUITools.SetActive(_activity.dialogueRoot, true);
                // Picks a random standby talk for the lieutenant; when none is returned, the
                // dialogue label is cleared.
                List<SQLLieutenantTalk._LIEUTENANTTALKDATA_> m_ArrayTalk =
                    SQLLieutenantTalk._LIEUTENANTTALKDATA_.getTalksWithType(g_CurrentSelect, SQLLieutenantTalk.LieutenantTalkType.Standby, null, null, DateTime.MinValue);
                SQLLieutenantTalk._LIEUTENANTTALKDATA_ _talk = SQLLieutenantTalk._LIEUTENANTTALKDATA_.randomSelect(m_ArrayTalk);
                _activity.dialogueLabel.text = _talk == null ? string.Empty : _talk.pTalkContent;

				// Audio
                string _audioFileName = 
					SQLLieutenantTalk._LIEUTENANTTALKDATA_.LieutenantTalkCreate(g_CurrentSelect);
				// The voice is loaded onto the card object, and the voice label is filled, only
				// when the lieutenant is not None. The label's string id is 117 plus the
				// lieutenant's value, so a value of 2 reads string 119.
				if (g_CurrentSelect != SQLLieutenantTalk.Lieutenants.None)
				{
                	SoundManage.LoadVOICE(
						_audioFileName,
						string.Format("{0}_{1}", g_CurrentSelect.ToString(), _audioFileName),
						_card.gameObject,
						null);
				}
				_activity.Voice.text = g_CurrentSelect == SQLLieutenantTalk.Lieutenants.None ? 
					string.Empty : 
					SQLString._STRINGDATA_.GetString(117 + (uint)g_CurrentSelect);
            }
        }
    }

    void Start()
    {
        // Both loads are asynchronous, so the title and the cards appear in their callbacks.
        DownLoadManage.LoadUnit( this, DownLoadManage.ResourceType.ATLAS, URL, TITLE, onActivitySubTitleLoadFinish );
        DownLoadManage.LoadUI( this, GLoader.TargetLayer.Active, typeof(FrameCreateUser.CreateUser).Name, typeof(CreateUser_Card).Name, onCardLoadFinish);
        
        FrameCreateUser _frameCreateUser = FrameCreateUser.self;
        if (_frameCreateUser != null)
        {
            // Back and Next are built from the shared asset named by URL and bound to the two
            // handlers below.
            _frameCreateUser.setupPreviousNextListener(
                URL, "ActiveButtons", "ButtonBack", previousButtonActive);
            _frameCreateUser.setupNextListener(
                URL, "ActiveButtons", "ButtonNext", nextButtonActive);
        }
    }

    void OnDestroy()
    {
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            _activity.clearObjects();
        }
    }

    #region - callback
    /// <summary>
    /// Reads the FrameCreateUser on this GameObject, which RequireComponent keeps there. An
    /// undefined lieutenant value shows both buttons again and keeps the page. A defined value
    /// moves the flow to the mercenary step, hides both buttons and destroys this component.
    /// </summary>
    protected void nextButtonActive(GameObject caller)
    {
        FrameCreateUser _frameCreateUser = gameObject.GetComponent<FrameCreateUser>();

        if (Enum.IsDefined(typeof(SQLLieutenantTalk.Lieutenants), g_CurrentSelect) == false)
        {
            if (_frameCreateUser != null)
            {
                NGUITools.SetActive(_frameCreateUser.nextListener.gameObject, true);
                NGUITools.SetActive(_frameCreateUser.previousListener.gameObject, true);
            }
        }
        else
        {
            if (_frameCreateUser != null)
            {
                _frameCreateUser.currentFlow = FrameCreateUser.CreateUser.Mercenary;
                NGUITools.SetActive(_frameCreateUser.nextListener.gameObject, false);
                NGUITools.SetActive(_frameCreateUser.previousListener.gameObject, false);
            }
            Unity3DTools.DestroyMonoBehaviour(this);
        }
        // Hides the frame's voice name object whichever branch ran.
        Unity3DTools.SetGameObjectActive(_frameCreateUser.activityWnd.VoiceName, false);
    }

    /// <summary>
    /// Returns the flow to the details step, where the inputs refill from that page's static
    /// fields. The stored lieutenant stays for the next visit.
    /// </summary>
    protected void previousButtonActive(GameObject caller)
    {
        FrameCreateUser _frameCreateUser = gameObject.GetComponent<FrameCreateUser>();

        if (_frameCreateUser != null)
        {
            NGUITools.SetActive(_frameCreateUser.nextListener.gameObject, false);
            NGUITools.SetActive(_frameCreateUser.previousListener.gameObject, false);
            _frameCreateUser.currentFlow = FrameCreateUser.CreateUser.Detail;
        }
        Unity3DTools.SetGameObjectActive(_frameCreateUser.activityWnd.VoiceName, false);
        Unity3DTools.DestroyMonoBehaviour(this);
    }

    #endregion
}
