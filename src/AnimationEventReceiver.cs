/*
 * Relays animation clip events to three UnityEvents. A clip calls OnEvent1 to OnEvent3 by name,
 * and the listeners on the matching field run.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// アニメーションイベントを UnityEvent に流す. クリップから OnEvent1～3 を呼ぶ.
/// </summary>
public class AnimationEventReceiver : MonoBehaviour
{
	public UnityEvent onEvent1 = new UnityEvent();
	public UnityEvent onEvent2 = new UnityEvent();
	public UnityEvent onEvent3 = new UnityEvent();

	public void OnEvent1()
	{
		onEvent1.Invoke();
	}

	public void OnEvent2()
	{
		onEvent2.Invoke();
	}

	public void OnEvent3()
	{
		onEvent3.Invoke();
	}
}
