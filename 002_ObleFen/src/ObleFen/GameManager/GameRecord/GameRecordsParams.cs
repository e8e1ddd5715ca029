/*
 * Exposes a player's game record list, built from a JSON array of GameRecordUnit entries, as typed
 * counters, limits, buff multipliers and resource estimates. Nearly every member scans the list
 * with Find or FindAll by record type. It then either reads uParam1 of the one match or adds up
 * uParam1 over all matches, with uParam2 serving as a rank, level or stage filter. A record's time
 * is used either as a day stamp compared with ClientParams.NOWSERVERUTCTIME or as an expiry for
 * timed effects, which are records with a non-zero uGroup. outputValueWithRecord combines the
 * resource update record, active rate-up effects and activity rates into a capped resource amount.
 * replace merges incoming records keyed by owner, type, uParam2 and group, and
 * removeOutoffDealEffect prunes expired grouped records.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Client;
using System.Collections.Generic;
using ObleFen.GameData;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLWildMap;

namespace ObleFen.GameManager.GameRecord
{
    /// <summary>
    /// 게임 기록 결과유닛 배열
    /// </summary>
    /// <description>
    /// 게임 기록 결과 요청시마다 세팅됨
    /// </description>
    public class GameRecordsParams : ArrayParams<GameRecordUnit>
    {
        /// <summary>
        /// Builds an instance with no JSON input; replace can fill it afterwards.
        /// </summary>
        public GameRecordsParams():base(){}
        /// <summary>
        /// The token is cast with as, so any token that is not a JArray (an object or a scalar)
        /// reaches the base constructor as null rather than failing here.
        /// </summary>
        public GameRecordsParams(JToken receivedJSONToken):base(receivedJSONToken as JArray){}
        public GameRecordsParams(JArray receivedJSONArray):base(receivedJSONArray){}

        /// <summary>
        /// 소유중인 점령활동력의 최대치
        /// </summary>
        private static uint m_OccupyActiveMaxValue = 3;

#region 게임기록 출력

        /// <summary>
        /// 임무 연속 승리 실수당 획득 점령 승률의 변동 비율
        /// </summary>
        public uint TerritoryContinueWinRate 
        { 
            get 
            {
                // Reads the one continuous-win record and maps the streak count in uParam1 to a
                // fixed step value. A missing record or a count of 0 gives 0.
                GameRecordUnit CountryData = Find( searchdata => { return searchdata.type == GAMERECORDTYPEPARAMS.occupybattlecontinuewincount; });
                if( CountryData == null || CountryData.uParam1 < 1)
                    return 0;

                //1은 보정값임(데이터는 2부터 저장되고 있다.)
                
                if( CountryData.uParam1 == 2)
                    return 1;
                else if( CountryData.uParam1 == 3)
                    return 4;
                else if( CountryData.uParam1 == 4)
                    return 8;
                else if( CountryData.uParam1 == 5)
                    return 13;
                else if( CountryData.uParam1 >= 6)
                    return 20;

                // Reached only when uParam1 is exactly 1, because 0 returned above and every value
                // from 2 up is covered. So a streak of 1 gives 0, 2 gives 1, 3 gives 4, 4 gives 8,
                // 5 gives 13, and 6 or any larger count stays at 20.
                return 0;
            
            }
        }

        /// <summary>
        /// Stigmata 보호권 개수(0개 ~)
        /// </summary>
        public uint stigmataProtector
        {
            get
            {
                GameRecordUnit stigmataProtector = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.stigmataprotector; });
                // A missing record means none are held, so 0 is returned instead of null; the
                // count itself lives in uParam1.
                return stigmataProtector == null ? 0 : stigmataProtector.uParam1;
            }
        }


        /// <summary>
        /// Stigmata 보호권 구매 개수(0개 ~)
        /// </summary>
        public uint stigmataProtecterBuyCount
        {
            get
            {
                GameRecordUnit buyCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.stigmataprotectorbuycount; });
                // Purchase count comes from its own record type, separate from the protector count
                // above, and is 0 without a record.
                return buyCount == null ? 0 : buyCount.uParam1;
            }
        }
        /// <summary>
        /// 월드맵 임무 승리시 제공되는 점령전 공격력 버프 배율
        /// </summary>
        public float territoryBattleAtkUpBuff
        { 
            get 
            {
                GameRecordUnit TerritoryAtkUpBuff = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.worldmapterritorybattleatkup; });

                // uParam1 holds the bonus as a whole percent added on top of 1: a record with 25
                // gives 1 + 25/100 = 1.25, and no record gives the neutral 1. The end time is not
                // looked at here, so a caller must check territoryBattleAtkUpBuffFinished to know
                // whether the multiplier still applies.
                return TerritoryAtkUpBuff == null ? 1 : 1 + ((float)TerritoryAtkUpBuff.uParam1)/100f; 
            }
        }

        /// <summary>
        /// 월드맵 임무 승리시 제공되는 점령전 공격력 버프 종료 시간
        /// </summary>
        public DateTime territoryBattleAtkUpBuffEndTime
        { 
            get 
            {
                GameRecordUnit TerritoryAtkUpBuff = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.worldmapterritorybattleatkup; });

                // The same record's time field is the buff's end moment. DateTime.MinValue stands
                // for no record and is earlier than any real server time.
                return TerritoryAtkUpBuff == null ? DateTime.MinValue : TerritoryAtkUpBuff.time;
            }
        }

        /// <summary>
        /// 월드맵 임무 승리시 제공되는 점령전 공격력 버프의 종료 체크
        /// 비어있으면 True, 지속상태 값이 0이면 True, 지속 시간이 경과했으면  True를 반환한다.
        /// </summary>
        public bool territoryBattleAtkUpBuffFinished
        { 
            get 
            {
                // Three checks run in order, and any one marks the buff as finished: no record, a
                // zero percent in uParam1 (a uint, so <= 0 only matches 0), or an end time
                // strictly before the server's current UTC time. An end time equal to the current
                // tick still counts as running.
                GameRecordUnit TerritoryAtkUpBuff = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.worldmapterritorybattleatkup; });

                if( TerritoryAtkUpBuff == null)
                    return true;

                if( TerritoryAtkUpBuff.uParam1 <= 0)
                    return true;

                //버프종료시간이 서버 현재시간보다 작으면 true 반환
                if( TerritoryAtkUpBuff.time.Ticks < ClientParams.NOWSERVERUTCTIME.Ticks)
                    return true;

                
                // Reached only with a non-zero bonus whose end time is at or after the server
                // clock.
                return false;
            
            }
        }

        /// <summary>
        /// 월드맵 임무 승리시 제공되는 점령전 방어력 버프 배율
        /// </summary>
        public float territoryBattleDefUpBuff
        { 
            get 
            {
                GameRecordUnit TerritoryDefUpBuff = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.worldmapterritorybattledefup; });

                // Same percent-to-multiplier rule as the attack buff, read from the defence
                // record: 10 in uParam1 gives 1.10. Expiry is not checked here either.
                return TerritoryDefUpBuff == null ?  1 : 1 + ((float)TerritoryDefUpBuff.uParam1)/100f; 
            }
        }

        /// <summary>
        /// 월드맵 임무 승리시 제공되는 점령전 방어력 버프 종료 시간
        /// </summary>
        public DateTime territoryBattleDefUpBuffEndTime
        { 
            get 
            {
                GameRecordUnit TerritoryDefUpBuff = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.worldmapterritorybattledefup; });

                // Returns the defence record's end time, or MinValue when the record is absent.
                return TerritoryDefUpBuff == null ? DateTime.MinValue : TerritoryDefUpBuff.time;
            }
        }

        /// <summary>
        /// Like the attack buff, a missing record reports finished here; callers checking
        /// both buffs will get the same answer when neither record exists.
        /// </summary>
        public bool territoryBattleDefUpBuffFinished
        { 
            get 
            {
                // Mirrors the attack check step for step but on the defence record type, so the
                // two buffs end independently of each other.
                GameRecordUnit TerritoryDefUpBuff = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.worldmapterritorybattledefup; });

                if( TerritoryDefUpBuff == null)
                    return true;

                if( TerritoryDefUpBuff.uParam1 <= 0)
                    return true;

                //버프종료시간이 서버 현재시간보다 작으면 true 반환
                if( TerritoryDefUpBuff.time.Ticks < ClientParams.NOWSERVERUTCTIME.Ticks)
                    return true;

                
                return false;
            
            }
        }

        /// <summary>
        /// 획득 가능한 Stigmata 정보(일부 정보가 나옴)
        /// </summary>
        public GameRecordUnit LatestStigmataCouldBeGotRecord
        {
            get
            {
                // Returns the record itself, or null when none exists, so callers can read
                // whichever fields it carries. Nothing here checks its time.
                return Find( searchdata => { return searchdata.type == GAMERECORDTYPEPARAMS.worldmapstigmatainformation; });
            }
        }

        /// <summary>
        /// 소유중인 점령활동력 값
        /// </summary>
        public uint occupyActiveValue
        {
            get
            {
                GameRecordUnit occupyActiveValue = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.occupyactivevalue; });
                // Current occupy-activity amount from uParam1, or 0 without a record. It is not
                // compared with occupyActiveMaxValue here.
                return occupyActiveValue == null ? 0 : occupyActiveValue.uParam1;
            }
        }

        /// <summary>
        /// 소유중인 점령활동력 최대 수량 변경
        /// 기본값 3
        /// </summary>
        public void SetOccupyActiveMaxValue(uint uAPMax)
        {
            // Writes the static field, so calling this on any instance changes the maximum for
            // every GameRecordsParams, including instances built later, until the next call. The
            // initial value is 3.
            m_OccupyActiveMaxValue = uAPMax;
        }

        /// <summary>
        /// 소유중인 점령활동력 최대 수량
        /// </summary>
        public uint occupyActiveMaxValue
        {
            get
            {
                // Returns the shared static value, not anything from the record list, so it stays
                // at 3 until SetOccupyActiveMaxValue runs.
                return m_OccupyActiveMaxValue;
            }
        }

        /// <summary>
        /// 국가 선택 ID
        /// </summary>
        public uint countrySelect
        {
            get
            {
                GameRecordUnit countrySelect = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.towncountrybelong; });
                // The selected country ID is stored in uParam1 of the town-country record. 0 is
                // returned when the record is absent, so callers cannot tell a missing record from
                // an ID of 0.
                return countrySelect == null ? 0 : countrySelect.uParam1;
            }
        }

        /// <summary>
        /// 보유중인 서번트 최대 개수
        /// </summary>
        public uint maxItemPackageSlot
        {
            get
            {
                // The limit is not a single record: every packageslot record and every
                // packageslotadd record contributes its uParam1. For example, one base record of
                // 20 plus two add records of 5 gives 30; with no records the limit is 0.
                var SlotUnits = FindAll(searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.packageslot || searchTarget.type == GAMERECORDTYPEPARAMS.packageslotadd; });
                
                uint uItemPacakgeSumByRecords = 0;
                foreach( GameRecordUnit targetTable in SlotUnits)
                {
                    uItemPacakgeSumByRecords += targetTable.uParam1;
                }
                
                return uItemPacakgeSumByRecords;
            }
        }

        /// <summary>
        /// 구매한 서번트 슬롯 최대 개수(단위:개)
        /// </summary>
        public uint itemPackageSlotBuyCount
        {
            get
            {
                // Purchase count is read from its own record type, separate from the
                // packageslotadd amounts summed into maxItemPackageSlot.
                GameRecordUnit uItemPackageSlotBuyCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.packageslotbuycount; });
                return uItemPackageSlotBuyCount == null ? 0 : uItemPackageSlotBuyCount.uParam1;
            }
        }

        #region 뽑기

        //통합 카운트
        public uint recruitTotalCount
        {
            get 
            { 
                // Matches fifteen record types: the total, ten-pull total and ten-pull add total
                // for each of the five recruit kinds. The result therefore equals the sum of the
                // five per-kind total properties below. These total types carry no day filter.
                var findindex = FindAll( x => x.type == GAMERECORDTYPEPARAMS.recruitgoldextotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextenaddtotalcount
                    || x.type == GAMERECORDTYPEPARAMS.recruitgoldtotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtenaddtotalcount
                    || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltotalcount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltenaddtotalcount
                    || x.type == GAMERECORDTYPEPARAMS.recruitrewardtotalcount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtenaddtotalcount
                    || x.type == GAMERECORDTYPEPARAMS.recruitvippointtotalcount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtenaddtotalcount);
                
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }

        //특수 뽑기 통합 카운트
        public uint recruitGoldExTotalCount
        {
            get
            { 
                // Sums uParam1 over the three gold-ex total variants. The gold, crystal, reward
                // and VIP totals below follow the same three-type pattern with their own kinds.
                var findindex = FindAll( x => x.type == GAMERECORDTYPEPARAMS.recruitgoldextotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextenaddtotalcount);
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }

        //금화 뽑기 통합 카운트
        public uint recruitGoldTotalCount
        {
            get
            { 
                // Gold kind: plain, ten and ten-add totals summed by uParam1, giving 0 when none
                // exist.
                var findindex = FindAll( x => x.type == GAMERECORDTYPEPARAMS.recruitgoldtotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtenaddtotalcount);
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }

        //정수 뽑기 통합 카운트
        public uint recruitCrystalTotalCount
        {
            get
            { 
                var findindex = FindAll( x => x.type == GAMERECORDTYPEPARAMS.recruitcrystaltotalcount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltenaddtotalcount);
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }

        //영예 뽑기 통합 카운트
        public uint recruitRewardTotalCount
        {
            get
            { 
                var findindex = FindAll( x => x.type == GAMERECORDTYPEPARAMS.recruitrewardtotalcount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtenaddtotalcount);
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }

        //VIP 뽑기 통합 카운트
        public uint recruitVIPTotalCount
        {
            get
            { 
                var findindex = FindAll( x => x.type == GAMERECORDTYPEPARAMS.recruitvippointtotalcount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtentotalcount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtenaddtotalcount);
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }        

        //일일 통합 카운트
        public uint recruitDailyCount
        {
            get 
            { 
                // The current server UTC time is read once before the search, so every record is
                // compared with the same moment.
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Keeps a record only when two conditions hold. Its time must fall on the same
                // year, month and day as now, compared as separate parts. Its type must be one of
                // the fifteen daily recruit types. Records from earlier days stay in the list but
                // add nothing.
                var findindex = FindAll( x => 
                                                (x.time.Year == nowTime.Year && x.time.Month == nowTime.Month && x.time.Day == nowTime.Day) &&  
                                                (x.type == GAMERECORDTYPEPARAMS.recruitgoldexcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextencount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextenaddcount
                                                || x.type == GAMERECORDTYPEPARAMS.recruitgoldcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtencount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtenaddcount
                                                || x.type == GAMERECORDTYPEPARAMS.recruitcrystalcount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltencount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltenaddcount
                                                || x.type == GAMERECORDTYPEPARAMS.recruitrewardcount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtencount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtenaddcount
                                                || x.type == GAMERECORDTYPEPARAMS.recruitvippointcount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtencount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtenaddcount));
                
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        //일일 특수 뽑기 통합 카운트
        public uint recruitDailyGoldExCount
        {
            get 
            {
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Same day test as recruitDailyCount, limited to the three gold-ex daily types.
                // The gold, crystal, reward and VIP daily properties repeat this with their own
                // types.
                var findindex = FindAll( x => 
                                    (x.time.Year == nowTime.Year && x.time.Month == nowTime.Month && x.time.Day == nowTime.Day) &&  
                                    (x.type == GAMERECORDTYPEPARAMS.recruitgoldexcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextencount || x.type == GAMERECORDTYPEPARAMS.recruitgoldextenaddcount));
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        //일일 금화 뽑기 통합 카운트
        public uint recruitDailyGoldCount
        {
            get 
            { 
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                var findindex = FindAll( x => 
                                    (x.time.Year == nowTime.Year && x.time.Month == nowTime.Month && x.time.Day == nowTime.Day) &&  
                                    (x.type == GAMERECORDTYPEPARAMS.recruitgoldcount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtencount || x.type == GAMERECORDTYPEPARAMS.recruitgoldtenaddcount));
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        //일일 정수 뽑기 통합 카운트
        public uint recruitDailyCrystalCount
        {
            get
            { 
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                var findindex = FindAll( x => 
                                    (x.time.Year == nowTime.Year && x.time.Month == nowTime.Month && x.time.Day == nowTime.Day) &&  
                                    (x.type == GAMERECORDTYPEPARAMS.recruitcrystalcount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltencount || x.type == GAMERECORDTYPEPARAMS.recruitcrystaltenaddcount));
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        //일일 영예 뽑기 통합 카운트
        public uint recruitDailyRewardCount
        {
            get
            { 
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                var findindex = FindAll( x => 
                                    (x.time.Year == nowTime.Year && x.time.Month == nowTime.Month && x.time.Day == nowTime.Day) &&  
                                    (x.type == GAMERECORDTYPEPARAMS.recruitrewardcount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtencount || x.type == GAMERECORDTYPEPARAMS.recruitrewardtenaddcount));
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        //일일 VIP 뽑기 통합 카운트
        public uint recruitDailyVIPCount
        {
            get 
            { 
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                var findindex = FindAll( x => 
                                    (x.time.Year == nowTime.Year && x.time.Month == nowTime.Month && x.time.Day == nowTime.Day) &&  
                                    (x.type == GAMERECORDTYPEPARAMS.recruitvippointcount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtencount || x.type == GAMERECORDTYPEPARAMS.recruitvippointtenaddcount));
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findindex)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        #endregion

        /// <summary>
        /// 보유중인 용병 최대 수량
        /// </summary>
        /// 슬롯 추가/최대값 추적
        public uint maxMercenariesSlot
        {
            get
            {
                // Like maxItemPackageSlot, the mercenary limit is the sum of uParam1 over every
                // base-slot and add-slot record, and 0 when there are none.
                var SlotUnits = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.mercenariesslot || searchTarget.type == GAMERECORDTYPEPARAMS.mercenariesslotadd; });
                uint umaxMercenariesSlotSumByRecords = 0;
                foreach( GameRecordUnit targetTable in SlotUnits)
                {
                    umaxMercenariesSlotSumByRecords += targetTable.uParam1;
                }
                
                return umaxMercenariesSlotSumByRecords;
            }
        }

        /// <summary>
        /// 용병 슬롯 구매 개수
        /// </summary>
        public uint mercenariesSlotBuyCount
        {
            get
            {
                // Bought slot count, read from a single record type and not part of the
                // maxMercenariesSlot sum.
                GameRecordUnit mercenariesSlotBuyCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.mercenariesslotbuycount; });
                return mercenariesSlotBuyCount == null ? 0 : mercenariesSlotBuyCount.uParam1;
            }
        }

        /// <summary>
        /// 모험 가능 최대 수량
        /// </summary>
        public uint maxAdventureCount
        {
            get
            {
                // Adds the base count to adventurePurchaseCount, which is 0 outside the purchase
                // day. Each getter searches the list separately on every read.
                return defaultAdventureCount + adventurePurchaseCount;
            }
        }
        /// <summary>
        /// 기본 모험 가능 횟수
        /// </summary>
        public uint defaultAdventureCount
        {
            get
            {
                GameRecordUnit defaultAdventureCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.maxadventurecount; });
                return defaultAdventureCount == null ? 0 : defaultAdventureCount.uParam1;
            }
        }
        /// <summary>
        /// 구매한 모험 가능 횟수
        /// </summary>
        public uint adventurePurchaseCount
        {
            get
            {
                // Reads the purchase record and returns its uParam1 only while the server date has
                // not moved past the record's date.
                GameRecordUnit adventurePurchaseCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.purchaseadventurecount; });
                if(adventurePurchaseCount != null)
                {
                    System.DateTime purchaseDate = adventurePurchaseCount.time;
                    System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;

                    // Year, month and day are compared as three separate <= tests rather than as
                    // one date. On the record's own day all three are equal, so the count is
                    // returned. If any part of now is greater than the record's part, control
                    // falls through to 0.
                    if(nowTime.Year <= purchaseDate.Year && nowTime.Month <= purchaseDate.Month && nowTime.Day <= purchaseDate.Day)
                        return adventurePurchaseCount.uParam1;
                }
                
                return 0;
            }
        }
        /// <summary>
        /// 금일 플레이한 모험 수량
        /// </summary>
        public uint dailyAdventureCount
        {
            get
            {
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Find combines the type test with a same-calendar-day test, returning today's
                // adventure record. A record from a previous day is skipped, so the count reads 0
                // until a record stamped today exists.
                GameRecordUnit dailyAdventureCount = Find( 
                searchTarget => {
                                    System.DateTime searchTime = searchTarget.time;
                                    return searchTarget.type == GAMERECORDTYPEPARAMS.adventurecount &&
                                     (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                });
                return dailyAdventureCount == null ? 0 : dailyAdventureCount.uParam1;
            }
        }
        /// <summary>
        /// 누적 플레이한 모험 수량
        /// </summary>
        public uint totalAdventureCount
        {
            get
            {
                // Lifetime adventure count with no time filter, or 0 without a record.
                GameRecordUnit totalAdventureCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.totaladventurecount; });
                return totalAdventureCount == null ? 0 : totalAdventureCount.uParam1;
            }
        }

        /// <summary>
        /// 누적 구매한 모험 수량
        /// </summary>
        public uint adventurePurchaseTotalCount
        {
            get
            {
                GameRecordUnit purchaseTotalAdventureCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.purchasetotaladventurecount; });
                return purchaseTotalAdventureCount == null ? 0 : purchaseTotalAdventureCount.uParam1;
            }
        }


        /// <summary>
        /// 보유 병력 개수
        /// </summary>
        public uint getMilitaryCount() { return getMilitaryCount( ARMYTYPE.None, 0 ); }
        /// <summary>
        /// The parameterless overload above calls this with ARMYTYPE.None and rank 0, which sums
        /// every owned-troop record. uParam2 is the rank filter, with 0 meaning any rank; because
        /// nRank is a uint, the nRank &lt;= 0 test only passes for 0.
        /// </summary>
        public uint getMilitaryCount( ARMYTYPE targetType, uint nRank )
        {
            var Units = new List<GameRecordUnit>();
            // Each branch picks the owned-count record type for one troop class, and None accepts
            // all five classes. An ARMYTYPE value without a case leaves Units empty, so the result
            // is 0.
            switch(targetType)
            {
                case ARMYTYPE.None :        Units = FindAll( searchTarget => { return ( searchTarget.type == GAMERECORDTYPEPARAMS.militaryriderownedcount || searchTarget.type == GAMERECORDTYPEPARAMS.militarysaberownedcount 
                                                                || searchTarget.type == GAMERECORDTYPEPARAMS.militarylancerownedcount || searchTarget.type == GAMERECORDTYPEPARAMS.militarycasterownedcount || searchTarget.type == GAMERECORDTYPEPARAMS.militaryarcherownedcount) && (nRank <= 0 || nRank == searchTarget.uParam2); }); break;//None은 전부 합계. 
                case ARMYTYPE.SABER :       Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militarysaberownedcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.RIDER :       Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militaryriderownedcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.ARCHER :      Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militaryarcherownedcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.LANCER :      Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militarylancerownedcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.CASTER :      Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militarycasterownedcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
            }
            // Example: two saber records with uParam2 3 holding 40 and 10 give 50 when asked for
            // SABER rank 3, and 0 when asked for rank 2.
            uint uResult = 0;
            foreach(var Unit in Units)
            {
                uResult += Unit.uParam1;
            }
            return uResult;
                   
        }      

        /// <summary>
        /// 일일 용병 모집 수량
        /// </summary>
        /// <returns></returns>
        public uint getDailyMilitaryConscriptsCount( ARMYTYPE targetType, uint nRank )
        {
            var Units = new List<GameRecordUnit>();
            // Now is read once and captured by every predicate. On top of the same class and rank
            // rules as getMilitaryCount, a conscript record only counts if its time falls on
            // today's calendar date.
            DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
            switch(targetType)
            {
                case ARMYTYPE.None :        Units = FindAll( searchTarget => { DateTime searchTime = searchTarget.time; return ( searchTarget.type == GAMERECORDTYPEPARAMS.militaryriderconscriptcount || searchTarget.type == GAMERECORDTYPEPARAMS.militarysaberconscriptcount 
                                                                || searchTarget.type == GAMERECORDTYPEPARAMS.militarylancerconscriptcount || searchTarget.type == GAMERECORDTYPEPARAMS.militarycasterconscriptcount || searchTarget.type == GAMERECORDTYPEPARAMS.militaryarcherconscriptcount) 
                                                                && (nRank <= 0 || nRank == searchTarget.uParam2) 
                                                                && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day); });break;//None은 전부 합계. 
                case ARMYTYPE.SABER :       Units = FindAll( searchTarget => { DateTime searchTime = searchTarget.time; return searchTarget.type == GAMERECORDTYPEPARAMS.militarysaberconscriptcount 
                                                                && ( nRank <= 0 || nRank == searchTarget.uParam2) 
                                                                && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day); }); break;
                case ARMYTYPE.RIDER :       Units = FindAll( searchTarget => { DateTime searchTime = searchTarget.time; return searchTarget.type == GAMERECORDTYPEPARAMS.militaryriderconscriptcount
                                                                && ( nRank <= 0 || nRank == searchTarget.uParam2) 
                                                                && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day); }); break;
                case ARMYTYPE.ARCHER :      Units = FindAll( searchTarget => { DateTime searchTime = searchTarget.time; return searchTarget.type == GAMERECORDTYPEPARAMS.militaryarcherconscriptcount 
                                                                && ( nRank <= 0 || nRank == searchTarget.uParam2) 
                                                                && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day); }); break;
                case ARMYTYPE.LANCER :      Units = FindAll( searchTarget => { DateTime searchTime = searchTarget.time; return searchTarget.type == GAMERECORDTYPEPARAMS.militarylancerconscriptcount 
                                                                && ( nRank <= 0 || nRank == searchTarget.uParam2) 
                                                                && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day); }); break;
                case ARMYTYPE.CASTER :      Units = FindAll( searchTarget => { DateTime searchTime = searchTarget.time; return searchTarget.type == GAMERECORDTYPEPARAMS.militarycasterconscriptcount 
                                                                && ( nRank <= 0 || nRank == searchTarget.uParam2) 
                                                                && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day); }); break;
            }
            uint uResult = 0;
            foreach(var Unit in Units)
            {
                uResult += Unit.uParam1;
            }
            return uResult;
                       
        }

        /// <summary>
        /// 누적 용병 모집 수량
        /// </summary>
        public uint getTotalMilitaryConscriptsCount( ARMYTYPE targetType, uint nRank )
        {
            var Units = new List<GameRecordUnit>();
            switch(targetType)
            {
                // Lifetime conscript totals use the conscripttotalcount types with the same class
                // and rank rules but no day test. Yesterday's conscripts therefore still count
                // here, while getDailyMilitaryConscriptsCount drops them.
                case ARMYTYPE.None :        Units = FindAll( searchTarget => { return ( searchTarget.type == GAMERECORDTYPEPARAMS.militaryriderconscripttotalcount || searchTarget.type == GAMERECORDTYPEPARAMS.militarysaberconscripttotalcount 
                                                                || searchTarget.type == GAMERECORDTYPEPARAMS.militarylancerconscripttotalcount || searchTarget.type == GAMERECORDTYPEPARAMS.militarycasterconscripttotalcount || searchTarget.type == GAMERECORDTYPEPARAMS.militaryarcherconscripttotalcount) && (nRank <= 0 || nRank == searchTarget.uParam2); }); break;//None은 전부 합계. 
                case ARMYTYPE.SABER :       Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militarysaberconscripttotalcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.RIDER :       Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militaryriderconscripttotalcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.ARCHER :      Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militaryarcherconscripttotalcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.LANCER :      Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militarylancerconscripttotalcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
                case ARMYTYPE.CASTER :      Units = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.militarycasterconscripttotalcount && ( nRank <= 0 || nRank == searchTarget.uParam2); }); break;
            }
            uint uResult = 0;
            foreach(var Unit in Units)
            {
                uResult += Unit.uParam1;
            }
            return uResult;
        }        

        /// <summary>
        /// 보유중인 우정 최대 수량
        /// </summary>
        public uint friendParamsMaxCount
        {
            get
            {
                // Friend limit from uParam1, or 0 without a record.
                GameRecordUnit friendParamsMaxCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.friendparamsmaxcount; });
                return friendParamsMaxCount == null ? 0 : friendParamsMaxCount.uParam1;
            }
        }

        /// <summary>
        /// 금일 우정 선물 전송 횟수
        /// </summary>
        public uint friendSendGiftDailyCount
        {
            get
            {
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Finds the single record of today's gift sends. The Find test pairs the type with
                // a same-day comparison, so after the server date changes the value reads 0 even
                // though the record remains.
                GameRecordUnit friendSendGiftDailyCount = Find( searchTarget => {
                                                    System.DateTime searchTime = searchTarget.time;
                                                    return searchTarget.type == GAMERECORDTYPEPARAMS.friendsendgiftcount && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                                });
                return friendSendGiftDailyCount == null ? 0 : friendSendGiftDailyCount.uParam1;
            }
        }

        /// <summary>
        /// 누적 우정 선물 전송 횟수
        /// </summary>
        public uint friendSendGiftTotalCount
        {
            get
            {
                GameRecordUnit friendSendGiftTotalCount = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.friendsendgifttotalcount; });
                return friendSendGiftTotalCount == null ? 0 : friendSendGiftTotalCount.uParam1;
            }
        }


        /// <summary>
        /// 정수 회복 관련 레코드 
        /// </summary>
        public GameRecordUnit crusadeRecoverUnit
        {
            get
            {
                // Returns the whole record or null, leaving it to the caller to interpret its
                // fields and time.
                return Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.crusaderecover; });
            }
        }

        /// <summary>
        /// 최대 정수 수량
        /// </summary>
        public GameRecordUnit crusadeMaxCountUnit
        {
            get
            {
                return Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.maxcrusadecount; });
            }
        }
        
        public GameRecordUnit resourceUpdateRecord
        {
            get
            {
                // The resource update record. outputValueWithRecord treats its uParam1 as the
                // production interval in seconds and its time as the moment production started. It
                // is null while no such record exists.
                return Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.resourcelastupdatetime; });
            }
        }
        /// <summary>
        /// 금일 용병 강화 성공 개수
        /// </summary>
        public uint mercenariesSkillRankUpSuccessDailyCount
        {
            get
            {
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Gold and crystal skill enhancement records are both counted, each only when
                // stamped with today's date, and all matches are added together.
                var findTarget = FindAll( searchTarget => {
                                    System.DateTime searchTime = searchTarget.time; 
                                    return (searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillgoldenhcount || searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillcrystalenhcount)
                                    && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                });
                
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findTarget)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }
        /// <summary>
        /// 누적 용병 강화 성공 개수
        /// </summary>
        public uint mercenariesSkillRankUpSuccessTotalCount
        {
            get
            {
                // Lifetime version: gold and crystal enhancement totals summed with no day filter.
                var findTarget = FindAll( searchTarget => { return (searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillgoldenhtotalcount || searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillcrystalenhtotalcount); });
                
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findTarget)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }
        /// <summary>
        /// 금일 용병 스킬 습득 개수
        /// </summary>
        public uint mercenariesSkillLearnSuccessDailyCount
        {
            get
            {
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Gold and crystal skill-learn records of today are summed, so several same-day
                // records of either kind add up.
                var findTarget = FindAll( searchTarget => { 
                                    System.DateTime searchTime = searchTarget.time;
                                    return (searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillgoldaddcount || searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillcrystaladdcount) 
                                    && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                    });
                
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findTarget)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }
        /// <summary>
        /// 누적 용병 스킬 습득 개수
        /// </summary>
        public uint mercenariesSkillLearnSuccessTotalCount
        {
            get
            {
                var findTarget = FindAll( searchTarget => { return (searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillgoldaddtotalcount || searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskillcrystaladdtotalcount); });

                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findTarget)
                {
                    uResult += targetTable.uParam1;
                }
                
                return uResult;
            }
        }
        /// <summary>
        /// 금일 용병 스킬 삭제 개수
        /// </summary>
        public uint mercenariesSkillDeleteDailyCount
        {
            get
            {
                System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
                // Only one record type is involved, but all same-day matches are summed rather
                // than the first one read.
                var findTarget = FindAll( searchTarget => { 
                                    System.DateTime searchTime = searchTarget.time;
                                    return searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskilldelcount
                                    && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                });
                
                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findTarget)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }
        /// <summary>
        /// 누적 용병 스킬 삭제 개수
        /// </summary>
        public uint mercenariesSkillDeleteTotalCount
        {
            get
            {
                // Lifetime deletions, summed over every record of the total type.
                var findTarget = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.mercenaryskilldeltotalcount; });

                uint uResult = 0;
                foreach( GameRecordUnit targetTable in findTarget)
                {
                    uResult += targetTable.uParam1;
                }
                return uResult;
            }
        }

        /// <summary>
        /// 일일 자원맵약탈 성공 횟수(레벨 인자값이 0이면 모든약탈 횟수 합산해서 반환해줌)
        /// </summary>
        public uint dailyPlunderSuccessCount(WildMapType targetMapType, uint uLevel)
        {
            // Each map type maps to two record types, the plain attack count and the occupy attack
            // count, so both kinds of plunder add into one number. A map type without a case
            // leaves the list empty, and the method returns 0.
            var targetTypeList = new List<GAMERECORDTYPEPARAMS>();
            switch(targetMapType)
            {
                case WildMapType.empty:     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildemptylevelcount);     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildemptylevelcount); break;
                case WildMapType.food:      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildfoodlevelcount);      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildfoodlevelcount); break;
                case WildMapType.water:     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildwaterlevelcount);     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwaterlevelcount); break;
                case WildMapType.wood:      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildwoodlevelcount);      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwoodlevelcount); break;
                case WildMapType.material:  targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildmateriallevelcount);  targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildmateriallevelcount); break;
            }
            
            System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
            // uParam2 holds the map level, and uLevel 0 skips that test. For example, food at
            // level 0 sums every food plunder of today across all levels, while food at level 3
            // sums only records with uParam2 3.
            var findTarget = FindAll( searchTarget => { 
                                    System.DateTime searchTime = searchTarget.time;
                                    return (targetTypeList.Contains(searchTarget.type)) 
                                    && (uLevel == 0 || searchTarget.uParam2 == uLevel)
                                    && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                });                            
                        
            uint uResult = 0;
            foreach( GameRecordUnit targetTable in findTarget)
            {
                uResult += targetTable.uParam1;
            }
            return uResult;
        }


        /// <summary>
        /// 누적 자원맵약탈 성공 횟수(레벨 인자값이 0이면 모든약탈 횟수 합산해서 반환해줌)
        /// </summary>
        public uint totalPlunderSuccessCount(WildMapType targetMapType, uint uLevel)
        {
            var targetTypeList = new List<GAMERECORDTYPEPARAMS>();
            switch(targetMapType)
            {
                case WildMapType.empty:     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildemptyleveltotalcount);     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildemptyleveltotalcount); break;
                case WildMapType.food:      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildfoodleveltotalcount);      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildfoodleveltotalcount); break;
                case WildMapType.water:     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildwaterleveltotalcount);     targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwaterleveltotalcount); break;
                case WildMapType.wood:      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildwoodleveltotalcount);      targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildwoodleveltotalcount); break;
                case WildMapType.material:  targetTypeList.Add(GAMERECORDTYPEPARAMS.attackworldwildmaterialleveltotalcount);  targetTypeList.Add(GAMERECORDTYPEPARAMS.attackoccupyworldwildmaterialleveltotalcount); break;
            }
            
            // Same mapping to the lifetime leveltotalcount types, with the level rule but no day
            // test.
            var findTarget = FindAll( searchTarget => { return targetTypeList.Contains(searchTarget.type) 
                                                            && (uLevel == 0 || searchTarget.uParam2 == uLevel);
                                                        });
            uint uResult = 0;
            foreach( GameRecordUnit targetTable in findTarget)
            {
                uResult += targetTable.uParam1;
            }
            return uResult;
             
        }

        

        /// <summary>
        /// 군단전 클리어 성공 횟수(일차별) - 0이면 모든 스테이지
        /// </summary>
        public uint dailyArmyBattleStageClearCount(uint uTargetStage)
        {
            System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
            // crusadebattlecount records use uParam2 as the stage number. Stage 0 sums all stages,
            // and only records stamped on today's date count.
            var findTarget = FindAll( searchTarget => { 
                                    System.DateTime searchTime = searchTarget.time;
                                    return searchTarget.type == GAMERECORDTYPEPARAMS.crusadebattlecount 
                                    && (uTargetStage == 0 || searchTarget.uParam2 == uTargetStage)
                                    && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                });

            uint uResult = 0;
            foreach( GameRecordUnit targetTable in findTarget)
            {
                uResult += targetTable.uParam1;
            }
            return uResult;
        }

        /// <summary>
        /// 누적 군단전 클리어 성공 횟수 - 0이면 모든 스테이지
        /// </summary>
        public uint totalArmyBattleStageClearCount(uint uTargetStage)
        {
            // Lifetime clear totals, with the same stage rule and no day test.
            var findTarget = FindAll( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.crusadebattletotalcount && (uTargetStage == 0 || searchTarget.uParam2 == uTargetStage); });

            uint uResult = 0;
            foreach( GameRecordUnit targetTable in findTarget)
            {
                uResult += targetTable.uParam1;
            }
            return uResult;
        }

        /// <summary>
        /// 일일 군단전 실패횟수 - 0이면 모든 스테이지
        /// </summary>
        public uint dailyArmyBattleStageFailureCount(uint uTargetStage)
        {
            System.DateTime nowTime = ClientParams.NOWSERVERUTCTIME;
            // Failure counterpart of the daily clear count: same stage and same-day rules,
            // different record type.
            var findTarget = FindAll( searchTarget => { 
                                    System.DateTime searchTime = searchTarget.time;
                                    return searchTarget.type == GAMERECORDTYPEPARAMS.crusadebattlefailurecount 
                                    && (uTargetStage == 0 || searchTarget.uParam2 == uTargetStage)
                                    && (nowTime.Year == searchTime.Year && nowTime.Month == searchTime.Month && nowTime.Day == searchTime.Day);
                                });

            uint uResult = 0;
            foreach( GameRecordUnit targetTable in findTarget)
            {
                uResult += targetTable.uParam1;
            }
            return uResult;
        }

        /// <summary>
        /// 누적 군단전 실패횟수 - 0이면 모든 스테이지
        /// </summary>
        public uint totalArmyBattleStageFailureCount(uint uTargetStage)
        {
            // Lifetime failures; stage 0 adds up every stage.
            var findTarget = FindAll( searchTarget => { return (searchTarget.type == GAMERECORDTYPEPARAMS.crusadebattletotalfailurecount) && (uTargetStage == 0 || searchTarget.uParam2 == uTargetStage); });

            uint uResult = 0;
            foreach( GameRecordUnit targetTable in findTarget)
            {
                uResult += targetTable.uParam1;
            }
            
            return uResult;
        }


        /// <summary>
         /// 게임기록 스탯 Param1 유닛의 수치 합계를 반환
         /// </summary>
         public uint GetGameReocrdParam1SumByTypeArray(GAMERECORDTYPEPARAMS[] typaArray)
         {
             uint uParam1Sum = 0;

             // A record matches when its type equals any entry of the array. The flag only ever
             // turns true, so listing a type twice still counts each record once. An empty array
             // matches nothing and gives 0.
             var findindex = FindAll( searchdata => {
                                        bool bfind = false;
                                         foreach( var type in typaArray)
                                         {
                                             if( type == searchdata.type)
                                                 bfind = true;
                                         }

                                         return bfind;
                                         });

             foreach(var unit in findindex)
             {
                 uParam1Sum += unit.uParam1;
             }

             return uParam1Sum;
         }
         /// <summary>
         /// 타입 기반으로 GameRecordUnit의 Param1 반환
         /// </summary>
        public uint GetGameRecordParam1ByType(GAMERECORDTYPEPARAMS type)
         {
             // Reads uParam1 of the one record Find returns for the type, or 0 when there is none.
             // Use GetGameReocrdParam1SumByTypeArray when several records of a type must be added.
             var findindex = Find( searchdata => { return searchdata.type == type; });
             return findindex == null ? 0 : findindex.uParam1;
         }

        /// <summary>
         /// 타입 기반으로 GameRecordUnit 구조체 반환
         /// </summary>
        public GameRecordUnit GetGameReocrdUnitByType(GAMERECORDTYPEPARAMS type)
         {            
            // Returns the record itself, or null if no record has that type.
            return Find( searchdata => { return searchdata.type == type; });
         }

		/// <summary>
        /// 고유ID와 Param2에 해당하는 게임레코드 유닛 반환
        /// </summary>
        public GameRecordUnit findGameRecordsUnitWithParam(GAMERECORDTYPEPARAMS targetType, uint uParam)
        {
            // Matches on type and uParam2 together, for record types where uParam2 tells several
            // records apart, such as the ranks, levels and stages used above.
            var findTarget = Find( searchTarget => { return searchTarget.uParam2 == uParam && searchTarget.type == targetType;}); 
            
            return findTarget;
        }  

        /// <summary>
        /// 타입과 동일한 모든 게임레코드 유닛들 반환
        /// </summary>
        public List<GameRecordUnit> findAllGameRecordsUnit(GAMERECORDTYPEPARAMS targetType)
        {
            // All records of the type, regardless of uParam2, group or time.
            var findTarget = FindAll( searchTarget => { return searchTarget.type == targetType;}); 
            
            return findTarget;
        }

        /// <summary>
        /// 시간이 유효하고 타입과 일치하는 모든 게임레코드 유닛들 반환
        /// </summary>
        public List<GameRecordUnit> allEffectUnit(GAMERECORDTYPEPARAMS targetType, DateTime clientServerTime)
        {
            // An effect counts only when it has a non-zero group and an expiry strictly later than
            // the given moment. Group 0 records never qualify, and one expiring exactly at
            // clientServerTime is already excluded. outputValueWithRecord, effectedOutputValue and
            // townbuildingQueuesCount all build on this filter.
            var findTarget = FindAll( searchTarget => { return  searchTarget.uGroup != 0 && searchTarget.time > clientServerTime && searchTarget.type == targetType;}); 
            
            return findTarget;
        }

        /// <summary>
        /// 현재 소유량으로부터 업데이트 시간에 의거한 증가량을 더해서 반환해준다
        /// 인자값
        ///     1.자원 생산량
        ///     2.현재 소유중 수치
        ///     3.자원이 차오를 수 있는 최대의 값
        ///     4.업그레이드 비율이 들어있는 타입(시간 경과에 의한 증가량 까지도 업그레이드 할 수 있는)
        ///     5.클라이언트의 현재 서버 획득시간
        /// </summary>
        public int outputValueWithRecord(int nBaseOutPut, int nCurrentOwned, int nMaxCanOwned, GAMERECORDTYPEPARAMS targetType, DateTime clientServerTime)
        {
            //최종 반환
            int nResult = nCurrentOwned;

            // Production needs the update record. The early return below also covers a zero base
            // output and a store already at or above its cap; in each case nCurrentOwned comes
            // back unchanged.
            GameRecordUnit updateTimeInfo = resourceUpdateRecord;

            //아직 정보를 얻는 중인 경우
            if(updateTimeInfo == null || nBaseOutPut == 0 || nCurrentOwned >= nMaxCanOwned)
                return nResult;

            // uParam1 of the update record is the production interval in seconds, and its time is
            // the start of production. Both drive the basic amount and the buff amounts below.
            double TestRegenerationTime = Convert.ToDouble(updateTimeInfo.uParam1); //생산시간의 초단위 표기
            DateTime beginGenerateTime = updateTimeInfo.time; //자원의 생성을 시작한 시간

            //아직 없음
            if( beginGenerateTime.AddSeconds(TestRegenerationTime) > clientServerTime)
                return nResult;

            // The check above returns early until one full interval has passed since the start, so
            // from here the elapsed span covers at least one interval.
            System.TimeSpan ElapsedTime = clientServerTime-beginGenerateTime;
            
            //경과한 시간을 Regeneration으로 나누어 구한 리젠횟수
            double ElapsedTimeForRegeneratedCount = Math.Floor(ElapsedTime.TotalSeconds / TestRegenerationTime);
            
            //기본 생산량을 구한다.
            int nMaxGenerateValue = nMaxCanOwned - nCurrentOwned;
            long nHour = 3600;
            // Elapsed intervals are floored, so partial intervals produce nothing. Example: base
            // 100, interval 600 s and 1900 s elapsed give floor(1900/600) = 3 intervals and
            // floor(100 × 3 × 600 / 3600) = 50; the base output is treated as an amount per 3600
            // seconds.
            int     nGetBasicOutputValue = Convert.ToInt32(Math.Floor(nBaseOutPut * ElapsedTimeForRegeneratedCount * updateTimeInfo.uParam1 / (nHour*1.0f)));

            // Rate-up effects are those of the target type still active after the production
            // start, not after the current time. An effect whose expiry lies between the start and
            // now therefore still contributes.
            var TargetRecordsUnits = allEffectUnit( targetType, beginGenerateTime);

            // 기본 레이트에 대한 처리
            ObleFen.GameManager.GameActivityRecord.GameActivityRecordParams uActivityRecordParam =  GData.Instance.GetParam<ObleFen.GameManager.GameActivityRecord.GameActivityRecordParams>();
            // fBaseRate defaults to 1. For the food, water, wood and material rate-up types it is
            // taken from GameActivityRecordParams, falling back to 1 when that parameter object is
            // not available. Any other target type keeps 1.
            float fBaseRate = 1.0f;

            if(targetType == GAMERECORDTYPEPARAMS.townproducefoodrateup)
                fBaseRate = uActivityRecordParam == null ? 1.0f :  uActivityRecordParam.FoodGenerateTotalRate;
            
            if(targetType == GAMERECORDTYPEPARAMS.townproducewaterrateup)
                fBaseRate = uActivityRecordParam == null ? 1.0f :  uActivityRecordParam.WaterGenerateTotalRate;

            if(targetType == GAMERECORDTYPEPARAMS.townproducewoodrateup)
                fBaseRate = uActivityRecordParam == null ? 1.0f :  uActivityRecordParam.WoodGenerateTotalRate;

            if(targetType == GAMERECORDTYPEPARAMS.townproducematerialrateup)
                fBaseRate = uActivityRecordParam == null ? 1.0f :  uActivityRecordParam.MaterialGenerateTotalRate;
            
            // The activity rate scales the basic amount, which is floored again: 50 at rate 1.2
            // gives 60.
            nGetBasicOutputValue = Convert.ToInt32(Math.Floor((nGetBasicOutputValue * fBaseRate )));

            // Each active effect adds its own amount, and the loop stops early once the running
            // total reaches the free space nMaxGenerateValue. The return then clamps the gain to
            // that space. Example: owned 980, cap 1000 and a computed gain of 60 give 980 + 20 =
            // 1000.
            foreach(GameRecordUnit updateValue in TargetRecordsUnits)
            {
               
               if(nGetBasicOutputValue >= nMaxGenerateValue) break;

               double ApplyRebirthTime = Convert.ToDouble(updateValue.uParam1); //갱신 갭
               DateTime updateTime= updateTimeInfo.time; //최초 생성 시간 == 갱신 시간

                //예측 생성 시간이 너무 오래되면 리젠 횟수 생략
                double nRegeneratedCount = clientServerTime > updateTime ? (clientServerTime-updateTime).TotalSeconds / ApplyRebirthTime : ElapsedTimeForRegeneratedCount;

                //버프 시간에 대한 연산
                double convertReadyRate = ApplyRebirthTime / 100; //필요한 시간에 대한 퍼센트 비율로 만들어버림
                // ApplyRebirthTime and the interval count both derive from the effect's uParam1,
                // so they cancel, and no flooring of intervals happens. The amount is base ×
                // elapsed seconds × uParam1/100 × fBaseRate / 3600. Example: base 100, 1900 s
                // elapsed, uParam1 20 and rate 1 give 100 × 0.2 × 95 × 20 / 3600 ≈ 10.56, floored
                // to 10.
                double nResultValue = Math.Floor( nBaseOutPut * convertReadyRate * nRegeneratedCount * updateValue.uParam1 * fBaseRate / (nHour*1.0f));
                nGetBasicOutputValue += Convert.ToInt32(nResultValue);
            }

            //날라갈 값과 기본 생산량을 비교해서, 기본 생산량 + 날아갈 값이 최고치를 초과하면 남은 값만큼만 반환!
            return nCurrentOwned + ( nGetBasicOutputValue >= nMaxGenerateValue ? nMaxGenerateValue :  nGetBasicOutputValue);
        }

        /// <summary>
        /// 특정 타입의 수치 배율을 반환해준다. 
        /// </summary>
        public float effectedOutputValue(GAMERECORDTYPEPARAMS targetType, DateTime clientServerTime)
        {
            // Effects active after clientServerTime each add their whole percent in uParam1 to a
            // base of 100. Example: active records with 20 and 15 give 135 / 100 = 1.35; with none
            // the result is 1.0.
            var TargetRecordsUnits = allEffectUnit( targetType, clientServerTime);
            uint nPercent = 100; //수치의 백분율(100퍼센트 기준)

            foreach(GameRecordUnit updateValue in TargetRecordsUnits)
            {
                nPercent += updateValue.uParam1;
            }
            
            return nPercent / 100.0f;
        }

        /// <summary>
        /// 성벽 : 자원건설큐 기본 개수 기록 객체
        /// </summary>
        public GameRecordUnit resourceTownBuildingBaseQueuesCount
        {
            get
            {
                // Base building queue record, or null when absent.
                var findTarget = Find( searchTarget => { return searchTarget.type == GAMERECORDTYPEPARAMS.builgingqueuesbasecount ; });
                return findTarget;
            }
        }
        /// <summary>
        /// 성벽 : 사용 가능한 자원건설큐 전체 수량
        /// </summary>
        public uint townbuildingQueuesCount(DateTime nowServerTime)
        {
            // Without the base record the count is 0 even if queue-increase effects are active,
            // because those effects are only added on top of the base uParam1.
            GameRecordUnit findTarget = resourceTownBuildingBaseQueuesCount;
            if(findTarget == null)
                return 0;

            //기본 건물큐 개수
            uint uResultCount = findTarget.uParam1;

            //건설큐 증가 독립 옵션 처리
            var TargetRecordsUnits = allEffectUnit( GAMERECORDTYPEPARAMS.buildingmaxvalueup, nowServerTime);

            // Example: base 2 plus one active buildingmaxvalueup record of 1 gives 3. An expired
            // effect drops out through the time test in allEffectUnit.
            foreach(GameRecordUnit updateValue in TargetRecordsUnits)
            {
                uResultCount += updateValue.uParam1;
            }

            return uResultCount;
            
        }
        /// <summary>
        /// 해당 그룹 유닛이 유효시간이 지났는가?
        /// </summary>
        public bool isGroupNotActive(uint uGroup, DateTime clientServerTime)
        {
            //무조건 ON 상태
            if(uGroup == 0)
            {
                // Group 0 returns true at once, without any search.
                return true;
            }

            //해당 그룹번호 유닛 NONE
            var findIndex = FindAll( searchTarget => { return searchTarget.uGroup != 0 && searchTarget.uGroup == uGroup;});

            // The loop returns on its first item, so only the first record with the group decides:
            // the result is true when its expiry is strictly earlier than clientServerTime. With
            // no record of that group, the method reports true.
            foreach(GameRecordUnit target in findIndex)
            {
                //유효시간이 현재 시간보다 더 작다.
                return target.time < clientServerTime;
            }

            //데이터 없음
            return true;
            
        }
        /// <summary>
        /// 해당 그룹의 유효 시간
        /// </summary>
        public DateTime groupActiveTime(uint uGroup)
        {
            // Group 0 and a group with no records both give DateTime.MinValue. Otherwise the time
            // of the first record found in that group is returned.
            if(uGroup == 0)
            {
                return DateTime.MinValue;
            }

            //해당 그룹번호 유닛 NONE
            var findIndex = FindAll( searchTarget => { return searchTarget.uGroup != 0 && searchTarget.uGroup == uGroup;});

            foreach(GameRecordUnit target in findIndex)
            {
                return target.time;
            }

            return DateTime.MinValue;
        }
        /// <summary>
        /// 지속 시간이 끝난 레코드 유닛을 제거해준다.
        /// </summary>
        public List<GameRecordUnit> removeOutoffDealEffect(DateTime nowServerTime)
        {
            // A MinValue time stands for an unknown server time. No record is older than MinValue,
            // so nothing is removed and an empty list is returned.
            if(nowServerTime == DateTime.MinValue)
            {
                return new List<GameRecordUnit>(); //날리긴 날려야 한다! 할 수 가 없음.
            }

            // Removes only records with a non-zero group whose time is strictly before now. Group
            // 0 records stay whatever their time.
            var findIndex = FindAll( searchTarget => { return searchTarget.time < nowServerTime && searchTarget.uGroup != 0;});

            foreach(var unit in findIndex)
            {
                Remove(unit);
            }

            // The removed records are returned, so the caller can react to the effects that ended.
            return findIndex;
        }
#endregion
        
#region replace

        /// <summary>
        /// 새로운 기록 배열을 전달해서 기록배열에 반영 또는 새로 추가해준다.
        /// </summary>
        public List<GameRecordUnit> replace(GameRecordsParams targetArray)
        {
            // A null argument gives an empty list and changes nothing.
            var resultArray = new List<GameRecordUnit>();
            if(targetArray == null)
                return resultArray;

            // Each incoming record goes through the single-record replace in turn, and the
            // returned list holds the results in the same order.
            foreach(var unitTarget in targetArray.GetAll())
            {
                resultArray.Add(replace(unitTarget));
            }

            return resultArray;
        }

        /// <summary>
        /// A record is identified by owner, type, uParam2 and group together, while its uParam1 and
        /// time are what change. A null target returns null and leaves the list as it was.
        /// </summary>
        public GameRecordUnit replace(GameRecordUnit target)
        {
            if(target == null)
                return null;

            // Removing the old match before adding keeps one record per key, so later Find calls
            // on that type see the new values. With no match, the new record is simply added.
            var replaceTarget = Find( searchTarget => { return searchTarget.uOwnerID == target.uOwnerID
                                                    && searchTarget.type == target.type
                                                    && searchTarget.uParam2 == target.uParam2
                                                    && searchTarget.uGroup == target.uGroup;});

            //이 상태에서는 Find가 리턴해준 유닛이 Null 이여도 상관없다.
            Remove(replaceTarget);
            // Returns whatever Add returns for the new record; the batch replace collects these
            // values.
            return Add(target);
        }

#endregion
    }
}
