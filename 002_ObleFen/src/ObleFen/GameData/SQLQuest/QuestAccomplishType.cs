namespace ObleFen.GameData.SQLQuest
{
    /// <summary>
    /// Values run 1 to 54 without gaps, with None = 0, so new kinds go after 54. Several members
    /// are marked unused in their comments but still hold their numbers. The text after each slash
    /// gives the form of the progress code. For example, BuildingLevel is "B{BuildID}.{level}", so
    /// building 3 at level 5 reads "B3.5". PlunderCount is "PA.{count}", so four plunders read
    /// "PA.4". List forms join IDs with commas, as in OccupiedLevels "OCL.{ids}", e.g. "OCL.2,7".
    /// Recruit packs four fields: past count + 1, type, call type, and a session count that starts
    /// at 1. Its type uses 0 for all kinds, while MercenaryTrade uses -1 for all kinds and 0 to 4
    /// for resources, so the two scales differ. The record group ends with RecordDay, RecordMonth
    /// and RecordCountry as codes BR1 to BR3, in step with the daily, monthly and country ranking
    /// scripts.
    /// </summary>
    public enum QuestAccomplishType
    {
        /// <summary>
        /// 無設定項目
        /// </summary>
        None = 0,
        /// <summary>
        /// 領域建築等級達成 / B{BuildID}.{level}
        /// </summary>
        BuildingLevel = 1,
        /// <summary>
        /// 全部建築數量達成 / A{BuildID}.{count}
        /// </summary>
        BuildingNum = 2,
        /// <summary>
        /// 資源生產 -未用-
        /// </summary>
        ResourceProducts = 3,
        /// <summary>
        /// 龍騎士數量 -未用-
        /// </summary>
        ForceNum = 4,
        /// <summary>
        /// 玩家等级達成 / U{join csv of [{levels]}
        /// </summary>
        UserLevel = 5,
        /// <summary>
        /// 玩家声望{prestige} 未用
        /// </summary>
        UserPrestige = 6,
        /// <summary>
        /// 軍隊戰力達成 -未用-
        /// </summary>
        ArmyBattle = 7,
        /// <summary>
        /// 使用者城鎮人數 / P{count}
        /// </summary>
        UserCityPeople = 8,
        /// <summary>
        /// 使用者城鎮人口上限 -未用-
        /// </summary>
        UserCityPeopleLimit = 9,
        /// <summary>
        /// 玩家城鎮建物數量 -未用-
        /// </summary>
        UserCityBuild = 10,
        /// <summary>
        /// 掠奪次數 / PA.{count}
        /// </summary>
        PlunderCount = 11,
        /// <summary>
        /// 掠奪地域 / PAL.{join csv of [{targetIDs}]}
        /// </summary>
        PlunderLevels = 12,
         /// <summary>
        /// 佔領次數 / OC.{count}
        /// </summary>
        OccupiedCount = 13,
        /// <summary>
        /// 佔領地域 / OCL.{join csv of [{targetIDs}]}
        /// </summary>
        OccupiedLevels = 14,
        /// <summary>
        /// 酒馆、義塾免費次數招募-一般招募(SR以下) 0:全種類 1:金幣(少量招募) 2:金幣(大量招募) 3:水晶(少量招募) 4:水晶(大量招募) / R.{過往招募次數+1}.{type}.{callType}.{營業次數:1~}
        /// </summary>
        Recruit = 15,
        /// <summary>
        /// 酒馆、義塾派遣特定的担当系統(音樂 or 冒險) for 探索 / E1.{join csv of [{targedIDs}]}
        /// </summary>
        Expedition = 16,
        /// <summary>
        /// 傭兵等級 / M.{level}
        /// </summary>
        MercenaryLevel = 17,
        /// <summary>
        /// 傭兵好感度 / I.{join csv of [{mercids}]}
        /// </summary>
        MercenaryImpression = 18,
        /// <summary>
        /// 探索次數 / AC.{count}
        /// </summary>
        AdventureCount = 19,
        /// <summary>
        /// 探索傭兵 / A4.{join csv of [{mercids}]}
        /// </summary>
        MercenaryAdventure = 20,
        /// <summary>
        /// 探索区域 / AY.{join csv of [{targedIDs}]}
        /// </summary>
        MercenaryExpedition = 21,
        /// <summary>
        /// 交易資源{-1:全種類 0:食物 1:水 2:木材 3:素材 4:水晶} RL.{type} / RL.{type}
        /// </summary>
        MercenaryTrade = 22,
        /// <summary>
        /// 探索區成功戰鬥 / W.{target}
        /// </summary>
        MercenaryExpeditionWin = 23,
        /// <summary>
        /// 技能習得 / S.{join csv of [{mercid}.{skillid}]}
        /// </summary>
        MercenarySkillAdd = 24,
        /// <summary>
        /// 技能升級 -未用-
        /// </summary>
        MercenarySkillLevelUp = 25,
        /// <summary>
        /// 技能刪除 -未用-
        /// </summary>
        MercenarySkillDelete = 26,
        /// <summary>
        /// 傭兵個別軍隊等級上升{未用} / FL4.{join csv of [{mercid}x{level}]} 1~5
        /// </summary>
        MercenaryForceLevelUp = 27,
        /// <summary>
        /// 傭兵個別軍隊補充{未用}
        /// </summary>
        MercenaryForceReinforce = 28,
        /// <summary>
        /// 傭兵個別軍隊研發 / F2.{kindjoin csv of [{mercidx{level}]}
        /// </summary>
        ForceResearch = 29,
        /// <summary>
        /// 所有軍隊補充 / F3.
        /// </summary>
        ForceReinforce = 30,
        /// <summary>
        /// 公會成員數{}-貢獻度合計計算 / G3.{count}
        /// </summary>
        GuildMembersNum = 31,
        /// <summary>
        /// 公會會所繁榮度 / G1.{level}
        /// </summary>
        GuildLevel = 32,
        /// <summary>
        /// 公會貢獻度 / G8.{pt}
        /// </summary>
        GuildContribution = 33,
        /// <summary>
        /// 遠征怪物Rank / C.{rank}
        /// </summary>
        CrusadeRank = 34,
        /// <summary>
        /// 消費行徑（5000 / 付費可聲望值)連續購買 / CA.{count}
        /// </summary>
        ConsumptionCount = 35,
        /// <summary>
        /// 消費行徑（5000 / 付費可聲望值) / CP.{amount}
        /// </summary>
        ConsumptionAmount = 36,
        /// <summary>
        /// 書信寄出{本島 M2 / 好友 M3} / MA.{type}.{count}
        /// </summary>
        MailSend = 37,
        /// <summary>
        /// 書信收到{本島 M2 / 好友 M3} / MB.{type}.{count}
        /// </summary>
        MailReceived = 38,
        /// <summary>
        /// 聊天-公會內容(公會訊息中數値) / GS.{count}
        /// </summary>
        GuildSpeak = 39,
        /// <summary>
        /// 聊天-公會內容(非聊天點的公會對話) / GM.{count}
        /// </summary>
        GuildMessage = 40,
        /// <summary>
        /// 基地名稱變更 / U2.{NameHash}
        /// </summary>
        CityNameChange = 41,
        /// <summary>
        /// 百科免費徵求排名 / R21
        /// </summary>
        Ranking = 42,
        /// <summary>
        /// 戰鬥{3個同國 A1.{country},2 A3} / BA1 - 國家攻擊{0:對方國家} BA2 - 泊地攻擊 BA3 - 郡所攻擊 / BA.{country type:1~3} / BA2 -領土
        /// </summary>
        AttackTarget = 43,
        /// <summary>
        /// 公會會戰(不管結果 GL.{join mercids csv}) / GL.{join mercids csv}
        /// </summary>
        LegionWarJoin = 44,
        /// <summary>
        /// 聖杯戰爭 / BW.
        /// </summary>
        WorldBattleWinCount = 45,
        /// <summary>
        /// 領土佔領勝場 BO.
        /// </summary>
        TerritoryCount = 46,
        /// <summary>
        /// 郡所佔領勝場 BS.
        /// </summary>
        StigmataCount = 47,
        /// <summary>
        /// 配屬國家聖杯戰領土勝場 BOC.
        /// </summary>
        CountryTerritoryCount = 48,
        /// <summary>
        /// 配屬國家聖杯戰郡所勝場BSC.
        /// </summary>
        CountryStigmataCount = 49,
        /// <summary>
        /// 自國郡所攻佔-國家聖杯戰 BAW.
        /// </summary>
        StigmataAttackWinCount = 50,
        /// <summary>
        /// 自國郡所防禦-國家聖杯戰 BDW.
        /// </summary>
        StigmataDefenceWinCount = 51,
        /// <summary>
        /// 記錄組-日 BR1.
        /// </summary>
        RecordDay = 52,
        /// <summary>
        /// 記錄組-月 BR2.
        /// </summary>
        RecordMonth = 53,
        /// <summary>
        /// 記錄組-國家 BR3.
        /// </summary>
        RecordCountry = 54
    }
}
