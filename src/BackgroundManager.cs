/*
 * Switches the scene backdrop to match the current stage and drives its speed animations.
 * OnUpdateBackground compares the stage's sky and ground sprite names with the last ones applied.
 * On the first call it swaps sprites at once; afterwards it fades the sky through the
 * CustomFadeMaterial components and cross-fades the ground, fading one sprite set out while a
 * second set holding the new sprite fades in. The same change toggles the night and storm objects,
 * the rain particles and the BGM. SpeedUp, Dash and the other animation methods set Animator
 * parameters and raise the speed events.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackgroundManager : MonoBehaviour {

    [SerializeField]
    Animator backgroundsAnimator;

    /// <summary>
    /// When the sky name contains sky_a, both change methods index entries 0 to 3 directly, so this
    /// array needs at least four.
    /// </summary>
    [SerializeField]
    CustomFadeMaterial[] skyFadeArray;

    /// <summary>
    /// The first ground sets show the current sprite; the second sets are active only during a
    /// cross-fade and carry the incoming sprite.
    /// </summary>
    [SerializeField]
    SpriteRenderer[] groundFadeArray1;

    [SerializeField]
    SpriteRenderer[] groundFadeArray2;

    [SerializeField]
    SpriteRenderer[] groundFarFadeArray1;

    [SerializeField]
    SpriteRenderer[] groundFarFadeArray2;

    [SerializeField]
    GameObject[] nightUIArray;

    [SerializeField]
    GameObject[] nightEffectArray;

    [SerializeField]
    GameObject[] thunderstormsEffectArray;

    [SerializeField]
    ParticleSystem rain;

    [SerializeField]
    float duration = 1;

    [SerializeField]
    UnityEvent onSpeedUp;

    [SerializeField]
    UnityEvent onSpeedDown;

    /// <summary>
    /// -1 means no background has been applied yet, which makes the next change immediate instead
    /// of faded.
    /// </summary>
    int prevId = -1;
    string prevSkyName;
    string prevGroundName;
    string prevGroundFarName;

    /// <summary>
    /// Handles are kept so a later call can stop the running timer or fade before starting another.
    /// </summary>
    Coroutine dashCoroutine;
    Coroutine fadeCoroutine;
    Coroutine rainCoroutine;

    public void OnUpdateBackground(int stage) {
        StageData stageData = SingletonMonoBehaviour<StageManager>.Instance.GetStageData();

        // ID同じだったらスルー
        if ((stageData.id == prevId) || (stageData.isAreaBoss && (stage <= GameDataManager.GameData.clearedStageCount))) {
            return;
        }

        string skyName = stageData.skyName;
        string groundName = stageData.groundName;
        string groundFarName = stageData.groundFarName;

        // Sprites reload only when one of the three names differs, so two stage ids sharing a
        // backdrop change nothing visible, yet the prev fields below still advance.
        if ((skyName != prevSkyName) || (groundName != prevGroundName) || (groundFarName != prevGroundFarName)) {
            var skySprite = Resources.Load<Sprite>(string.Format("Backgrounds/Skys/{0}", skyName));
            var groundSprite = Resources.Load<Sprite>(string.Format("Backgrounds/Grounds/{0}", groundName));
            var groundFarSprite = Resources.Load<Sprite>(string.Format("Backgrounds/Grounds/{0}", groundFarName));

            if (prevId < 0) {
                ImmidiateChangeBackground(skySprite, groundSprite, groundFarSprite);
            } else {
                ChangeBackground(skySprite, groundSprite, groundFarSprite);
            }

            // 夜
            bool isNight = skyName.Contains("sky_d");
            foreach (var nightUI in nightUIArray) {
                nightUI.SetActive(isNight);
            }

            foreach (var nightEffects in nightEffectArray) {
                nightEffects.SetActive(isNight);
            }

            bool isNewThunderstorms = skyName.Contains("sky_c");
            foreach (var thunderstormsEffect in thunderstormsEffectArray) {
                thunderstormsEffect.SetActive(isNewThunderstorms);
            }

            // Entering a storm cancels any pending rain shutdown and loops the rain. Leaving one
            // stops looping and hides the rain object only after 2 seconds.
            if (isNewThunderstorms) {
                SingletonMonoBehaviour<SoundManager>.Instance.ChangeFadeBGM("Sounds/BGM/Boss", duration, 1, true);
                this.SafeStopCoroutine(rainCoroutine);
                rain.gameObject.SetActive(true);
                var rainMain = rain.main;
                rainMain.loop = true;
            } else {
                SingletonMonoBehaviour<SoundManager>.Instance.ChangeFadeBGM("Sounds/BGM/Main", duration, 1, true);
                var rainMain = rain.main;
                rainMain.loop = false;
                rainCoroutine = this.CallWaitForSeconds(2, () => {
                    rain.gameObject.SetActive(false);
                });
            }
        }

        prevSkyName = skyName;
        prevGroundName = groundName;
        prevGroundFarName = groundFarName;
        prevId = stageData.id;
    }

    void ChangeBackground(Sprite sky, Sprite ground, Sprite groundFar) {
        // A sky_a backdrop puts fixed sky_a_b and sky_a_c sprites on the middle two layers; any
        // other sky fills every layer with one sprite.
        if (sky.name.Contains("sky_a")) {
            skyFadeArray[0].Change(sky, duration);
            skyFadeArray[1].Change(Resources.Load<Sprite>("Backgrounds/Skys/sky_a_b"), duration);
            skyFadeArray[2].Change(Resources.Load<Sprite>("Backgrounds/Skys/sky_a_c"), duration);
            skyFadeArray[3].Change(sky, duration);
        } else {
            foreach (var skyFade in skyFadeArray) {
                skyFade.Change(sky, duration);
            }
        }

        // Invisible
        foreach (var groundFade in groundFadeArray1) {
            groundFade.color = ColorExtensions.invisibleWhite;
        }
        // Visible
        foreach (var groundFade in groundFadeArray2) {
            groundFade.gameObject.SetActive(true);
            groundFade.color = ColorExtensions.invisibleWhite;
            groundFade.sprite = ground;
        }
        // Invisible
        foreach (var groundFarFade in groundFarFadeArray1) {
            groundFarFade.color = ColorExtensions.invisibleWhite;
        }
        // Visible
        foreach (var groundFarFade in groundFarFadeArray2) {
            groundFarFade.gameObject.SetActive(true);
            groundFarFade.color = ColorExtensions.invisibleWhite;
            groundFarFade.sprite = groundFar;
        }

        this.SafeStopCoroutine(fadeCoroutine);
        // Any earlier ground fade is stopped first so two lerps never write the same renderers. At
        // t = 0.5 both sets are halfway between white and invisibleWhite. On completion the first
        // sets take the new sprites at full white and the second sets are deactivated, the same
        // end state the immediate change produces.
        fadeCoroutine = this.CallLerpSmooth(duration,
            t => {
                var fadeOutColor = Color.Lerp(Color.white, ColorExtensions.invisibleWhite, t);
                foreach (var groundFade in groundFadeArray1) {
                    groundFade.color = fadeOutColor;
                }
                foreach (var groundFarFade in groundFarFadeArray1) {
                    groundFarFade.color = fadeOutColor;
                }

                var fadeInColor = Color.Lerp(ColorExtensions.invisibleWhite, Color.white, t);
                foreach (var groundFade in groundFadeArray2) {
                    groundFade.color = fadeInColor;
                }
                foreach (var groundFarFade in groundFarFadeArray2) {
                    groundFarFade.color = fadeInColor;
                }
            },
            () => {
                foreach (var groundFade in groundFadeArray1) {
                    groundFade.color = Color.white;
                    groundFade.sprite = ground;
                }
                foreach (var groundFade in groundFadeArray2) {
                    groundFade.gameObject.SetActive(false);
                }
                foreach (var groundFarFade in groundFarFadeArray1) {
                    groundFarFade.color = Color.white;
                    groundFarFade.sprite = groundFar;
                }
                foreach (var groundFarFade in groundFarFadeArray2) {
                    groundFarFade.gameObject.SetActive(false);
                }
            });
    }

    /// <summary>
    /// Used only for the first background: sprites are assigned directly and the second ground sets
    /// are deactivated, with no fade.
    /// </summary>
    void ImmidiateChangeBackground(Sprite sky, Sprite ground, Sprite groundFar) {
        if (sky.name.Contains("sky_a")) {
            skyFadeArray[0].ChangeImmidiate(sky);
            skyFadeArray[1].ChangeImmidiate(Resources.Load<Sprite>("Backgrounds/Skys/sky_a_b"));
            skyFadeArray[2].ChangeImmidiate(Resources.Load<Sprite>("Backgrounds/Skys/sky_a_c"));
            skyFadeArray[3].ChangeImmidiate(sky);
        } else {
            foreach (var skyFade in skyFadeArray) {
                skyFade.ChangeImmidiate(sky);
            }
        }

        foreach (var groundFade in groundFadeArray1) {
            groundFade.sprite = ground;
        }
        foreach (var groundFarFade in groundFarFadeArray1) {
            groundFarFade.sprite = groundFar;
        }
        foreach (var groundFade in groundFadeArray2) {
            groundFade.gameObject.SetActive(false);
        }
        foreach (var groundFarFade in groundFarFadeArray2) {
            groundFarFade.gameObject.SetActive(false);
        }
    }

    // =================================== Animation

    public void SpeedUp() {
        // Cancels a pending Dash timer so its delayed onSpeedDown cannot fire while speed-up is
        // held.
        this.SafeStopCoroutine(dashCoroutine);
        backgroundsAnimator.SetBool("SpeedUp", true);
        onSpeedUp.Invoke();
    }

    public void SpeedDown() {
        backgroundsAnimator.SetBool("SpeedUp", false);
        onSpeedDown.Invoke();
    }

    public void Retreat() {
        backgroundsAnimator.SetTrigger("Retreat");
    }

    public void Dash() {
        backgroundsAnimator.SetTrigger("Dash");
        // Clearing NextEnemy drops a trigger already set. onSpeedDown follows 2 seconds later
        // unless SpeedUp or another Dash stops the timer first.
        backgroundsAnimator.ResetTrigger("NextEnemy");
        onSpeedUp.Invoke();
        this.SafeStopCoroutine(dashCoroutine);
        dashCoroutine = this.CallWaitForSeconds(2, () => {
            onSpeedDown.Invoke();
        });
    }

    public void NextEnemy() {
        backgroundsAnimator.SetTrigger("NextEnemy");
    }
}
