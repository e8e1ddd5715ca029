// Stands in for the NGUI widget library: tweens (alpha, colour, position, scale, transform) that
// move their value from `from` to `to` over `duration` seconds of frame time after `delay`, and the
// springs that pull a position or a panel towards a target.
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	// Called when a Once tween reaches its end (the tween is disabled first, so it may Begin again).
	public OnFinished onFinished;

	float mTime;

	// Starts over from the beginning (after the delay) and shows the `from` value.
	public void Reset()
	{
		mTime = 0f;
		Sample(0f);
	}

	void Update()
	{
		mTime += Time.deltaTime;
		float t = mTime - delay;
		if (t < 0f) return;
		float f = duration > 0f ? t / duration : 1f;
		if (style == Style.Once)
		{
			if (f < 1f) { Sample(f); return; }
			Sample(1f);
			enabled = false;
			if (onFinished != null) onFinished(this);
			return;
		}
		f = style == Style.Loop ? f - Mathf.Floor(f) : f % 2f;
		Sample(f > 1f ? 2f - f : f);
	}

	void Sample(float f)
	{
		if (f >= 1f) { OnUpdate(1f); return; }
		switch (method)
		{
			case Method.EaseIn: f = 1f - (float)Math.Cos(f * Math.PI / 2); break;
			case Method.EaseOut: f = (float)Math.Sin(f * Math.PI / 2); break;
			case Method.EaseInOut: f = f - (float)(Math.Sin(f * 2 * Math.PI) / (2 * Math.PI)); break;
		}
		OnUpdate(f);
	}

	// Shows the value at factor f (0: from, 1: exactly to).
	protected abstract void OnUpdate(float f);

	// The tween of that type on go (added if missing), restarted with that duration; the caller
	// sets from and to, then calls Started.
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mTime = 0f;
		comp.enabled = true;
		return comp;
	}

	// A tween of no duration jumps to its end at once.
	protected T Started<T>() where T : UITweener
	{
		if (duration <= 0f) { Sample(1f); enabled = false; }
		return (T)this;
	}

	// The widget a colour or alpha tween drives: the one on the object, else the first below it.
	protected UIWidget FindWidget()
	{
		return GetComponent<UIWidget>() ?? GetComponentInChildren<UIWidget>(true);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float mAlpha = 1f;

	public float alpha
	{
		get { UIWidget w = FindWidget(); return w != null ? w.alpha : mAlpha; }
		set { mAlpha = value; UIWidget w = FindWidget(); if (w != null) w.alpha = value; }
	}

	protected override void OnUpdate(float f) { alpha = f >= 1f ? to : from + (to - from) * f; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Prepare<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp.Started<TweenAlpha>();
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color mColor = Color.white;

	public Color color
	{
		get { UIWidget w = FindWidget(); return w != null ? w.color : mColor; }
		set { mColor = value; UIWidget w = FindWidget(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float f) { color = f >= 1f ? to : Color.Lerp(from, to, f); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Prepare<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		return comp.Started<TweenColor>();
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) { transform.localPosition = f >= 1f ? to : Vector3.Lerp(from, to, f); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Prepare<TweenPosition>(go, duration);
		comp.from = comp.transform.localPosition;
		comp.to = pos;
		return comp.Started<TweenPosition>();
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f) { transform.localScale = f >= 1f ? to : Vector3.Lerp(from, to, f); }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Prepare<TweenScale>(go, duration);
		comp.from = comp.transform.localScale;
		comp.to = scale;
		return comp.Started<TweenScale>();
	}
}

// Moves the object from one transform's place (position, rotation, scale) to another's.
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	protected override void OnUpdate(float f)
	{
		if (from == null || to == null) return;
		transform.position = f >= 1f ? to.position : Vector3.Lerp(from.position, to.position, f);
		transform.rotation = f >= 1f ? to.rotation : Quaternion.Slerp(from.rotation, to.rotation, f);
		transform.localScale = f >= 1f ? to.localScale : Vector3.Lerp(from.localScale, to.localScale, f);
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
	{
		TweenTransform comp = Prepare<TweenTransform>(go, duration);
		comp.from = from;
		comp.to = to;
		return comp.Started<TweenTransform>();
	}
}

// Pulls the object's local position towards target, faster with more strength, until it is there.
public class SpringPosition : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		Vector3 next = Spring.Step(transform.localPosition, target, strength);
		transform.localPosition = next;
		if (next == target) enabled = false;
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

// Pulls a panel towards target, scrolling its contents (the clipping window stays on screen).
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	public float strength = 10f;

	void Update()
	{
		UIPanel panel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition, next = Spring.Step(before, target, strength);
		if (panel != null) panel.Scroll(next - before);
		transform.localPosition = next;
		if (next == target) enabled = false;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

static class Spring
{
	// One frame of the spring: covers the part 1 - e^(-strength * dt) of the way, and lands on the
	// target once within a hundredth of a unit.
	internal static Vector3 Step(Vector3 from, Vector3 to, float strength)
	{
		float k = 1f - (float)Math.Exp(-strength * Time.deltaTime);
		Vector3 next = from + (to - from) * k;
		return (to - next).magnitude < 0.01f ? to : next;
	}
}
