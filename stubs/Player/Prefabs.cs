// Stands in for the Unity player's built prefabs where a prefab carries scripts or widgets under other
// names than its own (the engine stand-in's default: the script of the prefab's name): the engine part
// of each such prefab, as data for Resources.prefabParts. No art. Entries: "Type" on the root,
// "child/path:Type" on a named child, "[child/path:]Type.field=value" a value the prefab sets,
// "field*n" an array field the code indexes with n entries, "-field" a field the prefab leaves empty.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	static class Prefabs
	{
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
				"-m_QueOpenBtn", "-m_QueWnd", "-BgBtn", "-LvBtn", "-m_CameraBtn", "-m_UpdateResourceBtn",
				"TownName:UILabel", "StringFramework.m_Label=TownName", "StringFramework.targetParams=name" } },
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
			// the command panel: the menu grid, the lieutenant button, the user's name, level and gold
			{ "NGUI/MainControll/MainControll_Command", new[] { "MainControll_Command", "MainControll_Base", "m_DragPanel/Grid:UIGrid",
				"m_LieutenantImageButton:UIEventListener",
				"UserName:UILabel", "UserName:ParamsCallBack.m_TargetParams=name", "UserLevel:UILabel", "UserLevel:ParamsCallBack.m_TargetParams=level",
				"UserGold:UILabel", "UserGold:ParamsCallBack.m_TargetParams=gold" } },
			// the town's arrival windows: the login gift with its nine days
			{ "NGUI/LoginGift/LoginGiftWnd", new[] { "LoginGiftWnd", "m_ItemList*9" }.Concat(Numbered("m_ItemList", 9, "LoginGiftItemBtn", "UIEventListener")).ToArray() },
			// the news: five pages, each with its list button, page button and picture
			{ "NGUI/Announcement/AnnouncementWND", new[] { "AnnouncementWND", "m_ListBtn*5", "m_ListPage*5", "m_CurrentPageBtnPic*5", "m_ListPageBtnPic*5", "m_Pictures*5", "m_Panel/m_Grid:UIGrid" } },
			// the bag (GamePack): the pages' draggable panel with its grid, the page buttons' panel with
			// its grid; a page (a grid of slots); a slot: a checkbox of the pages' radio group
			{ "NGUI/Bag/BagWND", new[] { "BagWND", "m_PageDarg/m_PageGrid:UIGrid", "m_PageBtnDarg/Grid:UIGrid", "ControllButtons/EquipBtn:UIEventListener", "ControllButtons/EquipBtn/EquipBtnTitle:UILabel" } },
			{ "NGUI/Bag/ItemPage", new[] { "Grid:UIGrid" } },
			{ "NGUI/Bag/BagItemBtn", new[] { "BagItemBtn", "UICheckbox", "BagItemBtn.m_CheckBox=." } },
			// the town's build list (a row per building type) on an empty plot
			{ "NGUI/MainControll/MainControll_Building", new[] { "MainControll_Building", "MainControll_Base", "m_DragPanel/Grid:UIGrid" } },
			// the profile: the towns' list, the captions, the user's name, level, experience, prestige and introduction
			{ "NGUI/Profile/ProfileWND", new[] { "ProfileWND", "m_TownDragPanel/Grid:UIGrid", "Titles:ProfileTitles", "TownTitles:ProfileTownTitles",
				"UserName:UILabel", "UserName:ParamsCallBack.m_TargetParams=name", "UserLevel:UILabel", "UserLevel:ParamsCallBack.m_TargetParams=level",
				"UserExp:UILabel", "UserExp:ParamsCallBack.m_TargetParams=exp", "UserPrestige:UILabel", "UserPrestige:ParamsCallBack.m_TargetParams=prestige",
				"Introduction:UILabel", "Introduction:ParamsCallBack.m_TargetParams=introduction" } },
			// the post box (GamePost): the posts' and the box tabs' draggable panels with their grids, claim all
			// with its label; a box tab (a checkbox of a radio group)
			{ "NGUI/Post/PostWND", new[] { "PostWND", "m_PostDrag/Grid:UIGrid", "m_PostTypeDrag/Grid:UIGrid", "allReceive/Label:UILabel" } },
			{ "NGUI/Post/PostTypeCheckButton", new[] { "PostTypeCheckButton", "UICheckbox" } },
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
