// Stand-in for the TypefaceAnimator text animation component: a plain component holding its duration.
using UnityEngine;

public class TypefaceAnimator : MonoBehaviour
{
	public float duration = 1f;
}
