// Unity の Input の代役. ホストの Host.Tap / Host.PressKey が次の 1 フレームだけ押す.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		internal static Vector2? tap;
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static bool mouseDown;

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Only button 0 can ever read as pressed here, and any other button index always gives
		/// false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);

		internal static void BeginFrame()
		{
			mouseDown = tap.HasValue;
			if (tap.HasValue) mousePosition = tap.Value;
			tap = null;
			down.UnionWith(pressed);
			pressed.Clear();
		}

		internal static void EndFrame()
		{
			mouseDown = false;
			down.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			tap = null;
			pressed.Clear();
			mousePosition = default;
		}
	}
}
