/*
 * Sets the Animator's HasNotification flag from the game manager whenever the button is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AchievementButton : MonoBehaviour
{
	private void Awake()
	{
		// Awake runs before OnEnable, so the animator is cached before it is first used.
		this.animator = base.GetComponent<Animator>();
	}

	private void OnEnable()
	{
		// Checked again on each enable, so a button that was hidden shows any notification raised
		// meanwhile.
		this.animator.SetBool("HasNotification", GameManager.Instance.HasAchievementNotification);
	}

	private Animator animator;
}
