using Newtonsoft.Json.Linq;
using ObleFen.GameManager;

/// <summary>
/// The world-map tiles the client knows; one entry per tile id.
/// </summary>
public class WorldParams : ArrayParams<WorldUnit>
{
    public WorldParams() : base() { }
    public WorldParams(JArray receivedJSONArray) : base(receivedJSONArray) { }

    public WorldUnit GetWorldMap(uint uID) { return Find(x => x.ID == uID); }

    /// <summary>
    /// Puts the tile in place of the one with its id; returns it.
    /// </summary>
    public WorldUnit replaceOne(WorldUnit target)
    {
        if (target == null) return null;
        m_Units.RemoveAll(x => x.ID == target.ID);
        return Add(target);
    }
}
