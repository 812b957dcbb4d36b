// Stand-in for the i-mobile native ad plugin: a native ad request is answered at once with the
// number of ad objects asked for. Nothing is displayed.
using System;
using UnityEngine;

public class IMobileNativeAdObject { }

public class IMobileNativeAdParams
{
	public int requestAdCount = 1;
}

public static class IMobileSdkAdsUnityPlugin
{
	private static int lastViewId;

	public static void registerInline(string publisherId, string mediaId, string spotId)
	{
		Debug.Log("[i-mobile] register " + spotId);
	}

	// 表示はしないので, 広告の回転の開始・停止と, 次の広告を受ける callback の差し替えには何もすることが無い
	public static void start(string spotId)
	{
	}

	public static void stop(string spotId)
	{
	}

	public static int getNativeAdData(string spotId, IMobileNativeAdParams adParams, Action<IMobileNativeAdObject[]> callback)
	{
		var ads = new IMobileNativeAdObject[Math.Max(adParams.requestAdCount, 1)];
		for (int i = 0; i < ads.Length; i++)
		{
			ads[i] = new IMobileNativeAdObject();
		}
		callback(ads);
		return ++lastViewId;
	}

	public static void replaceCallBack(int viewId, Action<IMobileNativeAdObject[]> callback)
	{
	}
}
