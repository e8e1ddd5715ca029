/*
 * Implements the web view callback interface by logging the URL of each page load start, finish
 * and failure.
 */
using Valtatra.WebView;
using UnityEngine;

class WebViewCallback : IWebViewCallback
{
    public void onLoadStart(string url)
    {
        Debug.Log("call onLoadStart : " + url);
    }

    public void onLoadFinish(string url)
    {
        Debug.Log("call onLoadFinish : " + url);
    }

    public void onLoadFail(string url)
    {
        Debug.Log("call onLoadFail : " + url);
    }
}
