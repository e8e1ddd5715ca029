/*
 * Drives one building plot in the town view. It looks up the plot's queued build record in the
 * shared BuildParams by owner town and map data, and SelfUpdates turns that record into the
 * building sprite, a level or name label, a construction name and a status animation. Setting
 * currentMapData triggers SelfUpdates, so ownerTownUnit must be set first or the refresh returns
 * early. A one-shot fromQAction result plays a finish effect and is then reset to NA, while
 * QAction selects the looped animation for an action still under way. Atlases load asynchronously
 * through DownLoadManage.LoadUnit, and the sprite setup happens in the load callback.
 */
using UnityEngine;
using System;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Town;
using ObleFen.Utilities.Common;

using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Post;

[AddComponentMenu("ObleFen/Town/BuildingUnit") ]
public class BuildingUnit : MonoBehaviour
{
	/// <summary>
	/// Every LoadUnit call here uses this atlas name and FOLDER. The remaining constants are sprite
	/// names: either a single finish sprite, or a frame prefix whose first frame ends in _1.
	/// </summary>
	private const string ATLASNAME = "Building";
    private const string FOLDER = "Animation";
	private const string UPDATEBUILD = "Updatebuild";
	private const string CREATE = "Create";
	private const string LEVELUP = "LevelUp";
    private const string DYNAMITE = "Dynamite";
    private const string DESTORY = "Destory";
    private const string CREATECOMPLETE = "CreateComplete";
    private const string LEVELUPCOMPLETE = "LevelUpComplete";
    
    [HideInInspector]
    private GameObject m_BuildUnitBackGround = null;
    [HideInInspector]
	private UnitLevel m_LevelDisplayer = null;
    private UnitName m_NameDisplayer = null;
    /// <summary>
    /// This is the same position as LEVELLABELPOSITION, so the two labels sit in one spot. Only one
    /// of them gets this unit at a time, because each compares the one town label setting against a
    /// different value.
    /// </summary>
    private Vector3 NAMELABELPOSITION = new Vector3(22,65,-4);
	public UIControllSpriteAnimation m_StatusAnimation = null;
    public UISprite m_BuildUnitSprite = null;
    public UILabel m_CreateBuildName = null;
    public UISprite m_CheckGameObject = null;
    private GameObject m_ActiveWnd = null;

	[HideInInspector]
	private TownUnit m_OwnerTownUnit;
    [HideInInspector]
    private SQLMapUnit._MAPUNITDATA_ m_CurrentMapData = null;

    /// <summary>
    /// Fixed local offset given to every background assigned through buildUnitBackGround.
    /// </summary>
    private static Vector3 BUILDUNITPOSITION = new Vector3(49,49,30);
    private static Vector3 LEVELLABELPOSITION = new Vector3(22,65,-4);

	#region ------------- backGround --------------
	public GameObject buildUnitBackGround
	{
		get{ return m_BuildUnitBackGround; }
		set
		{
			// The previous background is destroyed first, so assigning null just removes it.
			Unity3DTools.DestroyGameObject(m_BuildUnitBackGround);
			
			if(value != null)
			{
				m_BuildUnitBackGround = value;
				m_BuildUnitBackGround.transform.localPosition = BUILDUNITPOSITION;
                Unity3DTools.SetGameObjectActive(m_BuildUnitBackGround, true);
                // The new background must hold a UISprite on itself or on a child; otherwise this
                // lookup returns null and MakePixelPerfect throws.
                UISprite mSpriteUI = m_BuildUnitBackGround.GetComponentInChildren<UISprite>();
                mSpriteUI.MakePixelPerfect();
			}
		}
	}
	#endregion backGround

	#region -------------- level ---------------
	public UnitLevel levelDisplayer
	{
		get { return m_LevelDisplayer; }
		set
		{
			// The displayer is renamed and reparented under this unit at a fixed offset. A null
			// assignment skips that, and the refresh below then does nothing.
			m_LevelDisplayer = value;

			if(m_LevelDisplayer != null)
			{
				m_LevelDisplayer.name = "UnitLevel";
				m_LevelDisplayer.transform.parent = transform;
                m_LevelDisplayer.transform.localPosition = LEVELLABELPOSITION;
			}
			
			updateLevelLabel();
		}
	}

	private void updateLevelLabel()
	{
		if(m_LevelDisplayer != null)
		{
            // Passing this lets UnitLevel show the level through its own lookup. Passing null
            // makes it clear and hide itself, so the level appears only while the town label
            // setting is LEVEL.
            m_LevelDisplayer.buildUnit = SystemSetting.getTownBuildLvStates().Equals(SystemSetting.TurnLv.LEVEL) ? this : null;
		}
	}
	#endregion level

    #region -------------- name ---------------
    public UnitName nameDisPlayer
    {
        get { return m_NameDisplayer; }
        set
        {
            m_NameDisplayer = value;

            if (m_NameDisplayer != null)
            {
                m_NameDisplayer.name = "UnitName";
                m_NameDisplayer.transform.parent = transform;
                m_NameDisplayer.transform.localPosition = NAMELABELPOSITION;
            }

            updateNameLabel();
        }
    }

    private void updateNameLabel()
    {
        if (m_NameDisplayer != null)
        {
            // Same rule as the level label, but the name is shown only while the setting is NAME.
            m_NameDisplayer.buildUnit = SystemSetting.getTownBuildLvStates().Equals(SystemSetting.TurnLv.NAME) ? this : null;
        }
    }
    #endregion name

	#region -------------- Parameter --------------
	public TownUnit ownerTownUnit
	{
		get { return m_OwnerTownUnit; }
        set { m_OwnerTownUnit = value; }
	}
	
	public SQLMapUnit._MAPUNITDATA_ currentMapData
	{
		get {return m_CurrentMapData; }
		set 
        { 
            // Every assignment refreshes the plot. With no owner yet the refresh returns at once,
            // so assign ownerTownUnit before this.
            m_CurrentMapData = value; 
            SelfUpdates();
        }
	}

	public void SelfUpdates()
    {
		if(m_OwnerTownUnit == null) {
            return;
        }
	        Unity3DTools.SetGameObjectActive(m_BuildUnitSprite, true);
	        updateLevelLabel();
            updateNameLabel();
            // The record is read once because each recordBuildUnit read does a new Find, and the
            // removals below would change later reads.
            BuildUnit targetRecordUnit = recordBuildUnit;
		// No record means an empty plot: the sprite stays hidden and the else branch clears the
		// animation and the construction name.
		bool bActivae = targetRecordUnit != null;
		Unity3DTools.SetGameObjectActive(m_BuildUnitSprite, bActivae);
		if(bActivae)
		{
			m_BuildUnitSprite.spriteName = targetRecordUnit.buildingDataWithQAction.UnitSpriteName;
			m_BuildUnitSprite.MakePixelPerfect();
            BuildParams mBuildParams = GData.Instance.GetParam<BuildParams>();
            // fromQAction carries a finished action to announce once. When it is NA, QAction gives
            // the action still in progress.
            if (targetRecordUnit.fromQAction != ELOPATOWNGRIDACTIVE.NA)
            {
                switch (targetRecordUnit.fromQAction)
                {
                    case ELOPATOWNGRIDACTIVE.QACTION_UPDATEWAIT:
                        setUpbuildFinishAnim();
                        break;
                    case ELOPATOWNGRIDACTIVE.QACTION_SUDOWAIT:
                        setCreatebuildFinishAnim();
                        break;
                    case ELOPATOWNGRIDACTIVE.FAIL_QETC:
                    // A failed or finished demolition plays the dynamite effect and drops the
                    // record from BuildParams. Both labels are refreshed afterwards so their own
                    // lookup sees the removal.
                    case ELOPATOWNGRIDACTIVE.QACTION_DESTROYWAIT:
                        setDestroyWaitFinishAnim();
                        mBuildParams.Remove(targetRecordUnit);
                        updateLevelLabel();
                        updateNameLabel();
                        break;
                    case ELOPATOWNGRIDACTIVE.INFINITE_BUILDWAIT: break;
                    default: break;
                }
                // Reset so the next refresh shows the current state instead of replaying the
                // finish effect.
                targetRecordUnit.fromQAction = ELOPATOWNGRIDACTIVE.NA;
            }
            else 
            {
                // The construction name is shown only for QACTION_SUDOWAIT. The upgrade and
                // demolition setters below close it again, while SetCreatbuildAnim leaves it
                // visible.
                setCreateBuildName(targetRecordUnit);
                switch (targetRecordUnit.QAction)
                {
                    case ELOPATOWNGRIDACTIVE.NA:
                    case ELOPATOWNGRIDACTIVE.QACTION_COMPLETE_DESTROYWAIT:
                        m_StatusAnimation.Clear();
                        break;
                    case ELOPATOWNGRIDACTIVE.QACTION_UPDATEWAIT: SetUpbuildAnim(); break;
                    case ELOPATOWNGRIDACTIVE.QACTION_SUDOWAIT: SetCreatbuildAnim(); break;
                    case ELOPATOWNGRIDACTIVE.QACTION_DESTROYWAIT: SetDestroyWaitbuildAnim(); break;
                    // A failure reported in QAction is handled like the end of a demolition: the
                    // dynamite effect plays, then the record is removed.
                    case ELOPATOWNGRIDACTIVE.FAIL_QETC:
                        setDestroyWaitFinishAnim();
                        mBuildParams.Remove(targetRecordUnit);
                        break;
                    default: break;
                }
            }
            
            
        }
		else 
        {
			Unity3DTools.SetGameObjectActive(m_BuildUnitSprite, false);
			//Reset the status of QUE action
			m_StatusAnimation.Clear();
            setCreateBuildName(null);
		}
	}
	#endregion Parameter

    #region ------------ QUE Action ---------------

    /// <summary>
    /// Not cached: each read calls BuildParams.Find with the owner town and map data, and yields
    /// null while either is unset.
    /// </summary>
    public BuildUnit recordBuildUnit
    {
        get
        {
            if (m_CurrentMapData == null || m_OwnerTownUnit == null)
            {
                return null;
            }

            BuildParams mBuildParams = GData.Instance.GetParam<BuildParams>();
            BuildUnit mRecordBuildUnit = mBuildParams.Find(m_OwnerTownUnit, m_CurrentMapData);

            return mRecordBuildUnit;
        }
    }

    public void scriptBuildingUnitActive(bool bReceivedBool)
    {
        FrameTown frameTown = FrameTown.self;
        if (frameTown == null) { return; }
        BuildingUnit mRecordNode = frameTown.selectedBuildingUnit;
        // true selects this unit in FrameTown. false clears the selection only if this unit holds
        // it, so another unit's selection is left alone.
        if (bReceivedBool)
        {
            frameTown.selectedBuildingUnit = this;
        }
        else
        {
            if (mRecordNode == this && !bReceivedBool)
            {
                frameTown.selectedBuildingUnit = null;
            }
        }
    }

	/// <summary>
	/// Only a plot's preview record (a build not confirmed) is dropped when the build window closes;
	/// the refresh after that hides the sprite. recordBuildUnit must not be null here.
	/// </summary>
	public void clearData()
	{
        BuildUnit mRecordBuildUnit = recordBuildUnit;
        // A record in QACTION_COMPLETE_DESTROYWAIT is removed and the plot refreshed; records in
        // other states are left untouched.
        if (mRecordBuildUnit.QAction == ELOPATOWNGRIDACTIVE.QACTION_COMPLETE_DESTROYWAIT)
        {
            BuildParams tempBuildParams = GData.Instance.GetParam<BuildParams>();
            tempBuildParams.Remove(recordBuildUnit);
            SelfUpdates();
        }
	}
    #endregion QUE Action

    //Effect
    #region ---------------- Animation -------------
    private GameObject m_FinishAnimationObject = null;
    /// <summary>
    /// Callback for the atlas load in setCreatebuildFinishAnim; receivedAtlas must carry a UIAtlas
    /// component.
    /// </summary>
    private void startCreateFinishAnimation(GameObject receivedAtlas)
    {
        Unity3DTools.DestroyGameObject(m_FinishAnimationObject);

        finishAnimation(receivedAtlas.GetComponent<UIAtlas>(),CREATECOMPLETE);
    }

    private void startLevelUpFinishAnimation(GameObject receivedAtlas)
    {
        Unity3DTools.DestroyGameObject(m_FinishAnimationObject);

        finishAnimation(receivedAtlas.GetComponent<UIAtlas>(), LEVELUPCOMPLETE);
    }

    private void finishAnimation(UIAtlas receivedAtlas, string pFinishAnimation)
    {
        //Clear animation class for self
        UISprite myUISprite = m_StatusAnimation.GetComponent<UISprite>();
        // The looping status animation is emptied and stopped (no atlas, no prefix, zero frames
        // per second), so only the separate finish effect shows.
        myUISprite.atlas = null;
        myUISprite.spriteName = string.Empty;
        m_StatusAnimation.namePrefix = string.Empty;
        m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Once;
        m_StatusAnimation.framesPerSecond = 0;

        //add a another animation object on self          
        GameObject finishEffect = new GameObject("FinishAnim");
        // The effect is a sibling of this unit on the same layer, offset 10 back along z and 20
        // up. Because it is not a child, destroying this unit does not remove it mid-tween.
        finishEffect.layer = this.gameObject.layer;
        finishEffect.transform.parent = this.gameObject.transform.parent;
        finishEffect.transform.localPosition = this.gameObject.transform.localPosition + Vector3.back * 10 + Vector3.up * 20;
        UISprite mFinishAnimation = finishEffect.AddComponent<UISprite>();

        mFinishAnimation.atlas = receivedAtlas;
        mFinishAnimation.spriteName = pFinishAnimation;
        mFinishAnimation.MakePixelPerfect();
        
        // MakePixelPerfect set the sprite's natural scale, which is saved here. The effect
        // restarts at scale one and grows back to that scale over one second while rising 30
        // units. Then the finish callback hands the tween to Unity3DTools.DestroyGameObject.
        Vector3 tempOrgScale = finishEffect.transform.localScale;
        finishEffect.transform.localScale = Vector3.one;

        TweenScale.Begin(finishEffect, 1.0f, tempOrgScale);
        var tween = TweenPosition.Begin(finishEffect, 1.0f, finishEffect.transform.localPosition + Vector3.up * 30);
        tween.onFinished = Unity3DTools.DestroyGameObject;
    }

    private void SetUpbuildAnim()
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.UPBUILDING, this.gameObject);

        closeCreateBuildName();
        
		// Sprite setup waits for the atlas to load; after that the upgrade frames loop at 2 per
		// second.
		DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.TEXTURE, FOLDER, ATLASNAME, delegate(GameObject receivedAtlas)
		{	
			UISprite myUISprite = m_StatusAnimation.GetComponent<UISprite>();
			
			myUISprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
			myUISprite.spriteName = UPDATEBUILD + "_1";
			myUISprite.MakePixelPerfect();
			
			m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Loop;
			m_StatusAnimation.framesPerSecond = 2;
			m_StatusAnimation.namePrefix = (UPDATEBUILD + "_");
		});
    }

    /// <summary>
    /// Upgrade finished: plays its own sound and, once the atlas loads, the rising LEVELUPCOMPLETE
    /// effect.
    /// </summary>
    private void setUpbuildFinishAnim()
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.UPBUILDT, this.gameObject);
        closeCreateBuildName();
        DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.TEXTURE, FOLDER, ATLASNAME, startLevelUpFinishAnimation);
    }

	/// <summary>
	/// Construction in progress. Unlike the other status setters, this one does not close the
	/// construction name label that setCreateBuildName has just shown.
	/// </summary>
	private void SetCreatbuildAnim()
	{
        SoundManage.LoadSE(DownLoadManage.SoundEffect.UPBUILDING, this.gameObject);
		DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.TEXTURE, FOLDER, ATLASNAME, delegate(GameObject receivedAtlas)
		{	
			UISprite myUISprite = m_StatusAnimation.GetComponent<UISprite>();
			
			myUISprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
			myUISprite.spriteName = CREATE + "_1";
			myUISprite.MakePixelPerfect();
			
			m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Loop;
			m_StatusAnimation.framesPerSecond = 2;
			m_StatusAnimation.namePrefix = (CREATE + "_");
		});
	}
    private void setCreatebuildFinishAnim()
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.COMPLTE, this.gameObject);
        closeCreateBuildName();
        DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.TEXTURE, FOLDER, ATLASNAME, startCreateFinishAnimation);
    }

    /// <summary>
    /// Demolition pending: loops the DESTORY frames at 2 per second.
    /// </summary>
    private void SetDestroyWaitbuildAnim()
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.UPBUILDING, this.gameObject);
        closeCreateBuildName();
        DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.TEXTURE, FOLDER, ATLASNAME, delegate(GameObject receivedAtlas)
        {
            UISprite myUISprite = m_StatusAnimation.GetComponent<UISprite>();

            myUISprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
            myUISprite.spriteName = DESTORY + "_1";
            myUISprite.MakePixelPerfect();

            m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Loop;
            m_StatusAnimation.framesPerSecond = 2;
            m_StatusAnimation.namePrefix = (DESTORY + "_");
        });
    }

    private void setDestroyWaitFinishAnim()
    {
        SoundManage.LoadSE(DownLoadManage.SoundEffect.BOMB, this.gameObject);

        closeCreateBuildName();
        DownLoadManage.LoadUnit(m_StatusAnimation, true, DownLoadManage.ResourceType.TEXTURE, FOLDER, ATLASNAME, delegate(GameObject receivedAtlas)
        {
            // Unlike the looped animations, this hides the building sprite inside the callback and
            // plays the dynamite frames once at 4 per second.
            Unity3DTools.SetGameObjectActive(m_BuildUnitSprite, false);
            UISprite myUISprite = m_StatusAnimation.GetComponent<UISprite>();

            myUISprite.atlas = receivedAtlas.GetComponent<UIAtlas>();
            myUISprite.spriteName = DYNAMITE + "_1";
            myUISprite.MakePixelPerfect();

            m_StatusAnimation.anmationType = UIControllSpriteAnimation.AnimationType.Once;
            m_StatusAnimation.framesPerSecond = 4;
            m_StatusAnimation.endClear = true;      //結束後清除再回存
            
            m_StatusAnimation.namePrefix = (DYNAMITE + "_");
        });
    }
    #endregion animation


    #region ------------ Create name-----------------------
    private void setCreateBuildName(BuildUnit targetRecordUnit)
    { 
        // Only a plot waiting on construction shows a name, taken from the queued building data. A
        // null record or any other action hides the label.
        if(targetRecordUnit != null && targetRecordUnit.QAction == ELOPATOWNGRIDACTIVE.QACTION_SUDOWAIT)
        {
            Unity3DTools.SetGameObjectActive(m_CreateBuildName, true);
            m_CreateBuildName.text = targetRecordUnit.buildingDataWithQAction.pName;
        }
        else
        {
            closeCreateBuildName();
        }
    }

    private void closeCreateBuildName()
    {
        m_CreateBuildName.text = string.Empty;
        Unity3DTools.SetGameObjectActive(m_CreateBuildName, false);
    }

    #endregion Create name

    #region ------------ Select function ----------------
    public void setSelectStatus(bool bStatus)
    {
        // Does nothing when this object has no UICheckbox.
        UICheckbox mCheckBox = gameObject.GetComponent<UICheckbox>();
        if(mCheckBox != null)
        {
            mCheckBox.isChecked = bStatus;
        }
    }
    #endregion
    #region --------------- Des ------------------
    void OnDestroy()
    {
        Unity3DTools.DestroyGameObject(m_ActiveWnd);
    }
    #endregion Des
}
