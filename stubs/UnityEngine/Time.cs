// Stands in for the Unity engine: Time. Only EngineLoop.Frame moves it (simulated time).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			time += dt;
			realtimeSinceStartup += dt;
		}
		internal static void ResetTime()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
