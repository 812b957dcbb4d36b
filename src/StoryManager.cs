/*
 * Controls the story scene. Awake plays the story music when there is no saved game or the replay
 * tag is set. Otherwise it turns on local notifications and jumps straight to Main. A tap reveals
 * the skip button. Skip or OnTransitionToMain fades out and loads Title. isTransitioning ensures
 * that only one transition ever starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryManager : MonoBehaviour
{
    [SerializeField] private FadeManager fadeManager;
    [SerializeField] private Button skipButton;
    [SerializeField] private Animator animator;
    private bool isTransitioning;

    private void Awake()
    {
        if (!GameDataManager.ExistsGameData())
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("Sounds/BGM/Story");
            // Records that this is a first play; it is saved only when no game data exists yet.
            LocalCacheManager.Save(Const.FirstPlayTag, true);
        }
        else if (LocalCacheManager.Exists(Const.ReplayStoryTag))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("Sounds/BGM/Story");
        }
        else
        {
            SingletonMonoBehaviour<LocalNotificationManager>.Instance.Enable();
            // This tag is saved before every scene change this class makes.
            LocalCacheManager.Save(Const.TransitionFromLandscapeSceneTag, true);
            SceneManager.LoadScene("Main");
        }
    }

    public void OnTapWindow()
    {
        if (isTransitioning)
        {
            return;
        }

        skipButton.gameObject.SetActive(true);
    }

    public void OnSkip()
    {
        if (isTransitioning)
        {
            return;
        }

        OnTransitionToMain();
    }

    public void OnTransitionToMain()
    {
        if (isTransitioning)
        {
            return;
        }

        // Set before the 0.5 s fade starts, so taps or skips during the fade are ignored.
        isTransitioning = true;

        SingletonMonoBehaviour<SoundManager>.Instance.StopAllFade(0.5f);

        fadeManager.FadeOut(0.5f, () =>
        {
            LocalCacheManager.Save(Const.TransitionFromLandscapeSceneTag, true);
            SceneManager.LoadSceneAsync("Title");
        });
    }
}
