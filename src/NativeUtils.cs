using System;
using UnityEngine;

/// <summary>
/// 端末から直接取る値
/// </summary>
public static class NativeUtils
{
	/// <summary>
	/// 端末本来の画面の幅 (SetResolution で変えた値ではない)
	/// </summary>
	public static int getWidth()
	{
		return Screen.currentResolution.width;
	}

	public static int getHeight()
	{
		return Screen.currentResolution.height;
	}

	/// <summary>
	/// 端末が起動してからの秒数。プレイヤーが時計を変えても進み方は変わらない。
	/// </summary>
	public static long systemClockTime()
	{
		return Environment.TickCount64 / 1000;
	}
}
