namespace ObleFen.GameManager.Guild
{
	/// <summary>
	/// The ranks a join request record can hold.
	/// </summary>
	public static class GuildDefine
	{
		/// <summary>Not in the guild and no request sent: the user may ask to join.</summary>
		public const GuildMemberRank REQUESTUSER = GuildMemberRank.NotExist;
		/// <summary>Not a member yet, the join request is waiting.</summary>
		public const GuildMemberRank NOTMEMBERJOIN = GuildMemberRank.RequestJoin;
	}
}
