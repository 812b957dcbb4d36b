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

	// 起動時刻 (UNIX 秒). 起動直後の端末でも, 使ったことのない (0 の) スキルがクールダウン中にならないように
	private static readonly long bootTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - Environment.TickCount64 / 1000;

	/// <summary>
	/// 端末の起動時刻に起動からの経過を足した秒数。プレイヤーが時計を変えても進み方は変わらない。
	/// </summary>
	public static long systemClockTime()
	{
		return bootTime + Environment.TickCount64 / 1000;
	}
}
