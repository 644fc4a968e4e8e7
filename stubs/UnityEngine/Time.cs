// Stand-in for the Unity engine: Time, in simulated time advanced by Engine.Step.
namespace UnityEngine
{
	/// <summary>Simulated clocks: scaled game time, unscaled real-time stand-in, frame count.</summary>
	public static class Time
	{
		static float s_Time, s_Delta, s_Unscaled, s_Real, s_FixedTime, s_LevelLoad;
		static bool s_InFixed;
		static int s_Frame;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
		public static float unscaledDeltaTime { get { return s_Unscaled; } }
		public static float realtimeSinceStartup { get { return s_Real; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoad; } }
		public static int frameCount { get { return s_Frame; } }

		internal static void BeginFrame(float delta)
		{
			s_Frame++;
			s_Unscaled = delta;
			s_Real += delta;
			s_Delta = delta * timeScale;
			s_Time += s_Delta;
		}

		/// <summary>Moves fixed time one step on while it lags behind game time.</summary>
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time)
				return false;
			s_FixedTime += fixedDeltaTime;
			s_InFixed = true;
			return true;
		}

		internal static void EndFixedSteps()
		{
			s_InFixed = false;
		}

		internal static void LevelLoaded()
		{
			s_LevelLoad = s_Time;
		}

		internal static void Reset()
		{
			s_Time = s_Delta = s_Unscaled = s_Real = s_FixedTime = s_LevelLoad = 0f;
			s_InFixed = false;
			s_Frame = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
