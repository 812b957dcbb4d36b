/*
 * Sets the orthographic size and vertical offset of a camera on this object or a child whenever
 * device orientation changes. Awake caches the camera and a default size from a 640-pixel height
 * at pixelsParUnit. It also caches the screen's short-over-long side ratio. The orientation
 * handler then derives size and offset from that ratio, using fixed values when
 * ScreenExtensions.IsiPhoneX() holds.
 */
using UnityEngine;

public class CameraSizeFitter : MonoBehaviour
{
	private float defaultOrthographicSize;
	private Camera _camera;
	private float screenAspect;

	[SerializeField] private float pixelsParUnit = 100;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
		if (_camera == null) {
			transform.FindChildrensComponent<Camera>(c =>
			{
				_camera = c;
			});
		}
		// With 100 pixels per unit this gives 3.2.
		defaultOrthographicSize = (640 / pixelsParUnit) * 0.5f;
		if (ScreenExtensions.IsiPhoneX()) {
			screenAspect = 375 / 667f;
		} else {
			// Always divides the shorter side by the longer, so the ratio does not depend on the
			// orientation at startup.
			if (Screen.height > Screen.width) {
				screenAspect = (float)Screen.width / Screen.height;
			} else {
				screenAspect = (float)Screen.height / Screen.width;
			}
		}
	}

	public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
	{
		switch(deviceOrientation) {
			case DeviceOrientation.Portrait:
			case DeviceOrientation.PortraitUpsideDown:
				if (ScreenExtensions.IsiPhoneX()) {
					_camera.orthographicSize = 11.12f;
				} else {
					_camera.orthographicSize = (0.5f / screenAspect) * 11.36f;
				}
				transform.SetLocalPositionY(defaultOrthographicSize - _camera.orthographicSize + (0.75f - screenAspect) * 11.36f * 0.5f);
				break;
			case DeviceOrientation.LandscapeLeft:
			case DeviceOrientation.LandscapeRight:
				if (ScreenExtensions.IsiPhoneX()) {
					_camera.orthographicSize = 3.11f;
				} else {
					_camera.orthographicSize = screenAspect * 11.36f * 0.5f;
				}
				transform.SetLocalPositionY(0);
				break;
		}
	}
}
