namespace ObleFen.GameData.SQLString
{
	/// <summary>
	/// String ids of the town status widgets. FRANEUNIT_RESOURCE_TIP is the first of the
	/// per-resource tips, offset by the frame's resource type.
	/// </summary>
	public enum PUBLIC : uint
	{
		FRAMEUNIT_SHOW_POPULATION = 3401,
		FRAMEUNIT_SHOW_RESOURCE = 3402,
		FRANEUNIT_RESOURCE_TIP = 3403
	}
}
