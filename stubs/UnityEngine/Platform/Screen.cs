// Unity の Screen の代役. 横長 1920x1080 (横画面) の端末として決まった値を返す. SetResolution は width/height を変える.
// orientation は AutoRotation で始まる. Portrait か LandscapeLeft にすると, 端末が回ったときと同じく画面を回し, レイアウトを切り替え, 向きのイベントを送る.
// AutoRotation の間だけ, Host.Rotate が autorotateTo* の立っている向きに画面を回す. Host.Reset が向きと autorotateTo* を始めに戻す.
namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, AutoRotation = 5 }

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
		static ScreenOrientation screenOrientation = ScreenOrientation.AutoRotation;
		public static ScreenOrientation orientation
		{
			get => screenOrientation;
			set
			{
				screenOrientation = value;
				if (value != ScreenOrientation.AutoRotation) Host.Turn(value == ScreenOrientation.Portrait ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeLeft);
			}
		}
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		// AutoRotation の間に端末がこの向きになったら画面が回るか
		internal static bool AutorotatesTo(DeviceOrientation device)
		{
			if (screenOrientation != ScreenOrientation.AutoRotation) return false;
			switch (device)
			{
				case DeviceOrientation.Portrait: return autorotateToPortrait;
				case DeviceOrientation.PortraitUpsideDown: return autorotateToPortraitUpsideDown;
				case DeviceOrientation.LandscapeLeft: return autorotateToLandscapeLeft;
				case DeviceOrientation.LandscapeRight: return autorotateToLandscapeRight;
				default: return false;
			}
		}

		/// <summary>
		/// Width and height change at once and fullscreen is ignored, whereas Unity makes the
		/// switch when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}
