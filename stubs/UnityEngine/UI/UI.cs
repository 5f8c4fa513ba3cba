// Stands in for the engine's UI widgets (UnityEngine.UI): Graphic, Text, Image, Button, Toggle, Dropdown,
// InputField, ScrollRect, Slider. Nothing is drawn; values are kept and change events raised as in the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		[SerializeField] private float m_FillAmount = 1f;

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Selectable : MonoBehaviour
	{
		// Nothing makes a widget non-interactable here: only a hidden or disabled one takes no input.
		public bool IsInteractable()
		{
			return isActiveAndEnabled;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] private bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn != value)
				{
					m_IsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}

		/// <summary>
		/// eventData is ignored here, so a null argument toggles the value; Unity's Toggle reads
		/// eventData.button, only toggles on a left click, and would throw on null.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if (IsInteractable())
			{
				isOn = !isOn;
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0f;
		public float maxValue = 1f;
		[SerializeField] private float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (m_Value != value)
				{
					m_Value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;

			public OptionData(string text)
			{
				this.text = text;
			}
		}

		public List<OptionData> options = new List<OptionData>();
		[SerializeField] private int m_Value;

		/// <summary>
		/// The chosen option's index, kept within the options.
		/// </summary>
		public int value
		{
			get { return m_Value; }
			// Only clamps here and raises nothing; Unity's Dropdown also refreshes its caption and
			// invokes its onValueChanged when the index changes.
			set { m_Value = Mathf.Clamp(value, 0, Mathf.Max(options.Count - 1, 0)); }
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		[SerializeField] private string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text != value)
				{
					m_Text = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	/// <summary>
	/// Positions are not clamped (the engine's elastic scrolling goes past 0 and 1).
	/// </summary>
	public class ScrollRect : MonoBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		[SerializeField] private Vector2 m_Position;

		private void Move(Vector2 value)
		{
			if (m_Position != value)
			{
				m_Position = value;
				onValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_Position.x; }
			set { Move(new Vector2(value, m_Position.y)); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_Position.y; }
			set { Move(new Vector2(m_Position.x, value)); }
		}
	}
}
