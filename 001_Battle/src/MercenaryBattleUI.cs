/*
 * Shows or hides the four action buttons of a mercenary's battle panel from the RoundsManager's
 * flags for the current unit.
 */
using UnityEngine;

/// <summary>
/// 佣兵角色战斗使用的交互界面
/// </summary>
[AddComponentMenu("ObleFen/Battle/MercenaryBattleUI")]
public class MercenaryBattleUI : MonoBehaviour
{
    public UIEventListener theAttackListener;
    public UIEventListener theCancelListener;
    public UIEventListener theMoveListener;
    public UIEventListener theStayListener;
    public RoundsManager theRoundsManager;

    //设置一个不可见的状态对象
    public void disableAll()
    {
        // All four listeners must be assigned, since each is dereferenced.
        NGUITools.SetActive(theAttackListener.gameObject, false);
        NGUITools.SetActive(theCancelListener.gameObject, false);
        NGUITools.SetActive(theMoveListener.gameObject, false);
        NGUITools.SetActive(theStayListener.gameObject, false);
    }

    //根据当前回合的行动状态设置可用的操作
    public void enableAll()
    {
        // With no RoundsManager, every action button is hidden and only cancel shows;
        // short-circuiting keeps it from being dereferenced. With Stay set, only cancel shows.
        // Otherwise each action is hidden once its flag is set, and cancel stays visible in every
        // case.
        bool bIsEditor = theRoundsManager != null;
        bool bIsBattleWaiting = !bIsEditor || theRoundsManager.MercenaryActiveContain(RoundsManager.MercenaryActive.Stay);
        NGUITools.SetActive(theAttackListener.gameObject, !bIsBattleWaiting && !theRoundsManager.MercenaryActiveContain(RoundsManager.MercenaryActive.Attack));
        NGUITools.SetActive(theCancelListener.gameObject, bIsEditor || bIsBattleWaiting);
        NGUITools.SetActive(theMoveListener.gameObject, !bIsBattleWaiting && !theRoundsManager.MercenaryActiveContain(RoundsManager.MercenaryActive.Move));
        NGUITools.SetActive(theStayListener.gameObject, !bIsBattleWaiting && !theRoundsManager.MercenaryActiveContain(RoundsManager.MercenaryActive.Stay));
    }
}
