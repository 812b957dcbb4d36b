// Unity の Bounds の代役.
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 min => center - size * 0.5f;
		public Vector3 max => center + size * 0.5f;
	}
}
