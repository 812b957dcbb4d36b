/*
 * Repositions this object against the bottom of an orthographic camera on each orientation change.
 * In portrait, when ScreenExtensions.IsiPhoneX() holds, it uses a fixed position and scale
 * instead.
 */
using UnityEngine;

public class AspectFitterBottom : MonoBehaviour
{
	[SerializeField] private Transform cameraParentTransform;
	[SerializeField] private Camera _camera;

	public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
	{
		if (ScreenExtensions.IsiPhoneX()) {
			if (deviceOrientation == DeviceOrientation.LandscapeLeft || deviceOrientation == DeviceOrientation.LandscapeRight) {
				// Orthographic size is the camera's half-height, so this subtracts it and then the
				// camera parent's local Y offset.
				transform.SetLocalPositionY(-_camera.orthographicSize - cameraParentTransform.localPosition.y);
				transform.SetLocalScale(1.0f);
			} else {
				transform.SetLocalPositionY(-6.27f);
				transform.SetLocalScale(1.231f);
			}
		} else {
			transform.SetLocalPositionY(-_camera.orthographicSize - cameraParentTransform.localPosition.y);
		}
	}
}
