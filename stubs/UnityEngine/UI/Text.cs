// Unity の UnityEngine.UI.Text の代役. 文字列とフォントを持つ. Unity と同じく, 破棄した Text の文字列を変えると (再描画の印を付けるところで) MissingReferenceException.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public Font font;

		public string text
		{
			get => m_Text;
			set
			{
				if (m_Text == (value ?? "")) return;
				m_Text = value ?? "";
				if (destroyed) throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.");
			}
		}
	}
}
