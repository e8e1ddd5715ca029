namespace UOSC.ConstDefine
{
	/// <summary>
	/// Bundle folders of the downloaded resources; the name is the folder.
	/// </summary>
	public enum DownLoadResourceType
	{
		System,
		Item,
		Store
	}
}
