using UnityEngine;
using ObleFen.InterfaceManager;

/// <summary>
/// Binds a label to one value (targetParams) of a data source: the label shows the value each
/// time the source reports it.
/// </summary>
[AddComponentMenu("ObleFen/Internal/StringFramework")]
public class StringFramework : MonoBehaviour
{
	public UILabel m_Label;
	public string targetParams = string.Empty;

	private ParamsCallBackInterface m_Source = null;

	/// <summary>
	/// Moves the binding to a new source and shows its value.
	/// </summary>
	public void PushParamsInterface(ParamsCallBackInterface source)
	{
		if (m_Source != null) m_Source.RemoveDelegate(targetParams, onValue);
		m_Source = source;
		if (m_Source == null) return;
		m_Source.PushDelegate(targetParams, onValue);
		updateParamsCallBack();
	}

	/// <summary>
	/// Asks the source to report the value again.
	/// </summary>
	public void updateParamsCallBack()
	{
		if (m_Source != null) m_Source.CallDelegate(targetParams);
	}

	void onValue(string value)
	{
		if (m_Label != null) m_Label.text = value;
	}

	void OnDestroy()
	{
		if (m_Source != null) m_Source.RemoveDelegate(targetParams, onValue);
	}
}
