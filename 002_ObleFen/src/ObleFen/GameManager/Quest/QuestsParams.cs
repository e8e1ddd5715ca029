using ObleFen.GameData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace ObleFen.GameManager.Quest
{

    public class QuestsParams : ArrayParams<QuestUnit>
    {
        /// <summary>
        /// default constructor 기본 생성자
        /// </summary>
        public QuestsParams() : base() { }

        /// <summary>
        /// json형태의 문자로 array의 basic data를 갱신합니다.
        /// </summary>
        /// <param name="receivedJSONarrayCode">received json array code 받은 json 형태의 array 코드</param>
        public QuestsParams(string receivedJSONArrayCode) : base(receivedJSONArrayCode) { }

        /// <summary>
        /// 받은 json형태의 token에서 array의 basic data를 갱신합니다.
        /// </summary>
        /// <param name="receivedJSONToken"></param>
        public QuestsParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray) { }

        /// <summary>
        /// json array를 이용해서 array의 basic data를 갱신합니다.
        /// </summary>
        /// <param name="receivedJSONArray">received json array 받은 json array데이터</param>
        public QuestsParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

        /// <summary>
        /// 퀘스트 데이터 초기화 체크 (매일 갱신 체크)
        /// </summary>
        /// <param name="currentServerTime">현재 서버 시간</param>
        public void questesTimeReset(DateTime currentServerTime)
        {
            List<QuestUnit> allQuestData = GetAll();
            // Removing during the loop is only possible because GetAll returns a list the loop
            // goes through while Remove works on the container.
            foreach (QuestUnit questData in allQuestData)
            {
                DateTime pDayStart;

                switch (questData.questType)
                {
                    // 매일 갱신되야하는 퀘스트
                    case SQLQuest.QuestType.EveryDays:
                        // Midnight of the server date; an update at 23:59 yesterday is earlier
                        // than this and is removed.
                        pDayStart = new DateTime(currentServerTime.Year, currentServerTime.Month, currentServerTime.Day, 00, 00, 00);

                        if (pDayStart.Ticks > questData.UpdateTimeDate.Ticks)
                        {
                            Remove(questData);
                        }
                        break;
                    default:
                        break;
                }
            }   
        }

        /// <summary>
        /// 케이스문을 만족하는 퀘스트의 ID를 반환합니다.
        /// </summary>
        /// <param name="func">케이스문</param>
        /// <returns>퀘스트 ID</returns>
        public List<uint> getAllQuestIDWithCaseType(Func<SQLQuest.QuestType, Boolean> func)
        {
            List<QuestUnit> pQuestList = getAllQuestUnitWithCaseType(func);

            List<uint> pQuestIDList = new List<uint>();
            foreach (QuestUnit quest in pQuestList)
            {
                pQuestIDList.Add(quest.uId);
            }

            return pQuestIDList;
        }

        /// <summary>
        /// 케이스문을 만족하는 퀘스트의 유닛을 반환합니다.
        /// </summary>
        /// <param name="func">케이스문</param>
        /// <returns>퀘스트 ID</returns>
        public List<QuestUnit> getAllQuestUnitWithCaseType(Func<SQLQuest.QuestType, Boolean> func)
        {
            List<QuestUnit> pFindedQuests = FindAll(delegate (QuestUnit x)
            {
                return func(x.questType);
            });

            return pFindedQuests;
        }


        /// <summary>   Gets all quest with type. 해당하는 유형의 모든 퀘스트 정보 리스트를 반환합니다.</summary>
        ///
        /// <param name="pType">    Type of the type. 타입</param>
        ///
        /// <returns>   The all quest with type. 해당하는 유형의 모든 퀘스트 정보 리스트 </returns>
        public List<QuestUnit> getAllQuestWithType(SQLQuest.QuestType theTargetType)
        {
            List<QuestUnit> pFindedQuests = FindAll(delegate (QuestUnit Match)
            {
                return Match.questType == theTargetType;
            });

            return pFindedQuests;
        }

        /// <summary>   The All Quest With Type. 해당하는 유형의 모든 퀘스트 정보 ID리스트를 반환합니다.</summary>
        ///
        /// <param name="theTargetType">    Type of the the target. Target Quest Type</param>
        ///
        /// <returns>   The all quest unit with type. All Quests With Type</returns>
        public List<uint> getAllQuestIDWithType(SQLQuest.QuestType theTargetType)
        {
            List<uint> pQuestList = new List<uint>();
            List<QuestUnit> pFindedQuests = getAllQuestWithType(theTargetType);
            foreach (QuestUnit questUnit in pFindedQuests)
            {
                pQuestList.Add(questUnit.uQuestNumber);
            }

            return pQuestList;
        }

        /// <summary>
        /// id로 quest 가져오기
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public QuestUnit GetQuest(uint id)
        {
            return Find(delegate (QuestUnit Match)
            {
                return Match.uId == id;
            });
        }

        /// <summary>   Use this method looking for Quest Params With Mercenary ID. 용병 ID에 맞는 퀘스트 지료를 리스트로 반환합니다..</summary>
        ///
        /// <param name="uTheMeacenaryID">  Identifier for the u the meacenary. 용병 ID</param>
        ///
        /// <returns>   null if it fails, else the data with mercenary identifier. 퀘스트 목록</returns>
        public List<QuestUnit> GetDataWithMercenaryID(uint uTheMeacenaryID)
        {
            List<QuestUnit> pFindedQuests = FindAll(delegate (QuestUnit Match)
            {
                return Match.uMercNumber == uTheMeacenaryID;
            });

            return pFindedQuests;
        }
        /// <summary>   Use this method looking for Quest Params With Mercenary UUID. 용병 UUID에 맞는 퀘스트 지료를 리스트로 반환합니다..</summary>
        ///
        /// <param name="uMercUID"> . 용병 ID</param>
        ///
        /// <returns>   null if it fails, else the data with mercenary identifier. 퀘스트 목록</returns>
        public List<QuestUnit> GetDataWithMercenaryUID(uint uMercUID)
        {
            List<QuestUnit> pFindedQuests = FindAll(delegate (QuestUnit Match)
            {
                return Match.uMercUID == uMercUID;
            });

            return pFindedQuests;
        }

        /// <summary>
        /// 용병 ID에 맞는 퀘스트 번호 리스트
        /// </summary>
        /// <param name="uTheMeacenaryID"></param>
        /// <returns></returns>
        public List<uint> GetDataIDWithMercenaryID(uint uTheMeacenaryID)
        {
            List<uint> pIDList = new List<uint>();
            List<QuestUnit> pQuestList = GetDataWithMercenaryID(uTheMeacenaryID);
            foreach(QuestUnit questUnit in pQuestList)
            {
                pIDList.Add(questUnit.uQuestNumber);
            }

            return pIDList;
        }
        /// <summary>
        /// 용병 uuid에 맞는 퀘스트 번호 리스트
        /// </summary>
        /// <param name="uMercUID"></param>
        /// <returns></returns>
        public List<uint> GetDataIDWithMercenaryUID(uint uMercUID)
        {
            List<uint> pIDList = new List<uint>();
            List<QuestUnit> pQuestList = GetDataWithMercenaryUID(uMercUID);
            foreach (QuestUnit questUnit in pQuestList)
            {
                pIDList.Add(questUnit.uQuestNumber);
            }

            return pIDList;
        }

        // 시리얼코드 입력 가능한지 체크한다
        public bool IsAllowToInputSerialCode()
        {
            List<QuestUnit> pQuestList = GetAll();
            foreach(QuestUnit quest in pQuestList)
            {
                if (quest.uQuestNumber == 53)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
