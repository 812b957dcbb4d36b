/*
 * White with zero alpha, the fully transparent start of colour lerps.
 */
using UnityEngine;

public static class ColorExtensions
{
	// 透明な白
	public static readonly Color invisibleWhite = new Color(1f, 1f, 1f, 0f);
}
