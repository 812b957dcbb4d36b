/*
 * Plays a scripted dialogue cut-in as an additively loaded "CutIn" scene. The static ShowScene
 * overloads store a category, an optional stage and reincarnation, and a callback in
 * LocalCacheManager. Awake reads those values back, picks the matching sheet rows, preloads their
 * character prefabs and hides the game UI. Each row runs through BeginAction (portraits, then a
 * typed serif line) and SetClickAction, which either advances on the next row's autoNext delay or
 * arms WaitTap through updateAction. DoClickAction then runs the stored clickAction, whose
 * continuation calls NextAction, until currentIndex passes the last row. At that point the cut-in
 * is recorded as shown, the UI and camera are restored, the callback runs and the scene unloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CutInManager : MonoBehaviour {
    /// <summary>
    /// Keys that carry values from the static ShowScene calls to the new scene instance's Awake and
    /// NextAction through LocalCacheManager.
    /// </summary>
    private static readonly string CategoryTag = "Category";
    private static readonly string StageTag = "Stage";
    private static readonly string ReincarnationTag = "Reincarnation";
    private static readonly string CallbackTag = "Callback";
 
    /// <summary>
    /// The serif window arrays are looped with a fixed count of two, so each needs at least two
    /// entries. The pivot arrays are indexed by currentDeviceOrientation: 0 for landscape, 1 for
    /// portrait.
    /// </summary>
    [SerializeField]
    private Animator[] serifWindowAnimatorArray;
    [SerializeField]
    private Text[] nameTextArray;
    [SerializeField]
    private TextWithCaptionSpeedParent[] serifTextArray;
    [SerializeField]
    private GameObject[] nextIconArray;

    [SerializeField]
    private Animator[] characterPivotLeftAnimatorArray;
    [SerializeField]
    private RectTransform[] characterPivotLeftArray;

    /// <summary>
    /// The portrait instance now under the left pivot, or null when no left character is shown.
    /// CheckFadeOutCharacter compares its clone name with the next row.
    /// </summary>
    private Transform characterLeftTransform;

    [SerializeField]
    private Animator[] characterPivotRightAnimatorArray;
    [SerializeField]
    private RectTransform[] characterPivotRightArray;

    private Transform characterRightTransform;

    /// <summary>
    /// Index into scenarioDataList of the row being played. Skip sets it to Count so the next
    /// NextAction ends the scene.
    /// </summary>
    private int currentIndex;
    private CutInCategory category;

    private List<CharacterData> characterList;
    /// <summary>
    /// Awake fills this for every positive character id in the loaded rows. SetCharacter reads it
    /// with the indexer and so depends on that preload.
    /// </summary>
    private Dictionary<int, Transform> cachePrefabDictionary = new Dictionary<int, Transform>();

    /// <summary>
    /// Used three ways: as the wait before a serif after a new portrait appears, as the wait before
    /// the next row after a fade-out, and as the delay before a faded portrait is destroyed.
    /// </summary>
    private float characterFadeTime = 0.25f;
    private List<CutInData> scenarioDataList;

    /// <summary>
    /// Called by Update every frame. It holds WaitTap while a tap is awaited and the empty action
    /// otherwise.
    /// </summary>
    private Action updateAction = ActionExtensions.EmptyAction;
    /// <summary>
    /// One-shot fix-up for the serif windows if the layout flips in the middle of a step.
    /// OnChangeDeviceOrientation runs it once and then clears it.
    /// </summary>
    private Action changeDeviceOrientationAction = ActionExtensions.EmptyAction;
    /// <summary>
    /// Receives the continuation that moves to the next row. This default just runs it.
    /// SetClickAction replaces it for one step, and DoClickAction resets it to this form before
    /// calling NextAction.
    /// </summary>
    private Action<Action> clickAction = (Action action) => {
        action();
    };

    /// <summary>
    /// Layout index, 0 for landscape and 1 for portrait. It starts at 0 until
    /// OnChangeDeviceOrientation reports otherwise.
    /// </summary>
    private int currentDeviceOrientation;

    /// <summary>
    /// Filled in Awake from the two serif window animators. EndSerif waits on their onEvent1 to
    /// learn that the close animation has finished.
    /// </summary>
    private AnimationEventReceiver[] serifWindowAnimationEventReceiverArray = new AnimationEventReceiver[2];
    
    /// <summary>
    /// Set only by OnSkip. It is acted on at the next SetClickAction or WaitTap call, not at once.
    /// </summary>
    private bool isSkip;

    /// <summary>
    /// Prefabs of the portraits currently shown, kept so a layout change can re-instantiate them.
    /// FadeOutCharacter clears them.
    /// </summary>
    private Transform characterPrefabLeft;
    private Transform characterPrefabRight;

    private void Awake()
    {
        // The serif windows stay hidden until Serif activates them for the first row that has
        // text.
        for (var i = 0; i < 2; ++i)
        {
            serifWindowAnimatorArray[i].gameObject.SetActive(false);
            serifWindowAnimationEventReceiverArray[i] = serifWindowAnimatorArray[i].GetComponent<AnimationEventReceiver>();
        }
        
        characterList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CharacterData>(Const.CharacterDataSheet);

        category = LocalCacheManager.Load<CutInCategory>(CategoryTag);
        // StageTag and ReincarnationTag are removed after reading. A later category-only ShowScene
        // therefore falls through to the filter by category alone.
        if(LocalCacheManager.Exists(StageTag))
        {
            var stage = LocalCacheManager.Load<int>(StageTag);
            LocalCacheManager.Remove(StageTag);

            var reincarnation = LocalCacheManager.Load<int>(ReincarnationTag);
            LocalCacheManager.Remove(ReincarnationTag);

            scenarioDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CutInData>(Const.CutInDataSheet).FindAll(data => data.category == (int)category && data.stage == stage && data.reincarnation == reincarnation);
        }
        else
        {
            scenarioDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CutInData>(Const.CutInDataSheet).FindAll(data => data.category == (int)category);
        }

        // Loads each distinct prefab once from Resources at "CutInCharacters/<prefabName>",
        // whichever side or row it appears in.
        Action<int> preloadCharacter = (id) => {
            if(!cachePrefabDictionary.ContainsKey(id)) {
                var character = GetCharacterData(id);
                var prefab = Resources.Load<Transform>(string.Format("CutInCharacters/{0}", character.prefabName));
                cachePrefabDictionary.Add(id, prefab);
            }
        };
        foreach(var scenarioData in scenarioDataList) {
            if(scenarioData.getCharcterIdLeft() > 0) {
                preloadCharacter(scenarioData.getCharcterIdLeft());
            }
            if(scenarioData.getCharacterIdRight() > 0) {
                preloadCharacter(scenarioData.getCharacterIdRight());
            }
        }

        // BeginBoss moves the camera to +3.18 and every other category to -3.18. NextAction calls
        // MoveToDefault at the end.
        if(category == CutInCategory.BeginBoss) {
            SingletonMonoBehaviour<CameraMover>.Instance.MoveToTarget(3.18f);
        }
        else {
            SingletonMonoBehaviour<CameraMover>.Instance.MoveToTarget(-3.18f);
        }
        
        // The "Talk" flag stays on for the whole tutorial cut-in. NextAction clears it at the end.
        if(category == CutInCategory.Tutorial) 
        {
            SingletonMonoBehaviour<Player>.Instance.SpriteAnimator.SetBool("Talk", true);
        }

        // Only active UI is hidden. NextAction sends "Show" to the active animators of the same
        // array when the cut-in ends.
        foreach(var hidableAnimator in SingletonMonoBehaviour<GameManager>.Instance.CutInHidableUIAnimatorArray) {
            if(hidableAnimator.gameObject.activeInHierarchy) {
                hidableAnimator.SetTrigger("Hide");
            }
        }
    }

    /// <summary>
    /// The category is read again from the cache and holds the same value Awake stored. Tutorial
    /// waits 2.0 seconds before row 0. BeginAction indexes the list directly, so at least one row
    /// must match.
    /// </summary>
    private void Start() {
        if(LocalCacheManager.Load<CutInCategory>(CategoryTag) == CutInCategory.Tutorial)
        {
            this.CallWaitForRealTimeSeconds(2.0f, () =>
            {
                BeginAction(currentIndex);
            });
        }
        else
        {
            BeginAction(currentIndex);
        }
    }

    /// <summary>
    /// List.Find returns null when no character has the id, and callers treat that as no character.
    /// </summary>
    public CharacterData GetCharacterData(int id) {
        return characterList.Find(data => data.id == id);
    }

    /// <summary>
    /// Replaces each "[CN:&lt;id&gt;]" placeholder with the localized name of that character. For
    /// example, "Hi [CN:3]" becomes "Hi " plus the word for character 3's nameId. The scan stops
    /// once no "[CN:" remains, and placeholders with unknown ids are left as they are.
    /// </summary>
    string ReplaceText(string text) {
        var searchStr = "[CN:";
        if(text.Contains(searchStr)) {
            foreach(var character in characterList) {
                text = text.Replace(string.Format("[CN:{0}]", character.id), SingletonMonoBehaviour<LanguageManager>.Instance.getWord(character.nameId));
                if(!text.Contains(searchStr)) {
                    break;
                }
            }
        }
        return text;
    }

    /// <summary>
    /// Portraits are updated first so the returned fade-in flag can delay the serif. A row whose
    /// text word is empty shows no window and only waits for its advance, by tap or by autoNext.
    /// </summary>
    private void BeginAction(int index) {
        var data = scenarioDataList[index];
        CharacterData characterLeft;
        CharacterData characterRight;
        var isFadeInCharacter = UpdateCharacter(data, out characterLeft, out characterRight);
        
        if(SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.textId).Length > 0) {
            // The speaker whose name is shown is the left character when there is one, otherwise
            // the right.
            Serif(data, (characterLeft != null) ? characterLeft : characterRight, isFadeInCharacter);
        }
        else {
            SetClickAction((Action action) => {
                action();
            });
        }
    }

    private void Serif(CutInData data, CharacterData character, bool isFadeInCharacter) {
        // When a portrait was just instantiated, the line waits characterFadeTime so the text
        // starts after the fade-in.
        this.CallWaitForRealTimeSeconds(isFadeInCharacter ? characterFadeTime : 0.0f, () => {
            if(category == CutInCategory.Tutorial) 
            {
                switch(character.id)
                {
                    case Const.CharacterIdKonasu:
                    SingletonMonoBehaviour<Player>.Instance.SpriteAnimator.SetBool("Talking", true);
                    break;
                    case Const.CharacterIdNasukami:
                    SingletonMonoBehaviour<Player>.Instance.AldafenTransform.FindChildComponent<Animator>(animator => {animator.SetBool("Talking", true);});
                    break;
                }
            }
            
            if(data.seName != null)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(string.Format("Sounds/VOICE/{0}", data.seName), 0, 1f, 1f);
            }
            
            // Both layouts' windows are opened and named so the text is already in place if the
            // orientation changes.
            for (var i = 0; i < 2; ++i)
            {
                serifWindowAnimatorArray[i].gameObject.SetActive(true);
                nameTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(character.nameId);
            }

            var text = ReplaceText(SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.textId));
            // Only the active layout types the text out, and its completion callback is what calls
            // EndSerif. The inactive layout gets the full text at once.
            foreach(var textWithCaptionSpeedParent in serifTextArray) {
                if(textWithCaptionSpeedParent.gameObject.activeInHierarchy) {
                    textWithCaptionSpeedParent.BeginChangingCaption(text, 0.01f, () => {
                        changeDeviceOrientationAction = ActionExtensions.EmptyAction;
                        EndSerif();
                    });
                }
                else {
                    textWithCaptionSpeedParent.text = text;
                }
            }

            // If the layout flips while text is still typing, the newly visible window opens
            // immediately and the step ends at once.
            changeDeviceOrientationAction = () => {
                for(var i = 0; i < 2; ++i)
                {
                    if(serifWindowAnimatorArray[i].gameObject.activeInHierarchy) {
                        serifWindowAnimatorArray[i].SetTrigger("ImmediateOpen");
                    }
                }
                EndSerif();
            };
        });
    }
    
    /// <summary>
    /// Stores the advance behaviour for this line. If the next row also has text, the windows stay
    /// open. Otherwise both windows close, and the row advances only when a close animation raises
    /// onEvent1.
    /// </summary>
    private void EndSerif() {
        SetClickAction((Action action) => {
            if(category == CutInCategory.Tutorial) 
            {
                SingletonMonoBehaviour<Player>.Instance.SpriteAnimator.SetBool("Talking", false);
            }

            if(currentIndex + 1 < scenarioDataList.Count
                && SingletonMonoBehaviour<LanguageManager>.Instance.getWord(scenarioDataList[currentIndex + 1].textId).Length > 0) {
                changeDeviceOrientationAction = ActionExtensions.EmptyAction;
                action();
            }
            else {
                // Kept as the pending orientation action so a layout flip before the close event
                // also closes the window that becomes active.
                changeDeviceOrientationAction = () =>
                {
                    for(var i = 0; i < 2; ++i)
                    {
                        if(serifWindowAnimatorArray[i].gameObject.activeInHierarchy) {
                            serifWindowAnimatorArray[i].SetTrigger("Close");
                        }
                    }
                };

                for(var i = 0; i < 2; ++i)
                {
                    serifTextArray[i].text = string.Empty;
                    changeDeviceOrientationAction();
                    // Whichever receiver fires first hides both windows and removes every
                    // listener, so the continuation runs once.
                    serifWindowAnimationEventReceiverArray[i].onEvent1.AddListener(() => {
                        changeDeviceOrientationAction = ActionExtensions.EmptyAction;
                        for(var j = 0; j < 2; ++j) {
                            serifWindowAnimatorArray[j].gameObject.SetActive(false);
                            serifWindowAnimationEventReceiverArray[j].onEvent1.RemoveAllListeners();
                        }
                        action();
                    });
                }
            }
        });
    }

    /// <summary>
    /// Returns true when either side instantiated a new portrait. The right-side SetCharacter sits
    /// before "||" so it runs even when the left side already returned true. A negative id gives
    /// null data, so no new portrait appears on that side.
    /// </summary>
    private bool UpdateCharacter(CutInData scenarioData, out CharacterData characterLeft, out CharacterData characterRight) {
        var isFadeIn = false;    
        characterLeft = (scenarioData.getCharcterIdLeft() >= 0) ? GetCharacterData(scenarioData.getCharcterIdLeft()) : null;
        isFadeIn = SetCharacter(scenarioData.getCharcterIdLeft(), characterLeft, scenarioData.characterAnimationLeft, characterPivotLeftArray[currentDeviceOrientation], ref characterLeftTransform, -1.0f, true);
        characterRight = (scenarioData.getCharacterIdRight() >= 0) ? GetCharacterData(scenarioData.getCharacterIdRight()) : null;
        isFadeIn = SetCharacter(scenarioData.getCharacterIdRight(), characterRight, scenarioData.characterAnimationRight, characterPivotRightArray[currentDeviceOrientation], ref characterRightTransform, 1.0f, false) || isFadeIn;
        return isFadeIn;
    }

    /// <summary>
    /// Instantiates only into an empty slot. By this point ChangeCharacterFadeOut has already
    /// removed a portrait of a different character, so an existing one is reused and only receives
    /// the animation trigger. The trigger goes to both the root and child animators.
    /// </summary>
    private bool SetCharacter(int characterId, CharacterData characterData, string animationName, RectTransform pivotTransform, ref Transform characterTransform, float scaleX, bool isLeft) {
        var isFadeIn = false;
        if(characterData != null && characterTransform == null) {
            if(isLeft)
            {
                characterPrefabLeft = cachePrefabDictionary[characterData.id];
            }
            else
            {
                characterPrefabRight = cachePrefabDictionary[characterData.id];
            }
            characterTransform = GameObject.Instantiate(cachePrefabDictionary[characterData.id], pivotTransform);
            FadeInCharacter(isLeft);
            isFadeIn = true;
        }

        if(characterTransform != null && animationName != null) {
            characterTransform.FindComponent<Animator>(animator => {animator.SetTrigger(animationName);});
            characterTransform.FindChildComponent<Animator>(animator => {animator.SetTrigger(animationName);});
        }

        return isFadeIn;
    }

    /// <summary>
    /// Switching each active pivot off and on restarts its Animator, which replays the pivot's
    /// entry (fade-in) animation.
    /// </summary>
    private void FadeInCharacter(bool isLeft) {
        if(isLeft) {
            foreach(var animator in characterPivotLeftAnimatorArray) {
                if(animator.gameObject.activeInHierarchy) {
                    animator.gameObject.SetActive(false);
                    animator.gameObject.SetActive(true);
                }
            }
        }
        else {
            foreach(var animator in characterPivotRightAnimatorArray) {
                if(animator.gameObject.activeInHierarchy) {
                    animator.gameObject.SetActive(false);
                    animator.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Clearing the saved prefab stops a later layout change from recreating this portrait. The
    /// instance itself is destroyed only after the "Hide" animation's duration.
    /// </summary>
    private void FadeOutCharacter(Transform character, float duration, bool isLeft) {
        if(isLeft) {
            characterPrefabLeft = null;
            foreach(var animator in characterPivotLeftAnimatorArray) {
                if(animator.gameObject.activeInHierarchy) {
                    animator.SetTrigger("Hide");
                }
            }
        }
        else {
            characterPrefabRight = null;
            foreach(var animator in characterPivotRightAnimatorArray) {
                if(animator.gameObject.activeInHierarchy) {
                    animator.SetTrigger("Hide");
                }
            }
        }

        this.CallWaitForRealTimeSeconds(duration, () => {
			GameObject.Destroy(character.gameObject);
		});
    }

    private void Update()
    {
        updateAction();
    }

    /// <summary>
    /// Only sets the flag. The skip happens at the next SetClickAction or WaitTap.
    /// </summary>
    public void OnSkip ()
    {
        isSkip = true;
    }

    /// <summary>
    /// When skipping, the passed action is never stored, so the default pass-through clickAction
    /// runs. The next row's autoNext decides the rest: for example, 1.5 advances after 1.5 seconds
    /// with no tap, while -1 falls under the -0.5 test and waits for a tap.
    /// </summary>
    private void SetClickAction(Action<Action> action) {
        if(isSkip)
        {
            Skip();
            return;
        }

        if(currentIndex + 1 < scenarioDataList.Count
            && scenarioDataList[currentIndex + 1].autoNext > -0.5f) {
            this.CallWaitForRealTimeSeconds(scenarioDataList[currentIndex + 1].autoNext, () => {
                clickAction = action;
                DoClickAction();
				
            });
        }
        else {
            clickAction = action;
            // WaitTap and the next icons are armed one frame later rather than immediately.
            this.CallWaitForOneFrame(() => {
                updateAction = WaitTap;
                foreach(var nextIcon in nextIconArray) {
                    nextIcon.SetActive(true);
                }
            });
        }
    }

    private void WaitTap() {
        if(isSkip)
        {
            Skip();
            return;
        }

        // Any hit whose name contains "SkipButton" is ignored, so a tap on the skip button does
        // not also advance the row.
        if(Input.GetMouseButtonDown(0)) {
            var pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            var raycastResultlist = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventData, raycastResultlist);

            foreach(var result in raycastResultlist)
            {
                if(result.gameObject.name.Contains("SkipButton"))
                {
                    return;
                }
            }
            DoClickAction();
        }
    }

    /// <summary>
    /// With currentIndex at Count, NextAction increments past the end and takes the closing branch.
    /// </summary>
    private void Skip ()
    {
        currentIndex = scenarioDataList.Count;
        DoClickAction();
    }

    /// <summary>
    /// Stops WaitTap and hides the next icons before the stored action runs. The continuation
    /// restores the default clickAction before NextAction, so a stale step action is never reused.
    /// </summary>
    private void DoClickAction() {
        foreach(var nextIcon in nextIconArray) {
            nextIcon.SetActive(false);
        }
        updateAction = ActionExtensions.EmptyAction;
        clickAction(() => {
            clickAction = (Action action) => {
                action();
            };
            NextAction();
        });
    }

    /// <summary>
    /// currentIndex is advanced before ChangeCharacterFadeOut, which therefore compares the
    /// portraits on screen with the new row.
    /// </summary>
    private void NextAction() {
        currentIndex += 1;
        if(currentIndex < scenarioDataList.Count) {
            var isFadeOutCharacter = ChangeCharacterFadeOut();
            if(isFadeOutCharacter) {
                this.CallWaitForRealTimeSeconds(characterFadeTime, () => {
                    BeginAction(currentIndex);
                });
            }
            else {
                BeginAction(currentIndex);
            }
        }
        else {
            // The whole cut-in is recorded under row 0's category_stage_reincarnation id, which
            // CheckCutIn and ShowScene later exclude.
            GameDataManager.GameData.showedCutInList.Add(CutInDataToId(scenarioDataList[0]));

            if(characterLeftTransform != null) {
                FadeOutCharacter(characterLeftTransform, characterFadeTime, true);
            }
            if(characterRightTransform != null) {
                FadeOutCharacter(characterRightTransform, characterFadeTime, false);
            }
            
            if(category == CutInCategory.Tutorial) 
            {
                SingletonMonoBehaviour<Player>.Instance.SpriteAnimator.SetBool("Talk", false);
            }

            foreach(var hidableAnimator in SingletonMonoBehaviour<GameManager>.Instance.CutInHidableUIAnimatorArray) {
                if(hidableAnimator.gameObject.activeInHierarchy) {
                    hidableAnimator.SetTrigger("Show");
                }
            }

            // The callback runs before the dialog is hidden and the scene unloads. timeScale goes
            // back to 1, undoing the pause set by the staged ShowScene.
            this.CallWaitForRealTimeSeconds(characterFadeTime, () => {
                SingletonMonoBehaviour<CameraMover>.Instance.MoveToDefault(() => {
                    LocalCacheManager.Load<Action>(CallbackTag)();
                    DialogManager.HideDialog();
                    Time.timeScale = 1.0f;
                    GameDataManager.GameData.watchingCutInFirstId = 0;
                    SceneManager.UnloadSceneAsync("CutIn");
                });
            });
        }
    }

    /// <summary>
    /// Clearing a faded side's transform makes SetCharacter instantiate a fresh portrait for the
    /// new row.
    /// </summary>
    private bool ChangeCharacterFadeOut() {
        var isFadeOutLeft = CheckFadeOutCharacter(true);
        if(isFadeOutLeft) {
            FadeOutCharacter(characterLeftTransform, characterFadeTime, true);
            characterLeftTransform = null;
        }

        var isFadeOutRight = CheckFadeOutCharacter(false);
        if(isFadeOutRight) {
            FadeOutCharacter(characterRightTransform, characterFadeTime, false);
            characterRightTransform = null;
        }

        return isFadeOutLeft || isFadeOutRight;
    }

    /// <summary>
    /// Returns true when a portrait exists and the new row has either no character on that side
    /// (negative id) or a different prefab. Unity names instances "&lt;prefab&gt;(Clone)", and that
    /// name is the test. An unknown id keeps the portrait.
    /// </summary>
    private bool CheckFadeOutCharacter(bool isLeft) {
        var scenarioData = scenarioDataList[currentIndex];
        if(isLeft) {
            if(characterLeftTransform == null) {
                return false;
            }
            if(scenarioData.getCharcterIdLeft() < 0) {
                return true;
            }

            var characterData = GetCharacterData(scenarioData.getCharcterIdLeft());
            if (characterData != null)
            {
                return !characterLeftTransform.name.Contains(characterData.prefabName + "(Clone)");
            }
        }
        else {
            if(characterRightTransform == null) {
                return false;
            }
            if(scenarioData.getCharacterIdRight() < 0) {
                return true;
            }

            var characterData = GetCharacterData(scenarioData.getCharacterIdRight());
            if (characterData != null)
            {
                return !characterRightTransform.name.Contains(characterData.prefabName + "(Clone)");
            }
        }
        return false;
    }

    /// <summary>
    /// No stage keys are saved, so Awake plays every row of the category. This overload does not
    /// set timeScale to 0.
    /// </summary>
    public static void ShowScene(CutInCategory category, Action callback)
    {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(CategoryTag, category);
            LocalCacheManager.Save(CallbackTag, callback);
            SceneManager.LoadSceneAsync("CutIn", LoadSceneMode.Additive);
        }, DialogCategory.CutIn);

    }

    /// <summary>
    /// Picks the first matching row not yet recorded as shown. List.Find gives null when all are
    /// shown, so CheckCutIn returning true is the precondition. The row's own category, stage and
    /// reincarnation become Awake's exact-match filter.
    /// </summary>
    public static void ShowScene(CutInCategory category, int stage, int reincarnation, Action callback)
    {
        var scenarioList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CutInData>(Const.CutInDataSheet).FindAll(d => d.Check(category, stage, reincarnation));
        var scenarioData = scenarioList.Find(d => !GameDataManager.GameData.showedCutInList.Exists(showed => showed == CutInDataToId(d)));
        GameDataManager.GameData.watchingCutInFirstId = scenarioData.id;
        DialogManager.ShowDialog(() => {
            Time.timeScale = 0.0f;

            LocalCacheManager.Save(CategoryTag, scenarioData.category);
            LocalCacheManager.Save(StageTag, scenarioData.stage);
            LocalCacheManager.Save(ReincarnationTag, scenarioData.reincarnation);
            LocalCacheManager.Save(CallbackTag, callback);
            SceneManager.LoadSceneAsync("CutIn", LoadSceneMode.Additive);
        }, DialogCategory.CutIn);
    }

    /// <summary>
    /// Uses the same Check filter and shown-list test as the staged ShowScene. A true result means
    /// that call will find a row.
    /// </summary>
    public static bool CheckCutIn(CutInCategory category, int stage, int reincarnation) {
        var scenarioList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CutInData>(Const.CutInDataSheet).FindAll(data => data.Check(category, stage, reincarnation));
        return scenarioList.Exists(data => !GameDataManager.GameData.showedCutInList.Exists(showed => showed == CutInDataToId(data)));
    }

    public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        var beforeIndex = currentDeviceOrientation;
        // Orientations other than the four listed leave the layout index unchanged.
        switch(deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                currentDeviceOrientation = 0;
                break;
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                currentDeviceOrientation = 1;
                break;
        }
        
        // 肖像は前の向きの親から今の向きの親へ移す. 横から逆の横へのように縦横が変わらなければ, 肖像も台詞もそのまま
        if(characterPrefabLeft != null && beforeIndex != currentDeviceOrientation) {
            // Child 0 of the old pivot is the current portrait. The field is pointed at the new
            // instance so later fade-out and name checks use it.
            GameObject.Destroy(characterPivotLeftArray[beforeIndex].GetChild(0).gameObject);
            characterLeftTransform = GameObject.Instantiate(characterPrefabLeft, characterPivotLeftArray[currentDeviceOrientation]);
        }

        if(characterPrefabRight != null && beforeIndex != currentDeviceOrientation) {
            GameObject.Destroy(characterPivotRightArray[beforeIndex].GetChild(0).gameObject);
            characterRightTransform = GameObject.Instantiate(characterPrefabRight, characterPivotRightArray[currentDeviceOrientation]);
        }

        // A pending serif fix-up runs once per real layout change and is then cleared.
        if(beforeIndex != currentDeviceOrientation) {
            changeDeviceOrientationAction();
            changeDeviceOrientationAction = ActionExtensions.EmptyAction;
        }
        // The hidable UI array is indexed by layout, and the trigger is sent even when the layout
        // did not change.
        SingletonMonoBehaviour<GameManager>.Instance.CutInHidableUIAnimatorArray[currentDeviceOrientation].SetTrigger("ImmediateHide");
    }

    /// <summary>
    /// SetParent keeps the world position by default, which changes the local values. Restoring
    /// them keeps the same local placement under the new parent.
    /// </summary>
    private void ChangeParent(Transform child, Transform newParent) {
        var localPosition = child.localPosition;
        var localRotation = child.localRotation;
        var localScale = child.localScale;
        child.SetParent(newParent);
        child.localPosition = localPosition;
        child.localRotation = localRotation;
        child.localScale = localScale;
    }

    /// <summary>
    /// For example, category 2, stage 5 and reincarnation 0 give "2_5_0".
    /// </summary>
    private static string CutInDataToId(CutInData data)
    {
        return ToId(data.category, data.stage, data.reincarnation);
    }

    private static string ToId(int category, int stage, int reincarnation)
    {
        return string.Format("{0}_{1}_{2}", category, stage, reincarnation);
    }
}
