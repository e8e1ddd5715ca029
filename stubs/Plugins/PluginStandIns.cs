// Not a stand-in itself: registers the Android plug-in stand-ins (AndroidPlugins namespace) with the
// engine stand-in's AndroidJavaObject registry, under the Java class names the game's constants give
// (the game's own Java classes by their class name alone).
using AndroidPlugins;
using UnityEngine;

public static class PluginStandIns
{
    /// <summary>
    /// Registers every Android stand-in and starts their recorded state afresh (billing back to unpaid,
    /// nothing owned, no notifications sent). The player and tests call it at start.
    /// </summary>
    public static void RegisterAll()
    {
        UnityPlayerActivity.Reset();
        NotifySend.sent.Clear();
        AndroidJavaObject.Register("com.unity3d.player.UnityPlayer", args => new UnityPlayer());
        AndroidJavaObject.Register("com.garnorex.GarnorexAuthPlugin.GarnorexAuthForUnity", args => new GarnorexAuthForUnity());
        AndroidJavaObject.Register("NotifyRegistration", args => new NotifyRegistration());
        AndroidJavaObject.Register("NotifySend", args => new NotifySend());
    }
}
