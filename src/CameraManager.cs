/*
 * Two singleton components expose the main camera and the UI camera assigned in the inspector;
 * each Awake only runs the singleton instance check.
 */
using UnityEngine;

public class MainCameraManager : SingletonMonoBehaviour<MainCameraManager> {

    [SerializeField]
    Camera _camera;
    public Camera Camera {
        get { return _camera; }
    }

    private void Awake() {
        if (CheckInstance()) {
            return;
        }
    }
}

public class UICameraManager : SingletonMonoBehaviour<UICameraManager> {
    [SerializeField]
    Camera _camera;
    public Camera Camera {
        get { return _camera; }
    }

    private void Awake() {
        if (CheckInstance()) {
            return;
        }
    }
}
