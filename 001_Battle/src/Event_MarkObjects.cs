/*
 * Shows a sliced TARGETNAME sprite from the TARGETATLAS atlas under the event panel as one step of
 * the EventManager sequence, or removes every such sprite. The static calledForActive reads the
 * step's parameters. It either clears all marks and finishes the step at once, or adds a new
 * component to the manager's object whose startActive builds the sprite and finishes the step only
 * after the atlas has loaded. Destroying a component destroys its sprite.
 */
using UnityEngine;
using System.Collections.Generic;

using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLEvent;

[AddComponentMenu("ObleFen/Event/MarkObjects")]
public class Event_MarkObjects : MonoBehaviour
{
    const string FLODER = "Events";
    const string TARGETATLAS = "Mark";
    const string TARGETNAME = "target";
    const string ARROWNAME = "arrow";
    const float ANIMATIME = 0.5f;
    /// <summary>
    /// Added to the requested scale; for example, a scale of (100, 40, 1) becomes (115, 55, 1).
    /// </summary>
    static readonly Vector3 SCALESIZE = new Vector3( 15, 15 , 0 );
    GameObject m_TargetSprite = null;

    public static void calledForActive( EventActivePackage theActiveEventPackage )
    {
        if ( theActiveEventPackage == null
            || EventManager.self == null )
        {
            return;
        }
        List<string> localPositionStirngList = _GAMEDATA_.splitStringEx( theActiveEventPackage.params1 );
        List<string> localScaleStringList = _GAMEDATA_.splitStringEx( theActiveEventPackage.params2 );

        // A params3 of "1" means remove, and empty or any other number means add; a non-numeric
        // value makes Convert.ToInt32 throw a FormatException.
        bool bDestroy = ( string.IsNullOrEmpty( theActiveEventPackage.params3 ) ) ?
                            false : ( System.Convert.ToInt32( theActiveEventPackage.params3 ) == 1 );

        if ( bDestroy == true )
        {
            destroyAllMarkObjects( EventManager.self.gameObject );
            EventManager.self.FinishEventsFlows( EventsFlows.MARKOBJECTSACTIVE );
        }
        else
        {
            Vector3 localPosition = _GAMEDATA_.ToVector3( localPositionStirngList );
            Vector3 localScale = _GAMEDATA_.ToVector3( localScaleStringList );
            
            // A new component is added on each call, so several marks can be shown at once;
            // destroyAllMarkObjects removes them together.
            Event_MarkObjects markObject = EventManager.self.gameObject.AddComponent<Event_MarkObjects>();
            
            markObject.startActive( theActiveEventPackage, localPosition, localScale );
        }

    }

    public static void destroyAllMarkObjects( GameObject theManagerObject )
    {
        // GetComponentsInChildren also returns components on the object itself, which is where
        // calledForActive adds them.
        Event_MarkObjects[] markObjects = theManagerObject.GetComponentsInChildren<Event_MarkObjects>();
        foreach( Event_MarkObjects markObject in markObjects )
        {
            Unity3DTools.DestroyMonoBehaviour( markObject );
        }
    }

    public void startActive( EventActivePackage theActiveEventPackage, Vector3 localPosition, Vector3 localScale )
    {
        if ( theActiveEventPackage == null
            || EventManager.self == null )
        {
            return;
        }

        // A component that is used again replaces its previous sprite.
        Unity3DTools.DestroyGameObject( m_TargetSprite );
        m_TargetSprite = new GameObject( typeof( Event_MarkObjects ).Name );

        m_TargetSprite.layer = LayerMask.NameToLayer( "EVENT" );
        m_TargetSprite.transform.parent = GLoader.GameEVENTPanel.transform;
        m_TargetSprite.transform.localPosition = localPosition;

        // The step stays running until this load callback ends, because MARKOBJECTSACTIVE is
        // finished only here.
        DownLoadManage.LoadUnit( this, true, DownLoadManage.ResourceType.Data, FLODER, TARGETATLAS, (GameObject receivedAtlas) =>
            {
                UISprite theSprite = m_TargetSprite.AddComponent<UISprite>();
                theSprite.type = UISprite.Type.Simple;
                theSprite.spriteName = string.Empty;
                theSprite.atlas = null;

                theSprite.MakePixelPerfect();             

                UIAtlas recevivedUIAtlas = receivedAtlas.GetComponent<UIAtlas>();
                theSprite.atlas = recevivedUIAtlas;
                theSprite.spriteName = TARGETNAME;
                theSprite.MakePixelPerfect();
                theSprite.transform.localScale = localScale + SCALESIZE;
                theSprite.type = UISprite.Type.Sliced;


                if ( EventManager.self != null )
                {
                    EventManager.self.FinishEventsFlows( EventsFlows.MARKOBJECTSACTIVE );
                }
            } );
    }

    void OnDestroy()
    {
        Unity3DTools.DestroyGameObject( m_TargetSprite );
    }
}
