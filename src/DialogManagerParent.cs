/*
 * Base for dialog scenes that animate a set of Animators. Hide marks the dialog as closing and
 * fires "Hide" on every active animator. Later orientation changes fire "Hide" or "Wait" again,
 * depending on whether closing has begun. Subclasses read isClosing to ignore input once a close
 * has started.
 */
using UnityEngine;

public abstract class DialogManagerParent : MonoBehaviour
{
    [SerializeField] private Animator[] dialogAnimatorArray;
    private bool isFirstChangeDeviceOrientation = true;
    protected bool isClosing;
        
    public virtual void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
    {
        // The first orientation notification returns without firing any trigger; only later
        // changes re-trigger the animators.
        if (this.isFirstChangeDeviceOrientation)
        {
            this.isFirstChangeDeviceOrientation = false;

            return;
        }

        foreach (Animator animator in this.dialogAnimatorArray)
        {
            // Inactive animators are skipped, so only the layout currently shown is animated.
            if (animator.gameObject.activeInHierarchy)
            {
                animator.SetTrigger(this.isClosing ? "Hide" : "Wait");
            }
        }
    }

    protected virtual void Hide()
    {
        this.isClosing = true;

        foreach (Animator animator in this.dialogAnimatorArray)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                animator.SetTrigger("Hide");
            }
        }
    }
}
