using ObleFen.GameManager.ValidCutover;

namespace ObleFen.Common.VALIDCUTOVER_DEFINE
{
  public class ValidCutoverPostKey {
	/// <summary>
	/// First of the result texts: string RESULTSTRING + (result + 2), from RequestSuccess (-2) on.
	/// </summary>
	public const uint RESULTSTRING = 344;

	/// <summary>
	/// The text shown for a transfer request's result.
	/// </summary>
	public static string resultParse(ValidCutoverResult result)
	{
		return ObleFen.GameData.SQLString._STRINGDATA_.GetString((uint)((int)result - (int)ValidCutoverResult.RequestSuccess) + RESULTSTRING);
	}
  }
}
