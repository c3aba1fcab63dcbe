// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform (Unity engine): the scene hierarchy with local
// and world position, rotation and scale, and the anchored rectangles of the UI.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self,
	}

	/// <summary>
	/// Position, rotation and scale of a game object, relative to its parent.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform()
		{
		}

		internal void CopyLocalFrom(Transform source)
		{
			m_localPosition = source.m_localPosition;
			m_localRotation = source.m_localRotation;
			m_localScale = source.m_localScale;
			RectTransform from = source as RectTransform;
			if (from != null)
			{
				gameObject.UseRectTransform();
				((RectTransform)gameObject.transform).CopyRectFrom(from);
			}
		}

		/// <summary>Takes the place of another transform (same parent, children and local values).</summary>
		internal void TakeOver(Transform old)
		{
			m_localPosition = old.m_localPosition;
			m_localRotation = old.m_localRotation;
			m_localScale = old.m_localScale;
			m_parent = old.m_parent;
			if (m_parent != null)
			{
				m_parent.m_children[m_parent.m_children.IndexOf(old)] = this;
			}
			foreach (Transform child in old.m_children)
			{
				child.m_parent = this;
				m_children.Add(child);
			}
			old.m_children.Clear();
			old.m_parent = null;
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == m_parent || (newParent != null && newParent.IsChildOf(this)))
			{
				// As Unity: a transform can't be put under itself or its own children.
				return;
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = newParent;
			if (newParent != null)
			{
				newParent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 parentScale = m_parent != null ? m_parent.lossyScale : Vector3.one;
				m_localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				gameObject.ActivateHierarchyChanged();
			}
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public int GetSiblingIndex()
		{
			// A root transform gives 0 here, where Unity gives its place among the scene's root
			// objects.
			return m_parent != null ? m_parent.m_children.IndexOf(this) : 0;
		}

		public void SetSiblingIndex(int index)
		{
			if (m_parent == null)
			{
				// A root transform keeps its place here, where Unity reorders it among the scene's
				// root objects.
				return;
			}
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			if (index < 0)
			{
				index = 0;
			}
			if (index > list.Count)
			{
				index = list.Count;
			}
			list.Insert(index, this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			if (m_parent != null)
			{
				SetSiblingIndex(m_parent.m_children.Count);
			}
		}

		/// <summary>Finds a child by name or by a path of names separated by '/'; inactive children too.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform child in m_children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { m_localPosition = value; OnLocalPositionChanged(); }
		}

		internal virtual Vector3 GetLocalPosition()
		{
			return m_localPosition;
		}

		internal virtual void OnLocalPositionChanged()
		{
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Matrix4x4 localToWorldMatrix
		{
			// Built from world position, rotation and lossyScale, so it never has shear; under a
			// non-uniformly scaled parent with a rotated child, Unity's matrix, the product of the
			// parents' matrices, has shear and the two differ.
			get { return Matrix4x4.TRS(position, rotation, lossyScale); }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 p)
		{
			// Scales by lossyScale and then rotates, as InverseTransformPoint undoes below, so
			// results differ from Unity once a parent with non-uniform scale has a rotated child.
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			return rotation * Vector3.Scale(lossyScale, vector);
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			Vector3 local = Quaternion.Inverse(rotation) * vector;
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// ---- movement ----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z), Space.Self);
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				m_localRotation = m_localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
			{
				m_localRotation = m_localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}
	}

	/// <summary>
	/// The rectangle of a UI element, placed by anchors in its parent's rectangle.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical,
		}

		public enum Edge
		{
			Left,
			Right,
			Top,
			Bottom,
		}

		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_anchoredPosition = Vector2.zero;
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		internal void CopyRectFrom(RectTransform source)
		{
			m_anchorMin = source.m_anchorMin;
			m_anchorMax = source.m_anchorMax;
			m_anchoredPosition = source.m_anchoredPosition;
			m_sizeDelta = source.m_sizeDelta;
			m_pivot = source.m_pivot;
		}

		RectTransform ParentRect
		{
			get { return m_parent as RectTransform; }
		}

		Vector2 ParentSize
		{
			get { return ParentRect != null ? ParentRect.rect.size : Vector2.zero; }
		}

		/// <summary>The point of the parent's rectangle that anchoredPosition is measured from.</summary>
		Vector2 AnchorReference
		{
			get
			{
				RectTransform p = ParentRect;
				if (p == null)
				{
					return Vector2.zero;
				}
				Rect pr = p.rect;
				Vector2 anchor = new Vector2(
					m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x,
					m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y);
				return new Vector2(pr.x + pr.width * anchor.x, pr.y + pr.height * anchor.y);
			}
		}

		/// <summary>The local position follows the anchors, so it moves when the parent's rectangle changes.</summary>
		internal override Vector3 GetLocalPosition()
		{
			Vector2 refPoint = AnchorReference;
			return new Vector3(refPoint.x + m_anchoredPosition.x, refPoint.y + m_anchoredPosition.y, m_localPosition.z);
		}

		internal override void OnLocalPositionChanged()
		{
			Vector2 refPoint = AnchorReference;
			m_anchoredPosition = new Vector2(m_localPosition.x - refPoint.x, m_localPosition.y - refPoint.y);
		}

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set { m_anchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { m_anchorMax = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return m_anchoredPosition; }
			set { m_anchoredPosition = value; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localPosition.z); }
			set
			{
				m_localPosition.z = value.z;
				anchoredPosition = new Vector2(value.x, value.y);
			}
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { m_pivot = value; }
		}

		/// <summary>The rectangle in local space: its size from the anchors and sizeDelta, placed by the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentSize;
				float w = parentSize.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
				float h = parentSize.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 parentSize = ParentSize;
			Vector2 delta = m_sizeDelta;
			delta[i] = size - parentSize[i] * (m_anchorMax[i] - m_anchorMin[i]);
			m_sizeDelta = delta;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchorValue = end ? 1f : 0f;
			Vector2 min = m_anchorMin;
			Vector2 max = m_anchorMax;
			min[axis] = anchorValue;
			max[axis] = anchorValue;
			m_anchorMin = min;
			m_anchorMax = max;
			Vector2 delta = m_sizeDelta;
			delta[axis] = size;
			m_sizeDelta = delta;
			Vector2 pos = m_anchoredPosition;
			pos[axis] = end ? -inset - size * (1f - m_pivot[axis]) : inset + size * m_pivot[axis];
			anchoredPosition = pos;
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}
	}
}
