// Unity の Application の代役. 決まった値を返し (通信状態はホストが変えられる), OpenURL はアドレスをログに出し, Quit は実行を終わらせる.
namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
	}

	public static class Application
	{
		public static string identifier => "com.example.tapgame";
		public static string version => "1.0.0";
		public static bool genuine => true;
		public static bool genuineCheckAvailable => true;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
		public static int targetFrameRate { get; set; } = -1;

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		public static void Quit() => Host.QuitRequested = true;
	}
}
