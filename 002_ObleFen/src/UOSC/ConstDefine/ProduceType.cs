namespace UOSC.ConstDefine
{
	/// <summary>
	/// Kinds of picture inside a resource folder; the name is the sub-folder.
	/// </summary>
	public enum ProduceType
	{
		icon
	}
}
