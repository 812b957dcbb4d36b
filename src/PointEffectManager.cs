/*
 * Shows the effects for a point gain and then credits the points to PointManager. In normal mode,
 * AddPoint draws several pooled effect transforms that burst outward from the gain position and
 * are then pulled toward the cached world position of the point display. After totalDuration, a
 * pooled particle effect plays at the matching UI-space position, the points are added and the
 * "+N" pop-ups update. In low-power mode, read once in Awake, the visuals are skipped and points
 * are added at once. The two target positions are set only by UpdatePosition, one frame after an
 * orientation change, and stay at Vector3.zero until then.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointEffectManager : SingletonMonoBehaviour<PointEffectManager>
{
    [SerializeField] Transform effectParentTransform;
    [SerializeField] Transform pointEffectPrefab;
    [SerializeField] ParticleEventReceiver addPointEffectPrefab;
    [SerializeField] Animator[] getPointAnimatorArray;
    [SerializeField] Text[] getPointTextArray;
    [SerializeField] Camera uiCamera;
    [SerializeField] PointManager pointManager;
    [SerializeField] RectTransform pointManagerPositionLandscape;
    [SerializeField] RectTransform pointManagerPositionPortrait;
    [SerializeField] float bombPower = 5;
    [SerializeField] float bombPowerRandom = 0.25F;
    [SerializeField] float bombDuration = 0.8F;
    [SerializeField] float totalDuration = 1.0F;
    Vector3 pointManagerPositionWorld;
    Vector3 pointManagerPositionUI;
    /// <summary>
    /// Both pools share effectParentTransform. Effects are rented per gain and returned when their
    /// animation ends, so repeated gains reuse objects.
    /// </summary>
    SimpleObjectPool<Transform> effectPool;
    SimpleObjectPool<ParticleEventReceiver> addEffectPool;
    /// <summary>
    /// Read only in Awake, so a later change to the saved setting has no effect until this
    /// component is created again.
    /// </summary>
    bool isLowPower;

    void Awake()
    {
        effectPool = new SimpleObjectPool<Transform>(pointEffectPrefab, effectParentTransform);
        addEffectPool = new SimpleObjectPool<ParticleEventReceiver>(addPointEffectPrefab, effectParentTransform);
        isLowPower = DataManager.LoadOrDefault(Const.LowPowerTag, false);
    }

    /// <summary>
    /// ポイントを獲得する
    /// </summary>
    public void AddPoint(Vector3 position, InfiniteFloat point, bool isNormal)
    {
        if (isLowPower)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_04_get_soul", 1);
            pointManager.AddPoint(point);
            // Updates only indexes 0 and 1, so both arrays need at least two entries. A pop-up
            // whose parent is hidden is skipped. An inactive pop-up is enabled instead of getting
            // the "Get" trigger.
            for (int i = 0; i < 2; i++)
            {
                if (getPointAnimatorArray[i].transform.parent.gameObject.activeInHierarchy)
                {
                    if (!getPointAnimatorArray[i].gameObject.activeSelf)
                    {
                        getPointAnimatorArray[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        getPointAnimatorArray[i].SetTrigger("Get");
                    }
                    getPointTextArray[i].text = string.Format("+{0}", SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(point));
                }
            }
            return;
        }
        // A normal gain draws at most 4 effects, while any other gain may draw up to
        // Const.MaxPointEffectCount.
        int count = PointToCount(point, isNormal ? 4 : Const.MaxPointEffectCount); //生成数は獲得ポイントに依存する
        float rad = 2.0F * Mathf.PI / count; //出現時の散らばり度
        float random = Random.Range(0, rad); //全体を0～２πで回転させる
        for (int i = 0; i < count; i++)
        {
            // Each effect gets its own angular slot i*rad, plus the shared offset, plus jitter of
            // up to 60% of a slot. With count 4, rad is π/2, so effect 2 starts at π + random and
            // may add up to 0.3π.
            InstantiateEffect(position, rad * i + random + Random.Range(0, rad * 0.6F));
        }

        // Crediting waits the same totalDuration as the fly-in, so the score rises when the
        // effects arrive.
        this.CallWaitForSeconds(totalDuration, () => {
            ParticleEventReceiver effect = addEffectPool.Rent();
            effect.transform.position = pointManagerPositionUI;
            effect.OnEnd.AddListener(() =>
            {
                // Listeners are cleared before the effect is returned, so a rented effect never
                // carries OnEnd handlers from an earlier use.
                effect.OnEnd.RemoveAllListeners();
                addEffectPool.Return(effect);
            });
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_04_get_soul", 1);
            pointManager.AddPoint(point);
            for (int i = 0; i < 2; i++)
            {
                if (getPointAnimatorArray[i].transform.parent.gameObject.activeInHierarchy)
                {
                    if (!getPointAnimatorArray[i].gameObject.activeSelf)
                    {
                        getPointAnimatorArray[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        getPointAnimatorArray[i].SetTrigger("Get");
                    }
                    getPointTextArray[i].text = string.Format("+{0}", SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(point));
                }
            }
        });
    }

    /// <summary>
    /// ポイントの値からエフェクトの生成数を取得する
    /// </summary>
    int PointToCount(InfiniteFloat point, int maxCount)
    {
        // Counts how many powers of 2.8 it takes to reach the point value. A point of 2.8 or less
        // gives 1. A point of 5 gives 2, because 2.8 < 5 but 7.84 is not.
        int count = 1;
        InfiniteFloat secondPower = InfiniteFloat.CreateInstance(2.8F);
        InfiniteFloat reference = secondPower;
        while (reference < point)
        {
            count++;
            reference *= secondPower;
        }
        return Mathf.Min(count, maxCount);
    }

    void InstantiateEffect(Vector3 position, float angle)
    {
        Transform effect = effectPool.Rent();

        effect.position = position;
        // Outward velocity is up rotated by angle, with a speed of bombPower plus a random extra
        // of up to bombPowerRandom.
        Vector3 towards = Vector2.up.RotateRad(angle) * (bombPower + Random.Range(0, bombPowerRandom));
        this.CallLerpSmooth(bombDuration, (t) =>
        {
            // Quartering t keeps the easing factor -t³+1 close to 1: at t = 1 it is about 0.984,
            // so the burst speed barely decays.
            t *= 0.25F;
            effect.position += towards * (-t * t * t + 1) * Time.smoothDeltaTime;
        });

        this.CallLerpSmooth(totalDuration, (t) =>
        {
            // Remaps t so nothing moves until 0.2, then the factor runs from 0 to 1. At t = 0.6
            // the factor is 0.5 and the lerp weight t⁴ is 0.0625. Because each step lerps from the
            // current position, the pull speeds up toward the target.
            t = Mathf.Max((t - 0.2F) * 1.25F, 0); //20％経過するまで待機
            effect.position = Vector3.Lerp(effect.position, pointManagerPositionWorld, t * t * t * t);
        }, () => 
        {
            // The effect goes back to the pool half a second after the pull ends.
            this.CallWaitForSeconds(0.5F, () => 
            {
                effectPool.Return(effect);
            });
        });
    }

    public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
    {
        // The layout positions are read one frame after the orientation change.
        this.CallWaitForOneFrame(() =>
        {
            UpdatePosition(deviceOrientation);
        });
    }

    void UpdatePosition(DeviceOrientation deviceOrientation)
    {
        Canvas canvas = SingletonMonoBehaviour<CanvasManager>.Instance.ActiveCanvas;

        switch (deviceOrientation)
        {
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                // The anchor goes from the canvas camera to screen space, then into Camera.main
                // world space for the flying effects and into uiCamera world space for the arrival
                // particle. Orientations other than the four handled here leave both positions
                // unchanged.
                pointManagerPositionWorld = Camera.main.ScreenToWorldPoint(canvas.worldCamera.WorldToScreenPoint(pointManagerPositionPortrait.position));
                pointManagerPositionUI = uiCamera.ScreenToWorldPoint(canvas.worldCamera.WorldToScreenPoint(pointManagerPositionPortrait.position));
                break;

            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                pointManagerPositionWorld = Camera.main.ScreenToWorldPoint(canvas.worldCamera.WorldToScreenPoint(pointManagerPositionLandscape.position));
                pointManagerPositionUI = uiCamera.ScreenToWorldPoint(canvas.worldCamera.WorldToScreenPoint(pointManagerPositionLandscape.position));
                break;
        }
    }
}
