namespace ObleFen.Utilities.Text
{
	/// <summary>
	/// String ids of the world map stigmata and territory texts.
	/// </summary>
	public enum TEXTLIST : uint
	{
		StigmataNameWithIDAndColor = 5255,
		StigmataLocationInformation = 5256,
		StigmataAttackTimeBuff = 5257,
		StigmataBuffForAttackUp = 5258,
		StigmataBuffForDefenceUp = 5259,
		WorldMapPanel_CASTLENAME_New_TypeCastle = 5260,
		WorldMapPanel_CASTLENAME_New_TypeBrewary = 5261,
		WorldMapPanel_CASTLENAME_New_TypeRanch = 5262,
		WorldMapPanel_CASTLENAME_New_TypeFoege = 5263,
		WorldMapPanel_CASTLENAME_New_TypePrort = 5264,
		WorldMapPanel_CASTLENAME_New_TypeFortress = 5265
	}
}
