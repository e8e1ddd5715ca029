/*
 * Shows a popup for one town building, either to build it or to raise its level, and sends the
 * player's confirmation to the server. openBuildingActiveWND receives a BuildingUnit and reads its
 * build record's queued action. It then fills the labels from static building data through
 * openForBuilding or openForLevelUP, and wires the two buttons once their atlases load. A confirm
 * click first checks town population and the build queue, then posts a request to the server.
 * onConnectServerAddFinish applies the reply to the shared user, town and build records, and to
 * the BuildingChkTime tracker. Every path that closes the window destroys it, and OnDestroy then
 * deselects the building.
 */
using System;
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ObleFen.GameManager.Mercenary;

/// <summary>
/// A single on-screen instance is reachable through the static self property; Awake replaces any
/// earlier instance.
/// </summary>
public class BuildingActiveWND : MonoBehaviour
{
    public UIEventListener m_ConfirmListener;
    public UISprite m_ConfirmSprite;
    public UIEventListener m_CancelListener;
    public UISprite m_CancelSprite;
    public UILabel m_TitleLabel;
    public UILabel m_DescriptionLabel;
    public UILabel m_TitleCurrentLVLabel;
    public UILabel m_UPDescriptFROMLabel;
    public UILabel m_UPDescriptTOLabel;
    public UISprite m_UPBackground;
    public UILabel m_ResourcesTitle;
    public UISprite m_RequiredFood;
    public UISprite m_RequiredWood;
    public UISprite m_RequiredWater;
    public UISprite m_RequiredMaterial;
    public UILabel m_RequiredFoodLabel;
    public UILabel m_RequiredWoodLabel;
    public UILabel m_RequiredWaterLabel;
    public UILabel m_RequiredMaterialLabel;
    public UILabel m_PeopleTitle;
    public UILabel m_PeopleCurrentLabel;
    public UILabel m_PeopleAfterLabel;
    public UISprite m_PeopleUpdateSprite;
    public UILabel m_EffectTitle;
    public UILabel m_EffectDescriptionLabel;
    public UILabel m_EffectBeforeLabel;
    public UILabel m_EffectAfterLabel;
    public UISprite m_EffectUpdateSprite;

    public static Color GoldenYellow = new Color(1.0f, 0.7921569f, 0.0f, 1.0f);

    /// <summary>
    /// The building this window describes. resetData sets it; clearData clears it and deselects it
    /// when the window is reset or destroyed.
    /// </summary>
    BuildingUnit m_SelectedBuildingUnit = null;

	public UILabel buildTimeLabel;
	public UILabel ResourceTitle;
	public UILabel PeopleTitle;
	public UILabel EffectTitle;

    /// <summary>
    /// Set by the first level-up cancel click, so repeated clicks while the close effect plays are
    /// ignored; nothing in this class clears it.
    /// </summary>
    private bool m_ButtonLock;

    /// <summary>
    /// Backing field for self; Awake points it at the newest instance after destroying the old one.
    /// </summary>
    private static BuildingActiveWND g_Self = null;

    /// <summary>
    /// Entry point. resetData runs first so the previous selection is dropped before the new one is
    /// read. The window hides itself and returns when there is no building or the building has no
    /// build record.
    /// </summary>
    public void openBuildingActiveWND(BuildingUnit selectedBuildingUnit)
    {
        resetData(selectedBuildingUnit);

        BuildUnit receivedData = null;

        if (m_SelectedBuildingUnit == null || (receivedData = m_SelectedBuildingUnit.recordBuildUnit) == null)
        {
            Unity3DTools.SetGameObjectActive(gameObject, false);
            return;
        }

        Unity3DTools.SetGameObjectActive(gameObject, true);

        // The queued action picks the layout. CONFIRM, CONFIRM_MANUAL and CONFIRM_BF show the
        // build view with build handlers. CONFIRM_LEVELUP compares the current level with the next
        // level and wires level-up handlers. CONSTRUCTION shows the current level against the
        // queued target, and this call does not wire the buttons.
        switch (receivedData.QAction)
        {
            case ELOPATOWNGRIDACTIVE.CONFIRM:
            {
                this.openForBuilding(receivedData.buildingData);

                setupCreateListener();
                break;
            }
            case ELOPATOWNGRIDACTIVE.CONFIRM_LEVELUP:
            {
                openForLevelUP(receivedData.buildingData, receivedData.nextbuildingData);

                setupLevelUpeListener();
                break;
            }
            case ELOPATOWNGRIDACTIVE.CONSTRUCTION:
            {
                // For a building already under construction, the "to" side comes from
                // qBuildingData, the queued target, rather than nextbuildingData.
                openForLevelUP(receivedData.buildingData, receivedData.qBuildingData);
                break;
            }
            case ELOPATOWNGRIDACTIVE.CONFIRM_MANUAL:
            case ELOPATOWNGRIDACTIVE.CONFIRM_BF:
            {
                this.openForBuilding(receivedData.buildingData);

                setupCreateListener();
                break;
            }
        }
    }

    /// <summary>
    /// Fills the build view from one level's data. Since nothing is built yet, every "before" value
    /// is a fixed baseline: 0 people, 0 effect, 0%, or 100% for multiplier-style buildings. A null
    /// argument hides the whole window.
    /// </summary>
    private void openForBuilding(SQLBuilding._BUILDINGDATA_ nextLevelData)
    {
        bool isReaded = nextLevelData != null;

        Unity3DTools.SetGameObjectActive(gameObject, isReaded);

        if (isReaded)
        {
            m_TitleLabel.text = nextLevelData.pName;
            m_DescriptionLabel.text = nextLevelData.pDescription;

			string level = nextLevelData.nLevel.ToString ();

            m_TitleCurrentLVLabel.text = level;

            // The "from" side is left blank and the background sprite differs from the level-up
            // view, so only the target level shows.
            m_UPDescriptFROMLabel.text = string.Empty;
            m_UPDescriptTOLabel.text = level;
            Unity3DTools.SetGameObjectActive(m_UPBackground, true);
            m_UPBackground.spriteName = "tc_lv_desp_bg2";
            m_UPBackground.MakePixelPerfect();

            Unity3DTools.SetGameObjectActive(m_RequiredFood, true);
            Unity3DTools.SetGameObjectActive(m_RequiredFoodLabel, true);
            m_RequiredFoodLabel.text = nextLevelData.uNeedFood.ToString();

            Unity3DTools.SetGameObjectActive(m_RequiredWood, true);
            Unity3DTools.SetGameObjectActive(m_RequiredWoodLabel, true);
            m_RequiredWoodLabel.text = nextLevelData.uNeedWood.ToString();

            Unity3DTools.SetGameObjectActive(m_RequiredWater, true);
            Unity3DTools.SetGameObjectActive(m_RequiredWaterLabel, true);
            m_RequiredWaterLabel.text = nextLevelData.uNeedWater.ToString();

            Unity3DTools.SetGameObjectActive(m_RequiredMaterial, true);
            Unity3DTools.SetGameObjectActive(m_RequiredMaterialLabel, true);
            m_RequiredMaterialLabel.text = nextLevelData.uNeedMaterial.ToString();

			// The build time goes into a localized format string looked up by id; needTime is
			// inserted as placeholder 0.
			buildTimeLabel.text = string.Format (SQLString._STRINGDATA_.GetData (3104).pString, nextLevelData.needTime);

            // Houses hide the population row entirely. Every other type shows the people the
            // building will need, starting from 0.
            if (nextLevelData.type != BuildType.House)
            {
                    Unity3DTools.SetGameObjectActive(m_PeopleTitle, true);
                    Unity3DTools.SetGameObjectActive(m_PeopleCurrentLabel, true);
                    Unity3DTools.SetGameObjectActive(m_PeopleAfterLabel, true);
                    Unity3DTools.SetGameObjectActive(m_PeopleUpdateSprite, true);

                    m_PeopleCurrentLabel.text = "0";

                    m_PeopleAfterLabel.text = nextLevelData.nNeedPeople.ToString();
            }
            else
            {
                    Unity3DTools.SetGameObjectActive(m_PeopleTitle, false);
                    Unity3DTools.SetGameObjectActive(m_PeopleCurrentLabel, false);
                    Unity3DTools.SetGameObjectActive(m_PeopleAfterLabel, false);
                    Unity3DTools.SetGameObjectActive(m_PeopleUpdateSprite, false);

                    m_PeopleCurrentLabel.text = string.Empty;

                    m_PeopleAfterLabel.text = string.Empty;
            }

            // Types that match no case leave the effect widgets as resetData left them.
            switch (nextLevelData.type)
            {
                case BuildType.Farmhouse:
                case BuildType.Sawmill:
                case BuildType.Well:
                case BuildType.Mine:
                {
                    Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
                    Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, false);
                    Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    // Resource producers show their raw output number. For example, a uEffect of
                    // 30 gives "0" before and "30" after.
                    m_EffectDescriptionLabel.text = string.Empty;

                    m_EffectAfterLabel.text = nextLevelData.uEffect.ToString();

                    m_EffectBeforeLabel.text = "0";

                    break;
                }
                case BuildType.House:
                case BuildType.Castle:
                {
                    Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
                    Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, false);
                    Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    m_EffectDescriptionLabel.text = nextLevelData.pParameter;

                    m_EffectAfterLabel.text = nextLevelData.nPercentageValue.ToString();

                    m_EffectBeforeLabel.text = "0";

                    break;
                }
                case BuildType.Storehouse:
                case BuildType.Market:
                {
                    Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
                    Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, false);
                    Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    m_EffectDescriptionLabel.text = nextLevelData.pParameter;

                    // fPercentage is treated as a fraction here; P0 multiplies by 100 and rounds,
                    // so 0.25 shows as 25 percent.
                    m_EffectAfterLabel.text = nextLevelData.fPercentage.ToString("P0");

                    m_EffectBeforeLabel.text = 0.0f.ToString("P0");

                    break;
                }
                case BuildType.Forging:
                case BuildType.Military:
                case BuildType.Repair:
                case BuildType.Tent:
                {
                    Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
                    Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, false);
                    Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    m_EffectDescriptionLabel.text = nextLevelData.pParameter;

                    // For these types fPercentage is stored as a whole percentage, so it is
                    // divided by 100 before P0 formatting. For example, 120 becomes 1.2 and shows
                    // as 120 percent, against a fixed 100 percent before.
                    m_EffectAfterLabel.text = (nextLevelData.fPercentage / 100.0f).ToString("P0");

                    m_EffectBeforeLabel.text = 1.0f.ToString("P0");

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills the level-up view by comparing two levels. Costs, build time and the "after" column
    /// come from nextLevelData; the title level, "from" level and "before" column come from
    /// currentLevelData. If either is null, the window is hidden and no label is touched.
    /// </summary>
    private void openForLevelUP(SQLBuilding._BUILDINGDATA_ currentLevelData, SQLBuilding._BUILDINGDATA_ nextLevelData)
    {
        if (currentLevelData == null || nextLevelData == null)
        {
            Unity3DTools.SetGameObjectActive(gameObject, false);
        }
        else
        {
            Unity3DTools.SetGameObjectActive(gameObject, true);

			string currentlevel = currentLevelData.nLevel.ToString ();

            m_TitleLabel.text = nextLevelData.pName;

            m_DescriptionLabel.text = nextLevelData.pDescription;

			// The title shows the current level, not the target, unlike the build view.
			m_TitleCurrentLVLabel.text = currentlevel;

			m_UPDescriptFROMLabel.text = currentlevel;
            m_UPDescriptTOLabel.text = nextLevelData.nLevel.ToString ();
            Unity3DTools.SetGameObjectActive(m_UPBackground, true);
            m_UPBackground.spriteName = "tc_lv_desp_bg1";
            m_UPBackground.MakePixelPerfect();

            Unity3DTools.SetGameObjectActive(m_RequiredFood, true);
            Unity3DTools.SetGameObjectActive(m_RequiredFoodLabel, true);
            m_RequiredFoodLabel.text = nextLevelData.uNeedFood.ToString();

            Unity3DTools.SetGameObjectActive(m_RequiredWood, true);
            Unity3DTools.SetGameObjectActive(m_RequiredWoodLabel, true);
            m_RequiredWoodLabel.text = nextLevelData.uNeedWood.ToString();

            Unity3DTools.SetGameObjectActive(m_RequiredWater, true);
            Unity3DTools.SetGameObjectActive(m_RequiredWaterLabel, true);
            m_RequiredWaterLabel.text = nextLevelData.uNeedWater.ToString();

            Unity3DTools.SetGameObjectActive(m_RequiredMaterial, true);
            Unity3DTools.SetGameObjectActive(m_RequiredMaterialLabel, true);
            m_RequiredMaterialLabel.text = nextLevelData.uNeedMaterial.ToString();

			// Uses a different localized format id from the build view; needTime is placeholder 0.
			buildTimeLabel.text = string.Format (SQLString._STRINGDATA_.GetData (3105).pString, nextLevelData.needTime);

            if (nextLevelData.type != BuildType.House)
            {
                    Unity3DTools.SetGameObjectActive(m_PeopleTitle, true);
                    Unity3DTools.SetGameObjectActive(m_PeopleCurrentLabel, true);
                    Unity3DTools.SetGameObjectActive(m_PeopleAfterLabel, true);
                    Unity3DTools.SetGameObjectActive(m_PeopleUpdateSprite, true);

                    // Shows the population the current level needs against what the next level
                    // needs.
                    m_PeopleCurrentLabel.text = currentLevelData.nNeedPeople.ToString();

                    m_PeopleAfterLabel.text = nextLevelData.nNeedPeople.ToString();
            }
            else
            {
                    Unity3DTools.SetGameObjectActive(m_PeopleTitle, false);
                    Unity3DTools.SetGameObjectActive(m_PeopleCurrentLabel, false);
                    Unity3DTools.SetGameObjectActive(m_PeopleAfterLabel, false);
                    Unity3DTools.SetGameObjectActive(m_PeopleUpdateSprite, false);

                    m_PeopleCurrentLabel.text = string.Empty;

                    m_PeopleAfterLabel.text = string.Empty;
            }

            switch (nextLevelData.type)
            {
                case BuildType.Farmhouse:
                case BuildType.Sawmill:
                case BuildType.Well:
                case BuildType.Mine:
                {
                    Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
                    Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, false);
					Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

					m_EffectDescriptionLabel.text = string.Empty;

                    m_EffectAfterLabel.text = nextLevelData.uEffect.ToString();

                    m_EffectBeforeLabel.text = currentLevelData.uEffect.ToString();

					break;
                }
                case BuildType.House:
                case BuildType.Castle:
                {
					Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
					Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    m_EffectDescriptionLabel.text = nextLevelData.pParameter;

                    m_EffectAfterLabel.text = nextLevelData.nPercentageValue.ToString();

                    m_EffectBeforeLabel.text = currentLevelData.nPercentageValue.ToString();

					break;
                }
                case BuildType.Storehouse:
                {
					Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
					Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    m_EffectDescriptionLabel.text = nextLevelData.pParameter;

                    // The level-up view formats with one decimal (P1), so a fraction of 0.155
                    // shows as 15.5 percent.
                    m_EffectAfterLabel.text = nextLevelData.fPercentage.ToString("P1");

                    m_EffectBeforeLabel.text = currentLevelData.fPercentage.ToString("P1");

					break;
                }
                case BuildType.Military:
                case BuildType.Forging:
                {
					Unity3DTools.SetGameObjectActive(m_EffectTitle, true);
					Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, true);
					Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, true);

                    m_EffectDescriptionLabel.text = nextLevelData.pParameter;

                    // As in the build view, these values are whole percentages divided by 100. For
                    // example, 112.5 becomes 1.125 and shows as 112.5 percent with P1.
                    m_EffectAfterLabel.text = (nextLevelData.fPercentage / 100.0f).ToString("P1");

                    m_EffectBeforeLabel.text = (currentLevelData.fPercentage / 100.0f).ToString("P1");

					break;
                }
                // These types hide the before/after row and show a single sentence instead. It is
                // built from a localized format id with fPercentTime inserted.
                case BuildType.Repair:
                case BuildType.Tent:
                case BuildType.Market:
                {
                    Unity3DTools.SetGameObjectActive(m_EffectTitle, false);
                    Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, true);
                    Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, false);
                    Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, false);
                    Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, false);

                    m_EffectDescriptionLabel.text = string.Format(SQLString._STRINGDATA_.GetString(3336), nextLevelData.fPercentTime);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Load callback for the shared button atlas. It styles the cancel button as a close button and
    /// makes it cancel a new build.
    /// </summary>
    private void setupEscButton(GameObject receivedAcive)
    {
        m_CancelSprite.atlas = receivedAcive.GetComponent<UIAtlas>();
        m_CancelSprite.spriteName = "BtnClose";
        m_CancelSprite.MakePixelPerfect();
        m_CancelListener.onClick = cancellCreateActive;
    }

    /// <summary>
    /// Load callback for the active-button atlas. It styles the confirm button and chooses its
    /// click handler.
    /// </summary>
    private void setupConfirmButton(GameObject receivedAcive)
    {
        m_ConfirmSprite.atlas = receivedAcive.GetComponent<UIAtlas>();
        m_ConfirmSprite.spriteName = "Ok";
        m_ConfirmSprite.MakePixelPerfect();
        GameRecordParams recordParams = GData.Instance.GetParam<GameRecordParams>();
        // During tutorial steps 39 to 58, the confirm button only builds if
        // MainControll_Building.recordOld has every bit of the fixed mask set. Otherwise recordOld
        // is reset to None and confirm behaves like cancel, closing the window without building.
        if (recordParams.theTutorialsSteps >= 39 && recordParams.theTutorialsSteps < 59)
        {
            if (((int)MainControll_Building.recordOld & 134219777) != 134219777)
            {
                MainControll_Building.recordOld = BuildTypeControll.None;
                m_ConfirmListener.onClick = cancellCreateActive;
            }
            else
            {
                m_ConfirmListener.onClick = confirmCreateActive;
            }
        }
        else
        {
            m_ConfirmListener.onClick = confirmCreateActive;
        }
    }

    /// <summary>
    /// Wires the build-view buttons. The two buttons load from two separate atlases, so each gets
    /// its own callback, and either may finish first.
    /// </summary>
    private void setupCreateListener()
    {
        // Stops any coroutine still running on this component from an earlier open before new
        // loads begin on it.
        StopAllCoroutines();

        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.AtlasUI, "Common", "Button", setupEscButton);
        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.AtlasUI, "Common", "ActiveButton", setupConfirmButton);
    }

    /// <summary>
    /// Wires the level-up view. One atlas serves both buttons, so a single callback sets cancel to
    /// return to the building info frame and confirm to send the level-up.
    /// </summary>
    private void setupLevelUpeListener()
    {
        StopAllCoroutines();

        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.AtlasUI, "Common", "Button", delegate (GameObject atlasObject)
        {
            UIAtlas atlas = atlasObject.GetComponent<UIAtlas>();

            m_CancelSprite.atlas = atlas;
            m_CancelSprite.spriteName = "BtnClose";
            m_CancelSprite.MakePixelPerfect();
            m_CancelListener.onClick = cancellLevelUpActive;

            m_ConfirmSprite.atlas = atlas;
            m_ConfirmSprite.spriteName = "Lvup";
            m_ConfirmSprite.MakePixelPerfect();
            m_ConfirmListener.onClick = confirmLevelUpActive;
        });
    }

    /// <summary>
    /// Removes both click handlers so a confirm cannot be submitted twice or cancelled while its
    /// request is pending.
    /// </summary>
    private void onConfirmButtonClick()
    {
        m_CancelListener.onClick = null;
        m_ConfirmListener.onClick = null;
    }

    public static BuildingActiveWND self
    {
        get
        {
            return g_Self;
        }
    }

    /// <summary>
    /// Destroys any earlier window before registering this one, so only the newest instance stays
    /// alive.
    /// </summary>
    void Awake()
    {
        Unity3DTools.DestroyGameObject(g_Self);
        g_Self = this;
    }

    /// <summary>
    /// Section titles come from localized strings by id and are set once, when the component
    /// starts.
    /// </summary>
    void Start()
    {
        ResourceTitle.text = SQLString._STRINGDATA_.GetData(3101).pString;
        PeopleTitle.text = SQLString._STRINGDATA_.GetData(3102).pString;
        EffectTitle.text = SQLString._STRINGDATA_.GetData(3103).pString;
    }

    /// <summary>
    /// Returns the main frame to the building screen and destroys the window; OnDestroy then
    /// deselects the building.
    /// </summary>
    private void cancellCreateActive(GameObject receivedActive)
    {
        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Building, MainControll_Frame.STATUS.SHOW);
        Unity3DTools.DestroyGameObject(this);
    }

    /// <summary>
    /// Confirms a new build. Handlers are removed and the component disabled first, so later clicks
    /// do nothing. The population limit is checked for non-house buildings, then the build's own
    /// failure message and the queue. The request is posted only when all checks pass; every other
    /// path shows a status message that closes the window.
    /// </summary>
    private void confirmCreateActive(GameObject receivedActive)
    {
        onConfirmButtonClick();

        Unity3DTools.SetMonoBehaviourActive(this, false);

        string message = string.Empty;

		BuildUnit buildingRecordUnit = null;

		if (m_SelectedBuildingUnit != null && (buildingRecordUnit = m_SelectedBuildingUnit.recordBuildUnit) != null)
		{
			SQLBuilding._BUILDINGDATA_ curLevelData = buildingRecordUnit.buildingData;

			GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();

			// Counts the troops in the game records, treated as 0 if those records are missing.
			uint troopsCount = (uint)((gameRecordParams == null) ? 0 : gameRecordParams.getMilitaryCount(SQLUnit.ARMYTYPE.None, 0));

			MercenariesActivitiesParams mercenariesActivitiesParams = GData.Instance.GetParam<MercenariesActivitiesParams>();

			uint onWarTroopsCount = 0;

			if (mercenariesActivitiesParams != null)
			{
				// Troops away on raids still count against the population cap; uParam1 of each
				// raiding activity holds that troop count.
				foreach (MercenaryActivityParams activityParams in mercenariesActivitiesParams.GetAll())
				{
					if (activityParams.type == MERCENARYSTATE.OnRaidingWar)
					{
						onWarTroopsCount += activityParams.uParam1;
					}
				}
			}

            if (curLevelData.type != BuildType.House)
            {
                TownParams townParams = GData.Instance.GetParam<TownParams>();

                TownUnit townUnit = townParams.GetDefaultTown();

				// Town people, home troops and raiding troops are summed. For example, 80 + 15 + 5
				// = 100 against a uMaxPeople of 100 blocks the build, because the test is
				// greater-or-equal.
				uint peopleTotal = townUnit.uAllPeople + troopsCount + onWarTroopsCount;

				if (peopleTotal >= townUnit.uMaxPeople)
				{
					Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(4109), commandShowAndClear);

					return;
				}
			}

			if (curLevelData != null)
			{

				// buildingFailedMessage returns the reason the build cannot proceed; an empty
				// result means it may proceed.
				message = SQLBuilding._BUILDINGDATA_.buildingFailedMessage(null, curLevelData);

				DateTime current = ClientParams.NOWSERVERUTCTIME;
				// Counts the build queues the town has at the current server time, or 0 without
				// game records.
				uint buildingqueueCount = (gameRecordParams == null) ? 0 : gameRecordParams.townbuildingQueuesCount(current);

				BuildingChkTime chkObject = BuildingChkTime.self;

				// The request is sent only when no BuildingChkTime exists, or its tracked builds
				// number fewer than the queue count. Otherwise the code falls through to the
				// status message.
				if (chkObject == null || chkObject.buildDataList.Count < buildingqueueCount)
				{
					if (string.IsNullOrEmpty(message))
					{
						// Builds the request fields for this building in its owning town as a
						// CONFIRM action. pushSID adds the session before posting, and
						// onConnectServerAddFinish handles the reply.
						Dictionary<string, string> fillParams = buildingRecordUnit.createParamsWithType (m_SelectedBuildingUnit.ownerTownUnit, ELOPATOWNGRIDACTIVE.CONFIRM);
                        RequestFlowManager.postRequest("buildingqadd_.php", ClientParams.pushSID(fillParams), onConnectServerAddFinish);
                        return;
                    }

                }
            }
        }

		// Shows the failure reason when there is one, and a generic localized message otherwise.
		// Either way the window closes after the message.
		Message.StatusMessage(this, string.IsNullOrEmpty(message) ? SQLString._STRINGDATA_.GetData(3307).pString : message, commandShowAndClear);
    }

    /// <summary>
    /// Cancels a level-up by returning to the building info frame, then plays the close sound
    /// effect on this window's GameObject.
    /// </summary>
    private void cancellLevelUpActive(GameObject receivedActive)
    {
        if (m_ButtonLock) return;

        m_ButtonLock = true;

        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.BuildInfo, MainControll_Frame.STATUS.SHOW);

        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, null));
    }

    /// <summary>
    /// Confirms a level-up. It applies the same population check as a new build, but skips the
    /// failure message and queue checks. It posts a CONSTRUCTION request for the building.
    /// </summary>
    private void confirmLevelUpActive(GameObject receivedActive)
    {
        onConfirmButtonClick();

        Unity3DTools.SetMonoBehaviourActive(this, false);

		BuildUnit buildingRecordUnit = null;

		if (m_SelectedBuildingUnit != null && (buildingRecordUnit = m_SelectedBuildingUnit.recordBuildUnit) != null)
		{
			// Houses skip the population check here too, matching the build path.
			if (buildingRecordUnit.type != BuildType.House)
			{
				TownParams townParams = GData.Instance.GetParam<TownParams>();
				TownUnit townUnit = townParams.GetDefaultTown();

				GameRecordsParams gameRecordParams = GData.Instance.GetParam<GameRecordsParams>();
				uint troopsCount = (uint)((gameRecordParams == null) ? 0 : gameRecordParams.getMilitaryCount(SQLUnit.ARMYTYPE.None, 0));

				MercenariesActivitiesParams mercenariesActivitiesParams = GData.Instance.GetParam<MercenariesActivitiesParams>();

				uint onWarTroopsCount = 0;

				if (mercenariesActivitiesParams != null)
				{
					foreach (MercenaryActivityParams activityParams in mercenariesActivitiesParams.GetAll())
					{
						if (activityParams.type == MERCENARYSTATE.OnRaidingWar)
						{
							onWarTroopsCount += activityParams.uParam1;
						}
					}
				}

				uint peopleTotal = townUnit.uAllPeople + troopsCount + onWarTroopsCount;

				if (peopleTotal >= townUnit.uMaxPeople)
				{
					Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(4109), commandShowAndClear);

					return;
				}
			}

			Dictionary<string, string> fillParams = buildingRecordUnit.createParamsWithType (m_SelectedBuildingUnit.ownerTownUnit, ELOPATOWNGRIDACTIVE.CONSTRUCTION);
            RequestFlowManager.postRequest("buildingqadd_.php", ClientParams.pushSID(fillParams), onConnectServerAddFinish);
            return;
        }

        // Reached only when no building or build record is selected; it just closes the window.
        commandShowAndClear();
    }
    /// <summary>
    /// Handles the server reply for both build and level-up requests. It parses the reply, updates
    /// the user's and default town's figures, and swaps the returned build record into BuildParams.
    /// It then refreshes the timer tracker and the building's display, and closes the window.
    /// </summary>
    private void onConnectServerAddFinish(BaseParams receivedParams)
    {
        BuildRequestResponse response = new BuildRequestResponse(receivedParams.jsonObject);

        UserParams userParams = GData.Instance.GetParam<UserParams>();

        response.updateAboutUserParams(userParams);

        TownParams townParams = GData.Instance.GetParam<TownParams>();

        TownUnit townUnit = townParams.GetDefaultTown();

        response.updateAboutTownParams(townUnit);

        BuildUnit buildUnit = response.buildResponse;

        BuildParams recordParams = GData.Instance.GetParam<BuildParams>();

        // replace returns the record now stored in BuildParams, and that record is the one the
        // tracker keeps.
        BuildUnit replacedBuildUnit = recordParams.replace(buildUnit);

        BuildingChkTime chkObject = BuildingChkTime.self;

        // When no BuildingChkTime exists yet, one is added to the SQLiteManager object so the
        // build timer has somewhere to run.
        if (chkObject == null)
        {
            chkObject = SQLiteManager.self.gameObject.AddComponent<BuildingChkTime>();
        }
        else
        {
            // Removes any existing entry with the same building id so the tracker never holds the
            // same building twice.
            BuildUnit buildUnitToClear = chkObject.buildDataList.Find(delegate (BuildUnit x) { return x.id == replacedBuildUnit.id; });

            if (buildUnitToClear != null)
            {
                chkObject.buildDataList.Remove(buildUnitToClear);
            }
        }

        chkObject.buildDataList.Add(replacedBuildUnit);

        // UpdateList runs after the list changes so the tracker picks up the new or replaced
        // entry.
        chkObject.UpdateList();

        m_SelectedBuildingUnit.SelfUpdates();

        commandShowAndClear();
    }

    /// <summary>
    /// Clears and deselects the current building, then forgets it. A null selection only resets the
    /// field.
    /// </summary>
    private void clearData()
    {
        if (m_SelectedBuildingUnit != null)
        {
            m_SelectedBuildingUnit.clearData();

            m_SelectedBuildingUnit.setSelectStatus(false);
        }

        m_SelectedBuildingUnit = null;
    }

    /// <summary>
    /// Every close path destroys the window, so the building is always deselected on close.
    /// </summary>
    void OnDestroy()
    {
        clearData();
    }

    /// <summary>
    /// Destroys the window first, which deselects the building in OnDestroy, then shows the command
    /// frame.
    /// </summary>
    private void commandShowAndClear()
    {
        Unity3DTools.DestroyGameObject(this);

        MainControll_Frame.setControllStatus(MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW);
    }

    /// <summary>
    /// Called at the start of every open. A null target blanks and hides every label and widget, so
    /// a failed open shows nothing stale. The previous building is then cleared before the new one
    /// is stored.
    /// </summary>
    private void resetData(BuildingUnit rebuildTarget)
    {
        if (rebuildTarget == null)
        {
            m_TitleLabel.text = string.Empty;
            m_DescriptionLabel.text = string.Empty;

            m_TitleCurrentLVLabel.text = string.Empty;
            m_UPDescriptFROMLabel.text = string.Empty;
            m_UPDescriptTOLabel.text = string.Empty;
            Unity3DTools.SetGameObjectActive(m_UPBackground, false);

            Unity3DTools.SetGameObjectActive(m_RequiredFood, false);
            Unity3DTools.SetGameObjectActive(m_RequiredFoodLabel, false);
            Unity3DTools.SetGameObjectActive(m_RequiredWood, false);
            Unity3DTools.SetGameObjectActive(m_RequiredWoodLabel, false);
            Unity3DTools.SetGameObjectActive(m_RequiredWater, false);
            Unity3DTools.SetGameObjectActive(m_RequiredWaterLabel, false);
            Unity3DTools.SetGameObjectActive(m_RequiredMaterial, false);
            Unity3DTools.SetGameObjectActive(m_RequiredMaterialLabel, false);

            m_PeopleCurrentLabel.text = string.Empty;
            m_PeopleAfterLabel.text = string.Empty;
            Unity3DTools.SetGameObjectActive(m_PeopleTitle, false);
            Unity3DTools.SetGameObjectActive(m_PeopleCurrentLabel, false);
            Unity3DTools.SetGameObjectActive(m_PeopleAfterLabel, false);
            Unity3DTools.SetGameObjectActive(m_PeopleUpdateSprite, false);

            m_EffectDescriptionLabel.text = string.Empty;
            m_EffectAfterLabel.text = string.Empty;
            m_EffectBeforeLabel.text = string.Empty;
            Unity3DTools.SetGameObjectActive(m_EffectTitle, false);
            Unity3DTools.SetGameObjectActive(m_EffectDescriptionLabel, false);
            Unity3DTools.SetGameObjectActive(m_EffectBeforeLabel, false);
            Unity3DTools.SetGameObjectActive(m_EffectAfterLabel, false);
            Unity3DTools.SetGameObjectActive(m_EffectUpdateSprite, false);

			buildTimeLabel.text = string.Empty;
        }

        clearData();

        if (m_SelectedBuildingUnit != rebuildTarget && m_SelectedBuildingUnit != null)
        {
            m_SelectedBuildingUnit.setSelectStatus(false);
        }

        m_SelectedBuildingUnit = rebuildTarget;
    }
}
