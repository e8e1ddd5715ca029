using ObleFen;
using ObleFen.GameManager.User;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using static ObleFen.GameManager.GLoader;

namespace ObleFen.GameManager.TechnologyForBuild
{
	/// <summary>
	/// None is zero; the others count up from one.
	/// </summary>
	public enum TECHNOLOGYTYPE
	{
		None = 0,
		Unit,
		Merc,
		Occupied,
		// Other names the town's building info uses.
		UNIT = Unit, MERC = Merc, OCCUPY = Occupied
	}
}
