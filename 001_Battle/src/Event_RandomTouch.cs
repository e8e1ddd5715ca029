/*
 * Waits for one tap on a large collider as an EventManager step and forwards it to an optional
 * target object. The coroutine turns off input on all UI cameras, places a 2048 by 2048 trigger
 * collider with a UIEventListener under the event panel, and then turns input back on for the
 * event camera only. A click finishes the RANDOMTOUCH step, sends OnClick or the named method to
 * the target, and removes the collider; hover and press are forwarded meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLEvent;

[AddComponentMenu("ObleFen/Event/RandomTouch")]
public class Event_RandomTouch : MonoBehaviour
{
    /// <summary>
    /// Static, so a single collider is shared by all instances, and each new step destroys the
    /// previous one.
    /// </summary>
    static GameObject g_ColliderObject = null;
    const string OBJECTNAME = "ColliderTouch";

    public void calledForActive( EventActivePackage theActiveEventPackage )
    {
        if ( theActiveEventPackage == null
            || EventManager.self == null )
        {
            return;
        }

        // A new call cancels a coroutine that is still in its one-frame wait.
        StopAllCoroutines();

        StartCoroutine( randomTouchIEnumerator( theActiveEventPackage ) );
    }

    IEnumerator randomTouchIEnumerator( EventActivePackage theActiveEventPackage )
    {
        if ( EventManager.self == null )
        {
            yield break;
        }

        EventManager.self.setUICameraActive( false );

        string targetObjectNameFirst = theActiveEventPackage.params1;
        string targetObjectMethod = theActiveEventPackage.params2;

        GameObject findTarget = null;
        if ( string.IsNullOrEmpty( targetObjectNameFirst ) == false )
        {
            // params1 names the target, and an empty value means nothing is forwarded; the found
            // object is assigned, then the coroutine waits one frame.
            yield return findTarget = GameObject.Find( targetObjectNameFirst );
        }

        Unity3DTools.DestroyGameObject( g_ColliderObject );
        g_ColliderObject = new GameObject( OBJECTNAME );
        g_ColliderObject.layer = LayerMask.NameToLayer( "EVENT" );
        g_ColliderObject.transform.parent = GLoader.GameEVENTPanel.transform;
        g_ColliderObject.transform.localPosition = new Vector3( 0, 0, -20 );
        g_ColliderObject.transform.localScale = new Vector3( 2048, 2048, 1 );
        BoxCollider theCollider = g_ColliderObject.AddComponent<BoxCollider>();
        theCollider.isTrigger = true;
        theCollider.center = new Vector3( 0, 0, -0.5f );
        theCollider.size = Vector3.one;
        
        UIEventListener theListener = g_ColliderObject.AddComponent<UIEventListener>();
        theListener.onClick = ( GameObject receivedGameObject ) =>
        {
            if ( EventManager.self != null )
            {
                EventManager.self.FinishEventsFlows( EventsFlows.RANDOMTOUCH );
            }

            // params2 names the method to call, and an empty value falls back to OnClick;
            // DontRequireReceiver avoids an error when the target has no such method.
            if ( findTarget != null 
                && string.IsNullOrEmpty( targetObjectMethod ) == true )
            {
                findTarget.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
            }
            else if ( findTarget != null
                && string.IsNullOrEmpty( targetObjectMethod ) == false )
            {
                findTarget.SendMessage( targetObjectMethod, SendMessageOptions.DontRequireReceiver );
            }

            // The collider is removed after a single click.
            Unity3DTools.DestroyGameObject( g_ColliderObject );
        };

        theListener.onHover = ( GameObject receivedGameObject, bool bIsHover ) =>
        {
            if ( findTarget != null )
            {
                findTarget.SendMessage( "OnHover", bIsHover, SendMessageOptions.DontRequireReceiver );
            }
        };

        theListener.onPress = ( GameObject receivedGameObject, bool bIsPressed ) =>
        {
            if ( findTarget != null )
            {
                findTarget.SendMessage( "OnPress", bIsPressed, SendMessageOptions.DontRequireReceiver );
            }
        };

        // An empty string re-enables only the event camera's UICamera components, so input goes
        // through that camera alone.
        EventManager.self.setSelectUICameraActives( string.Empty );

        yield break;
    }
}
