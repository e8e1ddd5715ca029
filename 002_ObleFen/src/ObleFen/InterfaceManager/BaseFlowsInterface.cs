/*
 * Four hooks an implementer supplies: awaking, initializing, start-loading and finishing, each
 * without arguments or result.
 */
using UnityEngine;
using ObleFen;


namespace ObleFen.InterfaceManager
{
	public interface BaseFlowsInterface
	{
		void awakingVirtualFunction();
		void initializeingVirtualFunction();
		void startloadingVirtualFunction();
		void finishVirtualFunction();

	}
}
