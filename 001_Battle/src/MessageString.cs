/// <summary>
/// String ids of the activity queue window.
/// </summary>
public class MessageString
{
	public enum MESSAGE : uint
	{
		TOWN_QUEWND_TITLE = 3201,
		TOWN_WQUEWND_CONTENT = 3202,
		TOWN_QUEWND_ACTIVTY_ID = 3203,
		ACTIVTY_TIME = 3204
	}
}
