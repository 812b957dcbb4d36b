// Stand-in for the i-mobile native ad plugin: a native ad request is answered at once with the
// number of ad objects asked for. Nothing is displayed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IMobileNativeAdObject
{
	public string spotId;
}

public class IMobileNativeAdParams
{
	public int requestAdCount = 1;
}

public static class IMobileSdkAdsUnityPlugin
{
	private static readonly Dictionary<int, Action<IMobileNativeAdObject[]>> callbacks = new Dictionary<int, Action<IMobileNativeAdObject[]>>();
	private static readonly HashSet<string> startedSpots = new HashSet<string>();

	public static void registerInline(string publisherId, string mediaId, string spotId)
	{
		Debug.Log("[i-mobile] register " + spotId);
	}

	public static void start(string spotId)
	{
		startedSpots.Add(spotId);
	}

	public static void stop(string spotId)
	{
		startedSpots.Remove(spotId);
	}

	public static int getNativeAdData(string spotId, IMobileNativeAdParams adParams, Action<IMobileNativeAdObject[]> callback)
	{
		int viewId = callbacks.Count + 1;
		callbacks[viewId] = callback;
		var ads = new IMobileNativeAdObject[Math.Max(adParams.requestAdCount, 1)];
		for (int i = 0; i < ads.Length; i++)
		{
			ads[i] = new IMobileNativeAdObject { spotId = spotId };
		}
		callbacks[viewId](ads);
		return viewId;
	}

	public static void replaceCallBack(int viewId, Action<IMobileNativeAdObject[]> callback)
	{
		callbacks[viewId] = callback;
	}
}
