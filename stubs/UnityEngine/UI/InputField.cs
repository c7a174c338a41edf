// Stand-in for the Unity engine (UnityEngine.UI): InputField. It keeps its text (cut to the
// character limit), shows it on its text component, raises onValueChanged when the text changes
// and onEndEdit when editing ends. There is no keyboard here: the host or a test sets text and
// ends the edit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{ }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{ }

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] protected string m_Text = string.Empty;

		[NonSerialized] private bool m_AllowInput;
		protected int m_CaretPosition;
		protected int m_CaretSelectPosition;

		protected InputField()
		{ }

		public Text textComponent
		{
			get { return m_TextComponent; }
			set
			{
				m_TextComponent = value;
				UpdateLabel();
			}
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set
			{
				m_Placeholder = value;
				UpdateLabel();
			}
		}

		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }

		/// <summary>
		/// 0 means no limit; a lower limit cuts the text at once.
		/// </summary>
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
					text = m_Text.Substring(0, m_CharacterLimit);
			}
		}

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		private void SetText(string value, bool sendCallback)
		{
			value = value ?? string.Empty;
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				value = value.Substring(0, m_CharacterLimit);
			if (m_Text == value)
				return;
			m_Text = value;
			if (m_CaretPosition > m_Text.Length)
				m_CaretPosition = m_CaretSelectPosition = m_Text.Length;
			UpdateLabel();
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
		}

		/// <summary>
		/// Shows the text on the text component (stars for a password) and the placeholder only
		/// while the text is empty.
		/// </summary>
		protected void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin
					? new string('*', m_Text.Length)
					: m_Text;
			}
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		public void MoveTextEnd(bool shift)
		{
			m_CaretSelectPosition = m_Text.Length;
			if (!shift)
				m_CaretPosition = m_Text.Length;
		}

		/// <summary>
		/// Starts editing: the field takes the selection and input.
		/// </summary>
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
				EventSystem.current.SetSelectedGameObject(gameObject);
			m_AllowInput = true;
		}

		/// <summary>
		/// Ends editing and raises onEndEdit with the text.
		/// </summary>
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!isFocused)
				ActivateInputField();
			else
				DeactivateInputField();
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{ }

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
