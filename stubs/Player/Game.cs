// Stands in for the Unity player: the scenes (the objects a scene file would hold: the camera, root
// and panel of each interface layer, the SQLiteManager, the scene's flow script), the scene loader
// the engine calls (Application.sceneLoader), the frame pump, what the screen shows (the text of the
// active labels) and touch (click, typed text). Program.cs drives it from the console, tests in-process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Game
	{
		public const string FirstScene = "MainAwake";
		public const float FrameTime = 1f / 30f;
		// The first scene's SQLiteManager.dburl (with its dbtype SQLITE the file is GameData.sqlite).
		public const string DataBaseName = "GameData";

		// Each LevelFlows scene and the BaseFlow script it holds (null: the scene holds only its roots).
		static readonly Dictionary<string, string> s_SceneFlows = new Dictionary<string, string>
		{
			{ "MainAwake", "MainAwake" }, { "MainStart", "MainStart" }, { "MainCreate", "MainCreate" },
			{ "MainTown", "MainTown" }, { "MainMercenary", "MainMercenary" }, { "MainMap", "GameArmy" },
			{ "MainArmy", "GameArmy" }, { "MainStore", "GameStore" }, { "MainPack", "GamePack" },
			{ "MainGuild", "GameGuild" }, { "MainProfile", "GameProfile" }, { "MainRank", "GameRank" },
			{ "MainLieutenant", "GameLieutenant" }, { "MainBar", "GameBar" }, { "MainQuest", "GameQuest" },
			{ "MainReport", "GameReport" }, { "MainMail", "GameMail" }, { "MainWorldBattle", "GameWorldMap" },
			{ "MainPost", "GamePost" }, { "MainFriend", "GameFriend" }, { "MainBattle", null },
		};
		// The interface layers (GLoader's names; tags are <layer>Root, <layer>Camera, <layer>Panel), topmost
		// first. Every scene brings MAIN, GUI and SUBGUI (GLoader destroys them before a load); the first
		// scene also EVENT and MASK, which are kept.
		static readonly string[] s_Layers = { "MASK", "EVENT", "SUBGUI", "GUI", "MAIN" };
		static readonly string[] s_SceneLayers = { "MAIN", "GUI", "SUBGUI" };

		/// <summary>Where the player prints what the screen shows (the console; tests may swap it).</summary>
		public static TextWriter Out = Console.Out;

		static Dictionary<string, string> s_Printed = new Dictionary<string, string>();
		static HashSet<string> s_PrintedWindows = new HashSet<string>();
		static string s_LastSeen, s_PrintedSeen, s_SceneToPrint;
		static int s_QuietFrames;

		/// <summary>Starts the program afresh: clears the engine, registers the plug-ins, loads the first scene
		/// (on the next frame). deviceDir (optional) becomes Application.persistentDataPath.</summary>
		public static void Start(string deviceDir = null)
		{
			if (deviceDir != null) Environment.SetEnvironmentVariable("GAME_DEVICE_DIR", deviceDir);
			Assembly.Load("Game");
			EngineLoop.Reset();
			PluginStandIns.RegisterAll();
			Prefabs.Register();
			s_Printed = new Dictionary<string, string>();
			s_PrintedWindows = new HashSet<string>();
			s_LastSeen = s_PrintedSeen = s_SceneToPrint = null;
			Application.sceneLoader = LoadScene;
			Application.LoadLevelAdditiveAsync(FirstScene);
		}

		// What the engine calls for Application.LoadLevelAdditiveAsync(name).
		static void LoadScene(string name)
		{
			string flow;
			if (!s_SceneFlows.TryGetValue(name, out flow))
			{
				Print("!! scene '" + name + "' is not in the build");
				return;
			}
			if (name == FirstScene)
			{
				BuildLayer("EVENT");
				BuildLayer("MASK");
				var data = new GameObject("SQLiteManager") { tag = "GameData" };
				var manager = data.AddComponent("SQLiteManager");
				if (manager == null) Print("!! SQLiteManager is not in the build");
				else manager.GetType().GetProperty("dburl").SetValue(manager, DataBaseName);
			}
			foreach (string layer in s_SceneLayers) BuildLayer(layer);
			var main = new GameObject(name) { tag = "MAINObject" };
			if (flow != null && main.AddComponent(flow) == null)
				Print("!! scene " + name + ": its flow script " + flow + " is not in the build");
			s_SceneToPrint = name;
		}

		// NGUI's layout of an interface layer: root > camera (Camera, UICamera) > panel (UIPanel).
		static void BuildLayer(string layer)
		{
			int n = LayerMask.NameToLayer(layer);
			var root = new GameObject(layer) { tag = layer + "Root", layer = n };
			var cam = new GameObject("Camera") { tag = layer + "Camera", layer = n };
			cam.transform.parent = root.transform;
			cam.AddComponent<Camera>().cullingMask = 1 << n;
			cam.AddComponent<UICamera>();
			var panel = new GameObject("Panel") { tag = layer + "Panel", layer = n };
			panel.transform.parent = cam.transform;
			panel.AddComponent<UIPanel>();
		}

		/// <summary>One frame (FrameTime), then prints what changed on screen once it has settled; realTime
		/// paces frames at 30 a second, else it only sleeps a little so web requests progress.</summary>
		public static void Step(bool realTime = false)
		{
			var watch = Stopwatch.StartNew();
			EngineLoop.Frame(FrameTime);
			TrackScreen();
			int rest = realTime ? (int)(FrameTime * 1000) - (int)watch.ElapsedMilliseconds : 2;
			Thread.Sleep(Math.Max(1, rest));
		}

		/// <summary>Runs frames until done() holds or timeoutSeconds of real time pass; returns done().</summary>
		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			var watch = Stopwatch.StartNew();
			while (!done())
			{
				if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
				Step();
			}
			return true;
		}

		/// <summary>Runs frames for the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds; t += FrameTime) Step();
		}

		// ---- what the screen shows
		static IEnumerable<GameObject> Roots()
		{
			foreach (string layer in s_Layers)
			{
				var root = GameObject.FindGameObjectWithTag(layer + "Root");
				if (root != null) yield return root;
			}
		}

		/// <summary>The path of an object from its root (what GameObject.Find, click and type take).</summary>
		public static string PathOf(GameObject go)
		{
			string path = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			return path;
		}

		/// <summary>Path and text of every active, not transparent label with text under the interface roots, topmost layer first.</summary>
		public static List<KeyValuePair<string, string>> Labels()
		{
			var list = new List<KeyValuePair<string, string>>();
			foreach (var root in Roots())
				foreach (var label in root.GetComponentsInChildren<UILabel>())
					if (label.enabled && label.alpha > 0f && !string.IsNullOrEmpty(label.text))
						list.Add(new KeyValuePair<string, string>(PathOf(label.gameObject), label.text));
			return list;
		}

		/// <summary>Whether a panel under the interface roots is still sliding (a running Once position tween).</summary>
		public static bool Moving()
		{
			foreach (var root in Roots())
				foreach (var tween in root.GetComponentsInChildren<TweenPosition>())
					if (tween.enabled && tween.style == UITweener.Style.Once) return true;
			return false;
		}

		/// <summary>The texts the screen shows now.</summary>
		public static List<string> VisibleTexts()
		{
			return Labels().ConvertAll(p => p.Value);
		}

		/// <summary>The paths of the active windows: the objects right under each layer's panel, but for those
		/// whose widgets have all faded out.</summary>
		public static List<string> Windows()
		{
			var list = new List<string>();
			foreach (string layer in s_Layers)
			{
				var panel = GameObject.FindGameObjectWithTag(layer + "Panel");
				if (panel == null) continue;
				foreach (Transform child in panel.transform)
					if (child.gameObject.activeSelf && !FadedOut(child.gameObject)) list.Add(PathOf(child.gameObject));
			}
			return list;
		}

		static bool FadedOut(GameObject window)
		{
			var widgets = window.GetComponentsInChildren<UIWidget>();
			return widgets.Length > 0 && Array.TrueForAll(widgets, w => w.alpha <= 0f);
		}

		// Prints the scene loaded and the windows opened and closed at once, with the label texts that
		// are new or changed; changes of labels alone once the screen has not changed for a few frames.
		static void TrackScreen()
		{
			var labels = Labels();
			var windows = Windows();
			string seen = string.Join("\n", windows) + "\n\n" + string.Join("\n", labels);
			if (seen != s_LastSeen) { s_LastSeen = seen; s_QuietFrames = 0; }
			else s_QuietFrames++;
			if (s_SceneToPrint == null && s_PrintedWindows.SetEquals(windows) && (s_QuietFrames != 5 || seen == s_PrintedSeen)) return;
			if (s_SceneToPrint != null) Print("== scene " + s_SceneToPrint);
			s_SceneToPrint = null;
			var open = new HashSet<string>(windows);
			foreach (string w in s_PrintedWindows) if (!open.Contains(w)) Print("-- closed " + w);
			foreach (string w in windows) if (!s_PrintedWindows.Contains(w)) Print("++ opened " + w);
			var now = new Dictionary<string, string>();
			foreach (var p in labels)
			{
				string old;
				if (!(s_Printed.TryGetValue(p.Key, out old) && old == p.Value)) PrintLabel(p.Key, p.Value);
				now[p.Key] = p.Value;
			}
			s_Printed = now;
			s_PrintedWindows = open;
			s_PrintedSeen = seen;
		}

		/// <summary>Prints the open windows, every active label and every object a click reaches, with their paths.</summary>
		public static void Show()
		{
			Print("== scene " + Application.loadedLevelName);
			foreach (string w in Windows()) Print("  [window] " + w);
			foreach (var p in Labels()) PrintLabel(p.Key, p.Value);
			foreach (var root in Roots())
				foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>())
					if (TakesClick(mb)) Print("  [click] " + PathOf(mb.gameObject) + " (" + mb.GetType().Name + ")");
		}

		static bool TakesClick(MonoBehaviour mb)
		{
			if (mb is UIEventListener listener) return listener.onClick != null;
			for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				if (t.GetMethod("OnClick", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) return true;
			return false;
		}

		static void PrintLabel(string path, string text) { Print("  " + path + ": " + text.Replace("\n", " | ")); }
		static void Print(string line) { Out.WriteLine(line); }

		// ---- touch
		/// <summary>The active object at path (as PathOf writes it): GameObject.Find's, else the path walked from
		/// the interface roots where a name may itself hold '/' (rows named after a time, "2026/12/13 16:20:00").</summary>
		public static GameObject Find(string path)
		{
			var go = GameObject.Find(path);
			if (go != null || path == null) return go;
			foreach (var root in Roots())
				if (path.StartsWith(root.name + "/") && (go = Walk(root.transform, path.Substring(root.name.Length + 1))) != null) return go;
			return null;
		}

		// The active child (or deeper) whose names, joined by '/', make rest; tries every child whose name starts rest.
		static GameObject Walk(Transform parent, string rest)
		{
			foreach (Transform child in parent)
			{
				if (!child.gameObject.activeInHierarchy || !rest.StartsWith(child.name, StringComparison.Ordinal)) continue;
				if (rest.Length == child.name.Length) return child.gameObject;
				if (rest[child.name.Length] != '/') continue;
				var go = Walk(child, rest.Substring(child.name.Length + 1));
				if (go != null) return go;
			}
			return null;
		}

		/// <summary>A tap on the object at path: OnClick sent to it, as NGUI's camera does.</summary>
		public static bool Click(string path)
		{
			var go = Find(path);
			if (go == null) { Print("!! no active object " + path); return false; }
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return true;
		}

		/// <summary>Typing into the input at path (or under it): its text is cleared, then text is typed
		/// (OnInput; a "\n" in it submits).</summary>
		public static bool Type(string path, string text)
		{
			var go = Find(path);
			if (go == null) { Print("!! no active object " + path); return false; }
			var input = go.GetComponent<UIInput>() ?? go.GetComponentInChildren<UIInput>();
			if (input != null) { input.text = ""; go = input.gameObject; }
			go.SendMessage("OnInput", text, SendMessageOptions.DontRequireReceiver);
			return true;
		}
	}
}
