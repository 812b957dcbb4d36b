/*
 * Loads and shows three kinds of ads: interstitials and reward videos through Google Mobile Ads,
 * and one native ad through IMobileSdkAdsUnityPlugin. Start calls AdInit, which requests all
 * three, and SDK events then update the flags below and load replacements. An open interstitial or
 * reward video freezes Time.timeScale until it closes. A reward-video close is only flagged inside
 * the SDK handler, and the next Update runs MovieRewardCallbackClose. That method restores time
 * and music, tells the caller whether the reward was earned and loads the next video. GameData
 * flags can skip interstitials or reward videos entirely.
 */
using UnityEngine;
using System;
using System.Collections;
using GoogleMobileAds.Api;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    // インタースティシャル広告
    public static readonly string INTERSTITIAL_AD_UNIT_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    private InterstitialAd _interstitial;

    // ネイティブアド
    public static readonly string IMOBILE_PID = "YOUR_IMOBILE_PID";
    public static readonly string IMOBILE_MID = "YOUR_IMOBILE_MID";
    public static readonly string IMOBILE_NATIVE_PID = "YOUR_IMOBILE_NATIVE_PID";
    /// <summary>
    /// Set by the native-ad callback to the first entry of the array that the plugin returns.
    /// </summary>
    public static IMobileNativeAdObject _iMobileNativeAdObject;
    private bool _loadNativeAd;
    /// <summary>
    /// Stays 0 until the first getNativeAdData call stores the view id it returns. After that,
    /// SetNativeAdCallback only swaps the callback on this view instead of requesting a new one.
    /// </summary>
    private int _iMobileNatieAdViewId;

    // 動画広告
    public static readonly string REWARD_AD_UNIT_ID = "YOUR_REWARD_AD_UNIT_ID";
    private RewardBasedVideoAd _rewardBasedVideo;
    /// <summary>
    /// Counts consecutive reward-video load failures. It is reset to 0 by a successful load, and
    /// retries stop once it reaches 10.
    /// </summary>
    private int _rewardLoadFailed;
    /// <summary>
    /// Callback from the last ShowRewardVideo call. At close it receives true only if the reward
    /// event fired while the video played.
    /// </summary>
    private Action<bool> _movieCallback;
    private bool _moviePrepareSuccess;
    private bool _movieFinishedPlaying;
    /// <summary>
    /// Set by the SDK close handler and consumed by Update, so the close work runs in a frame
    /// update rather than inside the SDK callback.
    /// </summary>
    private bool _movieAdClose;

    public static readonly double INTERSTITIAL_AD_INTERVAL = 300;
    /// <summary>
    /// Earliest moment the next interstitial may be shown. It starts at construction time, so the
    /// first loaded interstitial can appear right away.
    /// </summary>
    private DateTime _interstitialViewTime = DateTime.Now;

    public bool LoadNativeAd { get { return this._loadNativeAd; } set { this._loadNativeAd = value; } }

    void Awake()
    {
        if (this.CheckInstance()) return;
    }

    void Start () {
        this.AdInit();
    }
	
	void Update ()
    {
        if (this._movieAdClose)
        {
            // Cleared before the callback runs, so one close produces exactly one callback.
            this._movieAdClose = false;
            this.MovieRewardCallbackClose();
        }
    }

    /// <summary>
    /// 広告インターフェースの読み込み
    /// </summary>
    public void AdInit()
    {
        // インタースティシャル広告の初期化
        this.RequestInterstitial();

        // 動画広告の初期化
        this.RequestRewardBasedVideo();

        // NativeAd初期化
        base.StartCoroutine(this.RequestNativeAd());
    }

    /// <summary>
    /// インタースティシャル広告リクエスト
    /// </summary>
    public void RequestInterstitial()
    {
        // With ads removed, no interstitial is created or loaded.
        if (GameDataManager.GameData.isDeleteAd) return;

        // Each interstitial object serves one showing: the old one is destroyed here and
        // eventHandleAdMobClosed requests a fresh one.
        if (this._interstitial != null)
            this._interstitial.Destroy();

        this._interstitial = new InterstitialAd(INTERSTITIAL_AD_UNIT_ID);

        // Register for ad events.
        this._interstitial.OnAdOpening += this.eventHandleAdMobOpening;
        this._interstitial.OnAdClosed += this.eventHandleAdMobClosed;

        // Load an interstitial ad.
        AdRequest request = new AdRequest.Builder().Build();
        this._interstitial.LoadAd(request);
    }

    /// <summary>
    /// インタースティシャル広告が読み込まれているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsLoadedInterstitial()
    {
        // False until an interstitial has been requested, e.g. whenever ads were removed from the
        // start.
        return this._interstitial != null && this._interstitial.IsLoaded();
    }

    /// <summary>
    /// インタースティシャル広告を表示
    /// </summary>
    public void ShowInterstitial()
    {
        if (GameDataManager.GameData.isDeleteAd)
        {
            return;
        }

        // Example: if an interstitial opened at 12:00:00, the next one may show only after
        // 12:05:00 (300 s later). Calls before that do nothing.
        if (this.IsLoadedInterstitial() && this._interstitialViewTime < DateTime.Now)
            this._interstitial.Show();
    }

    /// <summary>
    /// インタースティシャル広告表示開始
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void eventHandleAdMobOpening(object sender, EventArgs e)
    {
        Time.timeScale = 0f;

        // The interval is counted from when an ad opens, not from when it closes.
        this._interstitialViewTime = DateTime.Now.AddSeconds(INTERSTITIAL_AD_INTERVAL);
    }

    /// <summary>
    /// インタースティシャル広告終了
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void eventHandleAdMobClosed(object sender, EventArgs e)
    {
        Time.timeScale = 1.0f;

        // Preloads the next interstitial as soon as this one closes.
        this.RequestInterstitial();
    }

    /// <summary>
    /// ネイティブ広告読み込み
    /// </summary>
    /// <returns></returns>
    private IEnumerator RequestNativeAd()
    {
        // WaitForSeconds uses scaled time, so this delay does not pass while Time.timeScale is 0.
        yield return new WaitForSeconds(1);

        IMobileSdkAdsUnityPlugin.registerInline(IMOBILE_PID, IMOBILE_MID, IMOBILE_NATIVE_PID);
        IMobileSdkAdsUnityPlugin.start(IMOBILE_NATIVE_PID);

        IMobileNativeAdParams nativeAdParams = new IMobileNativeAdParams();
        // Only one ad is requested, and the callback reads just adArray[0].
        nativeAdParams.requestAdCount = 1;

        this.SetNativeAdCallback((adArray) => {
            _iMobileNativeAdObject = adArray[0];
            LoadNativeAd = true;
            IMobileSdkAdsUnityPlugin.stop(IMOBILE_NATIVE_PID);
        }, nativeAdParams, _iMobileNatieAdViewId, IMOBILE_NATIVE_PID);
    }

    /// <summary>
    /// Reruns the whole sequence. Because the view id is now nonzero, SetNativeAdCallback replaces
    /// the callback instead of requesting a new view.
    /// </summary>
    public void restartNativeSuccessAd()
    {
        base.StartCoroutine(this.RequestNativeAd());
    }

    /// <summary>
    /// コールバックを設定する
    /// </summary>
    /// <param name="callBack">コールバック</param>
    /// <param name="adParams">広告設定</param>
    /// <param name="viewId">広告のビューid</param>
    /// <param name="spotId">スポットID</param>
    private void SetNativeAdCallback(Action<IMobileNativeAdObject[]> callBack, IMobileNativeAdParams adParams, int viewId, string spotId)
    {
        // A view id of 0 means no native request has been made yet.
        if (viewId == 0)
		{
            _iMobileNatieAdViewId = IMobileSdkAdsUnityPlugin.getNativeAdData (spotId, adParams, callBack);
        } else {
			IMobileSdkAdsUnityPlugin.replaceCallBack (viewId, callBack);
		}
    }

    /// <summary>
    /// 動画広告リクエスト
    /// </summary>
    private void RequestRewardBasedVideo()
    {
        // Get singleton reward based video ad reference.
        this._rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        this._rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;

        // Called when the user should be rewarded for watching a video.
        this._rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;

        // Called when the ad is closed.
        this._rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoRewardedClosed;

        // Called when an ad request failed to load.
        this._rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoRewardedFailed;

        // All handlers are attached before the first load, so an early load or failure is not
        // missed.
        this.ReloadRewardBasedVideo();
    }

    /// <summary>
    /// 動画広告読み込み
    /// </summary>
    private void ReloadRewardBasedVideo()
    {
        // Clears the flags from the previous video so its results cannot affect the next one.
        this._moviePrepareSuccess = false;
        this._movieAdClose = false;
        this._movieFinishedPlaying = false;

        AdRequest request = new AdRequest.Builder().Build();
        this._rewardBasedVideo.LoadAd(request, REWARD_AD_UNIT_ID);
    }

    /// <summary>
    /// 動画広告が読み込まれているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsLoadedRewardVideo()
    {
        return _rewardBasedVideo != null && this._rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// 動画広告を表示
    /// </summary>
    /// <param name="callback"></param>
    public void ShowRewardVideo(Action<bool> callback)
    {
        if (GameDataManager.GameData.isSkipRewardVideo)
        {
            // Skipping counts as a completed view: the callback gets true without showing an ad or
            // touching time or sound.
            callback(true);

            return;
        }

        this._movieCallback = callback;

        // Without a callback nothing is shown, because the close path would have no one to report
        // to.
        if (this._movieCallback == null)
            return;

        if (this.IsLoadedRewardVideo())
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PauseBGM();
            SingletonMonoBehaviour<SoundManager>.Instance.StopSE();
            Time.timeScale = 0f;

            this._rewardBasedVideo.Show();
        }
        else
        {
            // When no video is ready, the callback gets false immediately and the game is not
            // paused.
            this._movieCallback(false);
        }
    }

    /// <summary>
    /// 動画広告読み込み完了時
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        this._moviePrepareSuccess = true;
        this._rewardLoadFailed = 0;
    }

    /// <summary>
    /// 動画広告視聴完了時
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Only records completion; the reward itself is given through _movieCallback when the ad
        // closes.
        this._movieFinishedPlaying = true;
    }

    /// <summary>
    /// 動画広告終了時
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleRewardBasedVideoRewardedClosed(object sender, EventArgs args)
    {
        this._movieAdClose = true;
    }

    /// <summary>
    /// 動画広告読み込み失敗時
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public void HandleRewardBasedVideoRewardedFailed(object sender, AdFailedToLoadEventArgs args)
    {
        this._rewardLoadFailed++;

        // After the tenth consecutive failure no further retry is made here.
        if (this._rewardLoadFailed < 10)
            this.ReloadRewardBasedVideo();
    }

    /// <summary>
    /// 動画広告終了時のコールバック処理
    /// </summary>
    private void MovieRewardCallbackClose()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.ReplayBGM();
        
        // Time and music are restored before the callback runs, so the caller resumes in normal
        // game time.
        Time.timeScale = 1f;

        this._movieCallback(this._movieFinishedPlaying);
        // Must come after the callback, because reloading resets _movieFinishedPlaying.
        this.ReloadRewardBasedVideo();
    }
}
