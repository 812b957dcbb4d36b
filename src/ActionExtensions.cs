/*
 * Shared do-nothing delegates for parameterless, bool and float callbacks. Each is a single static
 * instance reused by every caller.
 */
using System;

/// <summary>
/// 何もしないコールバック
/// </summary>
public static class ActionExtensions
{
	public static readonly Action EmptyAction = () => { };
	public static readonly Action<bool> EmptyActionBool = _ => { };
	public static readonly Action<float> EmptyActionFloat = _ => { };
}
