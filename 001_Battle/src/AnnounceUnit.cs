using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// One server announcement: title, picture ("atlas:sprite"), link and end time; its type says
/// whether the world map shows it.
/// </summary>
public class AnnounceUnit : BaseParams
{
    public const string TITLE = "title";
    public const string CONTENT = "content";
    public const string URL = "url";
    public const string ENDTIME = "endtime";
    public const string TYPE = "type";
    /// <summary>TYPE of the announcements the world map shows; others are the town's.</summary>
    public const int WORLDTYPE = 1;

    public AnnounceUnit() : base() { }
    public AnnounceUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

    public string pTitle { get { return getString(TITLE); } }
    public string pContent { get { return getString(CONTENT); } }
    public string pUrl { get { return getString(URL); } }
    public DateTime endTime { get { return getTime(ENDTIME); } }
    public bool isWorld { get { return getInt(TYPE) == WORLDTYPE; } }
}
