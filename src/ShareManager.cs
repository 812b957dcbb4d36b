using System;
using UnityEngine;

/// <summary>
/// SNSへの共有。投稿画面 (Web) を開いて文章を渡す。Web の投稿画面には画像を渡せないので image は使わない
/// </summary>
public class ShareManager : SingletonMonoBehaviour<ShareManager>
{
	public void ShareTwitter(string text, Texture2D image, Action<bool> callback)
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text));
		callback(true);
	}

	public void ShareFacebook(string text, Texture2D image, Action<bool> callback)
	{
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(Const.ShareURLAndroid) + "&quote=" + Uri.EscapeDataString(text));
		callback(true);
	}
}
