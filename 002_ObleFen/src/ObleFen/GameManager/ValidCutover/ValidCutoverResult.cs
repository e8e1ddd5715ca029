namespace ObleFen.GameManager.ValidCutover
{
	/// <summary>
	/// Both success results are negative and the failures count from zero; EmptyPassword takes 4.
	/// </summary>
	public enum ValidCutoverResult
	{
		RequestSuccess = -2,
		Success = -1,
		AllreadyHadAccount = 0,
		EmptyWords = 1,
		ErrorPassWordOrAccount = 2,
		HadNoAccount = 3,
		EmptyPassword,
		// Other names the cutover windows use. VALID_CUTOVER: the device may take a transfer (it has
		// no account of its own), so the panel offers to enter a code.
		VALID_CUTOVER = HadNoAccount, NO_ERROR = Success, FIELD_EMPTY = EmptyWords,
		PASSWORD_EMPTY = EmptyPassword,
	}
}
