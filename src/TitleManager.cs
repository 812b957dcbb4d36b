/*
 * Title screen. A tap that lands on no UI element starts the transition once: it plays the start
 * sound, shows the touch effect at the tap point and fires the animator's "BeginTransition".
 * OnTransition fades out, saves the transition tag and loads Main. Taps that hit UI, such as the
 * inheritance button, are left to that UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour
{
    [SerializeField] private Sprite backGroundSprite;
    [SerializeField] private Sprite titleSprite;

    [SerializeField] private FadeManager fadeManager;
    [SerializeField] private GameObject touchEffect;
    [SerializeField] private Animator animator;
    [SerializeField] private EventSystem eventSystem;
    [SerializeField] private Image backGroundImage;
    [SerializeField] private Image titleImage;

    private List<RaycastResult> raycastResults = new List<RaycastResult>();
    private bool isTransitioning;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && !isTransitioning)
        {
            PointerEventData caster = new PointerEventData(eventSystem);
            caster.position = Input.mousePosition;

            raycastResults.Clear();
            eventSystem.RaycastAll(caster, raycastResults);

            // Any UI hit means the tap belongs to a button, so the screen does not transition.
            if (raycastResults.Count > 0)
            {
                return;
            }

            // Set before the effect and animation start, so later clicks do nothing.
            isTransitioning = true;

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_45_game_start");

            touchEffect.SetActive(true);
            // Converts the tap position to world space, then forces z to 0 with SetZ so the effect
            // sits on the 2D plane.
            touchEffect.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition).SetZ(0f);

            animator.SetTrigger("BeginTransition");
        }
    }

    public void OnShowInheritance()
    {
        // Opens the inheritance dialog with a callback that does nothing.
        InheritanceDialogManager.ShowDialog(() => { });
    }

    public void OnTransition()
    {
        fadeManager.FadeOut(0.5f, () =>
        {
            LocalCacheManager.Save(Const.TransitionFromLandscapeSceneTag, true);
            SceneManager.LoadSceneAsync("Main");
        });
    }
}
