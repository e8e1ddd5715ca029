// Stands in for the web view plug-in's component (Valtatra.WebView.WebViewBehavior): shows no page,
// records what it was asked to show and where (and logs each page); closing it tells the object the
// game gave it (loadWebView's close target and method).
using System.Collections.Generic;
using UnityEngine;

namespace Valtatra.WebView
{
    public class WebViewBehavior : MonoBehaviour
    {
        /// <summary>Every URL any web view was asked to load, oldest first.</summary>
        public static readonly List<string> loadedUrls = new List<string>();

        /// <summary>Object and method told when the web view closes.</summary>
        public GameObject m_Target;
        public string m_TargetMethod;

        public string url { get; private set; }
        public bool visible { get; private set; }
        /// <summary>Left, bottom, right, top margins in pixels.</summary>
        public int[] margins { get; private set; }
        /// <summary>The game's IWebViewCallback (that interface lives in the game, which this assembly can't name).</summary>
        public object callback { get; private set; }

        public void LoadURL(string url)
        {
            this.url = url;
            loadedUrls.Add(url);
            Debug.Log("WebView: asked to show " + url);
        }

        public void SetVisibility(bool visibility) { visible = visibility; }

        public void SetMargins(int left, int bottom, int right, int top) { margins = new[] { left, bottom, right, top }; }

        public void setCallback(object callback) { this.callback = callback; }

        /// <summary>Closing the web view (its object goes) tells the target, as the plug-in does when its page is closed.</summary>
        void OnDestroy()
        {
            if (m_Target != null && !string.IsNullOrEmpty(m_TargetMethod)) m_Target.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
    }
}
