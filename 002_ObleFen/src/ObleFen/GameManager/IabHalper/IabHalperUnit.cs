using Newtonsoft.Json.Linq;
using ObleFen.Common.ITEM_DEFINE;

namespace ObleFen.GameManager.IabHalper
{
    /// <summary>
    /// One in-app product the server sells: its store product id (numeral), kind ("inapp" or
    /// "subs"), price, picture and, for subscriptions, the record group its effect runs in.
    /// </summary>
    public class IabHalperUnit : BaseParams
    {
        public const string ID = "id";
        public const string NAME = ItemPostKey.NAME;
        public const string NUMERAL = "numeral";
        public const string SOLDTYPE = "soldtype";
        public const string PRICE = "price";
        public const string FIRSTEFFECT = "firsteffect";
        public const string FOLDERNAME = "foldername";
        public const string ICONNAME = "iconname";

        public IabHalperUnit() : base() { }
        public IabHalperUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uId { get { return getUInt(ID); } }
        public string pName { get { return getString(NAME); } }
        public string pNumeral { get { return getString(NUMERAL); } }
        public string soldType { get { return getString(SOLDTYPE); } }
        public uint uPrice { get { return getUInt(PRICE); } }
        public uint uFirstEffect { get { return getUInt(FIRSTEFFECT); } }
        public string pFloderName { get { return getString(FOLDERNAME); } }
        public string pIconName { get { return getString(ICONNAME); } }
    }
}
