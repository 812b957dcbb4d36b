// Stand-in for the UniWebView plugin: records the page it was asked to load and whether it is shown; renders nothing.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None }

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

public class UniWebView : MonoBehaviour
{
	public UniWebViewEdgeInsets insets;

	public string url { get; private set; }

	public bool isShown { get; private set; }

	// 読み込みが終わると表示される
	public void Load(string url)
	{
		this.url = url;
		isShown = true;
		Debug.Log("[UniWebView] Load " + url);
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		isShown = false;
		if (finishAction != null)
		{
			finishAction();
		}
	}
}
