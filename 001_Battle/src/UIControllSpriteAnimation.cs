using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the sprites of its UISprite's atlas whose names start with namePrefix, framesPerSecond
/// frames a second: once, in a loop, or forth and back (Pinpon). Changing the prefix, the rate or
/// the type restarts the frames on the next Update; a rate of 0 or an empty prefix stops them.
/// </summary>
[RequireComponent(typeof(UISprite))]
[AddComponentMenu("ObleFen/UI/UIControllSpriteAnimation")]
public class UIControllSpriteAnimation : MonoBehaviour
{
	public enum AnimationType { Loop, Once, Pinpon }

	[SerializeField] string m_NamePrefix = string.Empty;
	[SerializeField] int m_FramesPerSecond = 0;
	[SerializeField] AnimationType m_AnimationType = AnimationType.Loop;
	/// <summary>When set, a Once play empties the sprite after its last frame.</summary>
	public bool endClear = false;

	private bool m_bDirty = true;

	public string namePrefix { get { return m_NamePrefix; } set { if (m_NamePrefix != value) { m_NamePrefix = value ?? string.Empty; m_bDirty = true; } } }
	public int framesPerSecond { get { return m_FramesPerSecond; } set { if (m_FramesPerSecond != value) { m_FramesPerSecond = value; m_bDirty = true; } } }
	public AnimationType anmationType { get { return m_AnimationType; } set { if (m_AnimationType != value) { m_AnimationType = value; m_bDirty = true; } } }

	void OnEnable() { m_bDirty = true; }

	void Update()
	{
		if (!m_bDirty) return;
		m_bDirty = false;
		StopAllCoroutines();
		if (m_FramesPerSecond > 0 && !string.IsNullOrEmpty(m_NamePrefix))
			StartCoroutine(Play());
	}

	/// <summary>
	/// Stops the frames and empties the sprite.
	/// </summary>
	public void Clear()
	{
		StopAllCoroutines();
		m_NamePrefix = string.Empty;
		m_bDirty = false;
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null) sprite.spriteName = string.Empty;
	}

	IEnumerator Play()
	{
		UISprite sprite = GetComponent<UISprite>();
		List<string> names = new List<string>();
		if (sprite != null && sprite.atlas != null)
			foreach (UIAtlas.Sprite each in sprite.atlas.spriteList)
				if (each.name.StartsWith(m_NamePrefix)) names.Add(each.name);
		// "walk2" before "walk10": shorter names first, then by text.
		names.Sort((a, b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b));
		if (names.Count == 0) yield break;

		int index = 0, step = 1;
		while (true)
		{
			sprite.spriteName = names[index];
			sprite.MakePixelPerfect();
			yield return new WaitForSeconds(1f / m_FramesPerSecond);
			if (names.Count == 1 && m_AnimationType != AnimationType.Loop) break;
			if (m_AnimationType == AnimationType.Pinpon && (index + step < 0 || index + step >= names.Count))
				step = -step;
			index += step;
			if (index >= names.Count)
			{
				if (m_AnimationType == AnimationType.Once) break;
				index = 0;
			}
		}
		if (endClear) sprite.spriteName = string.Empty;
	}
}
