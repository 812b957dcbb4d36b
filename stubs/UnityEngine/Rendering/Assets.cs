// Unity のアセット Sprite, Font, Texture2D の代役. 中身のない置き物 (描画しないので画面を読んでも何も写らない).
namespace UnityEngine
{
	public class Sprite : Object
	{
		/// <summary>
		/// Rect and pivot are ignored, unlike Unity, which cuts the sprite from that area of the
		/// texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
	}

	public class Font : Object { }

	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}
}
