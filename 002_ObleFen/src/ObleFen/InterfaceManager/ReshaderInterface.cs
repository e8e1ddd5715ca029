/*
 * One parameterless reShader method, returning nothing, for implementers to supply.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface ReshaderInterface
	{
		void reShader();
	}
}
