using System;
using Newtonsoft.Json.Linq;
using ObleFen.Common.POST_DEFINE;

namespace ObleFen.GameManager.Post
{
    /// <summary>
    /// One post in the post box: what it brings (GETTYPE, a table row number and a count), which
    /// box it lies in (POSTTYPE), its text and time.
    /// </summary>
    public class PostUnit : BaseParams
    {
        public const string IDPARAMS = PostPostKey.POSTID;
        public const string EXISTTYPEPARAMS = PostPostKey.POSTEXISTTYPE;
        public const string GETTYPEPARAMS = "gettype";
        public const string NUMBERPARAMS = "datanumber";
        public const string COUNTPARAMS = "count";
        public const string DESCRIPTIONPARAMS = "description";
        public const string LASTUPDATEPARAMS = "lastupdate";

        public PostUnit() : base() { }
        public PostUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public uint uPostId { get { return getUInt(IDPARAMS); } }
        public POSTTYPE postExistType { get { return (POSTTYPE)getInt(EXISTTYPEPARAMS); } }
        public GETTYPE postType { get { return (GETTYPE)getInt(GETTYPEPARAMS); } }
        public uint uPostNumber { get { return getUInt(NUMBERPARAMS); } }
        public int nPostCount { get { return getInt(COUNTPARAMS); } }
        public string description { get { return getString(DESCRIPTIONPARAMS); } }
        public DateTime lastUpdate { get { return getTime(LASTUPDATEPARAMS); } }
    }
}
