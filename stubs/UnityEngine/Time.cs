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
			deltaTime = dt;
			time += dt;
			realtimeSinceStartup += dt;
		}
		// The frame's number moves on as a frame ends: what comes between two frames (the player's touches,
		// which NGUI's camera hands out in its Update, before the later scripts' Update) is of the next frame.
		internal static void EndFrame() { frameCount++; }
		internal static void ResetTime()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 1;
		}
	}
}
