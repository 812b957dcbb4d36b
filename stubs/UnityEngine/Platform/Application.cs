// Unity の Application の代役. 決まった値を返し (通信状態はホストが変えられる), OpenURL はアドレスをログに出し, Quit は実行を終わらせる.
namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Chinese, Japanese, ChineseSimplified, ChineseTraditional }

	public static class Application
	{
		public static string identifier => "com.example.tapgame";
		public static string version => "1.0.0";
		/// <summary>
		/// Always true here, whereas Unity reports false for an altered build.
		/// </summary>
		public static bool genuine => true;
		public static bool genuineCheckAvailable => true;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		public static void Quit() => Host.QuitRequested = true;
	}
}
