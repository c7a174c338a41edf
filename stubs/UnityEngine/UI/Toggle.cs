// Stand-in for the Unity engine (UnityEngine.UI): Toggle and ToggleGroup. A toggle keeps isOn and
// raises onValueChanged; switching one on in a group switches the others off.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{ }

		public Graphic graphic;

		[SerializeField] private ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] private bool m_IsOn;

		protected Toggle()
		{ }

		public ToggleGroup group
		{
			get { return m_Group; }
			set { SetToggleGroup(value, true); }
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		/// <summary>
		/// Leaves the old group; joins the new one while active, and switches its other toggles off
		/// when this one is on.
		/// </summary>
		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = m_Group;
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		/// <summary>
		/// In an active group a toggle cannot go off when it is the last one on and the group does
		/// not allow switching off.
		/// </summary>
		private void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		private void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			InternalToggle();
		}
	}

	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] private bool m_AllowSwitchOff;

		private readonly List<Toggle> m_Toggles = new List<Toggle>();

		protected ToggleGroup()
		{ }

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		/// <summary>
		/// Switches every other toggle of the group off.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
			foreach (var other in m_Toggles.ToArray())
			{
				if (other != toggle)
					other.isOn = false;
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Find(x => x.isOn) != null;
		}
	}
}
