/*
 * Runs a scripted tutorial step that steers the player's next tap, picking one of three coroutines
 * from params1 of the incoming package. The two battle variants wait until the enemy side is
 * operating a unit and ask MercenariesBaseAI for that unit's target. They then hand a map tile to
 * an Event_TatgetTouch on the EventManager object, which highlights it and reports PlayTargetTouch
 * when tapped. The town variant hides the main frame, loads a mask template and, in
 * onBuildUnitMaskLoadFinish, places pulsing masks and click-forwarding proxy colliders over
 * matching buildings under one root object. A click on a proxy finishes PlayTargetTouch and
 * destroys this component, and OnDestroy then removes the root with all its proxies.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;
using ObleFen.Common.BATTLE_DEFINE;
using ObleFen.GameData.SQLEvent;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/Event/SPActive")]
public class Event_SPActive : MonoBehaviour
{
	private const float fWaitForCheck = 0.05f;
	/// <summary>
	/// Name of the root object that holds the proxy colliders made for the town step.
	/// </summary>
	private const string SPACTIVEOBJECTROOT = "spObjectRoot";
	private const string SHADOWCOLLIDEROBJECT = "shadowColliderObject";
	/// <summary>
	/// params1 must hold one of these member names; parsing goes by name, not by number.
	/// </summary>
	private enum SPActiveType
	{
		SPActive1InBattle = 0,
		SPActive2InBattle,
		SPActive1InTown,
		SPActive2InTown
	}
	/// <summary>
	/// Root of the town proxies; it is replaced on each mask load and destroyed in OnDestroy.
	/// </summary>
	private GameObject m_SPActiveGameOBject;

	public void calledForActive(EventActivePackage theActiveEventPackage)
	{
		if (theActiveEventPackage == null || EventManager.self == null)
			return;
		
		string eventTypeString = theActiveEventPackage.params1;
		// Enum.IsDefined with a string checks member names only, case-sensitively, so empty,
		// misspelled or numeric text such as "2" all fall back to SPActive1InBattle, while
		// "SPActive2InTown" selects the OnlyOne town branch.
		SPActiveType currentType = string.IsNullOrEmpty(eventTypeString) ||
			!Enum.IsDefined(typeof(SPActiveType), eventTypeString) ? SPActiveType.SPActive1InBattle :
				(SPActiveType)Enum.Parse(typeof(SPActiveType), eventTypeString);

		// Cancels any step still waiting from an earlier package, so only the latest request goes
		// on.
		StopAllCoroutines();
		
		switch (currentType)
		{
		case SPActiveType.SPActive1InBattle:
			StartCoroutine(strartSPActive1InBattle(theActiveEventPackage));
			break;
		case SPActiveType.SPActive2InBattle:
			StartCoroutine(strartSPActive2InBattle(theActiveEventPackage));
			break;
		case SPActiveType.SPActive1InTown:
			StartCoroutine(strartSPActiveInTown(theActiveEventPackage, BuildTypeControll.CanBuild));
			break;
		case SPActiveType.SPActive2InTown:
			StartCoroutine(strartSPActiveInTown(theActiveEventPackage, BuildTypeControll.OnlyOne));
			break;
		default:
			break;
		}
	}

	private IEnumerator strartSPActive1InBattle(EventActivePackage theActiveEventPackage)
	{
		if (EventManager.self == null)
			yield break;
		
		EventManager.self.setUICameraActive(false);
		GameObject findObject = null;
		findObject = GameObject.Find(typeof(BattleManager).Name);
		// Yielding an object only waits one frame; it does not wait for the object to exist.
		yield return findObject;
		
		BattleManager theBattleManager = findObject.GetComponent<BattleManager>();
		MercenariesManagerUI currentManagerUI = theBattleManager.currentMercenariesManager;
		// Polls the captured manager once per frame until its mercenariesType reads Enemy.
		while (currentManagerUI.mercenariesType != BattleType.Enemy)
			yield return null;
		
		RoundsManager theRoundsManager = currentManagerUI.roundsManager;
		// Then waits until that side's rounds manager names the unit being operated.
		while (theRoundsManager.currentOperateMercenaryUnit == null)
			yield return null;
		MercenaryUnitBox currentMercenaryUnit = theRoundsManager.currentOperateMercenaryUnit;
		MercenaryUnitBox targetMercenaryUnit = null;
		targetMercenaryUnit = MercenariesBaseAI.selectTargetEnemy(theBattleManager.otherMercenariesManagers, currentMercenaryUnit, currentManagerUI);	// 找出目標
		yield return targetMercenaryUnit;
		
		// Variant 1 marks the tile the AI would move the operating unit to, given the chosen
		// target.
		BattleMapUnit theMapUnitMoveTo = MercenariesBaseAI.selectMovePosition(currentMercenaryUnit, targetMercenaryUnit, currentManagerUI);
		// Reuses the Event_TatgetTouch already on the EventManager object or adds one; its marker
		// fields are static, so only one highlight exists at a time.
		Event_TatgetTouch theTargetTouch = EventManager.self.gameObject.GetComponent<Event_TatgetTouch>();
		if (theTargetTouch == null)
			theTargetTouch = EventManager.self.gameObject.AddComponent<Event_TatgetTouch>();
		// Passing PlayTargetTouch as send-back tilts the marker and makes its tap finish that flow
		// instead of TatgetTouch.
		theTargetTouch.calledForActive(theMapUnitMoveTo.mapBaseUnitEvent.gameObject, Event_TatgetTouch.ArrowType.SideDown, EventsFlows.PlayTargetTouch);
	}

	private IEnumerator strartSPActive2InBattle(EventActivePackage theActiveEventPackage)
	{
		if (EventManager.self == null)
			yield break;
		
		EventManager.self.setUICameraActive(false);
		GameObject findObject = null;
		findObject = GameObject.Find(typeof(BattleManager).Name);
		yield return findObject;

		BattleManager theBattleManager = findObject.GetComponent<BattleManager>();
		MercenariesManagerUI currentManagerUI = theBattleManager.currentMercenariesManager;
		while (currentManagerUI.mercenariesType != BattleType.Enemy)
			yield return null;
		
		RoundsManager theRoundsManager = currentManagerUI.roundsManager;
		while (theRoundsManager.currentOperateMercenaryUnit == null)
			yield return null;
		MercenaryUnitBox currentMercenaryUnit = theRoundsManager.currentOperateMercenaryUnit;
		MercenaryUnitBox targetMercenaryUnit = null;
		targetMercenaryUnit = MercenariesBaseAI.selectTargetEnemy(theBattleManager.otherMercenariesManagers, currentMercenaryUnit, currentManagerUI);	// 找出目標
		yield return targetMercenaryUnit;
		
		Event_TatgetTouch theTargetTouch = EventManager.self.gameObject.GetComponent<Event_TatgetTouch>();
		if (theTargetTouch == null)
			theTargetTouch = EventManager.self.gameObject.AddComponent<Event_TatgetTouch>();
		// Variant 2 marks the tile the chosen target stands on instead of a move destination.
		MercenaryBattleObject theMercenaryBattleObject = targetMercenaryUnit.mercenaryBattleObject;
		theTargetTouch.calledForActive(theMercenaryBattleObject.currentMapUnit.mapBaseUnitEvent.gameObject, Event_TatgetTouch.ArrowType.SideDown, EventsFlows.PlayTargetTouch);
	}

	private IEnumerator strartSPActiveInTown(EventActivePackage theActiveEventPackage, BuildTypeControll theBuildTypeControll)
	{
		if (EventManager.self == null)
			yield break;
		
		EventManager.self.setUICameraActive(false);
		// The coroutine waits for FrameTown before loading because the load handler reads
		// FrameTown.self directly.
		MainControll_Frame.setStatus(MainControll_Frame.STATUS.DISAPPEAR);
		while (FrameTown.self == null)
			yield return null;
		
		EventManager.self.setSelectUICameraActives(string.Empty);
		// The callback captures the flag: CanBuild for SPActive1InTown, OnlyOne for
		// SPActive2InTown.
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.Event, "Build", "BuildUnit_Back", (receivedObject) =>
		                      {
			onBuildUnitMaskLoadFinish(receivedObject, theBuildTypeControll);
		}, null);
	}
	
	private void onBuildUnitMaskLoadFinish(GameObject receivedActive, BuildTypeControll openTarget)
	{
		// A repeated load first discards the previous root and every proxy under it.
		Unity3DTools.DestroyGameObject(m_SPActiveGameOBject);
		FrameTown theFrameTown = FrameTown.self;
		m_SPActiveGameOBject = new GameObject(SPACTIVEOBJECTROOT);
		m_SPActiveGameOBject.layer = LayerMask.NameToLayer("EVENT");
		m_SPActiveGameOBject.transform.parent = GLoader.GameEVENTPanel.transform;
		// The root sits at the town unit panel's position as seen from the event panel, so proxy
		// positions computed below line up with the buildings.
		m_SPActiveGameOBject.transform.localPosition = GLoader.getGameObjectLocalPositionFromPanel(theFrameTown.townUnitPanel.gameObject, Vector3.zero);
		
		// The loaded template is hidden here and destroyed after the loop; only its clones stay in
		// the scene.
		Unity3DTools.SetGameObjectActive(receivedActive, false);
		BuildingUnit[] buildingUnits = theFrameTown.townUnitPanel.GetComponentsInChildren<BuildingUnit>();
		foreach (var eachBuilding in buildingUnits)													// 清除原本的BackGround
		{
			// Every building loses its old background reference, including the ones skipped just
			// below.
			eachBuilding.buildUnitBackGround = null;
			// A building is kept only if its activeType shares a flag with openTarget, that is, if
			// the bitwise AND is not BuildTypeControll.NULL.
			if ((eachBuilding.currentMapData.activeType & openTarget) == BuildTypeControll.NULL)
				continue;
			GameObject createBuild_Backgroung = Instantiate(receivedActive) as GameObject;			// 產生一張新的Mask
			createBuild_Backgroung.name = "BuildUnit_Back";
			createBuild_Backgroung.transform.parent = eachBuilding.gameObject.transform;
			eachBuilding.buildUnitBackGround = createBuild_Backgroung;
			BoxCollider theCollider = eachBuilding.GetComponentInChildren<BoxCollider>();
			// Proxies are made only for buildings with a BoxCollider under them and no
			// recordBuildUnit; other matching buildings get the mask but no pulse and no proxy.
			if (theCollider != null && eachBuilding.recordBuildUnit == null) 						// 設定位置
			{
				GameObject newButton = new GameObject(SHADOWCOLLIDEROBJECT);
				newButton.layer = LayerMask.NameToLayer("EVENT");
				newButton.transform.parent = GLoader.GameEVENTPanel.transform;
				BoxCollider newButtonCollder = newButton.AddComponent<BoxCollider>();
				// Scale takes the building collider's size while the proxy box stays unit-sized,
				// so the hit areas match: a size of (120, 80, 1) gives a 120 by 80 trigger.
				newButton.transform.localScale = theCollider.size;
				newButton.transform.rotation = theCollider.gameObject.transform.rotation;
				newButton.transform.localPosition = GLoader.getGameObjectLocalPositionFromPanel(eachBuilding.gameObject, Vector3.zero);
				// Assigning transform.parent keeps the world position, so the placement computed
				// under the event panel survives the move under the root.
				newButton.transform.parent = m_SPActiveGameOBject.transform;
				newButtonCollder.isTrigger = true;
				newButtonCollder.center = Vector3.zero; 
				newButtonCollder.size = Vector3.one;
				UIEventListener theListener = newButton.AddComponent<UIEventListener>();
				// A click on a proxy finishes PlayTargetTouch, passes the click to the real
				// building collider, resets the town background, and destroys this component so
				// OnDestroy clears all proxies.
				theListener.onClick = (receivedGameObject) =>
				{
					if (EventManager.self != null)
					{
						EventManager.self.setUICameraActive(false);
						EventManager.self.FinishEventsFlows(EventsFlows.PlayTargetTouch);
					}
					theCollider.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					theFrameTown.clearBgTurn();
					theFrameTown.bgBtnClick();
					Unity3DTools.DestroyMonoBehaviour(this);
					return;
				};
				// Hover and press are forwarded too, so the building still reacts while the proxy
				// takes the input.
				theListener.onHover = (receivedGameObject, bIsHover) =>
				{
					theCollider.gameObject.SendMessage("OnHover", bIsHover, SendMessageOptions.DontRequireReceiver);
					return;
				};
				theListener.onPress = (receivedGameObject, bIsPressed) =>
				{
					theCollider.gameObject.SendMessage("OnPress", bIsPressed, SendMessageOptions.DontRequireReceiver);
					return;
				};  
				
				// Fades the mask's alpha to 0 over one second and back, repeating.
				TweenAlpha theTween = TweenAlpha.Begin(createBuild_Backgroung, 1f, 0f);
				theTween.style = UITweener.Style.PingPong;
			}
		}
		Unity3DTools.DestroyGameObject(receivedActive);
	}
	
	private void OnDestroy()
	{
		// Destroying the root takes every proxy with it, however the step ended.
		Unity3DTools.DestroyGameObject(m_SPActiveGameOBject);
	}
}
