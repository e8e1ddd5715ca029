/*
 * Keeps the post-box state from a reply. The post list is parsed once into m_AllPosts whenever the
 * JSON is reloaded. The limits and counts are read from and written to the JSON directly through
 * BaseParams, so the client can change counts locally without a new reply. allPosts never
 * reparses; fresh posts arrive only through JSONReload.
 */
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager.Post
{
    /// <summary>
    /// The post box: its posts, the box limits (max and warning level of the normal and the
    /// special box) and how many posts each box holds.
    /// </summary>
    public class PostParams : BaseParams
    {
        public const string POSTSPARAMS = "posts";
        public const string MAXNORMALPARAMS = "maxnormal";
        public const string WARNINGNORMALPARAMS = "warningnormal";
        public const string MAXSPECIALPARAMS = "maxspecial";
        public const string WARNINGSPECIALPARAMS = "warningspecial";
        public const string NORMALCOUNTPARAMS = "normalcount";
        public const string SPECIALCOUNTPARAMS = "specialcount";

        /// <summary>
        /// Starts as an empty list, so allPosts is never null.
        /// </summary>
        private PostArrayParams m_AllPosts = new PostArrayParams();

        public PostParams() : base() { }
        public PostParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public override void JSONReload(JObject receivedJSONObject)
        {
            // The base reload must run first so that getArray reads the new JSON and not the old.
            base.JSONReload(receivedJSONObject);
            m_AllPosts = new PostArrayParams(getArray(POSTSPARAMS));
        }

        public PostArrayParams allPosts { get { return m_AllPosts; } }
        /// <summary>
        /// The setters write into the JSON, so a changed value lasts until the next reload replaces
        /// it.
        /// </summary>
        public uint uMaxNormalCount { get { return getUInt(MAXNORMALPARAMS); } set { setValue(MAXNORMALPARAMS, value); } }
        public uint uWarningNormalCount { get { return getUInt(WARNINGNORMALPARAMS); } set { setValue(WARNINGNORMALPARAMS, value); } }
        public uint uMaxSpecialCount { get { return getUInt(MAXSPECIALPARAMS); } set { setValue(MAXSPECIALPARAMS, value); } }
        public uint uWarningSpecialCount { get { return getUInt(WARNINGSPECIALPARAMS); } set { setValue(WARNINGSPECIALPARAMS, value); } }
        public uint uNormalCount { get { return getUInt(NORMALCOUNTPARAMS); } set { setValue(NORMALCOUNTPARAMS, value); } }
        public uint uSpecialCount { get { return getUInt(SPECIALCOUNTPARAMS); } set { setValue(SPECIALCOUNTPARAMS, value); } }
    }
}
