namespace ObleFen.GameManager.MercenarySkills
{
	/// <summary>
	/// None is -1 so that Reinforce takes 0.
	/// </summary>
	public enum SkillStateType
	{
		None = -1,
		Reinforce,		//強化
		Fusion,			//融合
		// Names the rate buttons use.
		LEVELUP = Reinforce, SYNTHESIS = Fusion,
	}
}
