using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// Reply of the announcement service: the announcements in the server's order.
/// </summary>
public class AnnounceParams : BaseParams
{
    public const string DATAANNOUNCE = "dataannounce";

    public AnnounceParams() : base() { }
    public AnnounceParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

    /// <summary>The town's announcements.</summary>
    public LinkedList<AnnounceUnit> transformAsLinkedList() { return transform(false); }
    /// <summary>The world map's announcements.</summary>
    public LinkedList<AnnounceUnit> transformAsWorldLinkedList() { return transform(true); }

    private LinkedList<AnnounceUnit> transform(bool bWorld)
    {
        
        LinkedList<AnnounceUnit> result = new LinkedList<AnnounceUnit>();
        foreach (AnnounceUnit each in new ArrayParams<AnnounceUnit>(getArray(DATAANNOUNCE)).GetAll())
            if (each.isWorld == bWorld) result.AddLast(each);
        return result;
    }
}
