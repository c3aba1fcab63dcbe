// Stand-in for UnityEngine.UI.InputField (Unity engine UI): an editable text. It keeps its text (limited and
// checked by its content type), raises onValueChanged on each change and onEndEdit when editing ends.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Setting text keeps only the characters its content type allows, cut to characterLimit (0: no limit),
	/// and invokes onValueChanged if it changed. A click (or ActivateInputField) starts editing, which the
	/// field takes up on its next frame; DeactivateInputField ends it and invokes onEndEdit with the text.
	/// </summary>
	public class InputField : Selectable, IPointerClickHandler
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
			Custom,
		}

		/// <summary>Which characters the field accepts.</summary>
		enum CharacterValidation
		{
			None,
			Integer,
			Decimal,
			Alphanumeric,
			Name,
			EmailAddress,
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		const string kEmailSpecialCharacters = "!#$%&'*+-/=?^_`{|}~";

		[SerializeField]
		protected string m_Text = string.Empty;

		[SerializeField]
		ContentType m_ContentType = ContentType.Standard;

		[SerializeField]
		CharacterValidation m_CharacterValidation = CharacterValidation.None;

		[SerializeField]
		int m_CharacterLimit;

		[SerializeField]
		SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField]
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		bool m_AllowInput;
		bool m_ShouldActivateNextUpdate;

		protected InputField()
		{
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		/// <summary>The most characters the text may have (0: no limit).</summary>
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set { m_CharacterLimit = Math.Max(0, value); }
		}

		/// <summary>What the field is for; sets which characters it accepts.</summary>
		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				EnforceContentType();
			}
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>Whether the field is being edited.</summary>
		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_OnEndEdit = (SubmitEvent)m_OnEndEdit.CloneForInstantiate(null);
			m_OnValueChanged = (OnChangeEvent)m_OnValueChanged.CloneForInstantiate(null);
			m_AllowInput = false;
			m_ShouldActivateNextUpdate = false;
		}

		void EnforceContentType()
		{
			switch (m_ContentType)
			{
				case ContentType.Standard:
				case ContentType.Autocorrected:
				case ContentType.Password:
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.IntegerNumber:
				case ContentType.Pin:
					m_CharacterValidation = CharacterValidation.Integer;
					break;
				case ContentType.DecimalNumber:
					m_CharacterValidation = CharacterValidation.Decimal;
					break;
				case ContentType.Alphanumeric:
					m_CharacterValidation = CharacterValidation.Alphanumeric;
					break;
				case ContentType.Name:
					m_CharacterValidation = CharacterValidation.Name;
					break;
				case ContentType.EmailAddress:
					m_CharacterValidation = CharacterValidation.EmailAddress;
					break;
			}
		}

		void SetText(string value, bool sendCallback)
		{
			if (m_Text == value)
			{
				return;
			}
			if (value == null)
			{
				value = string.Empty;
			}
			value = value.Replace("\0", string.Empty);
			string result;
			if (m_CharacterValidation != CharacterValidation.None)
			{
				StringBuilder sb = new StringBuilder();
				foreach (char ch in value)
				{
					char c = Validate(sb.ToString(), sb.Length, ch);
					if (c != 0)
					{
						sb.Append(c);
					}
				}
				result = sb.ToString();
			}
			else
			{
				result = value;
			}
			if (m_CharacterLimit > 0 && result.Length > m_CharacterLimit)
			{
				result = result.Substring(0, m_CharacterLimit);
			}
			if (m_Text == result)
			{
				return;
			}
			m_Text = result;
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		/// <summary>The character to insert at pos of text, or 0 if the content type refuses it (Unity's rules).</summary>
		char Validate(string text, int pos, char ch)
		{
			switch (m_CharacterValidation)
			{
				case CharacterValidation.Integer:
				case CharacterValidation.Decimal:
				{
					bool dashInSelection = text.Length > 0 && text[0] == '-' && pos == 0;
					if (ch >= '0' && ch <= '9' && !dashInSelection)
					{
						return ch;
					}
					if (ch == '-' && pos == 0 && !text.Contains("-"))
					{
						return ch;
					}
					if (ch == '.' && m_CharacterValidation == CharacterValidation.Decimal && !text.Contains("."))
					{
						return ch;
					}
					return (char)0;
				}
				case CharacterValidation.Alphanumeric:
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
					{
						return ch;
					}
					return (char)0;
				case CharacterValidation.Name:
				{
					if (char.IsLetter(ch))
					{
						bool startOfWord = pos == 0 || text[pos - 1] == ' ';
						if (char.IsLower(ch) && startOfWord)
						{
							return char.ToUpper(ch);
						}
						if (char.IsUpper(ch) && !startOfWord && pos > 0 && text[pos - 1] != '\'')
						{
							return char.ToLower(ch);
						}
						return ch;
					}
					if (ch == '\'' && !text.Contains("'") && pos > 0 && text[pos - 1] != ' ')
					{
						return ch;
					}
					if (ch == ' ' && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'')
					{
						return ch;
					}
					return (char)0;
				}
				case CharacterValidation.EmailAddress:
				{
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
					{
						return ch;
					}
					if (ch == '@' && text.IndexOf('@') == -1)
					{
						return ch;
					}
					if (kEmailSpecialCharacters.IndexOf(ch) != -1)
					{
						return ch;
					}
					if (ch == '.')
					{
						char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
						char nextChar = text.Length > 0 ? text[Mathf.Clamp(pos + 1, 0, text.Length - 1)] : '\n';
						if (lastChar != '.' && nextChar != '.')
						{
							return ch;
						}
					}
					return (char)0;
				}
				default:
					return ch;
			}
		}

		/// <summary>Starts editing on the next frame (as Unity, which opens the keyboard then).</summary>
		public void ActivateInputField()
		{
			if (m_AllowInput)
			{
				return;
			}
			m_ShouldActivateNextUpdate = true;
		}

		void ActivateInputFieldInternal()
		{
			if (EventSystem.current == null)
			{
				return;
			}
			if (EventSystem.current.currentSelectedGameObject != gameObject)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
			m_AllowInput = true;
		}

		/// <summary>Ends editing and invokes onEndEdit with the text.</summary>
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
			{
				return;
			}
			m_AllowInput = false;
			if (IsInteractable())
			{
				m_OnEndEdit.Invoke(m_Text);
			}
		}

		/// <summary>Takes up a pending activation; ends editing once another object is selected (Unity's OnDeselect).</summary>
		protected virtual void LateUpdate()
		{
			if (m_AllowInput && (EventSystem.current == null || EventSystem.current.currentSelectedGameObject != gameObject))
			{
				DeactivateInputField();
			}
			if (m_ShouldActivateNextUpdate)
			{
				m_ShouldActivateNextUpdate = false;
				if (!isFocused && IsActive() && IsInteractable())
				{
					ActivateInputFieldInternal();
				}
			}
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			m_ShouldActivateNextUpdate = false;
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			ActivateInputField();
		}
	}
}
