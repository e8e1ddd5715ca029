/*
 * Registers and unregisters one string-parameter callback with a ParamsCallBackInterface, keyed by
 * targetParams, and always unregisters when the component is destroyed.
 */
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.InterfaceManager;
using ObleFen.Utilities;
using UnityEngine;

[AddComponentMenu("ObleFen/Internal/ParamsCallBack")]
public class ParamsCallBack : MonoBehaviour
{
    [SerializeField, HideInInspector]
    ParamsCallBackInterface m_CallerInterface = null;
    [HideInInspector, SerializeField]
    GLoader.voidListenerByString m_CallBack;
    
    [SerializeField, HideInInspector]
    string m_TargetParams = string.Empty;

    public string targetParams { get{ return m_TargetParams; } set{ m_TargetParams = value; } }
    public  ParamsCallBackInterface callerInterface { set { m_CallerInterface = value; } }
    public GLoader.voidListenerByString callBack { get { return m_CallBack; } set { m_CallBack = value; } }

    void OnDestroy()
    {
        callRemoveDelegate();
    }

    /// <summary>
    /// Both calls do nothing until callerInterface is set. They use the current targetParams and
    /// callBack, so changing either after a push makes removal target the new pair.
    /// </summary>
    public void callRemoveDelegate()
    {
        if(m_CallerInterface != null)
        {
        m_CallerInterface.RemoveDelegate(m_TargetParams, m_CallBack);
        }
    }

    public void callPushDelegate()
    {
        if (m_CallerInterface != null)
        {
            m_CallerInterface.PushDelegate(m_TargetParams, m_CallBack);
        }
    }



}
