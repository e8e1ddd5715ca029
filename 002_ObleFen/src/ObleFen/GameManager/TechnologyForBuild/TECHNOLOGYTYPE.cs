using ObleFen;
using ObleFen.Tools.JSON;
using ObleFen.GameManager.User;
using ObleFen.Tools;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ObleFen.GameManager.GLoader;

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
		Occupied
	}
}
