/*
 * Decides whether a quest's completion conditions are met. Each QuestCheckPackage holds one
 * condition: a kind, a target selector and a required count. allQuestAccomplishCheck ANDs every
 * package in a queue. Daily quests go to dailyAccomplishCheck, which reads per-day counters from
 * GameRecordsParams; all other quests go to questAccomplishCheck, which reads lifetime counters
 * plus live user, guild, town, building and mercenary state. For the nine territory, stigmata and
 * record kinds, both checkers ask GetGamerecordTypeByQuestComplishTypeInDailyOrGrewUp for the
 * game-record key, passing a daily flag. The class keeps no mutable state, and each result
 * reflects the GData.Instance parameters as they are at the moment of the call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameData.SQLGrowth;
using ObleFen.GameData.SQLWildMap;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameData.SQLQuest
{
    /// <summary>
    /// One immutable completion condition. The two integers mean different things depending on the
    /// accomplish type, so a package only makes sense together with that type.
    /// </summary>
    public class QuestCheckPackage
    {
        /// <summary>
        /// Selects which switch branch evaluates the package; a kind the chosen branch does not
        /// list evaluates to false.
        /// </summary>
        private readonly QuestAccomplishType m_AccomplishType;
        /// <summary>
        /// Cast per kind to a RecruitType, WildMapType, BuildType, RESOURCEINC or ARMYTYPE. For
        /// ArmyBattle it is read as 1, 0 or -1 instead.
        /// </summary>
        private readonly int m_nAccomplishTarget;
        /// <summary>
        /// Usually the threshold the counter must reach. For PlunderLevels, AttackTarget and
        /// LegionWarJoin it is instead passed as a uint argument to the record query.
        /// </summary>
        private readonly int m_nAccomplishCount;

        /// <summary>
        /// Stores the three values exactly as given, with no range check, so an out-of-range target
        /// simply matches no branch later.
        /// </summary>
        public QuestCheckPackage(QuestAccomplishType theAccomplishType, int nAccomplishTarget, int nAccomplishCount)
        {
            m_AccomplishType = theAccomplishType;
            m_nAccomplishTarget = nAccomplishTarget;
            m_nAccomplishCount = nAccomplishCount;
        }

        /// <summary>
        /// Unpacks the quest's package queue and quest type and forwards them unchanged to the
        /// queue-based overload.
        /// </summary>
        public static bool allQuestAccomplishCheck(_QUESTDATA_ theTargetQuest, global::ObleFen.GameManager.User.UserParams targetUser, global::ObleFen.GameManager.Mercenary.MercenariesParams targetMercenaries, global::ObleFen.GameManager.Mercenary.MercenaryUnit targetMercUnit,
                                                    global::ObleFen.GameManager.Town.TownParams targetTowns, List<global::ObleFen.GameManager.Build.BuildUnit> targetBuilds)
        {
            return allQuestAccomplishCheck(theTargetQuest.accomplishCheckPackages, theTargetQuest.questType, targetUser, targetMercenaries, targetMercUnit, targetTowns, targetBuilds);
        }
        
        /// <summary>
        /// The quest is complete only if every package passes. A null queue counts as not complete,
        /// while an empty queue counts as complete because the result starts at true.
        /// </summary>
        public static bool allQuestAccomplishCheck(Queue<QuestCheckPackage> theQueue, QuestType mainQuestType, global::ObleFen.GameManager.User.UserParams targetUser, global::ObleFen.GameManager.Mercenary.MercenariesParams targetMercenaries, global::ObleFen.GameManager.Mercenary.MercenaryUnit targetMercUnit,
                                                    global::ObleFen.GameManager.Town.TownParams targetTowns, List<global::ObleFen.GameManager.Build.BuildUnit> targetBuilds)
        {
            // Null is treated as failure rather than an empty condition list, so it returns false
            // instead of falling through to the true default.
            if (theQueue == null)
                return false;

            // Starting at true makes this an AND over all packages, so a single false package
            // makes the whole result false.
            bool bRet = true;

            // Only EveryDays quests are measured against daily counters; every other QuestType,
            // including unknown ones, uses lifetime counters and live state.
            switch (mainQuestType)
            {
                case QuestType.EveryDays:
                    foreach (var package in theQueue)
                    {
                        // The &= operator does not short-circuit, so each package is still
                        // evaluated after one has already failed.
                        bRet &= dailyAccomplishCheck(package, targetUser, targetMercenaries, targetMercUnit, targetTowns, targetBuilds);
                    }
                    break;
                default:
                    foreach (var package in theQueue)
                    {
                        bRet &= questAccomplishCheck(package, targetUser, targetMercenaries, targetMercUnit, targetTowns, targetBuilds);
                    }
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// Daily variant of the check. It reads only per-day counters from the GameRecordsParams
        /// singleton and does not look at the user, town, building or mercenary arguments.
        /// </summary>
        private static bool dailyAccomplishCheck(QuestCheckPackage targetPackage, global::ObleFen.GameManager.User.UserParams targetUser, global::ObleFen.GameManager.Mercenary.MercenariesParams targetMercenaries, global::ObleFen.GameManager.Mercenary.MercenaryUnit targetMercUnit,
                                                    global::ObleFen.GameManager.Town.TownParams targetTowns, List<global::ObleFen.GameManager.Build.BuildUnit> targetBuilds)
        {
            // A null package inside the queue fails, and through the AND it fails the whole quest.
            if (targetPackage == null)
                return false;

            // Kinds missing from this switch, such as UserLevel, BuildingLevel, Guild kinds or
            // ResourceProducts, leave this false, so a daily quest built on them never completes.
            bool bRet = false;
            switch (targetPackage.m_AccomplishType)
            {
                case QuestAccomplishType.None:
                    bRet = true;
                    break;
                case QuestAccomplishType.Recruit:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        // Each if tests the target against a different RecruitType and compares
                        // that type's daily counter with greater-or-equal. A target matching none
                        // of the six leaves the result false.
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Normal)
                        {
                            bRet = gameRecord.recruitDailyCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.GoldEx)
                        {
                            bRet = gameRecord.recruitDailyGoldExCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Gold)
                        {
                            bRet = gameRecord.recruitDailyGoldCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Crystal)
                        {
                            bRet = gameRecord.recruitDailyCrystalCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Reward)
                        {
                            bRet = gameRecord.recruitDailyRewardCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.VIP)
                        {
                            bRet = gameRecord.recruitDailyVIPCount >= targetPackage.m_nAccomplishCount;
                        }
                    }
                    break;
                // Completes when the daily adventure count reaches the required count, for example
                // 3 adventures against a count of 3.
                case QuestAccomplishType.AdventureCount:
                {
                    GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                    bRet = gameRecord.dailyAdventureCount >= targetPackage.m_nAccomplishCount;
                }
                    break;
            // The three skill kinds each compare one daily success counter (learn, rank up or
            // delete) with greater-or-equal.
            case QuestAccomplishType.MercenarySkillAdd:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.mercenariesSkillLearnSuccessDailyCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                case QuestAccomplishType.MercenarySkillLevelUp:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.mercenariesSkillRankUpSuccessDailyCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                case QuestAccomplishType.MercenarySkillDelete:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.mercenariesSkillDeleteDailyCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                // The target picks the wild map type, 0 is passed as the second argument, and the
                // returned daily success count must reach the required count.
                case QuestAccomplishType.PlunderCount:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.dailyPlunderSuccessCount((global::ObleFen.GameData.SQLWildMap.WildMapType)targetPackage.m_nAccomplishTarget, 0) >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                // Here the count is passed as the second, uint argument to the plunder query, and
                // any non-zero result completes the package. The threshold is therefore fixed at
                // one success.
                case QuestAccomplishType.PlunderLevels:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.dailyPlunderSuccessCount((global::ObleFen.GameData.SQLWildMap.WildMapType)targetPackage.m_nAccomplishTarget, (uint)targetPackage.m_nAccomplishCount) > 0;
                    }
                    break;
                // The count is passed as the stage argument, and a single daily clear reported for
                // it is enough.
                case QuestAccomplishType.AttackTarget:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.dailyArmyBattleStageClearCount((uint)targetPackage.m_nAccomplishCount) > 0;
                    }
                    break;
                // Clears and failures for the given stage are added, so taking part once on the
                // day completes the package whatever the outcome.
                case QuestAccomplishType.LegionWarJoin:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = (gameRecord.dailyArmyBattleStageClearCount((uint)targetPackage.m_nAccomplishCount) + 
                                gameRecord.dailyArmyBattleStageFailureCount((uint)targetPackage.m_nAccomplishCount)) > 0;
                    }

                    break;
                // The target chooses what is counted: 1 counts clears, 0 counts failures and -1
                // counts both. Any other target matches no inner case and leaves the result false.
                case QuestAccomplishType.ArmyBattle:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        switch(targetPackage.m_nAccomplishTarget)
                        {
                            case 1:
                                {
                                    // The comparison is strictly greater, so with a count of 3 the
                                    // package needs 4 daily clears and 3 is not enough.
                                    bRet = gameRecord.dailyArmyBattleStageClearCount(0) > (uint)targetPackage.m_nAccomplishCount;
                                }
                                break;
                            case 0:
                                {
                                    bRet = gameRecord.dailyArmyBattleStageFailureCount(0) > (uint)targetPackage.m_nAccomplishCount;
                                }
                                break;
                            case -1:
                                {
                                    bRet = gameRecord.dailyArmyBattleStageClearCount(0) + gameRecord.dailyArmyBattleStageFailureCount(0) > (uint)targetPackage.m_nAccomplishCount;
                                }
                                break;
                        }
                    }
                    break;
                // The target is cast to an army type, and the daily conscript count for it (second
                // argument 0) must reach the required count.
                case QuestAccomplishType.ForceNum:
                {
                    var gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                    var sqlArmyType = (global::ObleFen.GameData.SQLUnit.ARMYTYPE)targetPackage.m_nAccomplishTarget;
                    var conscriptsCount = gameRecord.getDailyMilitaryConscriptsCount(sqlArmyType, 0);
                    bRet = conscriptsCount >= targetPackage.m_nAccomplishCount;
                }
                break;
                // Adds up six daily world attack and occupy counters, covering the town and each
                // wild-land kind, into one number.
                case QuestAccomplishType.WorldBattleWinCount:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        List<GAMERECORDTYPEPARAMS> list = new List<GAMERECORDTYPEPARAMS>();
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldtownleveltotalcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildemptyleveltotalcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildfoodleveltotalcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildmaterialleveltotalcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwaterleveltotalcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwoodleveltotalcount);
                        // The sum of Param1 values is compared with greater-or-equal. For example,
                        // 2 town results plus 3 wood results give 5, which meets a count of 5.
                        uint nVisitLeaderBoardParams1 = gameRecord.GetGameReocrdParam1SumByTypeArray(list.ToArray());
                        bRet = nVisitLeaderBoardParams1 >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                // These nine kinds share one path: each is mapped to a game-record key and that
                // record's Param1 is compared with the required count.
                case QuestAccomplishType.TerritoryCount:
                case QuestAccomplishType.StigmataCount:
                case QuestAccomplishType.CountryTerritoryCount:
                case QuestAccomplishType.CountryStigmataCount:
                case QuestAccomplishType.StigmataAttackWinCount:
                case QuestAccomplishType.StigmataDefenceWinCount:
                case QuestAccomplishType.RecordDay:
                case QuestAccomplishType.RecordMonth:
                case QuestAccomplishType.RecordCountry: {
                    GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                    // Passing true selects the daily record key for the kind.
                    var gr = GetGamerecordTypeByQuestComplishTypeInDailyOrGrewUp(targetPackage.m_AccomplishType, true);
                    // If no key is mapped, the value is taken as 0. The package then passes only
                    // when the required count is 0 or less.
                    var v = gr == GAMERECORDTYPEPARAMS.NonDefine ? 0 : gameRecord.GetGameRecordParam1ByType(gr);

                    bRet = v >= targetPackage.m_nAccomplishCount;
                    break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Lifetime variant of the check. It reads total counters from GameRecordsParams and also
        /// the live user, mercenary unit, guild, town and building state passed in or fetched from
        /// GData.
        /// </summary>
        private static bool questAccomplishCheck(QuestCheckPackage targetPackage, global::ObleFen.GameManager.User.UserParams targetUser, global::ObleFen.GameManager.Mercenary.MercenariesParams targetMercenaries, global::ObleFen.GameManager.Mercenary.MercenaryUnit targetMercUnit,
                                                    global::ObleFen.GameManager.Town.TownParams targetTowns, List<global::ObleFen.GameManager.Build.BuildUnit> targetBuilds)
        {
            if (targetPackage == null)
                return false;

            // Stays false for any kind not handled below and for every branch whose data is null
            // or missing.
            bool     bRet             = false;
            switch (targetPackage.m_AccomplishType)
            {
                case QuestAccomplishType.None:
                    bRet = true;
                    break;
                // Same selection as the daily recruit branch, but against lifetime totals, so
                // recruits from earlier days also count.
                case QuestAccomplishType.Recruit:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Normal)
                        {
                            bRet = gameRecord.recruitTotalCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.GoldEx)
                        {
                            // Every recruit type compares the lifetime total with greater-or-equal,
                            // so a count of 5 is satisfied at 5 recruits, as with Normal.
                            bRet = gameRecord.recruitGoldExTotalCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Gold)
                        {
                            bRet = gameRecord.recruitGoldTotalCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Crystal)
                        {
                            bRet = gameRecord.recruitCrystalTotalCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.Reward)
                        {
                            bRet = gameRecord.recruitRewardTotalCount >= targetPackage.m_nAccomplishCount;
                        }
                        if ((RecruitType)targetPackage.m_nAccomplishTarget == RecruitType.VIP)
                        {
                            bRet = gameRecord.recruitVIPTotalCount >= targetPackage.m_nAccomplishCount;
                        }
                    }
                    break;
                // Compares the lifetime adventure total with the required count.
                case QuestAccomplishType.AdventureCount:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.totalAdventureCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                case QuestAccomplishType.MercenarySkillAdd:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.mercenariesSkillLearnSuccessTotalCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                case QuestAccomplishType.MercenarySkillLevelUp:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.mercenariesSkillRankUpSuccessTotalCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                case QuestAccomplishType.MercenarySkillDelete:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.mercenariesSkillDeleteTotalCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                // Same call shape as the daily plunder count, using the lifetime success counter
                // for the chosen wild map type.
                case QuestAccomplishType.PlunderCount:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.totalPlunderSuccessCount((global::ObleFen.GameData.SQLWildMap.WildMapType)targetPackage.m_nAccomplishTarget, 0) >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                // The count again acts as the second query argument, and one lifetime success
                // reported for it is enough.
                case QuestAccomplishType.PlunderLevels:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.totalPlunderSuccessCount((global::ObleFen.GameData.SQLWildMap.WildMapType)targetPackage.m_nAccomplishTarget, (uint)targetPackage.m_nAccomplishCount) > 0;
                    }
                    break;
                // The count names the stage, and any lifetime clear of it completes the package.
                case QuestAccomplishType.AttackTarget:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = gameRecord.totalArmyBattleStageClearCount((uint)targetPackage.m_nAccomplishCount) > 0;
                    }
                    break;
                // Same 1, 0 and -1 selection as the daily branch, using lifetime totals. A count
                // of 10 with target -1 needs clears plus failures of at least 11.
                case QuestAccomplishType.ArmyBattle:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        switch (targetPackage.m_nAccomplishTarget)
                        {
                            case 1:
                                {
                                    bRet = gameRecord.totalArmyBattleStageClearCount(0) > (uint)targetPackage.m_nAccomplishCount;
                                }
                                break;
                            case 0:
                                {
                                    bRet = gameRecord.totalArmyBattleStageFailureCount(0) > (uint)targetPackage.m_nAccomplishCount;
                                }
                                break;
                            case -1:
                                {
                                    bRet = (gameRecord.totalArmyBattleStageClearCount(0) + gameRecord.totalArmyBattleStageFailureCount(0)) > (uint)targetPackage.m_nAccomplishCount;
                                }
                                break;
                        }
                    }
                    break;
                // Any lifetime clear or failure on the stage named by the count completes the
                // package.
                case QuestAccomplishType.LegionWarJoin:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        bRet = (gameRecord.totalArmyBattleStageClearCount((uint)targetPackage.m_nAccomplishCount) +
                                gameRecord.totalArmyBattleStageFailureCount((uint)targetPackage.m_nAccomplishCount)) > 0;
                    }

                    break;
                // Reads the mercenary unit passed in by the caller. A null unit leaves false,
                // otherwise its uNiceValue must reach the required count.
                case QuestAccomplishType.MercenaryImpression:
                    {
                        if (targetMercUnit != null && targetMercUnit.uNiceValue >= targetPackage.m_nAccomplishCount)
                            bRet = true;
                    }
                    break;
                // The guild comes from GData; a null guild result leaves false, otherwise its
                // member count must reach the required count.
                case QuestAccomplishType.GuildMembersNum:
                    {
                        GuildUnit targetGuild = GData.Instance.GetParam<GuildUnit>();
                        if(targetGuild != null && targetGuild.nMembercount >= targetPackage.m_nAccomplishCount)
                                bRet = true;
                    }
                    break;
                // Compares the guild's level with the required count; a null guild result leaves
                // false.
                case QuestAccomplishType.GuildLevel:
                    {
                        GuildUnit targetGuild = GData.Instance.GetParam<GuildUnit>();
                        if (targetGuild != null && targetGuild.nLevel >= targetPackage.m_nAccomplishCount)
                            bRet = true;
                    }
                    break;
                // Uses the player's guild member record rather than the guild, so it is that
                // member's current contribution that is compared.
                case QuestAccomplishType.GuildContribution:
                    {
                        GuildMemberUnit targetGuildMember = GData.Instance.GetParam<GuildMemberUnit>();
                        if (targetGuildMember != null && targetGuildMember.currentContribution >= targetPackage.m_nAccomplishCount)
                            bRet = true;
                    }
                    break;
                // Completes if any one building of the target type has reached the required level.
                // Buildings without building data are skipped.
                case QuestAccomplishType.BuildingLevel:
                    BuildType targetBuildType = (BuildType)targetPackage.m_nAccomplishTarget;
                    foreach (var value in targetBuilds)
                    {
                        if (value.buildingData == null)
                            continue;
                        if (value.buildingData.type != targetBuildType)
                            continue;
                        if (value.buildinglevel >= targetPackage.m_nAccomplishCount)
                        {
                            bRet = true;
                            // This break only leaves the foreach; the break after the loop ends
                            // the switch case.
                            break;
                        }
                    }
                    break;
                // Counts every building of the target type, skipping those without building data.
                // For example, three farms against a count of 2 pass.
                case QuestAccomplishType.BuildingNum:
                    BuildType targetBuildType2 = (BuildType)targetPackage.m_nAccomplishTarget;
                    int nBuildingCount = 0;
                    foreach (var value in targetBuilds)
                    {
                        if (value.buildingData == null)
                            continue;
                        if (value.buildingData.type != targetBuildType2)
                            continue;
                        nBuildingCount++;
                    }
                    if (nBuildingCount >= targetPackage.m_nAccomplishCount)
                    {
                        bRet = true;
                    }
                    break;
                // Adds the chosen resource's output over all towns. Null towns leave false.
                case QuestAccomplishType.ResourceProducts:
                    {
                        if (targetTowns != null)
                        {
                            RESOURCEINC targetResourceType = (RESOURCEINC)targetPackage.m_nAccomplishTarget;
                            int                     nResourceIncProduct = 0;
                            foreach (var value in targetTowns.GetAll())
                            {
                                // A target outside the four resource kinds adds nothing, so the
                                // sum stays 0.
                                switch (targetResourceType)
                                {
                                    case RESOURCEINC.foodinc:
                                        nResourceIncProduct += value.nFoodOutput;
                                        break;
                                    case RESOURCEINC.waterinc:
                                        nResourceIncProduct += value.nWaterOutput;
                                        break;
                                    case RESOURCEINC.woodinc:
                                        nResourceIncProduct += value.nWoodOutput;
                                        break;
                                    case RESOURCEINC.materialinc:
                                        nResourceIncProduct += value.nMaterialOutput;
                                        break;
                                }
                            }
                            // The comparison is strictly greater, so a count of 100 needs a total
                            // output of at least 101.
                            bRet = nResourceIncProduct > targetPackage.m_nAccomplishCount;
                        }
                    }
                    break;
                // Uses the lifetime conscript total for the army type, with the same 0 second
                // argument as the daily branch.
                case QuestAccomplishType.ForceNum:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        global::ObleFen.GameData.SQLUnit.ARMYTYPE sqlArmyType = (global::ObleFen.GameData.SQLUnit.ARMYTYPE)targetPackage.m_nAccomplishTarget;
                        uint uConscriptsCount = gameRecord.getTotalMilitaryConscriptsCount(sqlArmyType, 0);
                        bRet = uConscriptsCount >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                // Compares the user's level with the required count; a null user leaves false.
                case QuestAccomplishType.UserLevel:
                {
                    if (targetUser != null && targetUser.uLevel >= targetPackage.m_nAccomplishCount)
                        bRet = true;
                }
                    break;
                // Compares the user's prestige with the required count; a null user leaves false.
                case QuestAccomplishType.UserPrestige:
                {
                    if (targetUser != null && targetUser.nPrestige >= targetPackage.m_nAccomplishCount)
                        bRet = true;
                }
                    break;
                // The population counted is the people living in the towns plus troops counted by
                // getMilitaryCount plus the uParam1 of every Occupy mercenary activity.
                case QuestAccomplishType.UserCityPeople:
                    {
                        GameRecordsParams       gameRecord      = GData.Instance.GetParam<GameRecordsParams>();
                        MercenariesActivitiesParams activityParams  = GData.Instance.GetParam<MercenariesActivitiesParams>();
                        if (targetTowns != null)
                        {
                            // Towns are summed in uint. The final compare of a uint with the int
                            // count is done in long, so a negative count is always met.
                            uint uCurrentTownPeopleCount = 0;
                            foreach (var value in targetTowns.GetAll())
                            {
                                uCurrentTownPeopleCount += value.uAllPeople;
                            }
                            // A null GameRecordsParams counts as 0 here, and ARMYTYPE.None with 0
                            // is passed to get a single military figure.
                            uint uTrainningCount = (uint)(gameRecord == null ? 0 : gameRecord.getMilitaryCount(ObleFen.GameData.SQLUnit.ARMYTYPE.None, 0));
                            uint uActivityCount = 0;
                            if (activityParams != null)
                            {
                                foreach (var activity in activityParams.GetAll())
                                {
                                    // Only activities in the Occupy state add their uParam1;
                                    // others are ignored.
                                    if (activity.type == MERCENARYSTATE.Occupy)
                                        uActivityCount += activity.uParam1;
                                }
                            }
                            // For example, towns of 300 and 200 people, 50 troops and one Occupy
                            // activity of 25 give 575, which meets a count of 500.
                            bRet = (uTrainningCount + uCurrentTownPeopleCount + uActivityCount) >= targetPackage.m_nAccomplishCount;
                        }
                    }
                    break;
                // This checks each town's own cap rather than a sum: one town whose uMaxPeople
                // reaches the count is enough.
                case QuestAccomplishType.UserCityPeopleLimit:
                {
                    if (targetTowns != null)
                    {
                        foreach (var value in targetTowns.GetAll())
                        {
                            if (value.uMaxPeople >= targetPackage.m_nAccomplishCount)
                            {
                                bRet = true;
                                break;
                            }
                        }
                    }
                }
                break;
                // Same six-counter sum as the daily branch, but using the non-daily record keys.
                case QuestAccomplishType.WorldBattleWinCount:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        List<GAMERECORDTYPEPARAMS> list = new List<GAMERECORDTYPEPARAMS>();
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldtownlevelcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildemptylevelcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildfoodlevelcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildmateriallevelcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwaterlevelcount);
                        list.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwoodlevelcount);
                        uint nVisitLeaderBoardParams1 = gameRecord.GetGameReocrdParam1SumByTypeArray(list.ToArray());
                        bRet = nVisitLeaderBoardParams1 >= targetPackage.m_nAccomplishCount;
                    }
                    break;
                
                // Same shared record lookup as the daily branch, with the daily flag set to false.
                case QuestAccomplishType.TerritoryCount:
                case QuestAccomplishType.StigmataCount:
                case QuestAccomplishType.CountryTerritoryCount:
                case QuestAccomplishType.CountryStigmataCount:
                case QuestAccomplishType.StigmataAttackWinCount:
                case QuestAccomplishType.StigmataDefenceWinCount:
                case QuestAccomplishType.RecordDay:
                case QuestAccomplishType.RecordMonth:
                case QuestAccomplishType.RecordCountry:
                    {
                        GameRecordsParams gameRecord = GData.Instance.GetParam<GameRecordsParams>();
                        // Passing false selects the lifetime or win-based record key for the kind.
                        var gr = GetGamerecordTypeByQuestComplishTypeInDailyOrGrewUp(targetPackage.m_AccomplishType, false);
                        var v = gr == GAMERECORDTYPEPARAMS.NonDefine ? 0 : gameRecord.GetGameRecordParam1ByType(gr);

                        bRet = v >= targetPackage.m_nAccomplishCount;
                        break;
                    }
            }

            return bRet;
        }

        /// <summary>
        /// Maps a quest kind to the game-record key to read, picking the daily key when bDaily is
        /// true and the other key otherwise.
        /// </summary>
        private static GAMERECORDTYPEPARAMS GetGamerecordTypeByQuestComplishTypeInDailyOrGrewUp(QuestAccomplishType type, bool bDaily) {

            // Kinds outside the nine cases return NonDefine, which both callers turn into a value
            // of 0.
            GAMERECORDTYPEPARAMS g = GAMERECORDTYPEPARAMS.NonDefine;
            switch (type) {
                case QuestAccomplishType.TerritoryCount:
                   g = bDaily ? GAMERECORDTYPEPARAMS.dailycontrolterritorycount : GAMERECORDTYPEPARAMS.gameoverwincontrolterritorycount;
                   break;
                case QuestAccomplishType.StigmataCount:
                    g = bDaily ? GAMERECORDTYPEPARAMS.occupystigmacount : GAMERECORDTYPEPARAMS.occupystigmagewinplot;
                    break;
                case QuestAccomplishType.CountryTerritoryCount:
                    g = bDaily ? GAMERECORDTYPEPARAMS.occupycountryterritorycount : GAMERECORDTYPEPARAMS.occupywincountryterritorycount;
                    break;
                case QuestAccomplishType.CountryStigmataCount:
                    g = bDaily ? GAMERECORDTYPEPARAMS.occupycountrystigmacount : GAMERECORDTYPEPARAMS.occupywincountrystigmacount;
                    break;
                case QuestAccomplishType.StigmataAttackWinCount:
                    g = bDaily ? GAMERECORDTYPEPARAMS.dailycontrolstigmaattack : GAMERECORDTYPEPARAMS.totalcontrolstigmaattack;
                    break;
                case QuestAccomplishType.StigmataDefenceWinCount:
                    g = bDaily ? GAMERECORDTYPEPARAMS.dailycontrolstigmadefence : GAMERECORDTYPEPARAMS.totalcontrolstigmadefence;
                    break;
                case QuestAccomplishType.RecordDay:
                    // The three Record kinds map to max-style records: daily maxima when bDaily is
                    // true and win-based maxima otherwise.
                    g = bDaily ? GAMERECORDTYPEPARAMS.maxdailycontrolterritorycount : GAMERECORDTYPEPARAMS.maxwincontrolterritorycount;
                    break;
                case QuestAccomplishType.RecordMonth:
                    g = bDaily ? GAMERECORDTYPEPARAMS.maxdailyoccupycount : GAMERECORDTYPEPARAMS.maxdailyoccupywincount;
                    break;
                case QuestAccomplishType.RecordCountry:
                    g = bDaily ? GAMERECORDTYPEPARAMS.maxdailycountryoccupycount : GAMERECORDTYPEPARAMS.maxdailycountryoccupywincount;
                    break;
            }
            return g;
        }
    }
}
