// Stands in for the Unity player's built prefabs where a prefab carries scripts or widgets under other
// names than its own (the engine stand-in's default: the script of the prefab's name): the engine part
// of each such prefab, as data for Resources.prefabParts. No art. Entries: "Type" on the root,
// "child/path:Type" on a named child, "[child/path:]Type.field=value" a value the prefab sets,
// "field*n" an array field the code indexes with n entries, "-field" a field the prefab leaves empty,
// "!child/path" a child that starts inactive.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	static class Prefabs
	{
		// a backdrop's command panels (MainControll_Frame) opening on the command panel, which slides between
		// its shown, hidden and gone positions (a panel already in place would not report its arrival)
		static readonly string[] CommandFrame = { "MainControll_Frame", "MainControll_Frame.m_CurrentSelect=Command",
			"MainControll_Frame.m_MainControllStartPosion=0 0 0", "MainControll_Frame.m_MainControllEndPosion=0 -120 0", "MainControll_Frame.m_MainControllHidePosion=0 -400 0" };

		static readonly Dictionary<string, string[]> s_Parts = new Dictionary<string, string[]>
		{
			// every atlas (DownLoadManage.ResourcesPath): an atlas without sprite data
			{ "*/Atlas/*", new[] { "UIAtlas" } },
			// the tap effect (ClickEffect.Create)
			{ "NGUI/System/HitEffect", new[] { "ClickEffect" } },
			// the full-screen picture behind the login and create-user screens and the town
			{ "NGUI/BackGround", new[] { "UISprite" } },
			// the dialogs (Message.Instance: folder Message, prefab named after the WindowsType)
			{ "NGUI/Message/StatusMessage", new[] { "Message" } },
			{ "NGUI/Message/ChooseMessage", new[] { "Message" } },
			{ "NGUI/Message/MessageBigChoose", new[] { "Message" } },
			{ "NGUI/Message/SkillMessage", new[] { "Message" } },
			// create user: the frame, its buttons and the shared panel (CreateUser_Activity) with the
			// detail inputs and birthday lists (reporting to the step on the frame), the dialogue,
			// the chosen card's picture and the card list
			{ "NGUI/CreateUser/FrameCreateUser", new[] {
				"FrameCreateUser", "m_NextListener/m_NextListenerSprite:UISprite", "m_PreviousListener/m_PreviousListenerSprite:UISprite",
				"m_ActivityWnd:CreateUser_Activity",
				"m_ActivityWnd/m_DetailRoot/m_DetailName:UIInput", "m_ActivityWnd/m_DetailRoot/m_DetailTerritory:UIInput",
				"m_ActivityWnd/m_DetailRoot/m_DetailBirthMonth:UIPopupListEXX.eventReceiver=.",
				"m_ActivityWnd/m_DetailRoot/m_DetailBirthMonth:UIPopupListEXX.functionName=OnMonthSelectionChange",
				"m_ActivityWnd/m_DetailRoot/m_DetailBirthDate:UIPopupListEXX.eventReceiver=.",
				"m_ActivityWnd/m_DetailRoot/m_DetailBirthDate:UIPopupListEXX.functionName=OnDateSelectionChange",
				"m_ActivityWnd/m_DialogueRoot/m_DialogueLabel:UILabel", "m_ActivityWnd/m_DialogueRoot/m_VoiceName/m_Voice:UILabel",
				"m_ActivityWnd/m_ActivitySelectRoot/m_ActivityOwner:UISprite", "m_ActivityWnd/m_ActivitySelectRoot/m_ActivityOwnerWord:UISprite",
				"m_ActivityWnd/m_ActivityDragPanel/m_ActivityGrid:UIGrid" } },
			// a card of the create-user lists: a checkbox of a radio group
			{ "NGUI/CreateUser/CreateUser_Card", new[] { "CreateUser_Card", "UICheckbox" } },
			// the town: the plots' draggable panel with its grid, the command panels (MainControll_Frame)
			// opening on the command panel, the town's name (a StringFramework of the town); its buttons
			// and queue window come later, loaded by FrameTown
			{ "NGUI/Town/FrameTown", new[] { "FrameTown", "m_TownUnitPanel/Grid:UIGrid", "MainControll_Frame.m_CurrentSelect=Command",
				"MainControll_Frame.m_MainControllStartPosion=0 0 0", "MainControll_Frame.m_MainControllEndPosion=0 -120 0", "MainControll_Frame.m_MainControllHidePosion=0 -400 0",
				"-m_QueOpenBtn", "-m_QueWnd", "-BgBtn", "-LvBtn", "-m_CameraBtn", "-m_UpdateResourceBtn",
				"TownName:UILabel", "StringFramework.m_Label=TownName", "StringFramework.targetParams=name",
				// the chat's frame beside the command panels, at their positions (its window comes later, loaded by the frame)
				"Chat:Chat_Frame", "-ChatWND", "-m_ChatBase", "Chat:Chat_Frame.m_MainControllStartPosion=0 0 0",
				"Chat:Chat_Frame.m_MainControllEndPosion=0 -120 0", "Chat:Chat_Frame.m_MainControllHidePosion=0 -400 0" } },
			// the plots' background, the town's buttons
			{ "NGUI/Build/BuildUnit_Back", new[] { "UISprite" } },
			{ "NGUI/Queues/QueOpenBtn", new[] { "UIEventListener" } },
			{ "NGUI/Town/BgTrunBtn", new[] { "UIEventListener", "TrunBtn" } },
			{ "NGUI/Town/LvTrunBtn", new[] { "UIEventListener", "TrunBtn" } },
			{ "NGUI/Town/ChangeCameraBtn", new[] { "UISprite" } },
			{ "NGUI/Town/UpdateResourceBtn", new[] { "UISprite", "UISpriteAnimation" } },
			{ "NGUI/MainControll/MainControll_None", new[] { "MainControll_Base" } },
			// the command sub panel (system functions): its menu grid
			{ "NGUI/MainControll/MainControll_CommandSub", new[] { "MainControll_CommandSub", "MainControll_Base", "m_DragPanel/Grid:UIGrid" } },
			// the command panel: the menu grid, the lieutenant button, the user's name, level, gold and crystals
			{ "NGUI/MainControll/MainControll_Command", new[] { "MainControll_Command", "MainControll_Base", "m_DragPanel/Grid:UIGrid",
				"m_LieutenantImageButton:UIEventListener", "m_LieutenantImageButton:UISprite",
				"UserName:UILabel", "UserName:ParamsCallBack.m_TargetParams=name", "UserLevel:UILabel", "UserLevel:ParamsCallBack.m_TargetParams=level",
				"UserGold:UILabel", "UserGold:ParamsCallBack.m_TargetParams=gold", "UserCrystal:UILabel", "UserCrystal:ParamsCallBack.m_TargetParams=crystal" } },
			// the town's arrival windows: the login gift with its nine days
			{ "NGUI/LoginGift/LoginGiftWnd", new[] { "LoginGiftWnd", "m_ItemList*9" }.Concat(Numbered("m_ItemList", 9, "LoginGiftItemBtn", "UIEventListener")).ToArray() },
			// the news: five pages, each with its list button, page button and picture
			{ "NGUI/Announcement/AnnouncementWND", new[] { "AnnouncementWND", "m_ListBtn*5", "m_ListPage*5", "m_CurrentPageBtnPic*5", "m_ListPageBtnPic*5", "m_Pictures*5", "m_Panel/m_Grid:UIGrid" } },
			// the bag (GamePack): the pages' draggable panel with its grid, the page buttons' panel with
			// its grid; a page (a grid of slots); a slot: a checkbox of the pages' radio group
			{ "NGUI/Bag/BagWND", new[] { "BagWND", "m_PageDarg/m_PageGrid:UIGrid", "m_PageBtnDarg/Grid:UIGrid", "ControllButtons/EquipBtn:UIEventListener", "ControllButtons/EquipBtn/EquipBtnTitle:UILabel" } },
			{ "NGUI/Bag/ItemPage", new[] { "Grid:UIGrid" } },
			{ "NGUI/Bag/BagItemBtn", new[] { "BagItemBtn", "UICheckbox", "BagItemBtn.m_CheckBox=." } },
			// the mercenary picker of an item to equip or use: the bag that opened it is handed over (getBagWND), not a part of it
			{ "NGUI/Bag/SelectEquipMerc", new[] { "SelectEquipMerc", "-getBagWND" } },
			// the town's build list (a row per building type) on an empty plot
			{ "NGUI/MainControll/MainControll_Building", new[] { "MainControll_Building", "MainControll_Base", "m_DragPanel/Grid:UIGrid" } },
			// the build queue: its list, a row (a button per building at work), the speed-up dialog
			{ "NGUI/Queues/QueWND", new[] { "QueWND", "m_Drag/Grid:UIGrid" } },
			{ "NGUI/BuildQueBtn", new[] { "BuildQueBtn", "UIEventListener" } },
			{ "NGUI/Message/Quick_CancelMessage", new[] { "Message" } },
			// a building's info panel: its upgrade / speed-up and demolish / cancel buttons carry their pictures
			{ "NGUI/MainControll/MainControll_BuildInfo", new[] { "MainControll_BuildInfo", "MainControll_Base", "upORquickBtn/Sprite:UISprite", "brkORcancelBtn/Sprite:UISprite" } },
			// the market: its keypad (0-9, back), the three target resources (a radio group), each with its picture
			// (ResourcesBtnManager.mask), and the town's resources (labels MarketWND binds to the town)
			{ "NGUI/Build/MarketWND", new[] { "MarketWND", "NumberBtn*11", "resourcesBtn*3" }.Concat(Numbered("NumberBtn", 11, "UIEventListener")).Concat(Numbered("resourcesBtn", 3, "UICheckbox", "ResourcesBtnManager"))
				.Concat(new[] { "foodCurrent", "waterCurrent", "woodCurrent", "materialCurrent" }.SelectMany(key => new[] { key + ":UILabel", key + ":ParamsCallBack.m_TargetParams=" + key })).ToArray() },
			// the forge's research list (a row per research) and its level-up window
			{ "NGUI/Build/ForgingWND", new[] { "ForgingWND", "FuncBase", "mDrag/Grid:UIGrid" } },
			// the military's tabs (loaded by its Military_Frame) and the tent: each a research list like the forge's
			{ "NGUI/Build/Military_Atk", new[] { "Military_Atk", "m_Drag/Grid:UIGrid" } },
			{ "NGUI/Build/Military_Def", new[] { "Military_Def", "m_Drag/Grid:UIGrid" } },
			{ "NGUI/Build/Military_Unit", new[] { "Military_Unit", "m_Drag/Grid:UIGrid" } },
			{ "NGUI/Build/TentWND", new[] { "TentWND", "FuncBase", "mDrag/Grid:UIGrid" } },
			// the profile: the towns' list, the captions, the user's name, level, experience, prestige and introduction
			{ "NGUI/Profile/ProfileWND", new[] { "ProfileWND", "m_TownDragPanel/Grid:UIGrid", "Titles:ProfileTitles", "TownTitles:ProfileTownTitles",
				"UserName:UILabel", "UserName:ParamsCallBack.m_TargetParams=name", "UserLevel:UILabel", "UserLevel:ParamsCallBack.m_TargetParams=level",
				"UserExp:UILabel", "UserExp:ParamsCallBack.m_TargetParams=exp", "UserPrestige:UILabel", "UserPrestige:ParamsCallBack.m_TargetParams=prestige",
				"Introduction:UILabel", "Introduction:ParamsCallBack.m_TargetParams=introduction" } },
			// the post box (GamePost): the posts' and the box tabs' draggable panels with their grids, claim all
			// with its label; a box tab (a checkbox of a radio group)
			{ "NGUI/Post/PostWND", new[] { "PostWND", "m_PostDrag/Grid:UIGrid", "m_PostTypeDrag/Grid:UIGrid", "allReceive/Label:UILabel" } },
			{ "NGUI/Post/PostTypeCheckButton", new[] { "PostTypeCheckButton", "UICheckbox" } },
			// mercenaries: the list (its card panel and sort popup load apart), the card panel with its grid,
			// the sort popup, the details with their sub-page frame
			{ "NGUI/MercenaryPrefab/Mercenary", new[] { "Mercenary", "-m_DragPanel", "-m_PopupList" } },
			// (BattleReadiness and the pickers take the draggable panel off the root, Mercenary searches the children)
			{ "NGUI/MercenaryPrefab/MercenaryCardDrag", new[] { "UIPanel", "UIDraggablePanel", "Grid:UIGrid" } },
			{ "NGUI/MercenaryPrefab/MercenaryCommand", new[] { "UIPopupListEXX" } },
			{ "NGUI/MercenaryPrefab/MercenaryDetails", new[] { "MercenaryDetails", "MercenaryDetails_Frame", "RankAtlas:UIAtlas",
				"Force:BoxCollider", "Force/ForceRank:UISprite.spriteName=ForceRank", "Force/ForceRank:UISprite.atlas=RankAtlas" } },
			// a card (its force-rank bar left out), the details' first page with its conscription and adventure parts
			{ "NGUI/MercenaryPrefab/MercenaryCard", new[] { "MercenaryCard", "-ForceRank" } },
			{ "NGUI/MercenaryPrefab/MercenaryDetails_Activits", new[] { "MercenaryDetails_Activits",
				"m_MercenaryConscription:MercenaryConscription", "m_MercenaryAdventure:MercenaryAdventure", "m_MercenarySkillButtons*3" }
				.Concat(Numbered("m_MercenarySkillButtons", 3, "MercenarySkillButton")).ToArray() },
			{ "NGUI/MercenaryPrefab/MercenaryDetails_Combination", new[] { "Combination" } },
			// the stat points: an attack and a defence part (MercenaryAbility), each with its add and subtract buttons
			{ "NGUI/MercenaryPrefab/PointWND", new[] { "PointWND", "m_AllMercenaryAbilitys*2", "m_AllMercenaryAbilitys0:MercenaryAbility.m_AbilityType=attack",
				"m_AllMercenaryAbilitys1:MercenaryAbility.m_AbilityType=defense" } },
			// a mercenary's personal quest: its rewards' draggable panel with its grid, a reward's line
			{ "NGUI/MercenaryPrefab/MercenaryDetails_Quest", new[] { "MercenaryDetails_Quest", "m_Darg/Grid:UIGrid" } },
			{ "NGUI/QuestPrefab/QuestRewardLabel", new[] { "UILabel" } },
			// a skill's teacher or rank-up: the rows' draggable panel with its grid
			{ "NGUI/MercenaryPrefab/SelectAddSkill", new[] { "SelectAddSkill", "m_Drag/Grid:UIGrid" } },
			{ "NGUI/MercenaryPrefab/SelectUpLvSkill", new[] { "SelectUpLvSkill", "m_Drag/Grid:UIGrid" } },
			// a troop's rank-up: the town's stock of each cost (food, water, wood, material, crystal, gold)
			{ "NGUI/MercenaryPrefab/UnitRankWND", new[] { "UnitRankWND", "m_ParamCallText*6" } },
			// a mercenary's equipment: the bag's pages in a draggable panel
			{ "NGUI/Bag/EquipmentWND", new[] { "EquipmentWND", "m_Darg/Grid:UIGrid" } },
			// the quests: the list's draggable panel with its grid, a list row, the quest's page
			{ "NGUI/QuestPrefab/QuestesDrags", new[] { "UIDraggablePanel", "Grid:UIGrid" } },
			{ "NGUI/QuestPrefab/QuestBtn", new[] { "QuestButton" } },
			{ "NGUI/QuestPrefab/QuestContent", new[] { "QuestContentWND" } },
			// the army campaigns: the normal campaigns' draggable panel (grid, scroll bar), the event ones'
			{ "NGUI/Army/ArmyWND", new[] { "ArmyWND", "m_OrdinaryDrag/Grid:UIGrid", "m_OrdinaryDrag/ScrollBar:UIScrollBar",
				"m_OrdinaryDrag:UIDraggablePanel.horizontalScrollBar=m_OrdinaryDrag/ScrollBar", "m_ActivityDrag/Grid:UIGrid" } },
			// the army scene's backdrop holds its command panels (the stage info); a stage on the campaign map
			{ "NGUI/Army/ArmyBackground", CommandFrame },
			{ "NGUI/Army/Army_MapButton", new[] { "ArmyMapUnit", "UIEventListener" } },
			// the battle (BattleManager.battleManagerPrepare): the manager with its buff manager and result counts beside it
			{ "NGUI/BattleGUI/BattleManager", new[] { "BattleManager", "BattleBuffManager", "BattleResult" } },
			// each side's list of mercenaries: a draggable panel with its grid; a mercenary's box
			{ "NGUI/BattleGUI/MercenariesManagerUI", new[] { "MercenariesManagerUI", "m_Panel:UIPanel", "m_Panel:UIDraggablePanel", "m_Panel/Grid:UIGrid" } },
			// the player's turn buttons (end the battle, end the round): a button with its picture
			{ "NGUI/BattleGUI/BattleOperate", new[] { "UIEventListener", "BattleMercenaryList", "m_Background:UISprite", "BattleMercenaryList.m_Background=m_Background" } },
			// the battle played out (BattleAutoShow; its battle manager is the one that loads it) and each side's troops bar
			{ "NGUI/BattleMain/BattleAutoShow", new[] { "BattleAutoShow", "-battleManager" } },
			// the auto show's rows of one side (made when the side is set)
			{ "NGUI/BattleMain/BattleAutoShowMercs", new[] { "BattleAutoShowMercs", "-battleAutoShowMercInfoList" } },
			// a mercenary's row sliding across the auto show
			{ "NGUI/BattleMain/BattleAutoShowMercInfo", new[] { "BattleAutoShowMercInfo", "BattleAutoShowMercInfo.m_fInOutWaitFor=0.2", "BattleAutoShowMercInfo.m_fBetweenWaitFor=0.4" } },
			{ "NGUI/BattleGUI/AssaultStatusUI", new[] { "MercenaryStatusUI" } },
			{ "NGUI/BattleGUI/EnemyStatusUI", new[] { "MercenaryStatusUI" } },
			// a battle phase's banner: its title slides in and out while its background grows and shrinks
			{ "NGUI/Interlude/BattleFlowsAnima", new[] { "BattleFlowsAnima", "BattleFlowsAnima.m_fInOutTitleWaitFor=0.2", "BattleFlowsAnima.m_fBetweenTitleWaitFor=0.4",
				"BattleFlowsAnima.m_fInOutBackgroundWaitFor=0.2", "BattleFlowsAnima.m_fBetweenBackgroundWaitFor=0.4", "BattleFlowsAnima.m_BetweenBackgroundSized=1 1 1",
				"m_Title/m_Background:UISprite", "m_Title:BattleMercenaryList.m_Background=m_Title/m_Background",
				"m_TitleBackground/m_Background:UISprite", "m_TitleBackground:BattleMercenaryList.m_Background=m_TitleBackground/m_Background" } },
			// a battle report: its mercenaries' and enemies' lines, the rounds' draggable panel with its grid; a round's line
			{ "NGUI/Report/ReportBattle", new[] { "ReportBattle", "m_DragPanel:UIDraggablePanel", "m_DragPanel/Grid:UIGrid" }
				.Concat(Numbered("userMercInfo", 5, "UserMercInfo")).Concat(Numbered("enemyMercInfo", 5, "EnemyMercInfo")).ToArray() },
			// the report pages: a draggable panel with its grid
			{ "NGUI/Report/Report_AllReport", new[] { "Report_AllReport", "m_DragPanel/Grid:UIGrid" } },
			{ "NGUI/Report/Report_AtkReport", new[] { "Report_AtkReport", "m_DragPanel/Grid:UIGrid" } },
			{ "NGUI/Report/Report_ArmyReport", new[] { "Report_ArmyReport", "m_DragPanel/Grid:UIGrid" } },
			{ "NGUI/Report/Report_AdvReport", new[] { "Report_AdvReport", "m_DragPanel/Grid:UIGrid" } },
			{ "NGUI/MainControll/MainControll_ArmyInfo", new[] { "MainControll_ArmyInfo", "MainControll_Base", "TargetName*5", "TargetNumber*5" } },
			// the dialog with a text input (Message.WindowsType.MessageCreat: a guild's name)
			{ "NGUI/Message/MessageCreat", new[] { "Message" } },
			// the dialog with a name input (Message.WindowsType.MessageInviteCode: a player to ask as a friend)
			{ "NGUI/Message/MessageInviteCode", new[] { "Message" } },
			// the guild: the detail display's five tabs with their buttons and the frame that loads each tab's page
			{ "NGUI/Guild/GuildDetailDisplay", new[] { "GuildDetailDisplay", "Guild_Frame:Guild_Frame", "m_Tween*5", "m_Btn*5" } },
			// the guild's members and join requests: a draggable list with its grid; the accept/refuse dialog
			{ "NGUI/Guild/Guild_Member", new[] { "Guild_Member", "m_Darg/Grid:UIGrid" } },
			{ "NGUI/Guild/Guild_Raise", new[] { "Guild_Raise", "m_Darg/Grid:UIGrid" } },
			// the donation keypad with its four amounts (up to five digits; its page sets Contribute when it opens it)
			{ "NGUI/Guild/ContributeWND", new[] { "ContributeWND", "NumberBtn*11", "-Contribute", "ResourcesInputFood:UIInput.maxChars=5",
				"ResourcesInputWater:UIInput.maxChars=5", "ResourcesInputWood:UIInput.maxChars=5", "ResourcesInputaterial:UIInput.maxChars=5" } },
			{ "NGUI/Guild/Guild_MessageBook", new[] { "Guild_MessageBook", "m_MessageDragPanel/Grid:UIGrid" } },
			{ "NGUI/Guild/Guild_MessageContent", new[] { "Guild_MessageContent", "m_SelfMessageUnit:Guild_MessageContentUnit", "m_OtherMessageUnit:Guild_MessageContentUnit" } },
			{ "NGUI/Message/GuildJoinMessage", new[] { "Message" } },
			// a member's profile: the member's towns in a draggable list with its grid
			{ "NGUI/Guild/MemberProfile", new[] { "MemberProfile", "m_TownDragPanel/Grid:UIGrid" } },
			// the store's real-money button (its store window comes later, loaded on a click)
			{ "NGUI/Store/IAPStoreButton", new[] { "IAPStoreButton", "-m_IAPStore" } },
			// the treasure window: its menu (code, serial, event gift) and its input panel (code, redeem, back), which
			// starts hidden (the window's steps show it); each button with its caption
			{ "NGUI/VirtualTreasureWnd/VirtualTreasureWnd", new[] { "VirtualTreasureWnd", "m_Menu/m_InputMenuBtn:UIEventListener",
				"m_Menu/m_SerialMenuBtn:UIEventListener", "m_Menu/m_GetEventVitemBtn:UIEventListener", "m_InputMenu/m_InputMessage:UIInput",
				"m_InputMenu/m_ConfirmInputBtn:UIEventListener", "m_InputMenu/m_CancelInputBtn:UIEventListener", "!m_InputMenu",
				"m_Menu/m_InputMenuBtn/m_Label_InputMenuBtn:UILabel", "m_Menu/m_SerialMenuBtn/m_Label_InputSerialBtn:UILabel", "m_Menu/m_GetEventVitemBtn/m_Label_GetEventVItemBtn:UILabel",
				"m_InputMenu/m_ConfirmInputBtn/m_Label_ConfirmIputBtn:UILabel", "m_InputMenu/m_CancelInputBtn/m_Label_CancelInputBtn:UILabel" } },
			// the equipment and VIP tabs' rows: a button (their tabs take its listener from the root)
			{ "NGUI/Store/StoreItemBtn", new[] { "StoreItemBtn", "UIEventListener" } },
			{ "NGUI/Store/VIPItemBtn", new[] { "VIPItemBtn", "UIEventListener" } },
			// the real-money store's logs: their rows' draggable panels with grids
			{ "NGUI/Store/PurchasedLog", new[] { "PurchasedLog", "m_PurchasedDrag/Grid:UIGrid" } },
			{ "NGUI/Store/ItemPurchasedLog", new[] { "ItemPurchasedLog", "m_ItemPurchasedDrag/Grid:UIGrid" } },
			// the tavern's buy panel: a RecruitActive list of the buy buttons
			{ "NGUI/Recruit/RecruitMercenariesBuy", new[] { "RecruitActive" } },
			// the rankings: the frame that loads each ranking's page; the pages' draggable lists with their grids
			{ "NGUI/Rank/RankWND", new[] { "RankWND", "Ranking_Frame:Ranking_Frame" } },
			{ "NGUI/Rank/Ranking_Force", new[] { "Ranking_Force", "m_Darg/Grid:UIGrid" } },
			{ "NGUI/Rank/Ranking_Guild", new[] { "Ranking_Guild", "m_Darg/Grid:UIGrid" } },
			// a ranked guild's detail: the cancel button inside the Cancel object the detail shows once a request is sent
			{ "NGUI/Rank/Ranking_GuildDetail", new[] { "Ranking_GuildDetail", "Cancel/CancelBtn:UIEventListener" } },
			// the backdrops of the mercenary, bag, post and profile scenes hold their command panels
			// (GameProfile sets their status), whose town button leads back
			{ "NGUI/MercenaryPrefab/MercenaryBackground", CommandFrame },
			{ "NGUI/Bag/BagBackground", CommandFrame },
			{ "NGUI/Post/PostBackground", CommandFrame },
			{ "NGUI/Profile/ProfileBackground", CommandFrame },
			{ "NGUI/Rank/Ranking_Mercenary", new[] { "Ranking_Mercenary", "m_Darg/Grid:UIGrid" } },
			// mail: the received mail's draggable list with its grid; the pickers of a friend and of a guild member
			{ "NGUI/Mail/Mail_GetMail", new[] { "Mail_GetMail", "dragPanel/Grid:UIGrid" } },
			{ "NGUI/Mail/AllConfrimFriendList", new[] { "AllConfrimFriendList", "m_Darg/Grid:UIGrid" } },
			{ "NGUI/Mail/MailGuildMembers", new[] { "MailGuildMembers", "m_Darg/Grid:UIGrid" } },
			// friends: the window (its write-mail window comes later, from a row); each page's draggable list with its grid
			{ "NGUI/Friend/FriendWND", new[] { "FriendWND", "-m_RecordOpenMailWnd" } },
			{ "NGUI/Friend/Friend_askForConfirm", new[] { "Friend_askForConfirm", "m_DragPanel/Grid:UIGrid" } },
			{ "NGUI/Friend/Friend_asConfirm", new[] { "Friend_asConfirm", "m_DragPanel/Grid:UIGrid" } },
			{ "NGUI/Friend/Friend_searchForNew", new[] { "Friend_searchForNew", "m_DragPanel/Grid:UIGrid" } },
			// the chat window: the moving panel and the window on its root, the lines' draggable list with its grid
			// and scroll bar, the talk box with its input, the new-message check with its marker on the chat's button
			{ "NGUI/Chat/ChatWND", new[] { "Chat_Base", "Chat_Wnd", "Chat_Base.ChatBase=.", "m_Drag:UIPanel", "m_Drag:UIDraggablePanel", "m_Drag/Grid:UIGrid",
				"m_ScrollBar/Background:UISprite", "m_ScrollBar:UIScrollBar.background=m_ScrollBar/Background", "m_ChatTlakWnd:ChatTalking",
				"ChatCheck", "ScalBtn/m_NewChat:UISprite", "ChatCheck.m_NewChat=ScalBtn/m_NewChat" } },
			// a recruited mercenary's picture and details (RecruitedMercenary)
			{ "NGUI/Recruit/RecruitDisplay", new[] { "RecruitDisplay", "m_Detail:RecruitDetail" } },
			// the account transfer's dialogs (MessageValidCutover.Instance: folder MessageValidCutover, prefab
			// named after the TYPE); its panel FrameValidCutover is the engine's default
			{ "NGUI/MessageValidCutover/MessageRequestCutover", new[] { "MessageValidCutover" } },
			{ "NGUI/MessageValidCutover/MessageDisplayCutover", new[] { "MessageValidCutover" } },
			{ "NGUI/MessageValidCutover/MessageUseCutover", new[] { "MessageValidCutover" } },
			// the world map: the map holds its command panels (the assault force), none open at first
			{ "NGUI/WorldMap/WorldMapManager", new[] { "WorldMapManager", "MainControll_Frame", "MainControll_Frame.m_CurrentSelect=None",
				"MainControll_Frame.m_MainControllStartPosion=0 0 0", "MainControll_Frame.m_MainControllEndPosion=0 -120 0", "MainControll_Frame.m_MainControllHidePosion=0 -400 0" } },
			// the world map: a tile (a checkbox of the tiles' radio group, none chosen at first)
			{ "NGUI/WorldMap/WorldMapUnit", new[] { "WorldMapUnit", "UICheckbox", "UICheckbox.startsChecked=False", "UICheckbox.optionCanBeNone=True" } },
			// the world map's activity queue: its list (the build queue's window) and a row (its button on a child)
			{ "NGUI/WorldMap/ActivityQueWnd", new[] { "QueWND", "m_Drag/Grid:UIGrid" } },
			{ "NGUI/WorldMap/ActivtyQueBtnNew", new[] { "ActivityStatusQueBtn" } },
		};

		// Children name0 .. name(n-1), each with the given scripts or widgets.
		static IEnumerable<string> Numbered(string name, int n, params string[] types)
		{
			for (int i = 0; i < n; i++)
				foreach (string type in types) yield return name + i + ":" + type;
		}

		public static void Register()
		{
			Resources.prefabParts.Clear();
			foreach (var p in s_Parts) Resources.prefabParts[p.Key] = p.Value;
		}
	}
}
