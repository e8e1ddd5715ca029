namespace ObleFen.Utilities.Common
{
	/// <summary>
	/// String ids shared by many windows.
	/// </summary>
	public static class STRING_COMMON
	{
		/// <summary>The server could not be reached.</summary>
		public const uint STRINGCOMMON_SERVER_404 = 258;
		/// <summary>The action succeeded.</summary>
		public const uint STRINGCOMMON_SUCCEEDINTO = 262;
	}
}
