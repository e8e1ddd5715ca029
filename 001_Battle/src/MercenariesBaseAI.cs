/*
 * Plays one AI turn for the mercenary side of the BattleManager on the same object, as a
 * flag-driven sequence. StartAIFlows sets Process plus four step flags. Each SelfUpdate runs only
 * the first pending step in the order select, search, move, attack, and clearing that step through
 * the property schedules the next pass. The move step clears its flag only in the walk animation
 * callback, so the chain pauses during the animation. The static helpers pick the unit to act, its
 * nearest enemy and where to move, using Manhattan tile distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager;
using ObleFen.GameData;
using ObleFen.Utilities.Common;
using ObleFen.GameManager.Mercenary;

[RequireComponent(typeof(BattleManager))]
[AddComponentMenu("")]
public class MercenariesBaseAI : MonoBehaviour
{
    /// <summary>
    /// Init is zero, so the flag checks compare a masked value against Init to mean "no bit set".
    /// ReStartLoop is the four step bits together.
    /// </summary>
    [Flags]
    public enum AIFlows
    {
        Init = 0 << 0,
        Process = 1 << 0,
        SelectActivity = 1 << 1,
        SearchEnemy = 1 << 2,
        MoveToTargetPosition = 1 << 3,
        TryToAttackTarget = 1 << 4,
        ReStartLoop = SelectActivity | SearchEnemy | MoveToTargetPosition | TryToAttackTarget,
    };

    [HideInInspector]
    AIFlows m_ControllAIFlows;
    /// <summary>
    /// Writing through this property schedules a SelfUpdate on the next Update. Writes made
    /// directly to the field, as in the parameterless FinishAIFlows, do not.
    /// </summary>
    AIFlows controllAIFlows
    {
        get
        {
            return m_ControllAIFlows;
        }
        set
        {
            m_ControllAIFlows = value;
            m_bSetNeedUpdate = true;
        }
    }

    [HideInInspector]
    MercenaryUnitBox m_CurrentControllMercenary;

    [HideInInspector]
    MercenaryUnitBox m_TargetMercenary;

    [HideInInspector]
    bool m_bStarted;

    [HideInInspector]
    bool m_bSetNeedUpdate;

    /// <summary>
    /// True if any of the given bits is set, not necessarily all of them.
    /// </summary>
    public bool AIFlowsContain(AIFlows containFlows)
    {
        return ((m_ControllAIFlows & containFlows) != AIFlows.Init);
    }

    public bool isAIFlowsStart()
    {
        return ((m_ControllAIFlows & AIFlows.Process) != AIFlows.Init);
    }

    /// <summary>
    /// Clears Process without scheduling a pass. Any later SelfUpdate then returns early until
    /// StartAIFlows runs again.
    /// </summary>
    public void FinishAIFlows()
    {
        m_ControllAIFlows &= ~(AIFlows.Process);
    }

    /// <summary>
    /// Goes through the property, so clearing a step also queues the pass that runs the next
    /// pending step.
    /// </summary>
    public void FinishAIFlows(AIFlows finishFlows)
    {
        controllAIFlows = controllAIFlows & ~(finishFlows);
    }

    /// <summary>
    /// Replaces all flags, discarding any leftover step state from a previous turn.
    /// </summary>
    public void StartAIFlows()
    {
        controllAIFlows = AIFlows.Process | AIFlows.ReStartLoop;
    }

    /// <summary>
    /// Re-adds the four step bits but leaves Process as it is, so nothing runs if Process was
    /// cleared.
    /// </summary>
    public void RestartAIFlows()
    {
        controllAIFlows |= AIFlows.ReStartLoop;
    }

    void Start()
    {
        m_bStarted = true;

        SelfUpdate();
    }

    void Update()
    {
        if (m_bSetNeedUpdate)
        {
            SelfUpdate();
        }
    }

    /// <summary>
    /// Before Start has run, a call only marks an update as needed. Update then retries it once
    /// Start has set m_bStarted.
    /// </summary>
    void SelfUpdate()
    {
        if (!m_bStarted)
        {
            m_bSetNeedUpdate = true;
            return;
        }

        m_bSetNeedUpdate = false;

        var currentBattle = this.GetComponent<BattleManager>();
        MercenariesManagerUI currentMercenariesManager = currentBattle.currentMercenariesManager;
        RoundsManager theMercenariesRoundsManager = currentMercenariesManager.roundsManager;

        // With no flags or without Process, the pass does nothing.
        if (m_ControllAIFlows == AIFlows.Init || !isAIFlowsStart())
        {
            return;
        }

        if (AIFlowsContain(AIFlows.SelectActivity))
        {
            m_CurrentControllMercenary = null;
            m_TargetMercenary = null;

            m_CurrentControllMercenary = selectActivityMercenary(currentMercenariesManager.allActivableMercenaryUnit);
            FinishAIFlows(AIFlows.SelectActivity);
        }
        else if (AIFlowsContain(AIFlows.SearchEnemy))
        {
            // If no unit was selected, this step still finishes. The move step then gets null and
            // skips, and the attack step takes its else branch, which ends the turn.
            if (m_CurrentControllMercenary != null)
            {
                // Marks the unit as checked and as the rounds manager's operated unit before its
                // activable area is shown.
                m_CurrentControllMercenary.mercenaryUnitCheckbox.isChecked = true;
                theMercenariesRoundsManager.currentOperateMercenaryUnit = m_CurrentControllMercenary;

                m_TargetMercenary = selectTargetEnemy(currentBattle.otherMercenariesManagers, m_CurrentControllMercenary, currentMercenariesManager);

                theMercenariesRoundsManager.showMercenaryAllActivableArea(m_CurrentControllMercenary);
            }
            FinishAIFlows(AIFlows.SearchEnemy);
        }
        else if (AIFlowsContain(AIFlows.MoveToTargetPosition))
        {
            var selectMovePos = selectMovePosition(m_CurrentControllMercenary, m_TargetMercenary, currentMercenariesManager);
            // No position is returned when the attacker, the target or their battle objects are
            // missing, and the move is skipped.
            if (selectMovePos == null)
            {
                FinishAIFlows(AIFlows.MoveToTargetPosition);
                return;
            }

            theMercenariesRoundsManager.showMercenaryMoveArea();
            // Sets the Move flag and target. The flag is not cleared here, so no further pass runs
            // until the move's finish call starts the WALK animation and clears the flag in its
            // callback.
            theMercenariesRoundsManager.mercenaryActiveFlags |= RoundsManager.MercenaryActive.Move;
            theMercenariesRoundsManager.moveTarget = selectMovePos;

            theMercenariesRoundsManager.finishCall = () =>
                {
                    var targetMercenaryBattleObject = theMercenariesRoundsManager.currentOperateMercenaryUnit.mercenaryBattleObject;
                    if (targetMercenaryBattleObject != null)
                    {
                        targetMercenaryBattleObject.swapMercenaryActive(SQLMercenary.AnimationType.WALK, () =>
                        {
                            FinishAIFlows(AIFlows.MoveToTargetPosition);
                        });
                    }
                };
        }
        else if (AIFlowsContain(AIFlows.TryToAttackTarget))
        {
            SQLUnit.AbilityPackage abilityPackage = null;
            if (m_CurrentControllMercenary != null && m_CurrentControllMercenary.mercenaryForce != null)
            {
                abilityPackage = m_CurrentControllMercenary.mercenaryForce.abilityPackage;
            }

            // Stay is added whether or not an attack follows.
            theMercenariesRoundsManager.mercenaryActiveFlags |= RoundsManager.MercenaryActive.Stay;
            // Attacks only when the target's tile lies in the attack area seen from the attacker's
            // current tile. In this branch the step flag stays set, so the flow waits until other
            // code writes the flags.
            if (m_TargetMercenary != null && m_TargetMercenary.mercenaryBattleObject != null
                && m_CurrentControllMercenary != null && m_CurrentControllMercenary.mercenaryBattleObject != null
                && abilityPackage != null
                && abilityPackage.isInAttackArea(m_TargetMercenary.mercenaryBattleObject.currentMapUnit.battleMapUnit, m_CurrentControllMercenary.mercenaryBattleObject.currentMapUnit.battleMapUnit))
            {
                theMercenariesRoundsManager.showMercenaryAttackArea();
                theMercenariesRoundsManager.LoadBattleAnim(m_TargetMercenary.mercenaryBattleObject.currentUnitBox,
                    m_CurrentControllMercenary.mercenaryBattleObject.currentUnitBox, false);
            }
            else
            {
                // With no attack possible, the step is cleared and the rounds manager's
                // end-of-action pushes run in order, then the map's highlighted areas are reset.
                FinishAIFlows(AIFlows.TryToAttackTarget);

                theMercenariesRoundsManager.pushActive();
                theMercenariesRoundsManager.pushCancel();
                theMercenariesRoundsManager.pushUnselected();
                theMercenariesRoundsManager.pushDisable();

                currentBattle.battleMapObject.resetMapActiveArea();
            }
        }
    }
    #region statics methods

    /// <summary>
    /// The predicate accepts every entry, so this returns the first list element, or null for a
    /// null or empty list.
    /// </summary>
    public static MercenaryUnitBox selectActivityMercenary(List<MercenaryUnitBox> activableMercenariesList)
    {
        if (activableMercenariesList != null && activableMercenariesList.Count > 0)
        {
            return activableMercenariesList.Find((theTarget) =>
                {
                    return true;
                });
        }

        return null;
    }

    /// <summary>
    /// Takes the first other manager that has units and a different mercenariesType, then the enemy
    /// closest to the attacker by summed tile differences. For an attacker at (2,3) with enemies at
    /// (5,3), (3,5) and (2,4), the distances are 3, 3 and 1, so (2,4) is chosen.
    /// </summary>
    public static MercenaryUnitBox selectTargetEnemy(List<MercenariesManagerUI> otherMercenariesManager, MercenaryUnitBox mercenaryAttacker, MercenariesManagerUI battleManager)
    {
        if (otherMercenariesManager == null || battleManager == null
            || mercenaryAttacker == null || mercenaryAttacker.mercenaryBattleObject == null)
        {
            return null;
        }

        var enemyManager = otherMercenariesManager.Find((theSelected) =>
            {
                return theSelected.allMercenaryUnitBox.Count > 0 && battleManager.mercenariesType != theSelected.mercenariesType;
            });

        if (enemyManager == null)
        {
            return null;
        }

        SQLMapBattle._MAPBATTLEDATA_ attackerBattlePosition = mercenaryAttacker.mercenaryBattleObject.currentMapUnit.battleMapUnit;
        MercenaryUnitBox targetMercenary = null;
        foreach (var mercenaryUnitBoxRes in enemyManager.allMercenaryUnitBox)
        {
            // Entries without a battle object are skipped and never become the target.
            if (mercenaryUnitBoxRes == null || mercenaryUnitBoxRes.mercenaryBattleObject == null)
            {
                continue;
            }

            if (targetMercenary == null)
            {
                targetMercenary = mercenaryUnitBoxRes;
            }
            else
            {
                SQLMapBattle._MAPBATTLEDATA_ searchBattlePosition = mercenaryUnitBoxRes.mercenaryBattleObject.currentMapUnit.battleMapUnit;

                int yOffSet = Mathf.Abs(attackerBattlePosition.tileX - searchBattlePosition.tileX);
                int xOffSet = Mathf.Abs(attackerBattlePosition.tileY - searchBattlePosition.tileY);
                
                SQLMapBattle._MAPBATTLEDATA_ targetBattlePosition = targetMercenary.mercenaryBattleObject.currentMapUnit.battleMapUnit;
                
                int yOffSetC = Mathf.Abs(attackerBattlePosition.tileX - targetBattlePosition.tileX);
                int xOffSetC = Mathf.Abs(attackerBattlePosition.tileY - targetBattlePosition.tileY);

                // The candidate and the current best are both measured from the attacker; the
                // first one found wins ties.
                if (yOffSet + xOffSet < yOffSetC + xOffSetC)
                {
                    targetMercenary = mercenaryUnitBoxRes;
                }
            }
        }

        return targetMercenary;
    }

    /// <summary>
    /// First takes the first movable tile, in list order, from which the enemy is in attack range.
    /// Otherwise it takes the movable tile nearest the enemy. It returns null when the movable area
    /// is empty.
    /// </summary>
    public static BattleMapUnit selectMovePosition(MercenaryUnitBox mercenaryAttacker, MercenaryUnitBox mercenaryEnemy, MercenariesManagerUI battleManager)
    {
        if (battleManager == null || mercenaryAttacker == null || mercenaryAttacker.mercenaryBattleObject == null
            || mercenaryEnemy == null || mercenaryEnemy.mercenaryBattleObject == null)
        {
            return null;
        }

        RoundsManager theMercenariesRoundsManager = battleManager.roundsManager;
        SQLUnit.AbilityPackage mercenaryAbilityPackage = mercenaryAttacker.mercenaryForce.abilityPackage;

        var enemyPosition = mercenaryEnemy.mercenaryBattleObject.currentMapUnit.battleMapUnit;

        BattleMapUnit targetMercenaryMovePosition = null;
        var targetMercenaryMovableAreaList = theMercenariesRoundsManager.getAllMercenaryMovableArea(mercenaryAttacker);
        foreach (var mercenaryMovableRes in targetMercenaryMovableAreaList)
        {
            // The target position comes first and the standing tile second, the same order used
            // for the attack check in SelfUpdate.
            if (mercenaryAbilityPackage.isInAttackArea(enemyPosition, mercenaryMovableRes.battleMapUnit))
            {
                targetMercenaryMovePosition = mercenaryMovableRes;
                break;
            }
        }

        // For an enemy at (10,10) with movable tiles (4,4) and (6,5), the distances are 12 and 9,
        // so (6,5) is chosen.
        if (targetMercenaryMovePosition == null)
        {
            foreach (var mercenaryMovableRes in targetMercenaryMovableAreaList)
            {
                if (targetMercenaryMovePosition == null)
                {
                    targetMercenaryMovePosition = mercenaryMovableRes;
                }
                else
                {
                    var searchBattlePosition = mercenaryMovableRes.battleMapUnit;

                    int yOffSet = Mathf.Abs(enemyPosition.tileX - searchBattlePosition.tileX);
                    int xOffSet = Mathf.Abs(enemyPosition.tileY - searchBattlePosition.tileY);

                    var targetBattlePosition = targetMercenaryMovePosition.battleMapUnit;

                    int yOffSetC = Mathf.Abs(enemyPosition.tileX - targetBattlePosition.tileX);
                    int xOffSetC = Mathf.Abs(enemyPosition.tileY - targetBattlePosition.tileY);

                    if (yOffSet + xOffSet < yOffSetC + xOffSetC)
                    {
                        targetMercenaryMovePosition = mercenaryMovableRes;
                    }
                }
            }
        }

        return targetMercenaryMovePosition;
    }

    #endregion
}
