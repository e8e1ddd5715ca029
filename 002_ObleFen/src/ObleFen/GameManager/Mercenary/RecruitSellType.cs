/*
 * Bit flags for recruit sale modes; Once | TenTimes gives 3.
 */
using System;

namespace ObleFen.GameManager.Mercenary
{
	[Flags]
	public enum RecruitSellType
	{
		None		   	    = 0,
		Once		   	    = 1,
		TenTimes			= 1 << 1,
		TenAddTimes		    = 1 << 2,
	}
}
