// Stands in for the Unity engine: MonoBehaviour (scripts: life cycle state, coroutines, Invoke)
// and ScriptableObject. The life cycle itself is driven by EngineLoop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_IsEnabled, m_Started, m_Dying;

		// ---- coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.m_Root == routine); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		// ---- Invoke: calls a method of this script by name after a delay (scaled time)
		public void Invoke(string methodName, float time)
		{
			EngineLoop.s_Invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, time = Time.time + time });
		}
	}

	public class ScriptableObject : Object { }
}
