namespace ObleFen.InterfaceManager
{
	/// <summary>
	/// Implemented by anything that can describe itself as text.
	/// </summary>
	public interface ToStringInterface
	{
		string ToString();
	}
}
