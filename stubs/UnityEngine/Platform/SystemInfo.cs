// Unity の SystemInfo の代役. 決まった値を返す.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel => "StandIn Device";
		public static string operatingSystem => "StandIn OS 1.0";
	}
}
