/*
 * When the component wakes, it sets a UILabel's text to the string returned by
 * _STRINGDATA_.GetString for the stored number. If no label was assigned, it uses the label on the
 * same object. The text is filled only once, in Awake.
 */
using UnityEngine;

using ObleFen.Utilities.Common;
using ObleFen.GameData.SQLString;

public class LabelTitleTool : MonoBehaviour
{
    /// <summary>
    /// These fields are serialized but hidden, so their values come from serialized data or from
    /// the properties below.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private UILabel m_Label;

    [SerializeField]
    [HideInInspector]
    private int m_TargetNumber = 0;

    /// <summary>
    /// Nothing here assigns this field, so GetString always receives an empty string as its second
    /// argument.
    /// </summary>
    private string m_Title = string.Empty;

    public UILabel TargetLabel
    {
        get
        {
            return m_Label;
        }

        set
        {
            m_Label = value;
        }
    }

    public int TargetNumber
    {
        get
        {
            return m_TargetNumber;
        }

        set
        {
            // Negative numbers clamp to 0, so -5 is stored as 0.
            m_TargetNumber = ((value > 0) ? value : 0);
        }
    }

    void Awake()
    {
        if (null == m_Label)
        {
            m_Label = gameObject.GetComponent<UILabel>();
        }
        // Changing TargetNumber after Awake does not refresh the text.
        m_Label.text = _STRINGDATA_.GetString((uint)m_TargetNumber, m_Title);
    }
}
