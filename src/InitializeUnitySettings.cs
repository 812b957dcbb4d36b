/*
 * Runs once before the first scene loads. It initializes analytics, creates persistent objects
 * from Resources, registers the back-key action and sets the frame rate from the saved low-power
 * setting.
 */
using UnityEngine;

public class InitializeUnitySettings : MonoBehaviour
{
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void Initialize()
    {
		AnalyticsManager.Initialize();

		GameObject dontDestroyPrefab = Instantiate (Resources.Load<GameObject>("DontDestroyObject"));
		DontDestroyOnLoad (dontDestroyPrefab);

        if (ScreenExtensions.IsiPhoneX())
        {
            var background = Instantiate(Resources.Load<GameObject>("SafeBackground"));
            DontDestroyOnLoad(background);
        }

		//バックキー登録
		SingletonMonoBehaviour<BackButtonManager>.Instance.SetGenericAction (() =>
		{
			ApplicationExitConfirmDialogManager.ShowDialog();
		});


		//FPS設定
		if (DataManager.LoadOrDefault(Const.LowPowerTag, false))
		{
			// In low-power mode the resolution is halved, for example 1920×1080 becomes 960×540,
			// in full screen, and the frame rate is capped at 24.
			Screen.SetResolution(Screen.width / 2, Screen.height / 2, false);
			Application.targetFrameRate = 24;
		}
		else
		{
			Application.targetFrameRate = 60;
		}
	}
}
