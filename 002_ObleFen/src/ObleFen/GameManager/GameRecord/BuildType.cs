using System;

namespace ObleFen.GameManager.GameRecord
{
	/// <summary>
	/// Implicit values from zero; the numeric order differs from the bit order in
	/// BuildTypeControll, where Arena comes after Repair.
	/// </summary>
	public enum BuildType
	{
		None,
		Castle,		//城鎮中心
		Farmhouse,	//農舍
		Well,		//水井
		Sawmill,	//鋸木廠
		Mine,		//採礦場
		House,		//住宅
		Storehouse, //倉庫
		Military,	//軍事設施
		Market,		//市場
		Arena,		//擂台
		Tent,		//傭兵營舍
		Forging,	//鍛造所
		Repair,		//修道院
	}

	/// <summary>
	/// Each building combines a unique bit from 4 to 16 with a placement bit (City = 1 or OutSkirt
	/// = 2), and most also carry the Display bit 1 &lt;&lt; 27. For example Farmhouse = 0x8000000 |
	/// 0x20 | 0x2, an outskirt building that is displayed.
	/// </summary>
	[Flags]
	public enum BuildTypeControll
	{
		None	    = 0,
		City		= 1,
		OutSkirt	= 1 << 1,
		/// <summary>
		/// Castle and Arena lack the Display bit, so a test against Display excludes them.
		/// </summary>
		Castle      = 1 << 4 | 1,	
		Farmhouse   = 1 << 27 | 1 << 5 | 1 << 1,	
		Well   		= 1 << 27 | 1 << 6 | 1 << 1,
		Sawmill   	= 1 << 27 | 1 << 7 | 1 << 1,
		Mine   		= 1 << 27 | 1 << 8 | 1 << 1,
		House   	= 1 << 27 | 1 << 9 | 1,
		Storehouse  = 1 << 27 | 1 << 10 | 1,
		Military    = 1 << 27 | 1 << 11 | 1,
		Market   	= 1 << 27 | 1 << 12 | 1, 
		Tent   		= 1 << 27 | 1 << 13 | 1,
		Forging		= 1 << 27 | 1 << 14 | 1,
		Repair   	= 1 << 27 | 1 << 15 | 1,
		Arena   	= 1 << 16 | 1,
		Display		= 1 << 27,
		// Names the town events use: no flag, plots any building can go on, and the plots of the
		// one-of-a-kind buildings (castle, arena).
		NULL		= None,
		CanBuild	= Display,
		OnlyOne		= 1 << 4 | 1 << 16,
	}
}
