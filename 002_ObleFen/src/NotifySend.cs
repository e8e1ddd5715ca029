/*
 * Shows a notification through a static void Java method, passing title and then context as its
 * two arguments.
 */
using UnityEngine;
using ObleFen.Utilities.Android;

public class NotifySend : MonoBehaviour {

    private const string SENDNOTIFYJAVACLASS = "sendNotify";
    private const string NOTIFREGISTRATIONJAVACLASS = "com.oblefen.eldorad.NotifySend";

    public static void SendNptify(string title, string context)
    {
        object[] param = { title, context };
        JAVABase.callStaticJavaVoidMethod(NOTIFREGISTRATIONJAVACLASS, SENDNOTIFYJAVACLASS, param);
    }
}
