// Unity の UnityEngine.UI.Text の代役. 文字列とフォントを持つ.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public Font font;

		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}
}
