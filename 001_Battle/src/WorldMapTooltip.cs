using UnityEngine;
using ObleFen.GameData;

/// <summary>
/// Pressing a world map action button shows what it does; Info picks the text (string
/// INFOSTRING + Info), Default shows none.
/// </summary>
[AddComponentMenu("ObleFen/WorldMap/WorldMapTooltip")]
public class WorldMapTooltip : MonoBehaviour
{
	public enum InfoType { Default = 0, CheckGarrison, ReplaceGarrison, AttackTerrtory, Plunder, ConsciptInGold }

	private const uint INFOSTRING = 5270;

	public InfoType Info = InfoType.Default;

	/// <summary>
	/// The tooltip of the button, added on first use.
	/// </summary>
	public static WorldMapTooltip Get(GameObject target)
	{
		WorldMapTooltip tooltip = target.GetComponent<WorldMapTooltip>();
		return tooltip != null ? tooltip : target.AddComponent<WorldMapTooltip>();
	}

	void OnPress(bool bPressed)
	{
		UITooltip.ShowText(bPressed && Info != InfoType.Default ? SQLString._STRINGDATA_.GetString(INFOSTRING + (uint)Info) : string.Empty);
	}
}
