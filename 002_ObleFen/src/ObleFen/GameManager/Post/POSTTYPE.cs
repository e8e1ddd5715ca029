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
		// Other names the post, bag and store windows use.
		NORMAL = normal, POST_NORMAL = normal, POSTTYPE_NORMAL = normal, NormalPost = normal,
		GIFT = normal, MYSELF = normal,
		SPECIAL = special, POST_SPECIAL = special, REWARD = special,
	}
}
