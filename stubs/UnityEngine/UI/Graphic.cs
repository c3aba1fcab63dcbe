// Stand-in for UnityEngine.UI.Graphic and UnityEngine.UI.MaskableGraphic (Unity engine UI): the base of every
// drawn UI element. It keeps its colour, material and raycast flag; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A UI element drawn by its canvas. Its depth is its place in the canvas's drawing order (the hierarchy
	/// order), which GraphicRaycaster uses to find the front-most element under a pointer.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		protected Material m_Material;

		[SerializeField]
		Color m_Color = Color.white;

		[SerializeField]
		bool m_RaycastTarget = true;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		/// <summary>Whether the element can be hit by a pointer (GraphicRaycaster skips it otherwise).</summary>
		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		/// <summary>The material the element is drawn with (null: the canvas's default).</summary>
		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>(); }
		}

		/// <summary>The nearest enabled canvas above (or on) the element.</summary>
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null && c.isActiveAndEnabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		/// <summary>The element's place in its canvas's drawing order (0 is drawn first), or -1 if it is not drawn.</summary>
		public int depth
		{
			get
			{
				Canvas c = canvas;
				if (c == null || !IsActive())
				{
					return -1;
				}
				int index = 0;
				return FindDepth(c.transform, c, ref index);
			}
		}

		int FindDepth(Transform t, Canvas c, ref int index)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return -1;
			}
			if (t != c.transform)
			{
				Canvas nested = t.GetComponent<Canvas>();
				if (nested != null && nested.enabled)
				{
					return -1;
				}
			}
			foreach (Graphic g in t.GetComponents<Graphic>())
			{
				if (g == this)
				{
					return index;
				}
				if (g.IsActive())
				{
					index++;
				}
			}
			for (int i = 0; i < t.childCount; i++)
			{
				int found = FindDepth(t.GetChild(i), c, ref index);
				if (found >= 0)
				{
					return found;
				}
			}
			return -1;
		}

		/// <summary>Whether the element takes a pointer at screen point sp (the rectangle test is done by the raycaster).</summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
		}
	}

	/// <summary>A graphic that a mask could clip.</summary>
	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField]
		bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}
	}
}
