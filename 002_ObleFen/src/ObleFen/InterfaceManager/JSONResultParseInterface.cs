/*
 * One parameterless ResultParse method, returning nothing, for implementers to supply.
 */
using UnityEngine;

namespace ObleFen.InterfaceManager
{
	public interface JSONResultParseInterface
	{
		void ResultParse();
	}
}
