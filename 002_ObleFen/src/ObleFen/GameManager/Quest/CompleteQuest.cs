using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Town;

namespace ObleFen.GameManager.Quest
{
    /// <summary>
    /// Reply of completing a quest: the quest as it now stands, the item or mercenary it gave, and
    /// the user, town and records.
    /// </summary>
    public class CompleteQuest : ComplexTownResponseParams
    {
        public const string DATAQUEST = "dataquest";
        public const string DATAITEM = "dataitem";
        public const string DATAMERC = "datamerc";

        public CompleteQuest() : base() { }
        public CompleteQuest(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>Each is null when the reply lacks it.</summary>
        public QuestUnit DataQuest { get { return getUnit<QuestUnit>(DATAQUEST); } }
        public ItemUnit DataItem { get { return getUnit<ItemUnit>(DATAITEM); } }
        public MercenaryUnit DataMerc { get { return getUnit<MercenaryUnit>(DATAMERC); } }
    }
}
