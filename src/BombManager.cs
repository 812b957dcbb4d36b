/*
 * Manages the player's bomb items: the count shown on panels and buttons, the slowed-time
 * confirmation, and the use itself. ConfirmUseBomb slows time, shows a dialog and restores speed
 * before UseBomb spends one bomb and activates the bomb object. OnBombDamage, OnUsedBomb and
 * OnDisabledBombCallback are the callbacks that follow a use. isUsable, set by SetUsable, decides
 * whether the panels show and the buttons can be pressed again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BombManager : SingletonMonoBehaviour<BombManager> {

    [SerializeField]
    GameObject bomb;

    [SerializeField]
    Animator[] bombPanelAnimatorArray;

    [SerializeField]
    Text[] bombCountTextArray;

    [SerializeField]
    string bombCountTextFormat;

    [SerializeField]
    ButtonWithText[] useButtonArray;

    [SerializeField]
    ValueInformation valueInformation;

    [SerializeField]
    string usingText = "使用中";

    [SerializeField]
    string unUsingText = "使う";

    bool isUsable;

    /// <summary>
    /// Holds the usedCallback from one confirmation until OnUsedBomb runs it once and resets it, so
    /// a bomb fired from the plain button runs no callback.
    /// </summary>
    Action usedBombCallback = ActionExtensions.EmptyAction;

    private void Awake() {
        foreach (var bombPanelAnimator in bombPanelAnimatorArray) {
            bombPanelAnimator.gameObject.SetActive(false);
        }

        foreach (var useButton in useButtonArray) {
            useButton.onClick.AddListener(() => {
                UseBomb();
            });
        }

        UpdateUI();
    }

    private void Start() {
        valueInformation.Initialize(GameDataManager.GameData.bombItemCount);
    }

    // =================================== Callback

    public void SetUsable(bool isUsable) {
        // Usable needs both the caller's flag and a held bomb. Turning it off plays Hide only on
        // panels currently active and leaves the button text unchanged.
        this.isUsable = isUsable && GameDataManager.GameData.HasBomb;

        if (this.isUsable) {
            UpdateUI();

            foreach (var bombPanelAnimator in bombPanelAnimatorArray) {
                bombPanelAnimator.gameObject.SetActive(this.isUsable);
            }

            foreach (var useButton in useButtonArray) {
                useButton.interactable = true;
                useButton.text = unUsingText;
            }
        } else {
            foreach (var bombPanelAnimator in bombPanelAnimatorArray) {
                if (bombPanelAnimator.gameObject.activeInHierarchy) {
                    bombPanelAnimator.SetTrigger("Hide");
                }
            }

            foreach (var useButton in useButtonArray) {
                useButton.interactable = false;
            }
        }
    }

    public void UpdateUI() {
        foreach (var bombCountText in bombCountTextArray) {
            bombCountText.text = string.Format(bombCountTextFormat, GameDataManager.GameData.bombItemCount);
        }
    }

    // ===================================

    public void ConfirmUseBomb(Action useCallback, Action usedCallback, Action unUseCallback) {
        // Time scale eases from 1 to 0.025 over half a second of real time, and the dialog opens
        // with the event system enabled. Either answer eases it back to 1 over another half
        // second; on confirmation the bomb is spent only after that ramp ends.
        this.CallLerpRealtime(0.5f, t => {
            Time.timeScale = Mathf.Lerp(1f, 0.025f, t);
        }, () => {
            SingletonMonoBehaviour<GameManager>.Instance.EventSystem.enabled = true;
            DetonatingTagConfirmDialogManager.ShowDialog(() => {
                useCallback.Invoke();
                this.CallLerpRealtime(0.5f, t => {
                    Time.timeScale = Mathf.Lerp(0.025f, 1f, t);
                }, () => {
                    usedBombCallback = usedCallback;
                    UseBomb();
                });
            }, () => {
                this.CallLerpRealtime(0.5f, t => {
                    Time.timeScale = Mathf.Lerp(0.025f, 1f, t);
                }, unUseCallback);
            });
        });
    }

    public void AddBomb(int count) {
        GameDataManager.GameData.bombItemCount += count;
        valueInformation.ChangeValue(GameDataManager.GameData.bombItemCount);
        UpdateUI();
    }

    void UseBomb() {
        // Spends one bomb and records it in statistics and analytics. The buttons stay disabled
        // with the in-use text until OnDisabledBombCallback restores them.
        var gameData = GameDataManager.GameData;

        SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.Bomb);

        gameData.bombItemCount -= 1;
        valueInformation.ChangeValue(gameData.bombItemCount);
        AnalyticsManager.UseBomb(gameData, gameData.bombItemCount);

        UpdateUI();

        foreach (var useButton in useButtonArray) {
            useButton.interactable = false;
            useButton.text = usingText;
        }

        SingletonMonoBehaviour<Player>.Instance.ShotAnimation();

        bomb.SetActive(true);
    }

    public void OnBombDamage() {
        SingletonMonoBehaviour<EnemyManager>.Instance.AddBombDamage();
    }

    public void OnUsedBomb() {
        usedBombCallback.Invoke();
        usedBombCallback = ActionExtensions.EmptyAction;
    }

    public void OnDisabledBombCallback() {
        foreach (var useButton in useButtonArray) {
            // As in SetUsable, the buttons work again only while a bomb is held.
            useButton.interactable = isUsable && GameDataManager.GameData.HasBomb;
            useButton.text = unUsingText;
        }
    }

    public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        // The orientation value is not read; every panel is shown or hidden from isUsable alone.
        foreach (var bombPanelAnimator in bombPanelAnimatorArray) {
            bombPanelAnimator.gameObject.SetActive(isUsable);
        }
    }
}
