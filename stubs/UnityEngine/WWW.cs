// Stands in for the Unity engine: WWW (real HTTP through HttpClient, in the background: GET, or POST of
// a WWWForm as application/x-www-form-urlencoded; file:// URLs read the file), the bundle cache behind
// WWW.LoadFromCacheOrDownload and Caching, and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		// The server stand-in's HttpListener drops a kept-alive connection idle for 15 s, and a request sent on it
		// as it goes is reset: the pool lets connections idle for 10 s go (swept every 2.5 s), well before that.
		static readonly HttpClient s_Http = new HttpClient(new SocketsHttpHandler { PooledConnectionIdleTimeout = TimeSpan.FromSeconds(10) });
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		AssetBundle m_Bundle;

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }
		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			this.url = url;
			Task.Run(() => Run(postData, headers, cacheFile));
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			try
			{
				if (cacheFile != null && File.Exists(cacheFile)) m_Bytes = await File.ReadAllBytesAsync(cacheFile);
				else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) m_Bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
				else
				{
					using (var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
					{
						string contentType = "application/x-www-form-urlencoded";
						if (headers != null)
							foreach (var h in headers)
								if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
								else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						if (postData != null)
						{
							req.Content = new ByteArrayContent(postData);
							req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
						}
						using (var resp = await s_Http.SendAsync(req, m_Cancel.Token))
						{
							m_Bytes = await resp.Content.ReadAsByteArrayAsync();
							if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
						}
					}
					if (cacheFile != null && m_Error == null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						await File.WriteAllBytesAsync(cacheFile, m_Bytes);
					}
				}
			}
			catch (Exception e) { m_Error = e.Message; }
			finally { m_Done = true; }
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends, unlike Unity, which reports the
		/// fraction downloaded so far.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text
		{
			get
			{
				if (!m_Done) return "";
				var s = Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || m_Error != null) return null;
				if (m_Bundle == null)
				{
					string path = url.Split('?')[0];
					// The bundle wraps the raw downloaded bytes without reading them, so any
					// successful download yields a bundle named after the URL's file, unlike
					// Unity, which gives null for data that is not an asset bundle.
					m_Bundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(path), m_Bytes = m_Bytes };
				}
				return m_Bundle;
			}
		}
		public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		// Bundles are kept in <persistentDataPath>/UnityCache, one file per URL and version.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, null, Caching.FileFor(url, version));
		}
	}

	public static class Caching
	{
		internal static string FileFor(string url, int version)
		{
			var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			return Path.Combine(Application.persistentDataPath, "UnityCache", hash + "_" + version);
		}
		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
	}

	public sealed class WWWForm
	{
		readonly StringBuilder m_Body = new StringBuilder();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value)
		{
			if (m_Body.Length > 0) m_Body.Append('&');
			m_Body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(m_Body.ToString()); } }
	}
}
