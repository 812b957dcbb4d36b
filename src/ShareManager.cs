/*
 * Opens the Twitter or Facebook share page in a browser with the text escaped into the query; the
 * Facebook page also gets Const.ShareURLAndroid as its link.
 */
using System;
using UnityEngine;

/// <summary>
/// SNSへの共有。投稿画面 (Web) を開いて文章を渡す。Web の投稿画面には画像を渡せないので image は使わない。通信できなければ失敗 (false)
/// </summary>
public class ShareManager : SingletonMonoBehaviour<ShareManager>
{
	public void ShareTwitter(string text, Texture2D image, Action<bool> callback)
	{
		Open("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text), callback);
	}

	public void ShareFacebook(string text, Texture2D image, Action<bool> callback)
	{
		Open("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(Const.ShareURLAndroid) + "&quote=" + Uri.EscapeDataString(text), callback);
	}

	private void Open(string url, Action<bool> callback)
	{
		// When offline nothing opens and the callback gets false; otherwise it gets true right
		// after the open request.
		var online = Application.internetReachability != NetworkReachability.NotReachable;
		if (online)
		{
			Application.OpenURL(url);
		}
		callback(online);
	}
}
