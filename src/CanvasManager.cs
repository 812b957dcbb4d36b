/*
 * Gives access to the landscape and portrait canvases and their back-UI transforms assigned in the
 * inspector.
 */
using UnityEngine;

public class CanvasManager : SingletonMonoBehaviour<CanvasManager> {

    [SerializeField]
    Canvas[] canvasArray;

    [SerializeField]
    RectTransform[] canvasTransformArray;

    [SerializeField]
    RectTransform[] backUITransformArray;

    /// <summary>
    /// Index 0 is read as landscape and index 1 as portrait, so both arrays must be filled in that
    /// order.
    /// </summary>
    public RectTransform LandscapeCanvasRectTransform {
        get { return canvasTransformArray[0]; }
    }

    public RectTransform PortraitCanvasRectTransform {
        get { return canvasTransformArray[1]; }
    }

    public RectTransform LandscapeBackUIRectTransform {
        get { return backUITransformArray[0]; }
    }

    public RectTransform PortraitBackUIRectTransform {
        get { return backUITransformArray[1]; }
    }

    public Canvas ActiveCanvas {
        get {
            // Returns the first canvas active in the hierarchy, or null when none is active; the
            // back-UI getter below works the same way.
            foreach (var canvas in canvasArray) {
                if (canvas.gameObject.activeInHierarchy) {
                    return canvas;
                }
            }
            return null;
        }
    }

    public RectTransform ActiveBackUIRectTransform {
        get {
            foreach (var backUITransform in backUITransformArray) {
                if (backUITransform.gameObject.activeInHierarchy) {
                    return backUITransform;
                }
            }
            return null;
        }
    }
}
