/*
 * Generic contract returning a reference-type result through an out parameter.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface DataSearchInterface<V> where V : class
	{
		void Instance(out V Result);
	}
}
