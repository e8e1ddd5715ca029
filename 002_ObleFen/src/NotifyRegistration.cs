/*
 * Gets a registration ID from a static Java method and posts it under the key "registrationid" to
 * a server script, after ClientParams.pushSID has processed the parameters. The ID is fetched
 * again on each check.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.Utilities.Android;

public class NotifyRegistration : MonoBehaviour {

    /// <summary>
    /// Holds the Java method name passed to callStaticJavaStringMethod, alongside the class name
    /// below.
    /// </summary>
    private const string REGISTRATIONIDCREATJAVACLASS = "createID";
    private const string NOTIFREGISTRATIONJAVACLASS = "com.oblefen.eldorad.NotifyRegistration";
    
    public static string setRegistrationID()
    {
        return JAVABase.callStaticJavaStringMethod(NOTIFREGISTRATIONJAVACLASS, REGISTRATIONIDCREATJAVACLASS);
    }

    public static void chkRegistrationID()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("registrationid", NotifyRegistration.setRegistrationID());
        RequestFlowManager.postRequest("androidnotifytokenchk_.php", ObleFen.GameManager.Client.ClientParams.pushSID(param));
    }
}
