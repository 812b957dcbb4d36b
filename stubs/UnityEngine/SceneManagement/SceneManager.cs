// Unity の SceneManager の代役. シーンはホストが Host.RegisterScene で登録した組み立て関数で作る. 読み込みはフレームの終わり.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.QueueLoad(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Host.QueueLoad(sceneName, mode);
		public static AsyncOperation UnloadSceneAsync(string sceneName) => Host.QueueUnload(sceneName);
	}
}
