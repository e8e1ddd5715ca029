// Stands in for the NGUI widget library: the widgets (UIWidget, UILabel, UISprite), the atlas,
// sprite animation and the tooltip. There is no rendering: widgets keep the state the game sets and
// reads (text, colour, sprite and atlas names, size through the transform's scale, as NGUI sizes
// widgets by localScale).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	// Where the widget's top-left corner lies from its pivot, in widget sizes (y points up):
	// x is 0 for a left pivot, -0.5 centred, -1 right; y is 0 for a top pivot, 0.5 centred, 1 bottom.
	public Vector2 pivotOffset
	{
		get
		{
			int col = (int)mPivot % 3, row = (int)mPivot / 3;
			return new Vector2(-0.5f * col, 0.5f * row);
		}
	}

	// The widget's size in its own units (the transform's scale turns it into pixels).
	internal virtual Vector2 unitSize { get { return Vector2.one; } }

	// Snaps position and size to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition, s = transform.localScale;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
		transform.localScale = new Vector3(Mathf.Round(s.x), Mathf.Round(s.y), s.z);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	// Wrap width in pixels (0: no wrapping) and the most lines shown (0: no limit).
	public int lineWidth;
	public int maxLineCount;

	string mProcessed = "";
	int mLineCount;
	Vector2 mSize;
	bool mHidden;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	// The text as laid out: wrapped at lineWidth and cut after maxLineCount lines.
	public string processedText { get { tryProcessText(); return mProcessed; } }
	public int currentLineCount { get { tryProcessText(); return mLineCount; } }
	// Size of the laid-out text in font-size units: widest line by number of lines.
	public Vector2 relativeSize { get { tryProcessText(); return mSize; } }
	// True when the text did not fit and its last part is not shown.
	public bool isHideLast { get { tryProcessText(); return mHidden; } }
	// The label's scale, which is its font size.
	public Vector3 currentLocalScale { get { return transform.localScale; } }
	internal override Vector2 unitSize { get { return relativeSize; } }

	// Lays the text out. There are no font metrics: a full-width (CJK) character is one font size
	// wide and any other half of one; colour tags ([rrggbb], [-]) take no room.
	public void tryProcessText()
	{
		float fontSize = transform.localScale.x;
		float limit = lineWidth > 0 && fontSize > 0f ? lineWidth / fontSize : float.MaxValue;
		var lines = new List<string>();
		var widths = new List<float>();
		if (mText.Length > 0)
		{
			foreach (string para in mText.Split('\n'))
			{
				var line = new StringBuilder();
				float w = 0f;
				for (int i = 0; i < para.Length; ++i)
				{
					int tag = TagLength(para, i);
					if (tag > 0) { line.Append(para, i, tag); i += tag - 1; continue; }
					float cw = para[i] >= '\u1100' ? 1f : 0.5f;
					if (w > 0f && w + cw > limit)
					{
						lines.Add(line.ToString()); widths.Add(w);
						line.Clear(); w = 0f;
					}
					line.Append(para[i]);
					w += cw;
				}
				lines.Add(line.ToString()); widths.Add(w);
			}
		}
		mHidden = maxLineCount > 0 && lines.Count > maxLineCount;
		if (mHidden)
		{
			lines.RemoveRange(maxLineCount, lines.Count - maxLineCount);
			widths.RemoveRange(maxLineCount, widths.Count - maxLineCount);
		}
		float widest = 0f;
		foreach (float w in widths) widest = Math.Max(widest, w);
		mProcessed = string.Join("\n", lines);
		mLineCount = lines.Count;
		mSize = new Vector2(widest, lines.Count);
	}

	static int TagLength(string s, int i)
	{
		if (s[i] != '[') return 0;
		if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') return 3;
		if (i + 7 >= s.Length || s[i + 7] != ']') return 0;
		for (int k = i + 1; k < i + 7; ++k) if (!Uri.IsHexDigit(s[k])) return 0;
		return 8;
	}
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public UIAtlas atlas;
	public string spriteName = "";
	public Type type = Type.Simple;

	// The atlas entry of the current sprite name (null without an atlas, a name, or that entry).
	public UIAtlas.Sprite GetAtlasSprite()
	{
		return atlas != null && !string.IsNullOrEmpty(spriteName) ? atlas.GetSprite(spriteName) : null;
	}

	// A simple or filled sprite takes its pixel size from the atlas; sliced and tiled ones keep
	// the size they were given.
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null && (type == Type.Simple || type == Type.Filled) && sp.outer.width > 0f && sp.outer.height > 0f)
			transform.localScale = new Vector3(sp.outer.width, sp.outer.height, transform.localScale.z);
		base.MakePixelPerfect();
	}
}

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public List<Sprite> spriteList = new List<Sprite>();
	Dictionary<string, Sprite> mBlank;

	// The sprite of that name. An atlas that came without sprite data (no art ships with the game)
	// holds every name the game asks for, as a sprite of no size.
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList) if (s.name == name) return s;
		if (spriteList.Count > 0) return null;
		if (mBlank == null) mBlank = new Dictionary<string, Sprite>();
		if (!mBlank.TryGetValue(name, out Sprite blank))
			mBlank[name] = blank = new Sprite { name = name, outer = new Rect(0f, 0f, 0f, 0f), inner = new Rect(0f, 0f, 0f, 0f) };
		return blank;
	}
}

// Plays the atlas sprites whose names start with namePrefix, in name order, on the UISprite of its
// object (which it brings along, as NGUI's does), framesPerSecond frames a second times SpeedTime, looping.
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public float SpeedTime = 1f;

	UISprite mSprite;
	List<string> mNames;
	string mPrefix;
	UIAtlas mAtlas;
	int mIndex;
	float mDelta;

	// Starts again from the first frame.
	public void Reset() { mNames = null; }

	void Update()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (mSprite == null) return;
		if (mNames == null || mPrefix != namePrefix || mAtlas != mSprite.atlas) Rebuild();
		if (mNames.Count < 2 || framesPerSecond <= 0 || SpeedTime <= 0f) return;
		mDelta += Time.deltaTime * SpeedTime;
		float rate = 1f / framesPerSecond;
		if (mDelta < rate) return;
		while (mDelta >= rate) { mDelta -= rate; mIndex = (mIndex + 1) % mNames.Count; }
		mSprite.spriteName = mNames[mIndex];
	}

	void Rebuild()
	{
		mPrefix = namePrefix;
		mAtlas = mSprite.atlas;
		mNames = new List<string>();
		mIndex = 0;
		mDelta = 0f;
		if (mAtlas == null) return;
		foreach (UIAtlas.Sprite s in mAtlas.spriteList)
			if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix, StringComparison.Ordinal)) mNames.Add(s.name);
		mNames.Sort(string.CompareOrdinal);
		if (mNames.Count > 0) mSprite.spriteName = mNames[0];
	}
}

// The one tooltip of the interface: ShowText puts the text on its label and shows it, an empty
// text hides it.
public class UITooltip : MonoBehaviour
{
	static UITooltip mInstance;
	public UILabel text;

	void Awake() { mInstance = this; }
	void OnDestroy() { if (mInstance == this) mInstance = null; }

	public static void ShowText(string tooltipText)
	{
		if (mInstance == null || mInstance.text == null) return;
		mInstance.text.text = tooltipText;
		mInstance.text.gameObject.SetActive(!string.IsNullOrEmpty(tooltipText));
	}

	// Shown below the touched object in the game; without a screen the place does not matter.
	public static void ShowTextUnderObj(string tooltipText) { ShowText(tooltipText); }
}
