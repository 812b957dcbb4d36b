// Stand-in for the Google Mobile Ads SDK: an ad loads at once and, when shown, plays to its end
// (opened, rewarded, closed) over the next frames. Nothing is displayed.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs { }

	public class Reward : EventArgs { }

	// 広告の再生をフレームに乗せて進める
	internal class AdPlayer : MonoBehaviour
	{
		private static AdPlayer instance;

		internal static void Play(IEnumerator steps)
		{
			if (instance == null)
			{
				var gameObject = new GameObject("AdPlayer");
				DontDestroyOnLoad(gameObject);
				instance = gameObject.AddComponent<AdPlayer>();
			}
			instance.StartCoroutine(steps);
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		private readonly string adUnitId;
		private bool loaded;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			// Loading always succeeds at once here, with no network request, while the real SDK
			// loads the ad over the network and finishes later.
			loaded = true;
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			Debug.Log("[GoogleMobileAds] interstitial " + adUnitId);
			AdPlayer.Play(Play());
		}

		private IEnumerator Play()
		{
			yield return null;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			yield return null;
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			loaded = false;
		}
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		private bool loaded;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			// OnAdLoaded is raised before LoadAd returns, and OnAdFailedToLoad is never raised
			// here; the real SDK loads over the network and raises one of the two later.
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			if (!loaded)
			{
				return;
			}
			loaded = false;
			Debug.Log("[GoogleMobileAds] reward video");
			AdPlayer.Play(Play());
		}

		private IEnumerator Play()
		{
			yield return null;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			yield return null;
			OnAdRewarded?.Invoke(this, new Reward());
			yield return null;
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
