namespace ObleFen.GameManager.Guild
{
	/// <summary>
	/// NotExist and RequestJoin are negative so that President takes 0 and real ranks count up from
	/// there.
	/// </summary>
	public enum GuildMemberRank
	{
		NotExist = -2,
		RequestJoin = -1,
		President,
		VicePresident,
		HonoraryMember,
		Member, 
		ChareMember,
		// Other names the member profile uses.
		LeaderRank = President, SubLeaderRank = VicePresident, NormalRank = Member,
	}
}
