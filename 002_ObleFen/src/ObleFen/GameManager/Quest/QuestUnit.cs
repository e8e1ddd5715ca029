using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.QUEST_DEFINE;
using ObleFen.GameData.SQLQuest;

namespace ObleFen.GameManager.Quest
{
    /// <summary>
    /// A quest the player has taken: its id, the quest table row (datanumber), the mercenary it
    /// belongs to and when it was last updated.
    /// </summary>
    public class QuestUnit : BaseParams
    {
        public const string IDPARAMS = "id";
        public const string QUESTNUMBERPARAMS = QuestPostKey.QUESTACCEPTNUMBER;
        public const string MERCNUMBERPARAMS = "mercnumber";
        public const string MERCUIDPARAMS = QuestPostKey.QUESTMERCUID;
        public const string UPDATETIMEPARAMS = "updatetime";

        public QuestUnit() : base() { }
        public QuestUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uId { get { return getUInt(IDPARAMS); } }
        public uint uQuestNumber { get { return getUInt(QUESTNUMBERPARAMS); } }
        public uint uMercNumber { get { return getUInt(MERCNUMBERPARAMS); } }
        public uint uMercUID { get { return getUInt(MERCUIDPARAMS); } }
        public DateTime UpdateTimeDate { get { return getTime(UPDATETIMEPARAMS); } }
        public _QUESTDATA_ questData { get { return _QUESTDATA_.GetData(uQuestNumber); } }
        public QuestType questType { get { _QUESTDATA_ data = questData; return data == null ? default(QuestType) : data.questType; } }
    }
}
