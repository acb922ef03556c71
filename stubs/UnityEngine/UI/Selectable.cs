// Stand-in for Unity's UI Selectable, Button, Toggle, ToggleGroup, Slider and InputField: holders of their values
// whose events fire as Unity's do; nothing is drawn. Written for this project's headless build.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		/// <summary>Interactable, and no CanvasGroup above it says otherwise.</summary>
		public virtual bool IsInteractable()
		{
			// Every enabled CanvasGroup up to the root counts; Unity stops climbing at a group set
			// to ignore parent groups.
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled) continue;
					if (!group.interactable) return false;
				}
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }

		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button clicks here; Unity's Button answers only the left one.
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && isActiveAndEnabled) m_Group.RegisterToggle(this);
				if (m_Group != null && m_IsOn && isActiveAndEnabled) m_Group.NotifyToggleOn(this);
			}
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				// Lacking allowSwitchOff, a group keeps its last toggle on, as Unity's does with
				// that option off.
				if (m_IsOn || !m_Group.AnyTogglesOn())
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }
		void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> toggles = new List<Toggle>();

		internal void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
		internal void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in toggles.ToArray())
				if (other != toggle) other.isOn = false;
		}

		public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] float m_Value;
		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public float value { get { return m_Value; } set { Set(value, true); } }

		/// <summary>
		/// No whole-number rounding here, unlike Unity with wholeNumbers set.
		/// </summary>
		void Set(float input, bool sendCallback)
		{
			float newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_Value == newValue) return;
			m_Value = newValue;
			if (sendCallback) onValueChanged.Invoke(newValue);
		}
	}

	public class InputField : Selectable
	{
		public Text textComponent;
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set
			{
				// No onValueChanged fires here, unlike Unity's InputField.
				string v = value ?? "";
				if (m_Text == v) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
			}
		}
	}
}
