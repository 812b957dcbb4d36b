/*
 * Holds one trade slot's icon, explanation text, button and animator, set in the inspector and
 * exposed as read-only properties so the trade dialog can fill and animate the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReincarnationAccessoryTradeNode : MonoBehaviour {
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text explanationText;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Animator animator;

    public Image IconImage {
        get {
            return iconImage;
        }
    }

    public Text ExplanationText {
        get {
            return explanationText;
        }
    }

    public Button Button {
        get {
            return button;
        }
    }

    public Animator Animator {
        get {
            return animator;
        }
    }
}
