/*
 * Slides a chat panel between three preset local positions with an NGUI TweenPosition and tracks
 * the move as bit flags. Setting currentStatus to SHOW, HIDE or DISAPPEAR picks the matching
 * position as the target and calls SelfUpdate. SelfUpdate either starts a tween on ChatBase or,
 * when the object already sits at the target, finishes at once. In both cases the FINISH flag is
 * set on completion and SelfOnFinish is called, which is how the owner learns the move is done.
 */
using UnityEngine;

/// <summary> 聊天界面:<br></br>
/// 动画效果实现。
/// </summary>
[AddComponentMenu("ObleFen/Chat/Chat_Base")]
[ExecuteInEditMode]
public class Chat_Base : MonoBehaviour
{
    /// <summary> 聊天动画上下文。 </summary>
    public GameObject ChatBase;

    /// <summary> 动画结束回调。 </summary>
    public UITweener.OnFinished SelfOnFinish;

    //--------------------------------------

    [System.Flags]
    private enum FLAGSTATUS : int { START = 0X01, ACTIVING = 0X02, FINISH = 0X04, HIDE = 0X08, DISAPPEAR = 0X10, SHOW = 0X20 }

    /// <summary>
    /// Two bit groups: a phase group (START, ACTIVING, FINISH), of which SelfUpdate leaves exactly
    /// one set, and a target group (HIDE, DISAPPEAR, SHOW) chosen by the currentStatus setter. The
    /// initial FINISH alone reads as WAIT.
    /// </summary>
    [HideInInspector, SerializeField]
    private FLAGSTATUS m_FlagStatus = FLAGSTATUS.FINISH;

    /// <summary> 当前窗口起始点。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_ThisStartPosition = Vector3.zero;

    /// <summary> 动画起始点。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_StartPosition = Vector3.zero;

    /// <summary> 半隐藏位置。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_HidePosition = Vector3.zero;

    /// <summary> 全隐藏位置。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_DisappearPosition = Vector3.zero;

    /// <summary> 目标点。 </summary>
    [HideInInspector, SerializeField]
    private Vector3 m_Target = Vector3.zero;

    /// <summary> 聊天界面持续时间。 </summary>
    [HideInInspector, SerializeField]
    private float m_fDuration = 0.3f;

    //----------------------------------------

    /// <summary> 当前状态。 </summary>
    public Chat_Frame.STATUS currentStatus
    {
        // Phase wins over target: START or ACTIVING reads ACTIVE. Otherwise the target bit is
        // checked in the order DISAPPEAR, HIDE, SHOW. For example FINISH|HIDE reads HIDE, and
        // FINISH alone reads WAIT.
        get
        {
            FLAGSTATUS f = m_FlagStatus & (FLAGSTATUS.START | FLAGSTATUS.ACTIVING);
            if ((f & FLAGSTATUS.START) != 0 || (f & FLAGSTATUS.ACTIVING) != 0) return Chat_Frame.STATUS.ACTIVE;
            f = m_FlagStatus & (FLAGSTATUS.HIDE | FLAGSTATUS.DISAPPEAR | FLAGSTATUS.SHOW);
            if ((f & FLAGSTATUS.DISAPPEAR) != 0) return Chat_Frame.STATUS.DISAPPEAR;
            if ((f & FLAGSTATUS.HIDE) != 0) return Chat_Frame.STATUS.HIDE;
            if ((f & FLAGSTATUS.SHOW) != 0) return Chat_Frame.STATUS.SHOW;
            return Chat_Frame.STATUS.WAIT;
        }
        // Only SHOW, HIDE and DISAPPEAR are accepted. WAIT and ACTIVE hit the default branch and
        // leave the flags, target and tween untouched. An accepted value overwrites all flags, so
        // the previous target bit is dropped.
        set
        {
            switch (value)
            {
                case Chat_Frame.STATUS.DISAPPEAR:
                    m_FlagStatus = FLAGSTATUS.START | FLAGSTATUS.DISAPPEAR;
                    m_Target = m_DisappearPosition;
                    break;
                case Chat_Frame.STATUS.HIDE:
                    m_FlagStatus = FLAGSTATUS.START | FLAGSTATUS.HIDE;
                    m_Target = m_HidePosition;
                    break;
                case Chat_Frame.STATUS.SHOW:
                    m_FlagStatus = FLAGSTATUS.START | FLAGSTATUS.SHOW;
                    // SHOW returns to startPosition; thisStartPosition is only stored by this
                    // class.
                    m_Target = m_StartPosition;
                    break;
                default: { return; }
            }
            // START lives only until SelfUpdate swaps it for ACTIVING or FINISH.
            SelfUpdate();
        }
    }

    /// <summary> 窗口起始点。 </summary>
    public Vector3 thisStartPosition
    {
        get { return m_ThisStartPosition; }
        set { m_ThisStartPosition = value; }
    }

    /// <summary> 起始偏移。 </summary>
    public Vector3 startPosition
    {
        get { return m_StartPosition; }
        set { m_StartPosition = value; }
    }

    /// <summary> 条隐藏偏移。 </summary>
    public Vector3 hidePosition
    {
        get { return m_HidePosition; }
        set { m_HidePosition = value; }
    }

    /// <summary> 全隐藏偏移。 </summary>
    public Vector3 disappearPosition
    {
        get { return m_DisappearPosition; }
        set { m_DisappearPosition = value; }
    }

    /// <summary> 目标偏移。 </summary>
    public Vector3 targetPosition { get { return m_Target; } }

    /// <summary> 聊天界面持续时间。 </summary>
    public float duration
    {
        get { return m_fDuration; }
        set
        {
            // NaN and infinite values are ignored and the previous duration is kept.
            if (float.IsNaN(value) || float.IsInfinity(value)) return;
            m_fDuration = value;
        }
    }

    /// <summary> 界面更新。 </summary>
    protected void SelfUpdate()
    {
        TweenPosition tweenPosition = null;
        // Vector3.Equals compares components exactly, so a tiny float difference still starts a
        // tween of the full duration.
        if (!ChatBase.transform.localPosition.Equals(m_Target))
        {
            m_FlagStatus &= (~(FLAGSTATUS.START | FLAGSTATUS.ACTIVING | FLAGSTATUS.FINISH));
            m_FlagStatus |= FLAGSTATUS.ACTIVING;
            tweenPosition = TweenPosition.Begin(ChatBase, m_fDuration, m_Target);
            // Assigning onFinished replaces any earlier handler on this tweener, so only the
            // latest move sets FINISH and calls SelfOnFinish.
            tweenPosition.onFinished = new UITweener.OnFinished(received =>
            {
                m_FlagStatus &= (~(FLAGSTATUS.START | FLAGSTATUS.ACTIVING | FLAGSTATUS.FINISH));
                m_FlagStatus |= FLAGSTATUS.FINISH;

                if (SelfOnFinish != null) SelfOnFinish(received);
            });
        }
        else
        {
            m_FlagStatus &= (~(FLAGSTATUS.START | FLAGSTATUS.ACTIVING | FLAGSTATUS.FINISH));
            m_FlagStatus |= FLAGSTATUS.FINISH;
            // An existing TweenPosition from an earlier move has its stored onFinished invoked, so
            // completion runs through the same path. Without one, SelfOnFinish receives null as
            // the tweener.
            if ((tweenPosition = ChatBase.GetComponent<TweenPosition>()) != null)
            { tweenPosition.onFinished(tweenPosition); }
            else if (SelfOnFinish != null) SelfOnFinish(null);
        }
    }
}
