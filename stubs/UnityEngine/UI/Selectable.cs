// Unity の UnityEngine.UI の Selectable, Button, Toggle, Slider の代役. 値を持ち, 変わると onValueChanged を呼ぶ.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get => m_IsOn;
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		float m_Value;

		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get => m_Value;
			// Unity clamps to minValue rather than 0 and can round to whole numbers; this stub has
			// no minValue.
			set { var v = Mathf.Clamp(value, 0f, maxValue); if (m_Value == v) return; m_Value = v; onValueChanged.Invoke(v); }
		}
	}
}
