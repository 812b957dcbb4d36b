// Stand-in for the IGAWorks Adbrix Android plugin: calls are written to the log.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		public static void InitPlugin()
		{
			Debug.Log("[Adbrix] InitPlugin");
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string name)
			{
				Debug.Log("[Adbrix] firstTimeExperience " + name);
			}
		}
	}
}
