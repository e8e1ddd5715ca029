using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A drop-down list: a tap opens one row per item under it, a tap on a row selects that item
/// and closes the rows. Setting selection shows it in textLabel and reports it to
/// onSelectionChange and to eventReceiver's functionName.
/// </summary>
[AddComponentMenu("ObleFen/UI/UIPopupListEXX")]
public class UIPopupListEXX : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	/// <summary>Distance between two rows of the open list.</summary>
	public float rowHeight = 30f;
	public OnSelectionChange onSelectionChange;

	[SerializeField] private string mSelectedItem;
	private List<GameObject> mRows = new List<GameObject>();

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			if (onSelectionChange != null) onSelectionChange(value);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool isOpen { get { return mRows.Count > 0; } }

	void OnClick()
	{
		if (isOpen) { Close(); return; }
		for (int i = 0; i < items.Count; i++)
		{
			string item = items[i];
			GameObject row = new GameObject(item);
			row.transform.parent = transform;
			row.transform.localPosition = new Vector3(0f, -rowHeight * (i + 1), 0f);
			row.AddComponent<UILabel>().text = item;
			row.AddComponent<BoxCollider>();
			UIEventListener.Get(row).onClick = delegate(GameObject go) { Close(); selection = item; };
			mRows.Add(row);
		}
	}

	void Close()
	{
		foreach (GameObject row in mRows) Destroy(row);
		mRows.Clear();
	}

	void OnDisable() { Close(); }
}
