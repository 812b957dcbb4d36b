/*
 * Shows an evolution sequence in an additive scene for either a companion, described by
 * CompanionEvolutionData, or an aldafen, described by prefab names. Each ShowScene overload pauses
 * the game with Time.timeScale 0 and stores the before data, the after data and a close callback
 * in LocalCacheManager. Start builds the before look and the explanation texts; animation events
 * then call OnPlayVoise and OnEvolution, which swaps in the after look. OnClosed restores the time
 * scale and runs the callback. Whether the companion entries exist in the cache decides every
 * branch, so those tags are the shared state between the static entry points and the scene
 * instance.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 進化後のテキスト退場アニメーションを再生した瞬間に進化後の見た目に書き換えている
/// </summary>
public class EvolutionSceneManager : MonoBehaviour {

    /// <summary>
    /// コンパニオン進化時のセリフのリスト
    /// </summary>
    [SerializeField]
    private string[] voiceListEvolutionCompanion;

    /// <summary>
    /// ナス進化時のセリフのリスト
    /// </summary>
    [SerializeField]
    private string[] voiceListEvolutionAldafen;

    /// <summary>
    /// 進化前の説明を表示するテキスト
    /// </summary>
    [SerializeField]
    private Text[] firstExplanationTextArray;

    /// <summary>
    /// 進化後の説明を表示するテキスト
    /// </summary>
    [SerializeField]
    private Text[] secondExplanationTextArray;

    /// <summary>
    /// コンパニオンを表示するピボットのリスト
    /// </summary>
    [SerializeField]
    private RectTransform[] companionPivotArray;

    /// <summary>
    /// ナスを表示するピボットのリスト
    /// </summary>
    [SerializeField]
    private RectTransform[] aldafenPivotArray;

    /// <summary>
    /// GetWordUI keys for the before and after explanations; each format receives the character's
    /// name as {0}.
    /// </summary>
    private static readonly int FirstExplanationTextFormatId = 9001;
    private static readonly int SecondExplanationTextFormatId = 9002;

    /// <summary>
    /// 最初に表示画面のデバイスの向きが変更された
    /// </summary>
    private bool isFirstChangeDeviceOrientation = true;

    /// <summary>
    /// 前の状態のコンパニオンの進化データを保存するタグ
    /// </summary>
    private static readonly string PrevCompanionEvolutionDataTag = "PrevCompanionEvolutionData";

    /// <summary>
    /// 後の状態のコンパニオンの進化データを保存するタグ
    /// </summary>
    private static readonly string NextCompanionEvolutionDataTag = "NextCompanionEvolutionData";

    /// <summary>
    /// 前の状態のナスのプレハブ名を保存するタグ
    /// </summary>
    private static readonly string PrevPrefabNameTag = "PrevPrefabName";

    /// <summary>
    /// 後の状態のナスのプレハブ名を保存するタグ
    /// </summary>
    private static readonly string NextPrefabNameTag = "NextPrefabName";

    /// <summary>
    /// コールバック関数のタグ
    /// </summary>
    private static readonly string CallbackTag = "Callback";

    /// <summary>
    /// Runs once the scene has loaded; the cache entries written by ShowScene decide between the
    /// companion and aldafen setups.
    /// </summary>
    private void Start() {

        string firstExplanationTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(FirstExplanationTextFormatId);
        string secondExplanationTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(SecondExplanationTextFormatId);

        // Companion data exists only when the companion overload of ShowScene ran. Its prev entry
        // is removed after use here, while the next entry stays for OnPlayVoise and OnEvolution.
        if (LocalCacheManager.Exists(PrevCompanionEvolutionDataTag)) {

            CompanionEvolutionData prevCompanionEvolutionData = LocalCacheManager.Load<CompanionEvolutionData>(PrevCompanionEvolutionDataTag);

            string name = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(prevCompanionEvolutionData.nameId);

            string firstMessage = string.Format(firstExplanationTextFormat, name);
            string secondMessage = string.Format(secondExplanationTextFormat, name);
            // Both text arrays are indexed 0 and 1 directly, so each must hold at least two
            // entries.
            for (int i = 0; i < 2; i++) {
                firstExplanationTextArray[i].text = firstMessage;
                secondExplanationTextArray[i].text = secondMessage;
            }

            InstantiateCompanion(prevCompanionEvolutionData);
            LocalCacheManager.Remove(PrevCompanionEvolutionDataTag);
        } else {

            // aldafen path: the before prefab is loaded from Resources by the stored name.
            string prevPrefabName = LocalCacheManager.Load<string>(PrevPrefabNameTag);
            Transform aldafenTransform = Resources.Load<Transform>(prevPrefabName);

            string name = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(2);

            string firstMessage = string.Format(firstExplanationTextFormat, name);
            string secondMessage = string.Format(secondExplanationTextFormat, name);

            // Only pivots 0 and 1 get a before model. Each pivot is activated first so that the
            // instantiated animator is active when it receives the BeginEvolution trigger.
            for (int i = 0; i < 2; i++) {
                aldafenPivotArray[i].gameObject.SetActive(true);

                Transform aldafen = Instantiate(aldafenTransform, aldafenPivotArray[i].transform);
                // UnscaledTime is required because ShowScene set Time.timeScale to 0, which would
                // freeze animators updating in scaled time.
                aldafen.FindComponent<Animator>(animator => {
                    animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                    if (animator.gameObject.activeInHierarchy) {
                        animator.SetTrigger("BeginEvolution");
                    }
                });

                // Moves the new model and every child transform onto the layer named Dialog.
                aldafen.AllChildrens(t => {
                    t.gameObject.layer = LayerMask.NameToLayer("Dialog");
                });

                firstExplanationTextArray[i].text = firstMessage;
                secondExplanationTextArray[i].text = secondMessage;
            }
        }
    }

    /// <summary>
    /// 進化前のセリフが再生されたとき（PlayVoice）
    /// </summary>
    public void OnPlayVoise() {

        // The next companion entry is the branch test, so this must run before OnEvolution removes
        // that entry; otherwise a voice from the aldafen list plays.
        if (LocalCacheManager.Exists(NextCompanionEvolutionDataTag)) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice($"Sounds/VOICE/{voiceListEvolutionCompanion.RandomChoose()}", 0, 1f, 1f);
        } else {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice($"Sounds/VOICE/{voiceListEvolutionAldafen.RandomChoose()}", 0, 1f, 1f);
        }
    }

    /// <summary>
    /// 進化前の界面テキストが消えて見た目が切り替わったとき（OnEvolution）
    /// </summary>
    public void OnEvolution() {

        // The companion path consumes and removes the next data, so a later call would take the
        // aldafen branch instead.
        if (LocalCacheManager.Exists(NextCompanionEvolutionDataTag)) {

            CompanionEvolutionData nextCompanionEvolutionData = LocalCacheManager.Load<CompanionEvolutionData>(NextCompanionEvolutionDataTag);
            InstantiateCompanion(nextCompanionEvolutionData);

            LocalCacheManager.Remove(NextCompanionEvolutionDataTag);

        } else {

            string nextPrefabName = LocalCacheManager.Load<string>(NextPrefabNameTag);
            Transform aldafenTransform = Resources.Load<Transform>(nextPrefabName);

            // Unlike Start, this loops over every pivot, replacing any existing first child with
            // the after model and triggering EndEvolution.
            foreach (RectTransform aldafenPivot in aldafenPivotArray) {

                if (aldafenPivot.childCount > 0) {
                    // Only child 0 is destroyed, and Destroy takes effect at the end of the frame,
                    // so the old and new models coexist until then.
                    Destroy(aldafenPivot.GetChild(0).gameObject);
                }

                Transform aldafen = Instantiate(aldafenTransform, aldafenPivot.transform);
                aldafen.FindComponent<Animator>(animator => {

                    animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                    if (animator.gameObject.activeInHierarchy) {
                        animator.SetTrigger("EndEvolution");
                    }
                });

                aldafen.AllChildrens(t => {
                    t.gameObject.layer = LayerMask.NameToLayer("Dialog");
                });
            }
        }
    }

    /// <summary>
    /// コンパニオンの見た目を生成
    /// </summary>
    /// <param name="data">表示するコンパニオンの進化データ</param>
    private void InstantiateCompanion( CompanionEvolutionData data ){

        // The path is Companions/ plus the prefab name; for prefabName "A" it loads Companions/A.
        Companion companionPrefab = Resources.Load<Companion>($"Companions/{data.prefabName}");

        // Each pivot's previous model is replaced, so the same method serves both the before look
        // in Start and the after look in OnEvolution.
        foreach (RectTransform companionPivot in companionPivotArray) {

            if (companionPivot.childCount > 0) {
                Destroy(companionPivot.GetChild(0).gameObject);
            }

            Companion companion = Instantiate(companionPrefab, companionPivot);
            // The root animator and all child animators switch to UnscaledTime so they keep
            // playing while timeScale is 0.
            companion.transform.FindComponent<Animator>(animator => {
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            });

            companion.transform.FindAllChildComponent<Animator>(animator => {
                animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            });

            companion.transform.AllChildrens(t => {
                t.gameObject.layer = LayerMask.NameToLayer("Dialog");
            });

            // Destroy on the component removes only the Companion component, not the GameObject,
            // so the model stays visible without that component's behaviour.
            Destroy(companion);
        }
    }

    /// <summary>
    /// 閉じたときに呼ばれるコールバック関数（Hide）
    /// </summary>
    public void OnClosed() {

        // Deferred one frame; the dialog is hidden and timeScale is reset to 1 before the callback
        // runs, so the callback sees an unpaused game.
        this.CallWaitForOneFrame(() => {

            DialogManager.HideDialog();

            Time.timeScale = 1f;

            // OnEvolution の前に閉じたときのコンパニオンの進化データを次の進化に残さない
            LocalCacheManager.Remove(NextCompanionEvolutionDataTag);

            // If a callback is stored it is invoked and then removed, so it runs at most once; if
            // none is stored, nothing is invoked.
            if (LocalCacheManager.Exists(CallbackTag)) {
                LocalCacheManager.Load<System.Action>(CallbackTag).Invoke();
                LocalCacheManager.Remove(CallbackTag);
            }

            SceneManager.UnloadSceneAsync("EvolutionScene");
        });
    }

    /// <summary>
    /// 進化シーンへ遷移する（コンパニオンが使用）
    /// </summary>
    /// <param name="prevCompanionEvolutionData">進化前のコンパニオンの進化データ</param>
    /// <param name="nextCompanionEvolutionData">進化後のコンパニオンの進化データ</param>
    /// <param name="callback">閉じたときに呼ばれるコールバック関数</param>
    public static void ShowScene(CompanionEvolutionData prevCompanionEvolutionData, CompanionEvolutionData nextCompanionEvolutionData, System.Action callback ) {

        // Pausing and saving happen inside the action handed to DialogManager.ShowDialog, in the
        // same step that starts loading the scene whose Start reads the entries.
        DialogManager.ShowDialog( () => {

            Time.timeScale = 0f;

            LocalCacheManager.Save(PrevCompanionEvolutionDataTag, prevCompanionEvolutionData);
            LocalCacheManager.Save(NextCompanionEvolutionDataTag, nextCompanionEvolutionData);
            LocalCacheManager.Save(CallbackTag, callback);

            SceneManager.LoadSceneAsync("EvolutionScene", LoadSceneMode.Additive);

        }, DialogCategory.Other);
    }

    /// <summary>
    /// 進化シーンへ遷移する（ナスが使用）
    /// </summary>
    /// <param name="prevPrefabName">進化前のナスのプレハブ名</param>
    /// <param name="nextPrefabName">進化後のナスのプレハブ名</param>
    /// <param name="callback">閉じたときに呼ばれるコールバック関数</param>
    public static void ShowScene(string prevPrefabName, string nextPrefabName, System.Action callback) {

        // Same flow as the companion overload but stores prefab names; no companion tags are
        // written, so Start and OnPlayVoise take the aldafen branches.
        DialogManager.ShowDialog(() => {

            Time.timeScale = 0f;

            LocalCacheManager.Save(PrevPrefabNameTag, prevPrefabName);
            LocalCacheManager.Save(NextPrefabNameTag, nextPrefabName);
            LocalCacheManager.Save(CallbackTag, callback);

            SceneManager.LoadSceneAsync("EvolutionScene", LoadSceneMode.Additive);

        }, DialogCategory.Other);
    }

    /// <summary>
    /// 画面の向きが変わったとき
    /// </summary>
    /// <param name="deviceOrientation">新しく変更したデバイスの向き</param>
    public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {

        // The first orientation notification is ignored; any later change closes the scene through
        // OnClosed.
        if (isFirstChangeDeviceOrientation) {
            isFirstChangeDeviceOrientation = false;
            return;
        }

        OnClosed();
    }
}
