/*
 * Describes one HTTP request: an address relative to a domain, string parameters, a GET or POST
 * type, and optional completion and failure callbacks. currentRequest builds the Unity WWW object
 * lazily, once per instance, through setPostRequest or setGetRequest. httpResponseProcess is then
 * polled with the request's linked-list node and the time elapsed so far. It turns a timeout, a
 * transport error or a parsed server response into a call of the completion callback or of
 * RequestFlowManager's shared failure handler, and it also copies world-map timing fields from
 * every parsed response into RequestFlowManager's static state.
 */
using System;
using System.Text;
using System.Collections.Generic;
using ObleFen.GameManager.Client;
using UnityEngine;

namespace ObleFen.GameManager
{
    public class RequestFlow
    {        
        public enum CommandType
        {
            NONE,
            POST,
            GET
        }

        /// <summary>
        /// Holds the ResultMessage of the latest response whose Result was false; other failure
        /// paths leave it unchanged.
        /// </summary>
        public static string pGLoaderErrorMessage = string.Empty;
        public static WWW setPostRequest(string pDominAdress, RequestFlow targetPackage)
        {
            // A request that already exists makes this return null, so each RequestFlow is sent at
            // most once.
            if (string.IsNullOrEmpty(pDominAdress) || targetPackage == null || targetPackage.m_Request != null)
            {
                return null;
            }

            WWWForm form = new WWWForm();

            foreach (KeyValuePair<string, string> pPair in targetPackage.m_CommandParams)
            {
                form.AddField(pPair.Key, pPair.Value);
            }

            // Domain and address are joined as they are, with no separator added: "srv/" and
            // "login" give "srv/login".
            targetPackage.m_Request = new WWW(pDominAdress + targetPackage.m_pTargetAddress, form);

            return targetPackage.m_Request;
        }

        public static WWW setGetRequest(string pDominAdress, RequestFlow targetPackage)
        {
            if (string.IsNullOrEmpty(pDominAdress) || targetPackage == null || targetPackage.m_Request != null)
            {
                return null;
            }

            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(pDominAdress + targetPackage.m_pTargetAddress);
            bool bStartCommand = true;
            foreach (KeyValuePair<string, string> pPair in targetPackage.m_CommandParams)
            {
                // With parameters a=1 and b=2 the URL gets "?a=1&b=2"; the order follows the
                // dictionary's enumeration, and keys and values are appended as given, without
                // escaping.
                strBuilder.Append(bStartCommand ? RequestFlow.WWWCOMMANDSTART : RequestFlow.WWWCOMMANDCONNECT);
                strBuilder.Append(pPair.Key);
                strBuilder.Append(RequestFlow.WWWCOMMANDSETUP);
                strBuilder.Append(pPair.Value);
                bStartCommand = false;
            }

            targetPackage.m_Request = new WWW(strBuilder.ToString());

            return targetPackage.m_Request;
        }

        public static bool httpResponseProcess(LinkedListNode<RequestFlow> targetLinkedListNodePackage, float fTime)
        {
            // A missing node or flow returns true without calling any callback.
            if (targetLinkedListNodePackage == null)
            {
                return true;
            }

            RequestFlowManager theRequestFlowManager = RequestFlowManager.staticInstance;
            
            RequestFlow targetFlowPackage = targetLinkedListNodePackage.Value;
            if (targetFlowPackage == null)
            {
                return true;
            }

            // The timeout is checked before completion, so a response that arrives after
            // fPassingTime is reported as a connection error anyway.
            if (fTime > RequestFlowManager.staticInstance.fPassingTime)
            {
                theRequestFlowManager.baseFailurePorcesser(ServerResultCode.kFailureCode_InternetConnectError, theRequestFlowManager, targetFlowPackage.m_FlowFailedCallBack);

                return true;
            }

            // Only a finished request with no transport error gets parsed; a request still in
            // flight with no error falls through and returns true with no callback.
            if (targetFlowPackage.m_Request.isDone && string.IsNullOrEmpty(targetFlowPackage.m_Request.error))
            {
                WWW resultWWW = targetFlowPackage.m_Request;
                try
                {
                    BaseParams getReceivedProtocol = new BaseParams(resultWWW.text);
                    bool isSuccess = getReceivedProtocol.Result;
                    string errorMsg = getReceivedProtocol.Error;

                    // The world-map flag is copied from every parsed response, even failed ones;
                    // the start and close times are updated only when the response carries a start
                    // time other than DateTime.MinValue.
                    RequestFlowManager.bAllowedOpenWorldMap = getReceivedProtocol.bAllowedOpenWorldMap;
                    if (getReceivedProtocol.worldMapStartTime != DateTime.MinValue)
                    {
                        RequestFlowManager.WorldMapStartTime = getReceivedProtocol.worldMapStartTime;
                        RequestFlowManager.WorldMapCloseTime = getReceivedProtocol.worldMapCloseTime;
                    }
                    
                    // A non-empty Error field counts as failure before Result is even looked at.
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        if (theRequestFlowManager != null)
                        {
                            if (theRequestFlowManager.baseFailurePorcesser != null)
                            {
                                theRequestFlowManager.baseFailurePorcesser(getReceivedProtocol.ResultCode, theRequestFlowManager, targetFlowPackage.m_FlowFailedCallBack);
                            }
                        }

                        return true;
                    }

                    if(isSuccess)
                    {
                        if(targetFlowPackage.m_FlowCompleteCallBack != null)
                        {
                            targetFlowPackage.m_FlowCompleteCallBack(getReceivedProtocol);
                        }
                    }
                    else if (!isSuccess)
                    {
                        // When Result is false, the shared handler takes priority; the flow's own
                        // failure callback runs directly only when no RequestFlowManager exists.
                        pGLoaderErrorMessage = getReceivedProtocol.ResultMessage;
                        if (theRequestFlowManager != null)
                        {
                            if (theRequestFlowManager.baseFailurePorcesser != null)
                            {
                                theRequestFlowManager.baseFailurePorcesser(getReceivedProtocol.ResultCode, theRequestFlowManager, targetFlowPackage.m_FlowFailedCallBack);
                            }
                        }
                        else if(targetFlowPackage.m_FlowFailedCallBack != null)
                        {
                            targetFlowPackage.m_FlowFailedCallBack();
                        }
                    }

                    // This is the only path that returns false: a response was parsed and
                    // dispatched without an Error field, whether Result was true or false.
                    return false;
                }
                catch(System.Exception)
                {
                    // Any exception, from parsing or from the completion callback itself, is
                    // reported as a connection error, and the method then returns true.
                    theRequestFlowManager.baseFailurePorcesser(ServerResultCode.kFailureCode_InternetConnectError, theRequestFlowManager, targetFlowPackage.m_FlowFailedCallBack);
                }
            }
            else if (!string.IsNullOrEmpty(targetFlowPackage.m_Request.error))
            {
                theRequestFlowManager.baseFailurePorcesser(ServerResultCode.kFailureCode_InternetConnectError, theRequestFlowManager, targetFlowPackage.m_FlowFailedCallBack);
            }

            return true;
        }

        private const string WWWCOMMANDSTART = "?";
        private const string WWWCOMMANDSETUP = "=";
        private const string WWWCOMMANDCONNECT = "&";

        private WWW m_Request;
        /// <summary>
        /// Builds the request on the first call and returns the same WWW afterwards; for
        /// CommandType.NONE nothing is built and null is returned.
        /// </summary>
        public WWW currentRequest(string pDominAddress)
        {
            if (string.IsNullOrEmpty(pDominAddress))
            {
                return null;
            }

            if (m_Request == null)
            {
                switch (m_CommandType)
                {
                    case CommandType.POST:
                        m_Request = setPostRequest(pDominAddress, this);
                        break;
                    case CommandType.GET:
                        m_Request = setGetRequest(pDominAddress, this);
                        break;
                }
            }

            return m_Request;
        }

        /// <summary>
        /// Assigned only in the constructors; the dictionary is kept as the caller's own reference,
        /// so changes made to it before the request is built go into the request.
        /// </summary>
        private readonly Dictionary<string, string> m_CommandParams;
                
        private readonly string m_pTargetAddress = string.Empty;

        private readonly CommandType m_CommandType = CommandType.NONE;

        private readonly GLoader.voidListenerByBaseParams m_FlowCompleteCallBack = null;

        private readonly GLoader.voidListener m_FlowFailedCallBack = null;

        public RequestFlow(string targetAddress, Dictionary<string, string> commandParams, GLoader.voidListenerByBaseParams flowCompleteCallBack, GLoader.voidListener flowFailedCallBack, CommandType commandType)
        {
            m_CommandType = commandType;
            m_pTargetAddress = targetAddress;
            m_CommandParams = commandParams;
            m_FlowCompleteCallBack = flowCompleteCallBack;
            m_FlowFailedCallBack = flowFailedCallBack;
        }

        /// <summary>
        /// Same as the full constructor but without a failure callback, so failures go only through
        /// the shared handler.
        /// </summary>
        public RequestFlow(string targetAddress, Dictionary<string, string> commandParams, GLoader.voidListenerByBaseParams flowCompleteCallBack, CommandType commandType)
        {
            m_CommandType = commandType;
            m_pTargetAddress = targetAddress;
            m_CommandParams = commandParams;
            m_FlowCompleteCallBack = flowCompleteCallBack;
            m_FlowFailedCallBack = null;
        }

        /// <summary>
        /// No callbacks at all, so only RequestFlowManager's shared failure handler reacts to the
        /// result.
        /// </summary>
        public RequestFlow(string targetAddress, Dictionary<string, string> commandParams, CommandType commandType)
        {
            m_CommandType = commandType;
            m_pTargetAddress = targetAddress;
            m_CommandParams = commandParams;
            m_FlowCompleteCallBack = null;
            m_FlowFailedCallBack = null;
        }
    }
}
