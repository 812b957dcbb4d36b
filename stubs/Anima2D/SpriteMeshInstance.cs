// Stand-in for Anima2D's SpriteMeshInstance: a plain component holding the colour the code sets.
using UnityEngine;

namespace Anima2D
{
	public class SpriteMeshInstance : MonoBehaviour
	{
		public Color color = Color.white;
	}
}
