using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// The gifts friends sent since the last login: what they added.
    /// </summary>
    public class FriendGiftUnit : BaseParams
    {
        public const string INCPARAMS = "incparam";

        public FriendGiftUnit() : base() { }
        public FriendGiftUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uIncParam { get { return getUInt(INCPARAMS); } }
    }
}
