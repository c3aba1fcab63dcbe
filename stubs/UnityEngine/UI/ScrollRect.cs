// Stand-in for UnityEngine.UI.ScrollRect (Unity engine UI): a view that a pointer drags its content through,
// with Unity's elastic edges and inertia, and normalized positions computed from the content's real bounds.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Moves content inside the view (viewport, else its own rectangle). normalizedPosition is (0,0) at the
	/// bottom left and (1,1) at the top right of the content. After a drag the content keeps its velocity,
	/// slowed by decelerationRate per second, and springs back inside the view's edges (elasticity); this runs
	/// in LateUpdate, which also invokes onValueChanged when the position changed.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		RectTransform m_Content;

		[SerializeField]
		bool m_Horizontal = true;

		[SerializeField]
		bool m_Vertical = true;

		[SerializeField]
		float m_Elasticity = 0.1f;

		[SerializeField]
		bool m_Inertia = true;

		[SerializeField]
		float m_DecelerationRate = 0.135f;

		[SerializeField]
		RectTransform m_Viewport;

		[SerializeField]
		ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 m_PointerStartLocalCursor = Vector2.zero;
		Vector2 m_ContentStartPosition = Vector2.zero;
		Vector2 m_Velocity;
		bool m_Dragging;
		Vector2 m_ViewMin;
		Vector2 m_ViewMax;
		Vector2 m_ContentMin;
		Vector2 m_ContentMax;
		Vector2 m_PrevPosition = Vector2.zero;
		Vector2 m_PrevViewMin;
		Vector2 m_PrevViewMax;
		Vector2 m_PrevContentMin;
		Vector2 m_PrevContentMax;

		protected ScrollRect()
		{
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		/// <summary>How long the content takes to spring back inside the view, in seconds.</summary>
		public float elasticity
		{
			get { return m_Elasticity; }
			set { m_Elasticity = value; }
		}

		/// <summary>Whether the content keeps moving after a drag.</summary>
		public bool inertia
		{
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		/// <summary>The part of the velocity kept after one second.</summary>
		public float decelerationRate
		{
			get { return m_DecelerationRate; }
			set { m_DecelerationRate = value; }
		}

		/// <summary>The rectangle the content is seen through (the ScrollRect's own if null).</summary>
		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>The content's speed in UI units per second.</summary>
		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			m_OnValueChanged = (ScrollRectEvent)m_OnValueChanged.CloneForInstantiate(null);
			m_Velocity = Vector2.zero;
			m_Dragging = false;
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition
		{
			get
			{
				UpdateBounds();
				float contentSize = m_ContentMax.x - m_ContentMin.x;
				float viewSize = m_ViewMax.x - m_ViewMin.x;
				if (contentSize <= viewSize)
				{
					return m_ViewMin.x > m_ContentMin.x ? 1f : 0f;
				}
				return (m_ViewMin.x - m_ContentMin.x) / (contentSize - viewSize);
			}
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get
			{
				UpdateBounds();
				float contentSize = m_ContentMax.y - m_ContentMin.y;
				float viewSize = m_ViewMax.y - m_ViewMin.y;
				if (contentSize <= viewSize)
				{
					return m_ViewMin.y > m_ContentMin.y ? 1f : 0f;
				}
				return (m_ViewMin.y - m_ContentMin.y) / (contentSize - viewSize);
			}
			set { SetNormalizedPosition(value, 1); }
		}

		/// <summary>Moves the content so that its hidden part on one axis is split as value says.</summary>
		protected virtual void SetNormalizedPosition(float value, int axis)
		{
			if (m_Content == null)
			{
				return;
			}
			// Unlike Unity, which first makes any pending layout rebuild finish (through
			// EnsureLayoutHasRebuilt), this stub reads the bounds as they stand, so content whose
			// layout has not yet been rebuilt can be placed by stale sizes.
			UpdateBounds();
			float contentMin = axis == 0 ? m_ContentMin.x : m_ContentMin.y;
			float hiddenLength = axis == 0 ? (m_ContentMax.x - m_ContentMin.x) - (m_ViewMax.x - m_ViewMin.x) : (m_ContentMax.y - m_ContentMin.y) - (m_ViewMax.y - m_ViewMin.y);
			float viewMin = axis == 0 ? m_ViewMin.x : m_ViewMin.y;
			float contentBoundsMinPosition = viewMin - value * hiddenLength;
			Vector3 localPosition = m_Content.localPosition;
			float current = axis == 0 ? localPosition.x : localPosition.y;
			float newLocalPosition = current + contentBoundsMinPosition - contentMin;
			if (Mathf.Abs(current - newLocalPosition) > 0.01f)
			{
				if (axis == 0)
				{
					localPosition.x = newLocalPosition;
					m_Velocity.x = 0f;
				}
				else
				{
					localPosition.y = newLocalPosition;
					m_Velocity.y = 0f;
				}
				m_Content.localPosition = localPosition;
				UpdateBounds();
			}
		}

		/// <summary>Stops the content's inertia.</summary>
		public virtual void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		/// <summary>
		/// Only dragging moves the content: unlike Unity's ScrollRect, this stub takes no
		/// scroll-wheel events (IScrollHandler) and has no scrollbars or scroll sensitivity.
		/// </summary>
		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData == null || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			UpdateBounds();
			m_PointerStartLocalCursor = Vector2.zero;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
			m_ContentStartPosition = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData == null || eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_Dragging = false;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData == null || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
			{
				return;
			}
			Vector2 localCursor;
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
			{
				return;
			}
			UpdateBounds();
			Vector2 pointerDelta = localCursor - m_PointerStartLocalCursor;
			Vector2 position = m_ContentStartPosition + pointerDelta;
			Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
			position += offset;
			Vector2 viewSize = m_ViewMax - m_ViewMin;
			// This stub always pulls the content back with the rubber-band curve. Unity does so
			// only when movementType is Elastic; with Clamped it stops the content at the edges,
			// and with Unrestricted it applies no offset at all.
			if (offset.x != 0f)
			{
				position.x -= RubberDelta(offset.x, viewSize.x);
			}
			if (offset.y != 0f)
			{
				position.y -= RubberDelta(offset.y, viewSize.y);
			}
			SetContentAnchoredPosition(position);
		}

		static float RubberDelta(float overStretching, float viewSize)
		{
			return (1f - 1f / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1f)) * viewSize * Mathf.Sign(overStretching);
		}

		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (!m_Horizontal)
			{
				position.x = m_Content.anchoredPosition.x;
			}
			if (!m_Vertical)
			{
				position.y = m_Content.anchoredPosition.y;
			}
			if (position != m_Content.anchoredPosition)
			{
				m_Content.anchoredPosition = position;
				UpdateBounds();
			}
		}

		/// <summary>Inertia, the spring back inside the edges, and onValueChanged.</summary>
		protected virtual void LateUpdate()
		{
			if (m_Content == null)
			{
				return;
			}
			UpdateBounds();
			float deltaTime = Time.unscaledDeltaTime;
			// Unity picks between elastic spring-back, clamping and free movement by movementType.
			// This stub always springs the content back over elasticity seconds, as Unity's
			// Elastic mode does.
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero) && deltaTime > 0f)
			{
				Vector2 position = m_Content.anchoredPosition;
				position.x = MoveAxis(position.x, offset.x, ref m_Velocity.x, deltaTime);
				position.y = MoveAxis(position.y, offset.y, ref m_Velocity.y, deltaTime);
				SetContentAnchoredPosition(position);
			}
			if (m_Dragging && m_Inertia && deltaTime > 0f)
			{
				Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
				m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10f);
			}
			// When the position or bounds change, Unity also updates its scrollbars and their
			// visibility here. This stub only invokes onValueChanged and stores the values for the
			// next frame's comparison.
			if (m_ViewMin != m_PrevViewMin || m_ViewMax != m_PrevViewMax || m_ContentMin != m_PrevContentMin
				|| m_ContentMax != m_PrevContentMax || m_Content.anchoredPosition != m_PrevPosition)
			{
				m_OnValueChanged.Invoke(normalizedPosition);
				UpdatePrevData();
			}
		}

		float MoveAxis(float position, float offset, ref float speed, float deltaTime)
		{
			if (offset != 0f)
			{
				float result = Mathf.SmoothDamp(position, position + offset, ref speed, m_Elasticity, float.PositiveInfinity, deltaTime);
				if (Mathf.Abs(speed) < 1f)
				{
					speed = 0f;
				}
				return result;
			}
			if (m_Inertia)
			{
				speed *= Mathf.Pow(m_DecelerationRate, deltaTime);
				if (Mathf.Abs(speed) < 1f)
				{
					speed = 0f;
				}
				return position + speed * deltaTime;
			}
			speed = 0f;
			return position;
		}

		void UpdatePrevData()
		{
			m_PrevPosition = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
			m_PrevViewMin = m_ViewMin;
			m_PrevViewMax = m_ViewMax;
			m_PrevContentMin = m_ContentMin;
			m_PrevContentMax = m_ContentMax;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateBounds();
			UpdatePrevData();
		}

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		/// <summary>
		/// The view's rectangle and the content's bounds, both in the view's local space; content smaller than
		/// the view counts as the view's size, placed by the content's pivot (as Unity).
		/// </summary>
		void UpdateBounds()
		{
			Rect view = viewRect.rect;
			m_ViewMin = view.min;
			m_ViewMax = view.max;
			if (m_Content == null)
			{
				m_ContentMin = Vector2.zero;
				m_ContentMax = Vector2.zero;
				return;
			}
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector3 corner in corners)
			{
				Vector3 p = viewRect.InverseTransformPoint(corner);
				min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
				max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
			}
			Vector2 contentSize = max - min;
			Vector2 contentPos = (min + max) * 0.5f;
			Vector2 viewSize = m_ViewMax - m_ViewMin;
			Vector2 pivot = m_Content.pivot;
			if (viewSize.x > contentSize.x)
			{
				contentPos.x -= (viewSize.x - contentSize.x) * (pivot.x - 0.5f);
				contentSize.x = viewSize.x;
			}
			if (viewSize.y > contentSize.y)
			{
				contentPos.y -= (viewSize.y - contentSize.y) * (pivot.y - 0.5f);
				contentSize.y = viewSize.y;
			}
			m_ContentMin = contentPos - contentSize * 0.5f;
			m_ContentMax = contentPos + contentSize * 0.5f;
		}

		/// <summary>How far the content, moved by delta, must move back to stay over the view's edges.</summary>
		Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			Vector2 min = m_ContentMin;
			Vector2 max = m_ContentMax;
			if (m_Horizontal)
			{
				min.x += delta.x;
				max.x += delta.x;
				if (min.x > m_ViewMin.x)
				{
					offset.x = m_ViewMin.x - min.x;
				}
				else if (max.x < m_ViewMax.x)
				{
					offset.x = m_ViewMax.x - max.x;
				}
			}
			if (m_Vertical)
			{
				min.y += delta.y;
				max.y += delta.y;
				if (max.y < m_ViewMax.y)
				{
					offset.y = m_ViewMax.y - max.y;
				}
				else if (min.y > m_ViewMin.y)
				{
					offset.y = m_ViewMin.y - min.y;
				}
			}
			return offset;
		}
	}
}
