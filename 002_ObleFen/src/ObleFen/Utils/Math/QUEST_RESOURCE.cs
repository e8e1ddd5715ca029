namespace ObleFen.Utils.Math
{
	/// <summary>
	/// Resource a skill or quest effect targets; food to wood as in Town.RESOURCE.
	/// </summary>
	public enum QUEST_RESOURCE
	{
		none = 0,
		food,
		water,
		wood,
		iron,
		chrystal,
		userexp
	}
}
