/*
 * One parameterless Rebuild method, returning nothing, for implementers to supply.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface JSONRebuildInterface
	{
		void Rebuild();
	}
}
