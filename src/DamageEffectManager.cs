/*
 * Shows pooled damage numbers over world positions on the active canvas. AddEffect rents a normal
 * or critical text from its pool, places it, writes the number, and returns it to the pool after a
 * duration that Awake reads from the prefab's TypefaceAnimator. effectList keeps each live popup
 * with its world position, so OnUpdateEffectPositions can re-project all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DamageEffectManager : SingletonMonoBehaviour<DamageEffectManager> {

  // ダメージテキスト
  [SerializeField]
  private RectTransform damageEffectPrefab;

  // 会心のダメージテキスト
  [SerializeField]
  private RectTransform criticalDamageEffectPrefab;

  private float duration;
  private float durationCritical;

  /// <summary>
  /// Unit suffix table passed to ToChineseNumeralsInt.
  /// </summary>
  private static readonly string[] unit
    = { string.Empty, "z", "o", "t", "i" };

  private SimpleObjectPool<RectTransform> effectPool;
  private SimpleObjectPool<RectTransform> criticalEffectPool;
  private List<Tuple<RectTransform, Vector3>> effectList = new List<Tuple<RectTransform, Vector3>>();

  private void Awake() {

    // Each duration is read once from the prefab and decides when a rented effect goes back to its
    // pool.
    damageEffectPrefab.FindChildComponent<TypefaceAnimator>(
      ta => {
        this.duration = ta.duration;
      });

    criticalDamageEffectPrefab.FindChildComponent<TypefaceAnimator>(
      ta => {
        this.durationCritical = ta.duration;
      });

    effectPool = new SimpleObjectPool<RectTransform>(damageEffectPrefab);
    criticalEffectPool = new SimpleObjectPool<RectTransform>(criticalDamageEffectPrefab);
  }

  public void AddEffect(InfiniteFloat damage, Vector3 position, bool isCritical = false) {

    RectTransform effect;
    float time;

    if(isCritical) {
      effect = criticalEffectPool.Rent();
      time = durationCritical;
    }
    else {
      effect = effectPool.Rent();
      time = duration;
    }

    var localScale = effect.localScale;
    var canvas = CanvasManager.Instance.ActiveCanvas;
    var backUI = CanvasManager.Instance.ActiveBackUIRectTransform;

    UpdatePosition(canvas, backUI, effect, position);

    if (SingletonMonoBehaviour<LanguageManager>.Instance.IsChineseCharacters)
    {
      effect.FindChildComponent<Text>(
        text => {
          text.text = damage.ToChineseNumeralsInt(unit);
        }
      );
    }
    else
    {
      effect.FindChildComponent<Text>(
        text => {
          text.text = damage.ToStringInt();
        }
      );
    }

    // The same tuple instance is removed when the effect is returned, so an effect is re-projected
    // only while it is shown.
    var tuple = Tuple.Create(effect, position);
    effectList.Add(tuple);
    this.CallWaitForSeconds(
      time, () => {
      effectList.Remove(tuple);

        // エフェクトを戻して再利用を可能にする
      if(isCritical) {
        criticalEffectPool.Return(effect);
      }
      else {
        effectPool.Return(effect);
      }
    }
    );
  }

  public void OnUpdateEffectPositions() {
    var canvas = CanvasManager.Instance.ActiveCanvas;
    var parent = CanvasManager.Instance.ActiveBackUIRectTransform;

    foreach(var tuple in effectList) {
      this.UpdatePosition(canvas, parent, tuple.Item1, tuple.Item2);
    }
  }

  private void UpdatePosition(Canvas canvas, Transform parent, RectTransform transform, Vector3 position) {
    transform.SetParent(parent);

    // 表示するキャラの位置算出
    var targetPos = Camera.main.WorldToScreenPoint(position);
    targetPos = canvas.worldCamera.ScreenToWorldPoint(targetPos).SetZ(0);

    // ダメージテキスト表示
    transform.position = targetPos;
    transform.localScale = Vector3.one;
  }
}
