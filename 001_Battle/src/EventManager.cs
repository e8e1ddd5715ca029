/*
 * Runs a scripted sequence of event steps one at a time, using the EventsFlows bit flags kept in
 * m_CurrentControllFlows. instance() creates or reuses the single manager and queues a
 * recover-control step and a self-destroy step. It then points a cursor at the first node of the
 * event list and sets EVENTSTATE. While EVENTSTATE is set, LateUpdate plays one list node per
 * pass; once the list runs out, EVENTSTATE is cleared and Update dequeues the queued steps. Each
 * step sets RUNNING, and the next step waits until FinishEventsFlows clears it, either at once for
 * camera steps or later from a helper component such as Event_MarkObjects or Event_RandomTouch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameData.SQLBase;
using ObleFen.GameData.SQLEvent;

[AddComponentMenu("ObleFen/Event/Manager")]
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake and read through self by the helper components.
    /// </summary>
    [HideInInspector]
    private static EventManager g_Self = null;
    public static EventManager self { get { return g_Self; } }

    /// <summary>
    /// Cursor into the caller's event list: SelfLateUpdate plays its value and then moves to Next,
    /// and null means the list is exhausted.
    /// </summary>
    LinkedListNode<_EVENTDATA_> m_NextActiveEvent = null;
    /// <summary>
    /// Callback run by the RECOVERCONTROLL step; instance() installs it after calling finishEvent,
    /// which clears it.
    /// </summary>
    GLoader.voidListenerByGameObject m_FinishActive = null;
    [HideInInspector]
    private EventsFlows m_CurrentControllFlows;
    /// <summary>
    /// Steps run in the Update pass after the event list ends; finishEvent fills it with
    /// RECOVERCONTROLL, then SELFDESTROY.
    /// </summary>
    private Queue<EventActivePackage> m_InitializeEventQueue = new Queue<EventActivePackage>();

    /// <summary>
    /// False until Start; both passes only defer while it is false.
    /// </summary>
    bool m_bStarted = false;
    /// <summary>
    /// Update and LateUpdate call SelfUpdate and SelfLateUpdate only while the matching flag is
    /// set, and each pass clears its own flag once it actually does work.
    /// </summary>
    bool m_bSetNeedUpdate = false;
    bool m_bSetNeedLateUpdate = false;

    //等待Event執行
    public void startEvent( LinkedListNode<_EVENTDATA_> targetEventFirst )
    {
        // Setting EVENTSTATE through the property already raises m_bSetNeedLateUpdate; the branch
        // below picks the pass from the same flag.
        m_NextActiveEvent = targetEventFirst;
        currentFlows = currentFlows | EventsFlows.EVENTSTATE;

        if ( EventsFlowsContain( EventsFlows.EVENTSTATE ) == true )
        {
            m_bSetNeedLateUpdate = true;
        }
        else
        {
            m_bSetNeedUpdate = true;
        }
    }

    /// <summary>
    /// Plays the event group (null plays none), then hands the manager's object to finishActive
    /// as its Event_Flows_LieutenantTalk step, which finishActive finishes; the manager then removes
    /// itself. The running manager is reused.
    /// </summary>
    public static void instance( LinkedListNode<_EVENTDATA_> eventGroup, GLoader.voidListenerByGameObject finishActive )
    {
        EventManager manager = g_Self;
        // Reuses the running manager; otherwise it adds one to the SQLiteManager object when that
        // exists, or to a new GameObject, and Awake then registers it as g_Self.
        if ( manager == null )
        {
            GameObject host = SQLiteManager.self != null ? SQLiteManager.self.gameObject : new GameObject( typeof( EventManager ).Name );
            manager = host.AddComponent<EventManager>();
        }
        // Must come before the callback assignment, because finishEvent nulls m_FinishActive; it
        // also drops any queued steps and queues RECOVERCONTROLL, then SELFDESTROY.
        manager.finishEvent();
        manager.m_FinishActive = ( GameObject receivedManager ) =>
        {
            // Removing RECOVERCONTROLL here makes the later FinishEventsFlows(RECOVERCONTROLL)
            // call in activeEvent return early, so RUNNING stays set unless this wrapper clears
            // it.
            manager.m_CurrentControllFlows &= ~EventsFlows.RECOVERCONTROLL;
            // With no caller callback, clears RUNNING and requests an Update pass so that
            // SELFDESTROY runs next.
            if ( finishActive == null )
            {
                manager.m_CurrentControllFlows &= ~EventsFlows.RUNNING;
                manager.m_bSetNeedUpdate = true;
                return;
            }
            // Otherwise the manager stays paused with RUNNING and this flag set until something
            // calls FinishEventsFlows(Event_Flows_LieutenantTalk), which clears both and lets
            // SELFDESTROY run.
            manager.m_CurrentControllFlows |= EventsFlows.Event_Flows_LieutenantTalk;
            finishActive( receivedManager );
        };
        // Started last so the queued steps wait behind EVENTSTATE; a null eventGroup leaves the
        // cursor null, so the first LateUpdate pass ends EVENTSTATE at once.
        manager.startEvent( eventGroup );
    }

    //結束Event
    public void finishEvent()
    {
        // Drops the list cursor and callback and rebuilds the queue with only the two closing
        // steps, in an order that recovers control before the component destroys itself.
        m_NextActiveEvent = null;
        m_FinishActive = null;

        m_InitializeEventQueue.Clear();
        m_InitializeEventQueue.Enqueue(new EventActivePackage( EventsFlows.RECOVERCONTROLL ));
        m_InitializeEventQueue.Enqueue( new EventActivePackage( EventsFlows.SELFDESTROY ) );

        // SelfUpdate hands this pass over to LateUpdate while EVENTSTATE is still set.
        m_bSetNeedUpdate = true;
    }

    public void setUICameraActive( bool enable )
    {
        // Enables or disables every UICamera component under the four game cameras, inactive
        // children included, and skips any camera that is null; the camera objects themselves keep
        // their active state.
        GameObject EventCamera = GLoader.GameEVENTCamera;
        GameObject subGUICamera = GLoader.GameSUBGUICamera;
        GameObject GUICamera = GLoader.GameGUICamera;
        GameObject MainCamera = GLoader.GameMAINCamera;

        if ( EventCamera != null )
        {
            UICamera[] EventCamera_UICameras = EventCamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in EventCamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, enable );
            }
        }            

        if( subGUICamera != null )
        {
            UICamera[] subGUICamera_UICameras = subGUICamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in subGUICamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, enable );
            }
        }
        
        if( GUICamera != null )
        {
            UICamera[] GUICamera_UICameras = GUICamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in GUICamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, enable );
            }
        }
        
        if( MainCamera != null )
        {
            UICamera[] MainCamera_UICameras = MainCamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in MainCamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, enable );
            }
        }
    }

    public void setUICameraObjectActives( bool actives )
    {
        // Turns the four camera GameObjects on or off as a whole, unlike setUICameraActive, which
        // only toggles their UICamera components.
        GameObject EventCamera = GLoader.GameEVENTCamera;
        GameObject subGUICamera = GLoader.GameSUBGUICamera;
        GameObject GUICamera = GLoader.GameGUICamera;
        GameObject MainCamera = GLoader.GameMAINCamera;

        Unity3DTools.SetGameObjectActive( EventCamera, actives );
        Unity3DTools.SetGameObjectActive( subGUICamera, actives );
        Unity3DTools.SetGameObjectActive( GUICamera, actives );
        Unity3DTools.SetGameObjectActive( MainCamera, actives );
    }

    public void setSelectUICameraActives( EventActivePackage theActiveEventPackage )
    {
        // A null package, or one whose flag is NONE, changes nothing; otherwise params1 selects
        // the cameras.
        if ( theActiveEventPackage == null || theActiveEventPackage.eventActive == EventsFlows.NONE )
        {
            return;
        }
        setSelectUICameraActives( theActiveEventPackage.params1 );
    }

    public void setSelectUICameraActives( string pProcessString )
    {
        // Only ever enables. "1", null or empty enables the event camera's UICamera components,
        // and "2", "3" and "4" enable the GUI, sub-GUI and main camera respectively, each on its
        // own; for example "" enables only the event camera, and "2" enables only the GUI camera
        // because it fails the first test.
        GameObject EventCamera = GLoader.GameEVENTCamera;
        GameObject subGUICamera = GLoader.GameSUBGUICamera;
        GameObject GUICamera = GLoader.GameGUICamera;
        GameObject MainCamera = GLoader.GameMAINCamera;

        if( EventCamera != null &&
            ( pProcessString == "1" || string.IsNullOrEmpty( pProcessString ) == true ) )
        {
            UICamera[] EventCamera_UICameras = EventCamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in EventCamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, true );
            }
        }

            
        if( GUICamera != null && pProcessString == "2" )
        {
            UICamera[] GUICamera_UICameras = GUICamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in GUICamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, true );
            }
        }
        else if( subGUICamera != null && pProcessString == "3" )
        {
            UICamera[] subGUICamera_UICameras = subGUICamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in subGUICamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, true );
            }
        }        
        else if( MainCamera != null && pProcessString == "4" )
        {
            UICamera[] MainCamera_UICameras = MainCamera.GetComponentsInChildren<UICamera>( true );
            foreach( UICamera theUiCamera in MainCamera_UICameras )
            {
                Unity3DTools.SetMonoBehaviourActive( theUiCamera, true );
            }
        }
    }

    public EventsFlows currentFlows
    {
        get
        {
            return m_CurrentControllFlows;
        }
        protected set
        {
            m_CurrentControllFlows = value;
            // Raises the late pass while EVENTSTATE remains and the Update pass otherwise, so
            // callers need not know which phase is running.
            if ( EventsFlowsContain( EventsFlows.EVENTSTATE ) == true )
            {
                m_bSetNeedLateUpdate = true;
            }
            else
            {
                m_bSetNeedUpdate = true;
            }
        }
    }

    public bool isEventsFlowsNone()
    {
        return ( m_CurrentControllFlows == EventsFlows.NONE );
    }

    public bool EventsFlowsContain( EventsFlows containFlows )
    {
        // True when any bit of the argument is set, so a combined argument tests "any of", not
        // "all of".
        return ( ( m_CurrentControllFlows & containFlows ) != EventsFlows.NONE );
    }

    public void FinishEventsFlows( EventsFlows finishFlows )
    {
        // Ignored when no flags are set or when finishFlows is not set; RUNNING then stays as it
        // was.
        if ( m_CurrentControllFlows == EventsFlows.NONE
            || EventsFlowsContain(finishFlows) == false )
        {
            return;
        }

        // For example, EVENTSTATE|RUNNING|RANDOMTOUCH finishing RANDOMTOUCH becomes EVENTSTATE,
        // and the setter requests the late pass.
        currentFlows = currentFlows & ~( EventsFlows.RUNNING | finishFlows );
    }

    public void StartEventsFlows()
    {
        // Writes the field directly, so no pass flag is raised; both passes skip work while
        // RUNNING is set.
        m_CurrentControllFlows = m_CurrentControllFlows | EventsFlows.RUNNING;
    }

    void Awake()
    {
        // Destroys any earlier manager component so that g_Self points only at the newest one.
        Unity3DTools.DestroyMonoBehaviour( g_Self );
        g_Self = this;
    }

    // Use this for initialization
    void Start()
    {
        // This first pass covers work requested before Start, when the passes could only defer.
        m_bStarted = true;
        SelfUpdate();
    }

    void Update()
    {
        if ( m_bSetNeedUpdate == true )
        {
            SelfUpdate();
        }
    }

    void LateUpdate()
    {
        if ( m_bSetNeedLateUpdate == true )
        {
            SelfLateUpdate();
        }
    }

    void SelfUpdate()
    {
        // While not started, or while a step is running, the request is kept alive so the check
        // repeats every frame.
        if ( m_bStarted == false
            || EventsFlowsContain( EventsFlows.RUNNING ) == true )
        {
            m_bSetNeedUpdate = true;
            return;
        }

        m_bSetNeedUpdate = false;

        // List steps belong to LateUpdate, so this pass hands over while EVENTSTATE is set.
        if ( EventsFlowsContain( EventsFlows.EVENTSTATE ) == true )
        {
            m_bSetNeedLateUpdate = true;
            return;
        }

        // One queued step per pass; the next one runs only after that step's FinishEventsFlows
        // raises the Update flag again.
        if( m_InitializeEventQueue.Count > 0 )
        {
            EventActivePackage theActiveEventPackage = m_InitializeEventQueue.Dequeue();            
            activeEvent( theActiveEventPackage );
        }
    }

    void SelfLateUpdate()
    {
        if ( m_bStarted == false
            || EventsFlowsContain( EventsFlows.RUNNING ) == true )
        {
            m_bSetNeedLateUpdate = true;
            return;
        }

        m_bSetNeedLateUpdate = false;

        // Nothing is left to play once EVENTSTATE is gone.
        if ( EventsFlowsContain( EventsFlows.EVENTSTATE ) == false )
        {
            return;
        }

        // Plays one node per pass, then advances; a step that finishes at once raises the late
        // flag through the setter, so the next node plays on the next frame.
        if ( m_NextActiveEvent != null )
        {
            _EVENTDATA_ theEvent = m_NextActiveEvent.Value;
            activeEvent( theEvent.eventActivePackage );
            m_NextActiveEvent = m_NextActiveEvent.Next;
        }
        else if ( m_NextActiveEvent == null )
        {
            // End of the list: clearing EVENTSTATE through FinishEventsFlows raises the Update
            // flag so the queued closing steps run.
            FinishEventsFlows( EventsFlows.EVENTSTATE );
        }
    }

    void activeEvent( EventActivePackage theActiveEventPackage )
    {
        // The step's flag is merged into the current flags, and the branches below test them in a
        // fixed order where the first match wins; each branch sets RUNNING first.
        m_CurrentControllFlows = m_CurrentControllFlows | theActiveEventPackage.eventActive;

        if( EventsFlowsContain( EventsFlows.CAMERA_IN_INVALID ) == true )
        {
            // Camera steps finish within this call, which clears RUNNING and the step flag and
            // requests the next pass.
            StartEventsFlows();

            setUICameraActive( false );

            FinishEventsFlows( EventsFlows.CAMERA_IN_INVALID );
        }
        else if( EventsFlowsContain( EventsFlows.CAMERA_IN_VALID ) == true )
        {
            StartEventsFlows();

            setUICameraActive( true );

            FinishEventsFlows( EventsFlows.CAMERA_IN_VALID );
        }
        else if( EventsFlowsContain( EventsFlows.CAMERA_OUT_INVALID ) == true )
        {
            StartEventsFlows();

            setUICameraObjectActives( false );

            FinishEventsFlows( EventsFlows.CAMERA_OUT_INVALID );
        }
        else if( EventsFlowsContain( EventsFlows.CAMERA_OUT_VALID ) == true )
        {
            StartEventsFlows();

            setUICameraObjectActives( true );

            FinishEventsFlows( EventsFlows.CAMERA_OUT_VALID );
        }
        else if( EventsFlowsContain( EventsFlows.CONTROLL_ACTIVE ) == true )
        {
            // Helper steps leave RUNNING set, and the sequence resumes only after
            // FinishEventsFlows is called with this step's flag; the helper component is reused if
            // it is already on the manager's object.
            StartEventsFlows();

            Event_SetControllActive eventSetControll = this.gameObject.GetComponent<Event_SetControllActive>();
            if( eventSetControll == null )
            {
                eventSetControll = this.gameObject.AddComponent<Event_SetControllActive>();
            }
            eventSetControll.calledForActive( theActiveEventPackage );
        }
        else if( EventsFlowsContain( EventsFlows.CAMERA_SELECT ) == true )
        {
            StartEventsFlows();

            setSelectUICameraActives( theActiveEventPackage );

            FinishEventsFlows( EventsFlows.CAMERA_SELECT );
        }
        else if( EventsFlowsContain( EventsFlows.RANDOMTOUCH ) == true )
        {
            StartEventsFlows();

            Event_RandomTouch eventRandomTouch = this.gameObject.GetComponent<Event_RandomTouch>();
            if( eventRandomTouch == null )
            {
                eventRandomTouch = this.gameObject.AddComponent<Event_RandomTouch>();
            }
            eventRandomTouch.calledForActive( theActiveEventPackage ); 
        }
        else if ( EventsFlowsContain( EventsFlows.TATGETTOUCH ) == true )
        {
            StartEventsFlows();

            Event_TatgetTouch tatgetTouch = this.gameObject.GetComponent<Event_TatgetTouch>();
            if ( tatgetTouch == null )
            {
                tatgetTouch = this.gameObject.AddComponent<Event_TatgetTouch>();
            }
            tatgetTouch.calledForActive( theActiveEventPackage );            
        }
        else if ( EventsFlowsContain( EventsFlows.WAITFOROPEN ) == true )
        {
            StartEventsFlows();

            Event_WaitForOpen eventWaitForOpen = this.gameObject.GetComponent<Event_WaitForOpen>();
            if ( eventWaitForOpen == null )
            {
                eventWaitForOpen = this.gameObject.AddComponent<Event_WaitForOpen>();
            }
            eventWaitForOpen.calledForActive( theActiveEventPackage );
        }
        else if ( EventsFlowsContain( EventsFlows.OBJECTACTIVECHANGE ) == true )
        {
            StartEventsFlows();

            Event_SetObjectActive setTargetObjectActive = this.gameObject.GetComponent<Event_SetObjectActive>();
            if ( setTargetObjectActive == null )
            {
                setTargetObjectActive = this.gameObject.AddComponent<Event_SetObjectActive>();
            }
            setTargetObjectActive.calledForActive( theActiveEventPackage );
        }
        else if ( EventsFlowsContain( EventsFlows.MARKOBJECTSACTIVE ) == true )
        {
            StartEventsFlows();

            // Static entry point; Event_MarkObjects adds a component of its own for each mark.
            Event_MarkObjects.calledForActive( theActiveEventPackage );
        }
        else if( EventsFlowsContain( EventsFlows.SPCHANGE ) == true )
        {
            StartEventsFlows();

            Event_SPActive setSPActive = this.gameObject.GetComponent<Event_SPActive>();
            if( setSPActive == null )
            {
                setSPActive = this.gameObject.AddComponent<Event_SPActive>();
            }
            setSPActive.calledForActive( theActiveEventPackage );
        }
        else if( EventsFlowsContain( EventsFlows.RECOVERCONTROLL ) == true )
        {
            StartEventsFlows();

            // Runs the callback from instance() once and clears it so that it cannot fire twice.
            if ( m_FinishActive != null )
            {
                m_FinishActive( this.gameObject );
                m_FinishActive = null;
            }

            // EVENTSTATE is cleared first, so finishing through the property raises the Update pass.
            m_CurrentControllFlows = m_CurrentControllFlows & ~EventsFlows.EVENTSTATE;
            FinishEventsFlows( EventsFlows.RECOVERCONTROLL );
        }
        else if( EventsFlowsContain( EventsFlows.SELFDESTROY ) == true )
        {
            StartEventsFlows();

            // Finishing before destroying raises the Update flag while the component still exists;
            // OnDestroy then removes the helpers.
            FinishEventsFlows( EventsFlows.SELFDESTROY );

            Unity3DTools.DestroyMonoBehaviour( this );
        }
    }

    void OnDestroy()
    {
        // Removes the helper components from the manager's object; mark objects go through their
        // own static method.
        Event_SetControllActive setControllActive = this.gameObject.GetComponent<Event_SetControllActive>();
        if ( setControllActive == null )
        {
            setControllActive = this.gameObject.AddComponent<Event_SetControllActive>();
        }
        Unity3DTools.DestroyMonoBehaviour( setControllActive );

        Event_TatgetTouch tatgetTouch = this.gameObject.GetComponent<Event_TatgetTouch>();
        Unity3DTools.DestroyMonoBehaviour( tatgetTouch );

        Event_SetObjectActive setTargetObjectActive = this.gameObject.GetComponent<Event_SetObjectActive>();
        Unity3DTools.DestroyMonoBehaviour( setTargetObjectActive );

        Event_WaitForOpen eventWaitForOpen = this.gameObject.GetComponent<Event_WaitForOpen>();
        Unity3DTools.DestroyMonoBehaviour( eventWaitForOpen );

        Event_RandomTouch eventRandomTouch = this.gameObject.GetComponent<Event_RandomTouch>();
        Unity3DTools.DestroyMonoBehaviour( eventRandomTouch );    

        Event_MarkObjects.destroyAllMarkObjects( this.gameObject );

        Event_SPActive setSPActive = this.gameObject.GetComponent<Event_SPActive>();
        Unity3DTools.DestroyMonoBehaviour( setSPActive );

        // Input on all UI cameras is restored, whichever step was active when the manager went
        // away.
        setUICameraActive( true );
    }
}
