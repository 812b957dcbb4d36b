// Unity の Time の代役. 値は Host.Step が進める.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Unlike Unity, these hold no frame timing: they change only when code in this assembly
		/// sets them.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}
}
