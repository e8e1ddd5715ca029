namespace ObleFen.GameData.SQLString
{
	/// <summary>
	/// String ids of the create-user tooltips and the chat window.
	/// </summary>
	public static class __STRINGDATA__
	{
		public const uint KEYWORD_CREATE_CHARACTER_NAME = 113;
		public const uint KEYWORD_CREATE_CHARACTER_TERRITORY = 114;
		public const uint OBTAIN_NEW_MESSAGE_ = 11540;
		public const uint CHAT_BUTTON_WORLD = 11541;
		public const uint CHAT_BUTTON_GUILD = 11542;
		public const uint CHAT_BUTTON_RACE = 11543;
	}
}
