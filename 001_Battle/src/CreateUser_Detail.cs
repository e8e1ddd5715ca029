/*
 * Collects the new player's name, territory, birth month and day, and race during user creation,
 * checks them locally and then with the server, and on success moves the frame to the lieutenant
 * step. Every choice is held in a static field, so it outlives this component and refills the
 * inputs when the page is built again, for example after the lieutenant step goes back. Awake
 * hides the frame's buttons and fills the month and day popups. Start requests the title atlas and
 * the card template and binds Next. Next runs nextButtonActive, then chkForCreate, whose success
 * path switches the flow and destroys this component, and OnDestroy clears the activity's objects.
 */
using UnityEngine;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(FrameCreateUser))]
public partial class CreateUser_Detail : MonoBehaviour
{
    /// <summary>
    /// Passed as the first argument both to LoadUnit for the title atlas and to setupNextListener
    /// for the Next button.
    /// </summary>
    private const string URL = "CreateUser_Common";
    /// <summary>
    /// Names both the atlas that LoadUnit requests and the sprite shown from it in
    /// onActivitySubTitleLoadFinish.
    /// </summary>
    private const string TITLE = "Detail_Select";

	/// <summary>
	/// Static, so the chosen race survives this component being destroyed and recreated;
	/// onCardLoadFinish starts the matching card checked, and onSwitchCard overwrites the value
	/// whenever a card becomes checked.
	/// </summary>
	[HideInInspector, SerializeField]
	private static SQLMercenary.RACETYPE g_CurrentSelect = SQLMercenary.RACETYPE.SAINT;
	public static SQLMercenary.RACETYPE currentSelect
	{
		get
		{
			return g_CurrentSelect;
		}
	}

	/// <summary>
	/// Set from the trimmed input only when Next is pressed, so it stays empty until then; Start
	/// writes it back into the name label on a later visit.
	/// </summary>
	[HideInInspector, SerializeField]
	private static string g_CurrentName = string.Empty;
	public static string currentName
	{
		get
		{
			return g_CurrentName;
		}
	}

	[SerializeField, HideInInspector]
	private static string g_CurrentTerritory = string.Empty;
	public static string currentTerritory
	{
		get
		{
			return g_CurrentTerritory;
		}
	}

	/// <summary>
	/// Zero-based index into the month popup's items, so the month is the index plus 1; -1 means
	/// nothing chosen yet and fails the Next check. g_nBeforeCurrentMonth holds the index the day
	/// list was last built for, so OnMonthSelectionChange rebuilds that list only when the month
	/// really changes.
	/// </summary>
	[HideInInspector, SerializeField]
	private static int g_nCurrentMonth = -1;
	[HideInInspector, SerializeField]
	private static int g_nBeforeCurrentMonth = -1;
	public static int currentMonth
	{
		get
		{
			return g_nCurrentMonth;
		}
	}

    /// <summary>
    /// Zero-based index into the day popup's items, so choosing "15" stores 14; -1 means unset and
    /// fails the Next check.
    /// </summary>
    [SerializeField, HideInInspector]
    private static int m_nCurrentDate = -1;
    public static int currentDate
    {
        get
        {
            return m_nCurrentDate;
        }
    }

    void Awake()
    {
        // The frame's previous and next buttons stay hidden until Start binds them.
        FrameCreateUser _frameTutorial = FrameCreateUser.self;
        if (_frameTutorial != null)
        {
            Unity3DTools.SetGameObjectActive(_frameTutorial.previousListener, false);
            Unity3DTools.SetGameObjectActive(_frameTutorial.nextListener, false);
        }

        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null &&
            _activity.detailRoot != null)
        {
			// Hides every child of the details root and of the activity, so objects left from
			// another step are not shown before Start reactivates the details root.
			NGUITools.SetActiveChildren(_activity.detailRoot, false);
            NGUITools.SetActiveChildren(_activity.gameObject, false);

			if (_activity.detailBirthMonth != null)
			{
				// Month items run from "01" to "12", each formatted from the first day of its
				// month. Capacity is set to 12 and then serves as the loop bound.
				_activity.detailBirthMonth.items.Clear();
				_activity.detailBirthMonth.items.Capacity = 12;
				for (byte i = 1; i <= _activity.detailBirthMonth.items.Capacity; i++)
				{
                    System.DateTime datetime = new System.DateTime(2012, i, 1);
                    _activity.detailBirthMonth.items.Add(datetime.ToString("MM"));
				}

				// With no stored month the first item is selected and the last-built index becomes
				// 0; otherwise the stored index is selected again.
				if (g_nCurrentMonth == -1)
				{
					g_nBeforeCurrentMonth = 0;
					_activity.detailBirthMonth.selection = _activity.detailBirthMonth.items[0];
				}
				else
				{
					_activity.detailBirthMonth.selection = _activity.detailBirthMonth.items[g_nCurrentMonth];
				}
			}

			if (_activity.detailBirthDate != null)
			{
				_activity.detailBirthDate.items.Clear();
				// Day items follow the stored month, with 2012 as the year, so February lists 29
				// days. For example, a stored index of 3 (April) gives "01" to "30".
				_activity.detailBirthDate.items.Capacity = DateTime.DaysInMonth(2012, g_nCurrentMonth + 1);
				for (int i = 1; i <= _activity.detailBirthDate.items.Capacity; i++)
				{
                    System.DateTime datetime = new System.DateTime(2012, g_nCurrentMonth + 1, i);
                    _activity.detailBirthDate.items.Add(datetime.ToString("dd"));
				}

                // Selects the stored day index again, or the first day when none is stored.
                if (m_nCurrentDate == -1)
                {
                    _activity.detailBirthDate.selection = _activity.detailBirthDate.items[0];
                }
                else
                {
                    _activity.detailBirthDate.selection = _activity.detailBirthDate.items[m_nCurrentDate];
                }
			}
        }
    }

    /// <summary>
    /// Callback passed to LoadUnit in Start. It takes the loaded atlas, shows the title sprite from
    /// it at native size, and then activates the title.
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
    /// Raised by a card's checkbox on each state change. UICheckbox.current is the checkbox raising
    /// the event, so the card is read from it instead of being captured when the cards are built.
    /// </summary>
    void onSwitchCard(bool bReceived)
    {
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            CreateUser_Card _card = UICheckbox.current.GetComponent<CreateUser_Card>();            
            // Fades the card's unselect overlay out over half a second when checked and back in
            // when unchecked. Only the checked card updates the stored race, the select root, the
            // portrait sprite and the words.
            TweenAlpha.Begin(_card.m_UnselectSprite.gameObject, 0.5f, bReceived ? 0.0f : 1.0f);
            if (bReceived == true)
            {
                // The card code is the race's numeric value from onCardLoadFinish, cast through
                // byte back to the enum.
                g_CurrentSelect = (SQLMercenary.RACETYPE)(byte)_card.currentCode;
                NGUITools.SetActive(_activity.activitySelectRoot.gameObject, true);
                _activity.activityOwnerSpriteName = "Detail_" + Convert.ToString(_card.currentCode);
                _activity.setActivityOwnerWord(
                    "Detail_" + SQLiteManager.self.m_PathVerisonType.ToString(),
                    "Word_" + Convert.ToString(_card.currentCode));
            }
        }
    }

    /// <summary>
    /// One card per race (1 to 4), a single-choice group; the card of the stored race starts
    /// checked, else the first. The loaded card is the template and is destroyed.
    /// </summary>
    void onCardLoadFinish(GameObject receivedActive)
    {
        // The template is hidden first, so its clones start inactive and are activated one by one
        // after they are set up.
        Unity3DTools.SetGameObjectActive(receivedActive, false);
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            NGUITools.SetActive(_activity.activityDragPanel.gameObject, true);
            // True when the stored race lies in the card range. In that case its card starts
            // checked; otherwise the SAINT card does.
            bool bStoredShown = (int)g_CurrentSelect >= (int)SQLMercenary.RACETYPE.SAINT && (int)g_CurrentSelect <= (int)SQLMercenary.RACETYPE.DEVIL;
            for (int code = (int)SQLMercenary.RACETYPE.SAINT; code <= (int)SQLMercenary.RACETYPE.DEVIL; code++)
            {
                GameObject _cardObject = Instantiate(receivedActive) as GameObject;
                _cardObject.name = typeof(CreateUser_Card).Name + "_" + code;
                // Each clone is parented to the grid and later laid out by repositionNow. The grid
                // transform is also its radio root, so checking one card unchecks the others.
                _cardObject.transform.parent = _activity.activityGrid.transform;
                _cardObject.transform.localPosition = Vector3.zero;
                // UIDragPanelContents ties each card to the drag panel, so dragging on a card
                // scrolls the panel.
                _cardObject.AddComponent<UIDragPanelContents>().draggablePanel = _activity.activityDragPanel;
                Unity3DTools.SetGameObjectActive(_cardObject, true);
                CreateUser_Card _card = _cardObject.GetComponent<CreateUser_Card>();
                _card.currentCode = code;
                _card.cardSpriteName = "Detail_" + code;
                UICheckbox _check = _cardObject.GetComponent<UICheckbox>();
                _check.radioButtonRoot = _activity.activityGrid.transform;
                _check.startsChecked = bStoredShown ? code == (int)g_CurrentSelect : code == (int)SQLMercenary.RACETYPE.SAINT;
                _check.onStateChange = onSwitchCard;
            }
            _activity.activityGrid.repositionNow = true;
        }
        // Only the clones remain; the template is destroyed once the loop has copied it.
        Unity3DTools.DestroyGameObject(receivedActive);
    }

    void Start()
    {
        // Both loads are asynchronous, so the title and the cards appear only when their callbacks
        // run.
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.ATLAS, URL, TITLE, onActivitySubTitleLoadFinish);
        DownLoadManage.LoadUI( this, GLoader.TargetLayer.Active, typeof(FrameCreateUser.CreateUser).Name, typeof(CreateUser_Card).Name, onCardLoadFinish);

        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            // Reactivates the details root that Awake hid and restores the name and territory
            // labels from the statics.
            NGUITools.SetActive(_activity.detailRoot, true);
            NGUITools.SetActiveChildren(_activity.detailRoot, true);
			UIInput _nameUIInput = _activity.detailName.gameObject.GetComponentInChildren< UIInput >();
			_nameUIInput.label.text = currentName;
			UIInput _territoryUIInput = _activity.detailTerritory.gameObject.GetComponentInChildren< UIInput >();
			_territoryUIInput.label.text = currentTerritory;
        }

        FrameCreateUser _frameTutorial = FrameCreateUser.self;
        if (_frameTutorial != null)
        {
            // The previous listener gets empty names and no callback, while Next is bound to
            // nextButtonActive from the shared asset.
            _frameTutorial.setupPreviousNextListener(string.Empty, string.Empty, string.Empty, null);
            _frameTutorial.setupNextListener(
                URL, "ActiveButtons", "ButtonNext", nextButtonActive);
        }
    }

    /// <summary>
    /// Also runs after chkForCreate's success path destroys this component, clearing the objects
    /// this page created.
    /// </summary>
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
    /// Hides Next while the checks and the request run. Every failing branch shows it again; on
    /// success it stays hidden because the flow moves on.
    /// </summary>
    protected void nextButtonActive(GameObject caller)
    {
        FrameCreateUser _frameTutorial = FrameCreateUser.self;
        if (_frameTutorial != null)
        {
            NGUITools.SetActive(_frameTutorial.nextListener.gameObject, false);
        }

        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            // The trimmed inputs are stored first, so the checks below, the request and a later
            // Start all see the trimmed text.
            g_CurrentName = _activity.detailName.text.Trim();
			g_CurrentTerritory = _activity.detailTerritory.text.Trim();
        }

		// The checks run in this order: a missing value (empty name or territory, undefined race,
		// unset month or day), then a length over 8 characters, then the character filter. Only
		// the first failing group is reported.
		if (string.IsNullOrEmpty(currentName) == true ||
			string.IsNullOrEmpty(currentTerritory) == true ||
			Enum.IsDefined(typeof(SQLMercenary.RACETYPE), currentSelect) == false ||
            currentMonth == -1 ||
            currentDate == -1)
		{
            Message.StatusMessage(
				this,
                SQLString._STRINGDATA_.GetString(115),
                null);

            if (_frameTutorial != null)
            {
                NGUITools.SetActive(_frameTutorial.nextListener.gameObject, true);
            }
		}
		else if (currentName.Length > 8 ||
				 currentTerritory.Length > 8)
		{
			string _message = string.Empty;
			
			// The name takes priority, so when both exceed 8 characters only the name message is
			// shown.
			if (currentName.Length > 8)
			{
				_message = SQLString._STRINGDATA_.GetString(116);
			}
			else
			{
				_message = SQLString._STRINGDATA_.GetString(117);
			}

            Message.StatusMessage(
				this,
				_message,
				null);

            if (_frameTutorial != null)
            {
                NGUITools.SetActive(_frameTutorial.nextListener.gameObject, true);
            }
		}
		else
		{
	        // Built before the filter pass, but posted only when every character passes.
	        Dictionary<string, string> _postParam = new Dictionary< string, string >();
	        _postParam.Add("username", g_CurrentName);
			_postParam.Add("townname", g_CurrentTerritory);
	
			string _returnMessage = string.Empty;
	
	        // Each character of the name, then each of the territory, goes through CheckUnicode,
	        // and any rejected character sets the message. A rejection in the territory overwrites
	        // one from the name, so bad characters in both report only the territory string.
	        foreach (char _oneChar in g_CurrentName)
	        {
				if (SQLFilterString._FILTERSTRINGDATA_.CheckUnicode((int)_oneChar) == true) continue;
				// _フィルターに引っ掛かりました。
				_returnMessage = string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6029), SQLString._STRINGDATA_.GetString(6027));
	        }
			foreach (char _oneChar in g_CurrentTerritory)
	        {
				if (SQLFilterString._FILTERSTRINGDATA_.CheckUnicode((int)_oneChar) == true) continue;
				// _フィルターに引っ掛かりました。
				_returnMessage = string.Format("{0}\n{1}", SQLString._STRINGDATA_.GetString(6029), SQLString._STRINGDATA_.GetString(6028));
	        }

			if (string.IsNullOrEmpty(_returnMessage) == false)
			{
				Message.StatusMessage(
					this,
					_returnMessage,
					null);
	            if (_frameTutorial != null)
	            {
	                NGUITools.SetActive(_frameTutorial.nextListener.gameObject, true);
	            }
				return;
			}

			chkForCreate(_postParam);
		}
    }

	/// <summary>
	/// Posts the name and territory to createuserchk_.php. The first callback parses the reply, and
	/// the second only shows Next again.
	/// </summary>
	protected void chkForCreate(Dictionary< string, string > postParam)
	{
        RequestFlowManager.postRequest (
			"createuserchk_.php",
			postParam,
			(BaseParams receivedParams) => 
        	{
				CreateUserChk.CreateUserChkParams _params = new CreateUserChk.CreateUserChkParams(receivedParams.ToString());

	            FrameCreateUser _frameTutorial = FrameCreateUser.self;
				// Any ban or repeat flag blocks creation. A repeated user name outranks a repeated
				// town name, which outranks either ban, so a single message is shown.
				if (_params.townNameBan == true ||
					_params.townNameRpt == true ||
					_params.userNameBan == true ||
					_params.userNameRpt == true)
				{
					string _message = string.Empty;
					if (_params.userNameRpt == true)
					{
						_message += SQLString._STRINGDATA_.GetData(110).pString;
					}
					else if (_params.townNameRpt == true)
					{
						_message += SQLString._STRINGDATA_.GetData(111).pString;
					}
					else if (_params.townNameBan == true ||
							_params.userNameBan == true)
					{
						_message += SQLString._STRINGDATA_.GetData(30).pString;
					}

		            Message.StatusMessage(
						this,
						_message,
						null);
		            if (_frameTutorial != null)
		            {
		                NGUITools.SetActive(_frameTutorial.nextListener.gameObject, true);
		            }
				}
				else
				{
		            // With no flag set, the frame switches to the lieutenant step and this
		            // component is destroyed, which runs OnDestroy.
		            if (_frameTutorial != null)
		            {
		                _frameTutorial.currentFlow = FrameCreateUser.CreateUser.Lieutenant;
		            }
		            Unity3DTools.DestroyMonoBehaviour(this);
				}
        	},
			() =>
			{
				FrameCreateUser _frameTutorial = FrameCreateUser.self;
				if (_frameTutorial != null)
				{
					NGUITools.SetActive(_frameTutorial.nextListener.gameObject, true);
				}
			});
	}

    /// <summary>
    /// The chosen string's index becomes the month index. The day list is rebuilt only when that
    /// index differs from the one it was last built for. For example, moving from "01" to "02"
    /// rebuilds the list to 29 days and selects "01".
    /// </summary>
    protected void OnMonthSelectionChange(string receivedStr)
    {
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            int nSelected = _activity.detailBirthMonth.items.IndexOf(receivedStr);
            g_nCurrentMonth = nSelected;
            if (g_nBeforeCurrentMonth != g_nCurrentMonth)
            {
                _activity.detailBirthDate.items.Clear();
                _activity.detailBirthDate.items.Capacity = DateTime.DaysInMonth(2012, g_nCurrentMonth + 1);
                for (int i = 1; i <= _activity.detailBirthDate.items.Capacity; i++)
                {
                    DateTime datetime = new DateTime(2012, g_nCurrentMonth + 1, i);
                    _activity.detailBirthDate.items.Add(datetime.ToString("dd"));
                }

                g_nBeforeCurrentMonth = g_nCurrentMonth;
                _activity.detailBirthDate.selection = _activity.detailBirthDate.items[0];
            }
        }
    }

    /// <summary>
    /// Stores the zero-based index of the chosen day string within the current day list.
    /// </summary>
    protected void OnDateSelectionChange(string receivedStr)
    {
        CreateUser_Activity _activity = FrameCreateUser.theActivity;
        if (_activity != null)
        {
            int nSelected = _activity.detailBirthDate.items.IndexOf(receivedStr);
            m_nCurrentDate = nSelected;            
        }
    }
    
    #endregion    
}
