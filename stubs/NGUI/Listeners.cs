// Stands in for the NGUI widget library: the event listener and the UI camera. NGUI's camera turns
// touches into messages sent to the touched object (OnClick, OnPress(bool), OnHover(bool),
// OnDrag(Vector2)); here the player's touch stand-in sends them with SendMessage, and the listener
// passes each one on to its delegate while it is enabled.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { if (enabled && onClick != null) onClick(gameObject); }
	void OnHover(bool isOver) { if (enabled && onHover != null) onHover(gameObject, isOver); }
	void OnPress(bool isPressed) { if (enabled && onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (enabled && onDrag != null) onDrag(gameObject, delta); }

	// The listener on go, added if it has none.
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

// Marks a camera that takes touches for the interface; the game turns it off to block them.
public class UICamera : MonoBehaviour
{
}
