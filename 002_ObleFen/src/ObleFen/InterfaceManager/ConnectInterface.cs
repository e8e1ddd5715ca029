/*
 * One method taking a bool to switch an implementer on or off.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface ConnectInterface
	{
		void setEnable(bool bStatus);
	}
}
