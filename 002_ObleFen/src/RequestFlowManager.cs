/*
 * Sends game server requests one at a time: postRequest wraps the parameters in a RequestFlow and
 * appends it to a linked list, and LateUpdate sends the head of that list. Before each send it
 * shows an interlude mask UI, which is loaded once and reused, and it hides the mask when the list
 * runs empty. A coroutine posts to InternetManager's serverConnect, waits up to fPassingTime
 * seconds, and hands the node to RequestFlow.httpResponseProcess. That result decides whether only
 * the head or the whole list is dropped. Both this manager's and InternetManager's static
 * instances must be set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.InterfaceManager;
using ObleFen.Utilities;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Client;
using ObleFen.GameData;

[AddComponentMenu("")]
public class RequestFlowManager : MonoBehaviour
{
    public const string REQUESTFLOWFLOADERNAME =  "Internet";
    public const string REQUESTMASKFLOADERNAME =  "Interlude";
    public const string REQUESTMASKNAME =  "InterludeConnect";

    /// <summary>
    /// The game-server scripts the login flow posts to.
    /// </summary>
    public static class PostDomain
    {
        /// <summary>Logging in to the game server chosen at start.</summary>
        public const string INGAMESERVER = ObleFen.Common.LOGIN_DEFINE.LoginPostDomain.LOGINSERVICE;
    }

    #region Variable
    /// <summary>
    /// Set through staticInstance; postRequest drops requests silently while it is null.
    /// </summary>
    static RequestFlowManager g_selfInstance = null;


    /// <summary>
    /// True from the moment a send starts until its response is processed, which keeps LateUpdate
    /// from starting a second request.
    /// </summary>
    private bool m_bSending = false;


    /// <summary>
    /// Set when a flow is added and cleared once the list is empty, so LateUpdate does no work
    /// while idle.
    /// </summary>
    private bool m_bTryCheck = false;


    private LinkedList<RequestFlow> m_RequestFlowsLinkedList = new LinkedList<RequestFlow>();

    

    GLoader.voidListenerByResultCodeAndMonoBehaviourAndVoidListener m_BaseFailurePorcesser;


    /// <summary>通信がタイムアウトするまでの時間</summary>
    public readonly float fPassingTime = 180.0f;

    /// <summary>現在接続中の中断型のコネクト画面 </summary>
    private GameObject m_CurrentInterludeConnect = null;


    #endregion
    #region ExternAt model

    public static bool bAllowedOpenWorldMap = false;
    public static System.DateTime WorldMapStartTime = System.DateTime.MinValue;  
    public static System.DateTime WorldMapCloseTime = System.DateTime.MinValue;
    /// <summary>
    /// The getter returns the head flow and needs a non-empty list. The setter appends rather than
    /// replaces, ignores null, and wakes LateUpdate.
    /// </summary>
    public RequestFlow processRequestFlow
    {
        get { return m_RequestFlowsLinkedList.First.Value; }
        set
        {
            if (value != null)
            {
                m_RequestFlowsLinkedList.AddLast(value);
                m_bTryCheck = true;
            }
        }
    }    
    public GLoader.voidListenerByResultCodeAndMonoBehaviourAndVoidListener baseFailurePorcesser
    {
        get { return m_BaseFailurePorcesser; }
        set { m_BaseFailurePorcesser = value; }    

    }


    #endregion

    #region ExternAt single
    public static RequestFlowManager currentPatchManage
    {
        get
        {
            if (g_selfInstance != null)
            {
                return g_selfInstance.GetComponent<RequestFlowManager>();
            }

            return null;
        }
    }

    /// <summary>
    /// Replacing the instance destroys the previous one, names the new GameObject after the class,
    /// and keeps it across scene loads.
    /// </summary>
    public static RequestFlowManager staticInstance
    {
        get
        {

            return g_selfInstance;
        }
        set
        {
            Unity3DTools.DestroyGameObject(g_selfInstance);
            g_selfInstance = value;

            if (g_selfInstance != null)
            {

                g_selfInstance.name = typeof(RequestFlowManager).Name;
                g_selfInstance.transform.position = Vector3.zero;

                GameObject.DontDestroyOnLoad(g_selfInstance.gameObject);
            }
        }
    }

    #endregion

    #region  Method
    /// <summary>
    /// Returns the time left until WorldMapCloseTime on the server clock, but only while now lies
    /// strictly between start and close; otherwise it returns zero. Example: close at 12:00 and now
    /// at 11:30 give 30 minutes.
    /// </summary>
    public static TimeSpan WorldMapLeftTime
    {
        get
        {
            TimeSpan _leftTime = default(TimeSpan);
            if (WorldMapCloseTime.Ticks > ClientParams.NOWSERVERUTCTIME.Ticks && WorldMapStartTime.Ticks < ClientParams.NOWSERVERUTCTIME.Ticks)
            {
                _leftTime = new TimeSpan(WorldMapCloseTime.Ticks - ClientParams.NOWSERVERUTCTIME.Ticks);

            }
            else
            {
                _leftTime = new TimeSpan(0);
            }
            return _leftTime;
        }
    }

    /// <summary>
    /// The three overloads differ only in which callbacks the RequestFlow receives; each one queues
    /// a POST and returns at once.
    /// </summary>
    public static void postRequest(string pTargetPhpName, Dictionary<string, string> postParam , GLoader.voidListenerByBaseParams flowCompleteCallBack, GLoader.voidListener flowFailedCallBack)
    {
        RequestFlowManager localInstance =  currentPatchManage;

        if(localInstance == null)
        {
            return;
        }

        localInstance.processRequestFlow = new RequestFlow(pTargetPhpName, postParam, flowCompleteCallBack, flowFailedCallBack, RequestFlow.CommandType.POST);
    }

    public static void postRequest(string pTargetPhpName, Dictionary<string, string> postParam, GLoader.voidListenerByBaseParams flowCompleteCallBack )
    {
        RequestFlowManager localInstance = currentPatchManage;

        if (localInstance == null)
        {
            return;
        }

        localInstance.processRequestFlow = new RequestFlow(pTargetPhpName, postParam, flowCompleteCallBack, RequestFlow.CommandType.POST);
    }

    public static void postRequest(string pTargetPhpName, Dictionary<string, string> postParam)
    {
        RequestFlowManager localInstance = currentPatchManage;

        if (localInstance == null)
        {
            return;
        }

        localInstance.processRequestFlow = new RequestFlow(pTargetPhpName, postParam, RequestFlow.CommandType.POST);
    }
        
    void LateUpdate()
    {
        if (m_bSending || !m_bTryCheck)
        {
            return;
        }

        // With nothing left, it stops checking and hides the mask, which is kept for the next
        // request rather than destroyed.
        if (m_RequestFlowsLinkedList.Count <= 0)
        {
            m_bTryCheck = false;

            if (m_CurrentInterludeConnect != null)
            {
                ConnectInterface maskinterface = m_CurrentInterludeConnect.GetComponent(REQUESTMASKNAME) as ConnectInterface;
                maskinterface.setEnable(false);
            }

            return;
        }

        // The sending flag is set before the mask loads, so the frames spent loading it cannot
        // start another send; the load callback stores the mask and then sends.
        m_bSending = true;

        if (m_CurrentInterludeConnect == null)
        {
            DownLoadManage.LoadUI(
                this
                , GLoader.TargetLayer.MASKGUI
                , REQUESTMASKFLOADERNAME
                , REQUESTMASKNAME
                , delegate(GameObject activeGameObject)
                    {
                        m_CurrentInterludeConnect = activeGameObject;
                        pushRequestFlow();
                    }
                    , null
            );
        }
        else
        {
            pushRequestFlow();
        }
    }

    void pushRequestFlow()
    {

        ConnectInterface maskinterface = m_CurrentInterludeConnect.GetComponent(REQUESTMASKNAME) as ConnectInterface;
        maskinterface.setEnable(true);

        LinkedListNode<RequestFlow> theRequestFlowNode = m_RequestFlowsLinkedList.First;

        // A null head node or value is discarded without sending anything.
        if (theRequestFlowNode == null || theRequestFlowNode.Value == null  )
        {
            m_RequestFlowsLinkedList.RemoveFirst();
            return;
        }

        StartCoroutine(postRequestCoroutine(theRequestFlowNode ));
    }

    IEnumerator postRequestCoroutine(LinkedListNode<RequestFlow> theRequestFlowNode)
    {




        WWW currentRequest = null;

        RequestFlow currentRequestFlow = theRequestFlowNode.Value;

        // The request URL is built from InternetManager's serverConnect at send time, not at the
        // time the flow was queued.
        currentRequest = currentRequestFlow.currentRequest( InternetManager.currentPatchManage.serverConnect );

        yield return null;

        float passingTime = 0f;
        // Adds up frame time until the request completes or fPassingTime seconds pass; passingTime
        // is then handed to the response handler so it receives how long the wait took.
        while (!currentRequest.isDone && passingTime < fPassingTime)
        {
            passingTime += Time.deltaTime;
            yield return null;
        };


        if (passingTime < fPassingTime)
        {
            yield return currentRequest.isDone;
        }

        // Either way m_bSending ends false: a false result removes only this flow, and a true
        // result clears every queued flow.
        m_bSending = RequestFlow.httpResponseProcess(theRequestFlowNode, passingTime);

        if (!m_bSending)
        {
            m_RequestFlowsLinkedList.RemoveFirst();
        }
        else
        {
            m_RequestFlowsLinkedList.Clear();
            m_bSending = false;
        }

        yield break;
    }

    void OnDestroy()
    {
        // The mask is a separate GameObject, so it is destroyed here along with the manager.
        Unity3DTools.DestroyGameObject(m_CurrentInterludeConnect);
    }



    #endregion

}
