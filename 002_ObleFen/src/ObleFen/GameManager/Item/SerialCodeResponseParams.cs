using Newtonsoft.Json.Linq;
using ObleFen.GameManager.Post;

namespace ObleFen.GameManager.Item
{
    /// <summary>
    /// Reply of entering a serial code: whether it was valid and unused, whether the user has now
    /// used a serial, and the posts holding its gifts.
    /// </summary>
    public class SerialCodeResponseParams : BaseParams
    {
        public const string ISVALID = "isvalid";
        public const string ISUNUSED = "isunused";
        public const string INPUTSERIAL = "inputserial";

        public SerialCodeResponseParams() : base() { }
        public SerialCodeResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public bool isValid { get { return getBool(ISVALID); } }
        public bool isUnused { get { return getBool(ISUNUSED); } }
        public bool inputSerial { get { return getBool(INPUTSERIAL); } }
        public PostsSetParams receivedPosts { get { return new PostsSetParams(jsonObject); } }
    }
}
