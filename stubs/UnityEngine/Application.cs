// Stands in for the Unity engine: Application (an Android device), its device folder and
// additive scene loading through the hook the player sets (Application.sceneLoader).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown,
	}

	public static class Application
	{
		/// <summary>Set by the player: loads the named scene into the running one.</summary>
		public static Action<string> sceneLoader;
		/// <summary>Every URL the game asked to open, in order.</summary>
		public static readonly List<string> openedURLs = new List<string>();

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string loadedLevelName { get; private set; } = "";

		/// <summary>GAME_DEVICE_DIR if set, else &lt;current dir&gt;/device (created on first use).</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DEVICE_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "device");
				Directory.CreateDirectory(dir);
				return dir.Replace('\\', '/');
			}
		}
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/'); } }

		// The scene is loaded at the start of the next frame; the operation is done from then on.
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			var op = new AsyncOperation();
			EngineLoop.s_NextFrame.Add(() =>
			{
				try
				{
					if (sceneLoader == null) throw new InvalidOperationException("Application.sceneLoader is not set; cannot load " + levelName);
					sceneLoader(levelName);
				}
				finally
				{
					loadedLevelName = levelName;
					op.m_Done = true;
				}
			});
			return op;
		}
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
		internal static void ResetState()
		{
			loadedLevelName = "";
			openedURLs.Clear();
		}
	}
}
