// Stand-in for UnityEngine.UI.Selectable and UnityEngine.UI.ColorBlock (Unity engine UI): the base of the
// controls a pointer can press. It keeps interactable and the pointer's down / inside state.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>The tints of a control in its states.</summary>
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		/// <summary>Unity's default tints.</summary>
		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c = new ColorBlock();
				c.normalColor = new Color(1f, 1f, 1f, 1f);
				c.highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
				c.pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f);
				c.disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	/// <summary>
	/// A control that takes the pointer. A press selects it in the event system; a non-interactable control
	/// ignores the pointer.
	/// </summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField]
		bool m_Interactable = true;

		[SerializeField]
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		[SerializeField]
		Graphic m_TargetGraphic;

		protected Selectable()
		{
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		/// <summary>The graphic the control tints (and that a pointer hits).</summary>
		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>Whether a pointer is pressed on the control.</summary>
		protected bool isPointerDown { get; set; }

		/// <summary>Whether a pointer is over the control.</summary>
		protected bool isPointerInside { get; set; }

		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_TargetGraphic == null)
			{
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnDisable()
		{
			isPointerDown = false;
			isPointerInside = false;
			base.OnDisable();
		}

		/// <summary>The control's rectangle.</summary>
		internal RectTransform selfRect
		{
			get { return transform as RectTransform; }
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable() && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
		}
	}
}
