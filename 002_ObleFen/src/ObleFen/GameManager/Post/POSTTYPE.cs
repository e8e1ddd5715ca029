namespace ObleFen.GameManager.Post
{
	/// <summary>
	/// none is -1 so normal keeps 0 and special 1.
	/// </summary>
	public enum POSTTYPE
	{
		none = -1,
		normal = 0,
		special,
	}
}
