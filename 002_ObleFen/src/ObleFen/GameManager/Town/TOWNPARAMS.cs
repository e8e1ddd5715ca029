
/*
 * RESOURCE names resource kinds, internal RESOURCEINC repeats food through material with the same
 * values 1 to 4, and TOWNPARAMS indexes town fields from id 0 to isDefault.
 */
namespace ObleFen.GameManager.Town
{
	public enum RESOURCE
	{
		none = 0,
		food,
		water,
		wood,
		material,
		People,
	}
	enum RESOURCEINC
	{
		foodinc 	= 1,
		waterinc 	= 2,
		woodinc 	= 3,
		materialinc = 4,
	}

	public enum TOWNPARAMS
	{
		id = 0,
		uid,
		wid,
		worldX,
		worldY,
		name,
		foodPercentage,
		foodCurrent,
		foodOutput,
		foodOutputEffect,
	
		woodPercentage,
		woodCurrent,
		woodOutput,
		woodOutputEffect,

		waterPercentage,
		waterCurrent,
		waterOutput,
		waterOutputEffect,

		materialPercentage,
		materialCurrent,
		materialOutput,	
		materialOutputEffect,

		allPeople,	
		maxPeople,
		maxResource,
		building,
		isDefault,
	}
}
