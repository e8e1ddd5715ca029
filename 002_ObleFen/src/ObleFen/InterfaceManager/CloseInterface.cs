/*
 * A single Close method for any type that can be closed.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface CloseInterface
	{
		void Close();
	}

}
