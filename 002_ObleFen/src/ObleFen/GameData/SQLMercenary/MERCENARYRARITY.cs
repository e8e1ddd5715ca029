namespace ObleFen.GameData.SQLMercenary
{
	/// <summary>
	/// Rarity of a mercenary (mercenary.col_4, by name or number). Each family rises with its
	/// value; the names are also the sprite names of the card frames. UNKNOW (-1) is no mercenary.
	/// </summary>
	public enum MERCENARYRARITY
	{
		UNKNOW = -1,
		D = 0, C, B, A, S, SS,
		COMMON = 10, RARE, EPIC, UNIQUE, UNIQUE5, LEGENDARY, ONLYONE, SPECIAL,
		RARITY_C = 20, RARITY_C_PLUS, RARITY_B, RARITY_B_PLUS, RARITY_A, RARITY_A_PLUS, RARITY_S, RARITY_SS, RARITY_SS_PLUS
	}
}
