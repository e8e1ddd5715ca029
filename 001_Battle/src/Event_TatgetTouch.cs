/*
 * Highlights one scene object for a tutorial step and waits for the player to tap it. A marker
 * with a trigger collider sized like the target's BoxCollider is placed on the event panel at the
 * target's position. Once the marker atlas loads, a pulsing frame sprite, an optional bouncing
 * arrow and input handlers are added to it. A tap finishes the requested flow, forwards OnClick to
 * the real target, re-enables its drag handling and destroys this component, whose OnDestroy
 * removes the marker and arrow. Both are held in static fields, so a new highlight from any
 * instance replaces the previous one.
 */
using UnityEngine;
using System;
using System.Collections;
using ObleFen.GameManager;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameData.SQLEvent;
using ObleFen.Utilities.Common;

[AddComponentMenu("ObleFen/Event/TatgetTouch")]
public class Event_TatgetTouch : MonoBehaviour
{
	private const string FLODER = "Events";
	private const string TARGETATLAS = "Mark";
	private const string TARGETNAME = "target";
	private const string ARROWNAME = "arrow";
	private const string TARGETOBJECTNAME = "tatgetTouch";
	private const string ARROWOBJECTNAME = "tatgetArrow";
	private const float ANIMATIME = 0.5f;
	/// <summary>
	/// Padding added to the collider size: the frame starts 15 units larger in x and y and pulses
	/// out to 30 larger.
	/// </summary>
	private static readonly Vector3 SCALESIZE = new Vector3(15f, 15f, 0f);
	public enum ArrowType
	{
		None = 0,
		SideDown,
		SideUp,
		SideLeft,
		SideRight,
	}
	
	/// <summary>
	/// Static and shared by all instances; each processTarget call destroys the previous marker
	/// first.
	/// </summary>
	private static GameObject m_GameObject = null;
	private static GameObject m_ArrowGameObject = null;
	
	public void calledForActive(EventActivePackage theActiveEventPackage)
	{
		if (theActiveEventPackage == null || EventManager.self == null)
			return;
		
		StopAllCoroutines();
		StartCoroutine(tatgetTouchIEnumerator(theActiveEventPackage));
	}
	
	/// <summary>
	/// Entry for callers that already hold the target, such as the battle steps in Event_SPActive;
	/// no name search is done, and the tap finishes theSendBack.
	/// </summary>
	public void calledForActive(GameObject theTarget, ArrowType theArrowType, EventsFlows theSendBack)
	{
		if (theTarget == null || EventManager.self == null)
			return;
		
		StopAllCoroutines();
		processTarget(theTarget, string.Empty, theArrowType, theSendBack);
	}
	
	private IEnumerator tatgetTouchIEnumerator(EventActivePackage theActiveEventPackage)
	{
		string targetObjectNameFirst = theActiveEventPackage.params1;
		string targetObjectNameSecond = theActiveEventPackage.params2;
		string arrowTypeString = theActiveEventPackage.params3;
		// Parsed by member name only; empty or unknown text gives None, meaning no arrow.
		ArrowType theTargetArrowType = string.IsNullOrEmpty(arrowTypeString) ||
			!Enum.IsDefined(typeof(ArrowType), arrowTypeString) ? ArrowType.None :
				(ArrowType)Enum.Parse(typeof(ArrowType), arrowTypeString);

		GameObject findTarget = null;
		// Retries once per frame until an active object with params1's name exists; a name that
		// never appears keeps this waiting until the coroutine is stopped.
		while (findTarget == null)
		{
			findTarget = GameObject.Find(targetObjectNameFirst);
			yield return findTarget;
		}
		
		// processTarget returns true only when it has built the marker, that is, when params2 is
		// empty; otherwise it has only removed the old marker, and the search goes on into
		// descendants.
		if (processTarget(findTarget, targetObjectNameSecond, theTargetArrowType))
			yield break;
		
		GameObject findTarget2 = null;
		// The search includes inactive objects and the first object itself; if no name matches,
		// the null target ends the TatgetTouch flow.
		foreach (Transform findTransform in findTarget.GetComponentsInChildren<Transform>(true))
			if (findTransform.name.Equals(targetObjectNameSecond))
			{
				findTarget2 = findTransform.gameObject;
				break;
			}
		
		processTarget(findTarget2, string.Empty, theTargetArrowType);
		yield break;
	}

	private bool processTarget(GameObject theTarget, string pNextSearchTarget, ArrowType theSelectArrow)
	{
		// The default send-back is TatgetTouch, the flow used by name-based packages.
		return processTarget(theTarget, pNextSearchTarget, theSelectArrow, EventsFlows.TatgetTouch);
	}
	
	private bool processTarget(GameObject theTarget, string pNextSearchTarget, ArrowType theSelectArrow, EventsFlows sendBack)
	{
		// The old marker is destroyed before any check, so even a call that builds nothing leaves
		// no stale highlight.
		Unity3DTools.DestroyGameObject(m_GameObject);
		if (EventManager.self == null)
			return false;
		
		if (theTarget == null)
		{
			// A null target ends TatgetTouch whatever sendBack is, and returns false.
			EventManager.self.FinishEventsFlows(EventsFlows.TatgetTouch);
			return false;
		}
		
		if (theTarget != null && string.IsNullOrEmpty(pNextSearchTarget)) // 不再搜尋其他目標
		{
			EventManager.self.setUICameraActive(false);
			m_GameObject = new GameObject(TARGETOBJECTNAME);
			m_GameObject.layer = LayerMask.NameToLayer("EVENT");
			m_GameObject.transform.parent = GLoader.GameEVENTPanel.transform;
			m_GameObject.transform.localPosition = Vector3.zero;
			// The target must carry a BoxCollider itself; its size and center set the marker's hit
			// area and offset.
			BoxCollider theTestCollider = theTarget.GetComponent<BoxCollider>();
			BoxCollider theCollider = m_GameObject.GetComponent<BoxCollider>();
			if (theCollider == null)
				theCollider = m_GameObject.AddComponent<BoxCollider>();
			theCollider.isTrigger = true;
			theCollider.center = Vector3.zero;
			theCollider.size = theTestCollider.size;
			// Position is the collider center mapped into the event panel; AutoLocalPosition gets
			// the target and the same center as its offset.
			Vector3 calculatePosition = GLoader.getGameObjectLocalPositionFromPanel(theTarget, theTestCollider.center);	// 計算位置
			m_GameObject.transform.localPosition = calculatePosition;
			
			UIEventListener theListener = m_GameObject.GetComponent<UIEventListener>();
			if (theListener == null)
				theListener = m_GameObject.AddComponent<UIEventListener>();								// 設定碰撞監測
			AutoLocalPosition theAutoLocalPosition = m_GameObject.GetComponent<AutoLocalPosition>();
			if (theAutoLocalPosition == null)
				theAutoLocalPosition = m_GameObject.AddComponent<AutoLocalPosition>();					// 設定
			theAutoLocalPosition.m_FollowTarget = theTarget;
			theAutoLocalPosition.m_Offset = theTestCollider.center;
			// The target's UIDragPanelContents stays disabled while highlighted and is enabled
			// again on tap.
			UIDragPanelContents theDragContents = theTarget.GetComponent<UIDragPanelContents>();			// 避免Conflict
			Unity3DTools.SetMonoBehaviourActive(theDragContents, false);
			
			// Sprites and input handlers are set up in the load callback, so taps are only
			// forwarded once the atlas arrives; the return value does not depend on the load.
			DownLoadManage.LoadUnit(theListener, true, DownLoadManage.ResourceType.Atlas,
			                        FLODER, TARGETATLAS, (receivedAtlas) =>
			                        {
				GameObject spriteObject = new GameObject("tatgetTouch_UISprite");
				spriteObject.layer = LayerMask.NameToLayer("EVENT");
				spriteObject.transform.parent  = m_GameObject.transform;
				spriteObject.transform.localPosition = Vector3.zero;
				spriteObject.transform.localScale = Vector3.one;
				// Highlights sent back as PlayTargetTouch, which Event_SPActive uses for battle
				// map tiles, are tilted by 60 and 45 degrees; all others stay flat.
				spriteObject.transform.localRotation = sendBack == EventsFlows.PlayTargetTouch ? Quaternion.Euler(new Vector3(60f,0f,45f)) :
					Quaternion.identity;
				
				UISprite theSprite = spriteObject.AddComponent<UISprite>();
				UIAtlas theAtlas = receivedAtlas.GetComponent<UIAtlas>();
				theSprite.type = UISprite.Type.Simple;
				theSprite.atlas = theAtlas;
				theSprite.spriteName = TARGETNAME;
				theSprite.MakePixelPerfect();
				// Example: a collider of size (100, 40, 1) gives a frame scale of (115, 55, 1),
				// pulsing to (130, 70, 1) every half second.
				theSprite.transform.localScale = theCollider.size + SCALESIZE;
				theSprite.type = UISprite.Type.Sliced;
				
				TweenScale theTween = TweenScale.Begin(theSprite.gameObject, ANIMATIME, theCollider.size + SCALESIZE * 2);
				theTween.style = UITweener.Style.PingPong;
				
				if (theSelectArrow != ArrowType.None)																				// 設定箭頭
				{
					Vector3 calculateArrowLocalPosition = Vector3.zero;																// 出現位置
					// Each named arrow case replaces the NaN; None never reaches this switch.
					float objectRotation = float.NaN;
					switch (theSelectArrow)
					{
					case ArrowType.SideDown:
						// The arrow sits on the pulse's outer edge on the chosen side: for
						// SideDown with collider height 100 it is at y = 65, above the marker and
						// unrotated.
						calculateArrowLocalPosition = new Vector3(0f, (theCollider.size.y + SCALESIZE.y * 2) / 2, 0f);
						objectRotation = 0f;
						break;
					case ArrowType.SideUp:
						calculateArrowLocalPosition = new Vector3(0f, -(theCollider.size.y + SCALESIZE.y * 2) / 2, 0f);;
						objectRotation = 180f;
						break;
					case ArrowType.SideLeft:
						calculateArrowLocalPosition = new Vector3((theCollider.size.x + SCALESIZE.x * 2) / 2, 0f, 0f);
						objectRotation = -90f;
						break;
					case ArrowType.SideRight:
						calculateArrowLocalPosition = new Vector3(-(theCollider.size.x + SCALESIZE.x * 2) / 2, 0f, 0f);
						objectRotation = 90f;
						break;
					default:
						break;
					}
					
					Unity3DTools.DestroyGameObject(m_ArrowGameObject);
					m_ArrowGameObject = new GameObject(ARROWOBJECTNAME);
					m_ArrowGameObject.layer = LayerMask.NameToLayer("EVENT");
					m_ArrowGameObject.transform.parent = m_GameObject.transform;
					m_ArrowGameObject.transform.localPosition = Vector3.zero;
					
					UISprite theArrowSprite = m_ArrowGameObject.GetComponent<UISprite>();
					if (theArrowSprite == null)
						theArrowSprite = m_ArrowGameObject.AddComponent<UISprite>();
					theArrowSprite.type = UISprite.Type.Simple;
					theArrowSprite.spriteName = string.Empty;
					theArrowSprite.atlas = null;
					theArrowSprite.MakePixelPerfect();
					theArrowSprite.atlas = theAtlas;
					theArrowSprite.spriteName = ARROWNAME;
					theArrowSprite.MakePixelPerfect();
					theArrowSprite.type = UISprite.Type.Simple;
					// With a bottom pivot, the arrow's base sits on the computed point and the
					// rotation below turns it about that base.
					theArrowSprite.pivot = UIWidget.Pivot.Bottom;
					theArrowSprite.transform.localPosition = calculateArrowLocalPosition;
					theArrowSprite.transform.Rotate(Vector3.forward, objectRotation);
					
					// Moves the arrow out to 1.5 times its offset and back, so for SideDown y goes
					// from 65 to 97.5.
					TweenPosition arrowTween = TweenPosition.Begin(theArrowSprite.gameObject, ANIMATIME, calculateArrowLocalPosition * 3 / 2);	// 箭頭動畫
					arrowTween.style = UITweener.Style.PingPong;
				}
				
				// A tap finishes sendBack, forwards OnClick, restores drag handling and destroys
				// this component, which triggers the cleanup in OnDestroy.
				theListener.onClick = (receivedGameObject) =>
				{
					if (EventManager.self != null)
						EventManager.self.FinishEventsFlows(sendBack);
					theTarget.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
					Unity3DTools.SetMonoBehaviourActive(theDragContents, true);
					Unity3DTools.DestroyMonoBehaviour(this);
					return;
				};
				theListener.onHover = (receivedGameObject, bIsHover) =>
				{
					theTarget.SendMessage("OnHover", bIsHover, SendMessageOptions.DontRequireReceiver);
					return;
				};
				theListener.onPress = (receivedGameObject, bIsPressed) =>
				{
					theTarget.SendMessage("OnPress", bIsPressed, SendMessageOptions.DontRequireReceiver);
					return;
				};
				EventManager.self.setSelectUICameraActives(string.Empty);
			});
			return true;
		}
		// Reached when a search name remains; the caller then looks for that descendant.
		return false;
	}

	private void OnDestroy()
	{
		// Both fields are static, so destroying any instance removes the current highlight.
		Unity3DTools.DestroyGameObject(m_GameObject);
		Unity3DTools.DestroyGameObject(m_ArrowGameObject);
	}
}
