// Stands in for the Java class com.unity3d.player.UnityPlayer of the Unity Android player: its static
// currentActivity, and UnitySendMessage, by which Java plug-ins call back into the scripts.
using UnityEngine;

namespace AndroidPlugins
{
    public class UnityPlayer
    {
        static readonly UnityPlayerActivity g_Activity = new UnityPlayerActivity();

        public UnityPlayerActivity currentActivity { get { return g_Activity; } }

        /// <summary>As the Java side does it: the named object gets the message; a missing object is skipped.</summary>
        internal static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            GameObject target = string.IsNullOrEmpty(gameObjectName) ? null : GameObject.Find(gameObjectName);
            if (target == null)
            {
                Debug.LogWarning("UnitySendMessage: no object named '" + gameObjectName + "' for " + methodName);
                return;
            }
            target.SendMessage(methodName, message ?? string.Empty);
        }

        /// <summary>As UnitySendMessage, a frame later: what a Java activity answers once its own screen is done
        /// (the store's purchase screen), after the script that started it has gone on.</summary>
        internal static void UnitySendMessageLater(string gameObjectName, string methodName, string message)
        {
            GameObject target = string.IsNullOrEmpty(gameObjectName) ? null : GameObject.Find(gameObjectName);
            MonoBehaviour script = target == null ? null : target.GetComponent<MonoBehaviour>();
            if (script == null)
            {
                UnitySendMessage(gameObjectName, methodName, message);
                return;
            }
            script.StartCoroutine(Later(gameObjectName, methodName, message));
        }

        static System.Collections.IEnumerator Later(string gameObjectName, string methodName, string message)
        {
            yield return null;
            UnitySendMessage(gameObjectName, methodName, message);
        }
    }
}
