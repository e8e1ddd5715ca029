/*
 * Shows a rank-up window for one mercenary unit, with the current unit and the unit it would
 * become side by side: their stats, animated sprites and the resource cost, each cost colored by
 * whether the default town or the user can pay it. Assigning mercUnit drives everything. It sets
 * unitData, whose setter fills the current-unit panel, and then unitRankUpData, whose setter fills
 * the next-unit panel, wires the buttons and computes the costs. Pressing rank-up checks every
 * shortfall again, then shows either a missing-resources message or a confirm dialog, and on
 * confirmation posts the request to the server. Success and failure both close the window and
 * reactivate MercenaryDetails.self.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Client;
using ObleFen.GameData;
using ObleFen.InterfaceManager;
using ObleFen.Utilities.Common;
using System.Collections.Generic;

[AddComponentMenu(null)]
public class UnitRankWND : MonoBehaviour 		//유닛 승급 창
{
	public UIEventListener	rankUpBtn;		//유닛 승급 버튼
	public UIEventListener	escBtn;			//나가기 버튼	
	
	//유닛의 정보	
	MercenaryUnit			m_MercUnit		= null;				//용병 유닛 정보
	SQLUnit._UNITDATA_		m_UnitData		= null;				//유닛 정보
	SQLUnitRankUp._UNITRANKUPDATA_ m_UnitRankUpData	= null;		//유닛 승급 정보
		
	//유닛의 스프라이트
	public UIControllSpriteAnimation	unitSprite;				//현재 유닛
	//현재 유닛 정보
	public UILabel			unitRank;				//현재 유닛 등급
	public UILabel			unitName;				//현재 유닛 이름
	public UILabel			unitLift;				//현재 유닛 체력
	public UILabel			unitAtk;				//현재 유닛 공격력
	public UILabel			unitDef;				//현재 유닛 방어력
	
	//다음 유닛 스프라이트
	public UIControllSpriteAnimation	nextUnitSprite;				//다음 유닛
	//다음 유닛 정보
	public UILabel			nextUnitRank;			//변경될 유닛 등급
	public UILabel			nextUnitName;			//변경될 유닛 이름
	public UILabel			nextUnitLift;			//변경될 유닛 체력
	public UILabel			nextUnitAtk;			//변경될 유닛 공격력
	public UILabel			nextUnitDef;			//변경될 유닛 방어력
	
	//교육 비용
	public UILabel			needMercLv;				//용병의 레벨이 부족할 때 표시될 텍스트
	public UILabel			needFood;				//교육 필요 양식 비용
	public UILabel			needWater;				//교육 필요 식수 비용
	public UILabel			needWood;				//교육 필요 목재 비용
	public UILabel			needMaterial;			//교육 필요 건자재 비용
	public UILabel			needCrystal;			//교육 필요 시에 비용
	public UILabel			needGold;				//교육 필요 골드 비용
	public UILabel			needTime;				//교육 필요 시간 비용

	//정보가 적용될 특정 컴포넌트
	public UILabel[]		m_ParamCallText;		//파라메터 정보 콜할 텍스트

	
	/// <summary>
	/// This is the entry point for callers. It must be set before the other two properties, because
	/// the unitRankUpData setter reads m_MercUnit (isRankUnit, nextUnitLv, uMilitaryCount) and
	/// cannot work while it is still null.
	/// </summary>
	public MercenaryUnit	mercUnit{
		get{
			return m_MercUnit;
		}
		set{
			m_MercUnit = value;
			
			// unitData is assigned before unitRankUpData because setNeedLabel, run from the second
			// setter, subtracts m_UnitData's resource values.
			unitData		= m_MercUnit.ForceData;
			// The rank-up row is looked up by the unit number this mercenary would rank up to, so
			// its unitData describes the next unit.
			unitRankUpData	= SQLUnitRankUp._UNITRANKUPDATA_.GetDataForUnitNumber(m_MercUnit.nextUnitNumber);
		}
	}
	public SQLUnit._UNITDATA_	unitData
	{
		get{
			return m_UnitData;
		}
		set{
			m_UnitData = value;
			setNowUnit();
		}
	}
	public SQLUnitRankUp._UNITRANKUPDATA_ unitRankUpData
	{
		get{
			return m_UnitRankUpData;
		}
		set{
			m_UnitRankUpData = value;
			setNextUnit();
			setListener();
			
			setNeedLabel();
		}
	}
	

	/// <summary>
	/// The rank-up button is shown only when isRankUnit is true. The handlers are assigned with
	/// "=", not added, so setting unitRankUpData again replaces them instead of stacking them.
	/// </summary>
	void setListener()
	{
		if( rankUpBtn != null )
		{
			Unity3DTools.SetGameObjectActive(rankUpBtn.gameObject, m_MercUnit.isRankUnit);
			rankUpBtn.onClick	= rankUnitUp;
		}
		if( escBtn    != null )
		{
			// Escape restores the mercenary details window and destroys this window without making
			// any server call.
			escBtn.onClick       = delegate( GameObject click )
			{
				Unity3DTools.SetGameObjectActive( MercenaryDetails.self, true );
				Unity3DTools.DestroyGameObject( gameObject );
			};
		}
	}
	
	/// <summary>
	/// The labels are filled at once, but the sprite appears only later, when
	/// DownLoadManage.LoadUnit delivers the atlas object to the callback.
	/// </summary>
	void setNowUnit()
	{
		unitRank.text							= m_UnitData.pUnitRank;
		unitName.text							= m_UnitData.pName;
		unitLift.text							= m_UnitData.abilityPackage.life.ToString();
		unitAtk.text							= m_UnitData.abilityPackage.attack.ToString();
		unitDef.text							= m_UnitData.abilityPackage.defense.ToString();
		
		string AnimationName	= SQLMercenary.AnimationType.STAY.ToString();
		GLoader.voidListenerByGameObject callFunction;
		// The sprite starts on frame "ACT_01" and is sized to that frame;
		// UIControllSpriteAnimation then cycles the frames with the "ACT" prefix in ping-pong
		// mode.
		callFunction			= delegate( GameObject receivedAtlasObject ){
			UIAtlas atlasTmp = receivedAtlasObject.GetComponent<UIAtlas>();

			UISprite tmpSprite		= unitSprite.GetComponent<UISprite>();
			tmpSprite.atlas			= atlasTmp;
			tmpSprite.spriteName	= "ACT_01";
			
			tmpSprite.MakePixelPerfect();
			unitSprite.namePrefix	= "ACT";
			unitSprite.anmationType = UIControllSpriteAnimation.AnimationType.Pinpon;
		};
		
		DownLoadManage.LoadUnit(this,
			DownLoadManage.ResourceType.UnitAtlases_Big,
			"BattleAnimas",
			m_UnitData.pPicPath,
			AnimationName,
			callFunction);
	}
	/// <summary>
	/// This mirrors setNowUnit, but reads the next unit's data from the rank-up row and also sets
	/// the level hint.
	/// </summary>
	void setNextUnit()
	{
		nextUnitRank.text						= m_UnitRankUpData.unitData.pUnitRank;
		nextUnitName.text						= m_UnitRankUpData.unitData.pName;
		nextUnitLift.text						= m_UnitRankUpData.unitData.abilityPackage.life.ToString();
		nextUnitAtk.text						= m_UnitRankUpData.unitData.abilityPackage.attack.ToString();
		nextUnitDef.text						= m_UnitRankUpData.unitData.abilityPackage.defense.ToString();
		
		// The hint is cleared first so that a mercenary that qualifies shows nothing. Otherwise
		// string 4101 is formatted with nextUnitLv.
		needMercLv.text 						= string.Empty;	
		if( m_MercUnit.isRankUnit == false )
		{
			needMercLv.text						= string.Format( SQLString._STRINGDATA_.GetData(4101).pString, m_MercUnit.nextUnitLv.ToString() );
		}
		
		string AnimationName	= SQLMercenary.AnimationType.STAY.ToString();
		GLoader.voidListenerByGameObject callFunction;
		callFunction			= delegate( GameObject receivedAtlasObject ){
			UIAtlas atlasTmp = receivedAtlasObject.GetComponent<UIAtlas>();

			UISprite tmpSprite		= nextUnitSprite.GetComponent<UISprite>();
			tmpSprite.atlas			= atlasTmp;
			tmpSprite.spriteName	= "ACT_01";
			
			tmpSprite.MakePixelPerfect();
			nextUnitSprite.namePrefix	= "ACT";
			nextUnitSprite.anmationType = UIControllSpriteAnimation.AnimationType.Pinpon;
		};
		
		DownLoadManage.LoadUnit(this,
			DownLoadManage.ResourceType.UnitAtlases_Big,
			"BattleAnimas",
			m_UnitRankUpData.unitData.pPicPath,
			AnimationName,
			callFunction);
	}
	
	/// <summary>
	/// Computes and shows the costs and their affordability colors, then binds each cost label's
	/// ParamsCallBack so the label follows live values.
	/// </summary>
	void setNeedLabel()
	{
		UserParams			userParams				= GData.Instance.GetParam< UserParams >();
		TownParams			townParams				= GData.Instance.GetParam< TownParams >();
		TownUnit			townTmp					= townParams.GetDefaultTown();
		
		// Each resource cost is the rank-up base cost plus the difference between the next and
		// current unit's resource value, times uMilitaryCount. For example, uNeedFood 100, next
		// foods 5, current foods 3 and uMilitaryCount 10 give 100 + (5 - 3) * 10 = 120. Crystal
		// and gold use only the base cost.
		long				needFoodTmp				= m_UnitRankUpData.uNeedFood	+ ( m_UnitRankUpData.unitData.resource.foods	- m_UnitData.resource.foods		) * m_MercUnit.uMilitaryCount;
		long				needWaterTmp			= m_UnitRankUpData.uNeedWater	+ ( m_UnitRankUpData.unitData.resource.waters	- m_UnitData.resource.waters	) * m_MercUnit.uMilitaryCount;
		long				needWoodTmp				= m_UnitRankUpData.uNeedWood	+ ( m_UnitRankUpData.unitData.resource.woods	- m_UnitData.resource.woods		) * m_MercUnit.uMilitaryCount;
		long				needMaterialTmp			= m_UnitRankUpData.uNeedMaterial+ ( m_UnitRankUpData.unitData.resource.materials- m_UnitData.resource.materials) * m_MercUnit.uMilitaryCount;
		long				needCrystalTmp			= m_UnitRankUpData.uNeedCrystal;
		long				needGoldTmp				= m_UnitRankUpData.uNeedGold;
		
		needFood.text							= needFoodTmp.ToString();
		needWater.text							= needWaterTmp.ToString();
		needWood.text							= needWoodTmp.ToString();
		needMaterial.text						= needMaterialTmp.ToString();
		needCrystal.text						= needCrystalTmp.ToString();
		needGold.text							= needGoldTmp.ToString();
		
		// uNeedTime is computed from the mercenary's data, cast to int, converted to text by
		// Localize.ConvertToNeedTime and inserted into string 4102.
		needTime.text							= string.Format( SQLString._STRINGDATA_.GetData( 4102 ).pString, Localize.ConvertToNeedTime( (int)m_UnitRankUpData.uNeedTime(m_MercUnit.mercenaryData) ) );
		
		// m_ParamCallText is read by fixed index (0 food, 1 water, 2 wood, 3 material, 4 crystal,
		// 5 gold), so it needs at least six entries in that order. A label turns green when the
		// holding covers the cost, otherwise red; for example, 150 town food against a cost of 120
		// is green.
		m_ParamCallText[ 0 ].color				= (townTmp.nFood		>= needFoodTmp)				? Color.green : Color.red;
		m_ParamCallText[ 1 ].color				= (townTmp.nWater		>= needWaterTmp)			? Color.green : Color.red;
		m_ParamCallText[ 2 ].color				= (townTmp.nWood		>= needWoodTmp)				? Color.green : Color.red;
		m_ParamCallText[ 3 ].color				= (townTmp.nMaterial	>= needMaterialTmp)			? Color.green : Color.red;
		m_ParamCallText[ 4 ].color				= (userParams.nCrystal	>= needCrystalTmp)			? Color.green : Color.red;;
		m_ParamCallText[ 5 ].color				= (userParams.nGold		>= needGoldTmp)				? Color.green : Color.red;;
		
		// Labels without a ParamsCallBack keep only their color. For the rest, the old delegate is
		// removed before the new one is pushed. Targets "crystal" and "points" read from
		// userParams and all others from the default town, and the callback writes its text into
		// the label.
		foreach ( UILabel targetLabel in m_ParamCallText )
		{
			ParamsCallBack callScript = targetLabel.GetComponent< ParamsCallBack >();
			if( callScript == null ) continue;
	
			callScript.callRemoveDelegate();
			callScript.callerInterface 		= (string.Equals("crystal", callScript.targetParams) || string.Equals("points", callScript.targetParams)) ? (ParamsCallBackInterface)userParams : townTmp;
			callScript.callBack				= delegate( string callScripText ){
				targetLabel.text = callScripText;
			};
			callScript.callPushDelegate();
		}
	}

	/// <summary>
	/// The shortfalls are recomputed when the button is clicked, so resource changes since the
	/// window opened are counted. Each left value is the cost minus the amount held, and a positive
	/// value means that resource is missing.
	/// </summary>
	public void rankUnitUp( GameObject receivedAskActive )
	{
		TownParams				townParams				= GData.Instance.GetParam< TownParams >();
		TownUnit				townTmp					= townParams.GetDefaultTown();
		
		ClientParams			clientParam				= GData.Instance.GetParam< ClientParams >();
		UserParams				userParams				= GData.Instance.GetParam< UserParams >();
		
		// The gold shortfall is measured against clientParam.account.POINTS and the crystal
		// shortfall against userParams.nCrystal; both costs pass through an int cast.
		long					leftGold				= (int)m_UnitRankUpData.uNeedGold		- clientParam.account.POINTS;
		long					leftCrystal				= (int)m_UnitRankUpData.uNeedCrystal	- userParams.nCrystal;
		
		long					leftFood				= m_UnitRankUpData.uNeedFood	+ ( m_UnitRankUpData.unitData.resource.foods	- m_UnitData.resource.foods		) * m_MercUnit.uMilitaryCount - townTmp.nFood;
		long					leftWater				= m_UnitRankUpData.uNeedWater	+ ( m_UnitRankUpData.unitData.resource.waters	- m_UnitData.resource.waters	) * m_MercUnit.uMilitaryCount - townTmp.nWater;
		long					leftWood				= m_UnitRankUpData.uNeedWood	+ ( m_UnitRankUpData.unitData.resource.woods	- m_UnitData.resource.woods		) * m_MercUnit.uMilitaryCount - townTmp.nWood;
		long					leftMaterial			= m_UnitRankUpData.uNeedMaterial+ ( m_UnitRankUpData.unitData.resource.materials- m_UnitData.resource.materials) * m_MercUnit.uMilitaryCount - townTmp.nMaterial;
		
		string					missingMention			= string.Empty;
		// Each shortfall gets its own localized string, with the amount wrapped in color codes:
		// red for the amount, then back to white.
		string					missingGoldText			= ( leftGold		> 0 )		? string.Format( SQLString._STRINGDATA_.GetString( 3327 ), "[FF0000]" + leftGold		+ "[FFFFFF]" )	: string.Empty;
		string					missingCrystalText		= ( leftCrystal		> 0 )		? string.Format( SQLString._STRINGDATA_.GetString( 3328 ), "[FF0000]" + leftCrystal		+ "[FFFFFF]" )	: string.Empty;
		string					missingFoodText			= ( leftFood		> 0 )		? string.Format( SQLString._STRINGDATA_.GetString( 3303 ), "[FF0000]" + leftFood		+ "[FFFFFF]" )	: string.Empty;
		string					missingWaterText		= ( leftWater		> 0 )		? string.Format( SQLString._STRINGDATA_.GetString( 3302 ), "[FF0000]" + leftWater		+ "[FFFFFF]" )	: string.Empty;
		string					missingWoodText			= ( leftWood		> 0 )		? string.Format( SQLString._STRINGDATA_.GetString( 3304 ), "[FF0000]" + leftWood		+ "[FFFFFF]" )	: string.Empty;
		string					missingMaterialText		= ( leftMaterial	> 0 )		? string.Format( SQLString._STRINGDATA_.GetString( 3305 ), "[FF0000]" + leftMaterial	+"[FFFFFF]" )	: string.Empty;
		if( (leftGold > 0) || (leftCrystal > 0) || (leftFood > 0) || (leftWater > 0) || (leftWood > 0) || (leftMaterial > 0) )
		{
			// The message is header string 3301 on its own line, followed by each missing item
			// plus ", ". Substring then drops the final ", ". For example, missing food and wood
			// give the header, a newline, the food text, ", " and the wood text.
			missingMention		= string.Format("{0}\n", SQLString._STRINGDATA_.GetString( 3301 ) );
			// 지표와 특정 조건이 부합할 시에만 교육이 진행 가능해야 한다.
			if (leftGold	> 0)			missingMention		= string.Format("{0}{1}, ",		missingMention,	missingGoldText);
			if (leftCrystal	> 0)			missingMention		= string.Format("{0}{1}, ",		missingMention,	missingCrystalText);
			if (leftFood	> 0)			missingMention		= string.Format("{0}{1}, ",		missingMention,	missingFoodText);
			if (leftWater	> 0)			missingMention		= string.Format("{0}{1}, ",		missingMention,	missingWaterText);
			if (leftWood	> 0)			missingMention		= string.Format("{0}{1}, ",		missingMention,	missingWoodText);
			if (leftMaterial> 0)			missingMention		= string.Format("{0}{1}, ",		missingMention,	missingMaterialText);
			// The message is shown and the method returns without contacting the server.
			Message.StatusMessage(this, missingMention.Substring(0, missingMention.Length - 2), null);
			return;
		}

		
		// This component is disabled while the confirm dialog (string 4103 with the mercenary's
		// name) is shown. The dialog's callback is rankUnitRankUp.
		Unity3DTools.SetMonoBehaviourActive( this, false );
		Message.ChooseMessage( this, string.Format( SQLString._STRINGDATA_.GetData( 4103 ).pString, m_MercUnit.mercenaryData.pName ), rankUnitRankUp, false );
	}
	/// <summary>
	/// Sends only the mercenary id. pushSID adds the session to the parameters, and postRequest
	/// routes the reply to finishActivitySuccess or finishActivityfailure.
	/// </summary>
	void rankUnitRankUp( )
	{
		// 용병의 id
		Dictionary<string, string> urlParams	= new Dictionary<string, string>();
		urlParams.Add("mercid", m_MercUnit.uId.ToString() );
	
		RequestFlowManager.postRequest( "mercunitrankup_.php", ClientParams.pushSID(urlParams), finishActivitySuccess, finishActivityfailure );
	}

	void finishActivitySuccess( BaseParams receivedParams ){
		// The reply is parsed as a ConscriptionResponse. Its activity package is queued, the game
		// records are replaced, and the default town and the user params are updated from it
		// before the window closes.
		ConscriptionResponse responseTmp				= new ConscriptionResponse(receivedParams.jsonObject);
		ActivitiesManager.pushActivityPackageWith(responseTmp.mercenaryActivityParams);
		
		GameRecordsParams			gameRecordsParamsTmp = GData.Instance.GetParam< GameRecordsParams >();
		gameRecordsParamsTmp.replace( responseTmp.effectGameRecords );
		
		TownParams					townParams			= GData.Instance.GetParam< TownParams >();
		TownUnit					townTmp				= townParams.GetDefaultTown();
		responseTmp.updateAboutTownParams( townTmp );

		UserParams					userParams			= GData.Instance.GetParam< UserParams >();
		responseTmp.updateAboutUserParams( userParams );
		
		// The failure handler is reused here only to close the message and the window and to
		// restore MercenaryDetails.
		finishActivityfailure();
	}
	//보고 있던 창을 종료한다.
	void finishActivityfailure(){
		// Closes the current message, destroys this window and shows the details window again, so
		// both success and failure end here.
		Message.destroyCurrent();
		Unity3DTools.DestroyGameObject( gameObject );
		Unity3DTools.SetGameObjectActive( MercenaryDetails.self, true );
	}
}
