// Stands in for the NGUI widget library: panels and their clipping, draggable (scrolling) panels and
// the contents that drag them, scroll bars, and the grid that lays out its children.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Clipping window in the panel's space: centre x, y and size z (width), w (height).
	public Vector4 clipRange;
	public bool showInPanelTool = true;

	// Moves the panel by delta while its clipping window stays where it is on screen, so the
	// contents scroll by delta.
	internal void Scroll(Vector3 delta)
	{
		transform.localPosition += delta;
		clipRange.x -= delta.x;
		clipRange.y -= delta.y;
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	// How a drag moves the panel on each axis.
	public Vector3 scale = Vector3.one;
	// Where ResetPosition puts the window over the contents: 0 left/top to 1 right/bottom.
	public Vector2 relativePositionOnReset = Vector2.zero;
	// Set to put the window back over the contents (ResetPosition) at the end of the frame.
	public bool repositionClipping;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public OnDragFinished onDragFinished;
	// The game's own addition to the panel: called on each drag step.
	public OnDragFinished inDrog;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
	}

	void LateUpdate()
	{
		if (!repositionClipping) return;
		repositionClipping = false;
		ResetPosition();
	}

	// From UIDragPanelContents: a touch on the contents went down or up.
	internal void Press(bool pressed)
	{
		if (!enabled) return;
		if (!pressed && onDragFinished != null) onDragFinished();
	}

	internal void Drag(Vector2 delta)
	{
		if (!enabled) return;
		if (inDrog != null) inDrog();
		panel.Scroll(Vector3.Scale(delta, scale));
		UpdateScrollbars(false);
	}

	// Scrolls so that the panel sits at pos (x, y).
	public void MovePos(Vector3 pos)
	{
		Vector3 at = transform.localPosition;
		panel.Scroll(new Vector3(pos.x - at.x, pos.y - at.y, 0f));
		UpdateScrollbars(false);
	}

	// Whether the contents have been scrolled off the clipping window (on an axis where they are
	// larger than it, past an edge); with instant they are moved back to that edge at once.
	public bool RestrictWithinBounds(bool instant)
	{
		Rect b;
		if (!ContentBounds(out b)) return false;
		Vector4 clip = panel.clipRange;
		float dx = scale.x == 0f ? 0f : Inside(clip.x - clip.z / 2f, clip.x + clip.z / 2f, b.xMin, b.xMax, false);
		float dy = scale.y == 0f ? 0f : Inside(clip.y - clip.w / 2f, clip.y + clip.w / 2f, b.yMin, b.yMax, true);
		if (dx == 0f && dy == 0f) return false;
		if (instant) { panel.Scroll(new Vector3(dx, dy, 0f)); UpdateScrollbars(false); }
		return true;
	}

	// How far to scroll the contents [min, max] so the window [lo, hi] lies within them; contents
	// smaller than the window go to its low edge (left), or its high edge (top) with fromHigh.
	static float Inside(float lo, float hi, float min, float max, bool fromHigh)
	{
		if (max - min < hi - lo) return fromHigh ? hi - max : lo - min;
		if (min > lo) return lo - min;
		return max < hi ? hi - max : 0f;
	}

	public void ResetPosition()
	{
		Rect b;
		if (!ContentBounds(out b)) return;
		Vector4 clip = panel.clipRange;
		float x = Mathf.Lerp(b.xMin + clip.z / 2f, b.xMax - clip.z / 2f, relativePositionOnReset.x);
		float y = Mathf.Lerp(b.yMax - clip.w / 2f, b.yMin + clip.w / 2f, relativePositionOnReset.y);
		panel.Scroll(new Vector3(scale.x != 0f ? clip.x - x : 0f, scale.y != 0f ? clip.y - y : 0f, 0f));
		UpdateScrollbars(false);
	}

	// Shows on the scroll bars how much of the contents the window covers and where it is.
	public void UpdateScrollbars(bool recalculateBounds)
	{
		Rect b;
		if (!ContentBounds(out b)) return;
		Vector4 clip = panel.clipRange;
		if (horizontalScrollBar != null)
			horizontalScrollBar.Show(clip.z, b.width, clip.x - clip.z / 2f - b.xMin);
		if (verticalScrollBar != null)
			verticalScrollBar.Show(clip.w, b.height, b.yMax - (clip.y + clip.w / 2f));
	}

	// The rectangle the active widgets under the panel cover, in the panel's space.
	bool ContentBounds(out Rect bounds)
	{
		float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector2 o = w.pivotOffset, s = w.unitSize;
			foreach (Vector3 corner in new[] { new Vector3(o.x * s.x, o.y * s.y), new Vector3((o.x + 1f) * s.x, (o.y - 1f) * s.y) })
			{
				Vector3 p = transform.InverseTransformPoint(w.transform.TransformPoint(corner));
				x0 = Math.Min(x0, p.x); x1 = Math.Max(x1, p.x);
				y0 = Math.Min(y0, p.y); y1 = Math.Max(y1, p.y);
			}
		}
		bounds = new Rect(x0, y0, x1 - x0, y1 - y0);
		return x0 <= x1;
	}
}

// Put on the objects inside a draggable panel: touching and dragging them drags the panel.
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}

public class UIScrollBar : MonoBehaviour
{
	public UISprite background;
	// The game's own switch: whether the scroll arrows show, set from the item count.
	public bool showArrowIfCountFix;
	// Where the window is along the contents (0 to 1) and how much of them it covers (0 to 1).
	public float scrollValue;
	public float barSize = 1f;

	internal void Show(float window, float contents, float offset)
	{
		barSize = contents > 0f ? Mathf.Clamp01(window / contents) : 1f;
		scrollValue = contents > window ? Mathf.Clamp01(offset / (contents - window)) : 0f;
	}
}

// Lays out its active children in a row (Horizontal) or a column (Vertical), one cell apart
// (plus Spacing when bSpacing), in name order when sorted. Done on Reposition and on the frame
// after repositionNow is set; children placed by hand stay where they are until then.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool bSpacing;
	public float Spacing;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		var list = new List<Transform>();
		foreach (Transform t in transform) if (t.gameObject.activeSelf) list.Add(t);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		float gap = bSpacing ? Spacing : 0f;
		for (int i = 0; i < list.Count; ++i)
		{
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3((cellWidth + gap) * i, 0f, z)
				: new Vector3(0f, -(cellHeight + gap) * i, z);
		}
		UIDraggablePanel drag = GetComponentInParent<UIDraggablePanel>();
		if (drag != null) drag.UpdateScrollbars(true);
	}
}
