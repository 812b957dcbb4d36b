// Stand-in for SRDebugger: its settings and Init; there is no debug panel here.
using UnityEngine;

namespace SRDebugger
{
	public class Settings
	{
		public static Settings Instance { get; } = new Settings();

		public bool IsEnabled = true;

		public bool AutoLoad = true;
	}
}

public static class SRDebug
{
	public static bool IsInitialized { get; private set; }

	public static void Init()
	{
		IsInitialized = true;
		Debug.Log("[SRDebugger] Init");
	}
}
