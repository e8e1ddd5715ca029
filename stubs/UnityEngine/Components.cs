// Stands in for the Unity engine: the built-in components and assets the scripts touch. No rendering,
// sound, physics or particles: each keeps the state the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_End;
		int m_StartFrame;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		// Plays without sound: until Stop when looping, else for the clip's length (a blank clip: the frame it started).
		public bool isPlaying { get { return m_Playing && clip != null && (loop || Time.time < m_End || Time.frameCount == m_StartFrame); } }
		public void Play() { m_Playing = clip != null; m_StartFrame = Time.frameCount; m_End = Time.time + (clip != null ? clip.length : 0f); }
		public void Stop() { m_Playing = false; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Texture : Object { }
	public class Material : Object { }
	public sealed class Animation : Behaviour { }

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play(bool withChildren) { foreach (var p in Targets(withChildren)) p.isPlaying = true; }
		public void Stop(bool withChildren) { foreach (var p in Targets(withChildren)) p.isPlaying = false; }
		ParticleSystem[] Targets(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
	}

	// Cameras see nothing; they keep their settings and turn screen points into rays.
	public sealed class Camera : Behaviour
	{
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (var go in EngineLoop.s_Objects)
					if (go.activeInHierarchy) foreach (var c in go.m_Components) if (c is Camera cam && cam.enabled) list.Add(cam);
				return list.ToArray();
			}
		}
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 1f;
		public float fieldOfView { get; set; } = 60f;
		public int cullingMask { get; set; } = -1;

		// Screen pixels (origin bottom-left, Screen.width x Screen.height) to a ray from the camera.
		public Ray ScreenPointToRay(Vector3 position)
		{
			float aspect = (float)Screen.width / Screen.height;
			float nx = position.x / Screen.width * 2f - 1f, ny = position.y / Screen.height * 2f - 1f;
			var t = transform;
			Vector3 right = t.rotation * Vector3.right, up = t.rotation * Vector3.up, forward = t.rotation * Vector3.forward;
			if (orthographic)
				return new Ray(t.position + right * (nx * orthographicSize * aspect) + up * (ny * orthographicSize), forward);
			float h = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(t.position, forward + right * (nx * h * aspect) + up * (ny * h));
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// No touch screen: touches stay empty unless the player sets them (it stands in for touch
	// through SendMessage("OnClick")).
	public static class Input
	{
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 mousePosition { get; set; }
		public static bool anyKeyDown { get; set; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 800;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	// Layers 0-7 are the engine's own; the game's layers (GLoader: MAIN, GUI, SUBGUI, EVENT, MASK) follow.
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "MAIN", "GUI", "SUBGUI", "EVENT", "MASK" };
		// An unknown name gives -1.
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
	}
}
