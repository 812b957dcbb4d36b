// Unity の UnityEngine.UI.InputField の代役. 文字列を持ち, 変わると表示用の Text に写して onValueChanged を呼ぶ.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";

		public Text textComponent;
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get => m_Text;
			set
			{
				value ??= "";
				if (m_Text == value) return;
				m_Text = value;
				// Unlike Unity, the label gets the raw string, with no masking and no character
				// limit.
				if (textComponent != null) textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
