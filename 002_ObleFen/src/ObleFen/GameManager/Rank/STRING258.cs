namespace ObleFen.GameManager.Rank
{
	/// <summary>
	/// String ids of the network texts (258 on).
	/// </summary>
	public enum STRING258 : uint
	{
		/// <summary>Waiting for the server.</summary>
		WAITSENDDATA = 259
	}
}
