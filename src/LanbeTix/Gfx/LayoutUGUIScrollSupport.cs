/*
 * Places GameObjects inside a scroll area. It finds the nearest ScrollRect on this object or a
 * parent and uses that ScrollRect's content RectTransform, or its own RectTransform if there is
 * none. Added objects are parented there and recorded, so RemoveAllView can detach or destroy them
 * later. The lookup is lazy: Content and RangeSize call Initialize while the content is still
 * null, so Initialize needs an explicit call only when the hierarchy changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウト上のスクロール領域に GameObject を並べる補助
	/// 同じか親の GameObject にある ScrollRect の content (なければ自分) に置き、
	/// 位置は content の左上からの距離 (y は下向き) で指定する。
	/// </summary>
	public class LayoutUGUIScrollSupport : MonoBehaviour
	{
		/// <summary>
		/// Set by Initialize; stays null when no ScrollRect is on this object or its parents.
		/// </summary>
		private ScrollRect m_scrollRect;
		private RectTransform m_content;
		private readonly List<GameObject> m_views = new List<GameObject>();

		/// <summary>中身の大きさ</summary>
		public Vector2 ContentSize
		{
			get { return Content.sizeDelta; }
			set { Content.sizeDelta = value; }
		}

		/// <summary>中身の位置 (スクロール位置)</summary>
		public Vector2 ContentPos
		{
			get { return Content.anchoredPosition; }
			set { Content.anchoredPosition = value; }
		}

		/// <summary>見える範囲の大きさ</summary>
		public Vector2 RangeSize
		{
			get
			{
				if (m_content == null) {
					Initialize();
				}
				// The visible range is the ScrollRect's viewport when one is set, otherwise this
				// object's own rect, and zero size if it has no RectTransform.
				RectTransform range = m_scrollRect != null && m_scrollRect.viewport != null ? m_scrollRect.viewport : transform as RectTransform;
				return range != null ? range.rect.size : Vector2.zero;
			}
		}

		/// <summary>
		/// ScrollRect と中身を探し直す
		/// </summary>
		public void Initialize()
		{
			m_scrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>(transform);
			m_content = m_scrollRect != null && m_scrollRect.content != null ? m_scrollRect.content : transform as RectTransform;
		}

		/// <summary>
		/// 中身に置く (位置はそのまま)
		/// </summary>
		public void AddView(GameObject go)
		{
			go.transform.SetParent(Content, false);
			m_views.Add(go);
		}

		/// <summary>
		/// 中身の左上から (x, y) の位置に置く
		/// </summary>
		public void AddView(GameObject go, float x, float y)
		{
			AddView(go);
			var rt = go.transform as RectTransform;
			if (rt != null) {
				rt.anchorMin = new Vector2(0f, 1f);
				rt.anchorMax = rt.anchorMin;
				// Anchoring at the content's top-left makes anchoredPosition an offset from that
				// corner. Unity's y grows upward, so y is negated: (10, 40) becomes
				// anchoredPosition (10, -40).
				rt.anchoredPosition = new Vector2(x, -y);
			}
		}

		/// <summary>
		/// AddView で置いたものをすべて外す
		/// </summary>
		/// <param name="isDestroy">外したものを破棄するか</param>
		public void RemoveAllView(bool isDestroy)
		{
			foreach (var go in m_views) {
				if (go == null) {
					continue;
				}
				if (isDestroy) {
					Destroy(go);
				} else if (go.transform.parent == Content) {
					go.transform.SetParent(null, false);
				}
			}
			m_views.Clear();
		}

		private RectTransform Content
		{
			get
			{
				if (m_content == null) {
					Initialize();
				}
				return m_content;
			}
		}
	}
}
