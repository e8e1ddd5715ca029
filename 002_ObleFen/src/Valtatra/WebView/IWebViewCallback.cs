namespace Valtatra.WebView
{
	/// <summary>
	/// WebViewの通信を受け取るためのインターフェイスです
	/// </summary>
	public interface IWebViewCallback
	{
		/// <summary>
		/// Loads the start.
		/// </summary>
		/// <param name="url">URL.</param>
		void onLoadStart(string url);
		/// <summary>
		/// Loads the finish.
		/// </summary>
		/// <param name="url">URL.</param>
		void onLoadFinish(string url);
		/// <summary>
		/// Loads the fail.
		/// </summary>
		/// <param name="url">URL.</param>
		void onLoadFail(string url);
	}
}
