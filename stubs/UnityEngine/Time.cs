// Stand-in for the Unity engine: simulated game time (each frame adds 1/30 s x timeScale).
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameTime = 1f / 30f;
		internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_FixedTime, s_LevelLoadTime;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;
		internal static bool s_InFixed;

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		/// <summary>
		/// This is the simulated frame time, not the wall clock that Unity reads.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; } }
		public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame()
		{
			// Every frame counts exactly 1/30 s however long it really took, where Unity measures
			// the real frame time.
			s_UnscaledDeltaTime = FrameTime;
			s_UnscaledTime += FrameTime;
			s_DeltaTime = FrameTime * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = s_LevelLoadTime = 0f;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_InFixed = false;
		}
	}
}
