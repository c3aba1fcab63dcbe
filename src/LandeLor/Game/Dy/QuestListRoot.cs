/*
 * Lays out its child RectTransforms as a fixed-size list, either a vertical column or a horizontal
 * row, without a Unity layout group. Adding or removing a child, or changing childSize or
 * baseOffset, marks the list dirty. A controller's full update calls DoUpdate, which repositions
 * the children and recomputes content size only when the list is dirty. List size is recomputed
 * immediately on add and remove. Nested lists find their SlideListController through their
 * ancestors and, when hierarchy is above zero, find the root list that holds their baseParent.
 */
using UnityEngine;
using LanbeTix.Gfx;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Lyoutでリストを再現しています
	/// </summary>
	public class QuestListRoot : MonoBehaviour
	{
		public enum Arrangement
		{
			Vertical,
			Horizon
		}

		/// <summary>
		/// The defaults are id -1 and hierarchy 0. While hierarchy is 0, parentList performs no
		/// lookup.
		/// </summary>
		int m_id = -1;

		int m_hierarchy = 0;

		RectTransform m_baseParent = null;

		Vector2 m_childSize = Vector2.zero;

		Vector2 m_baseOffset = Vector2.zero;

		Arrangement m_arrangement = Arrangement.Vertical;

		Vector2 m_listSize = Vector2.zero;

		Vector2 m_contentSize = Vector2.zero;

		SlideListController m_controller = null;

		QuestListRoot m_parentList = null;

		bool m_doReplaceChild = false;

		public int id
		{
			get{return m_id;}
			set{m_id = value;}
		}

		public int hierarchy
		{
			get{return m_hierarchy;}
			set{m_hierarchy = value;}
		}

		public RectTransform baseParent
		{
			get{return m_baseParent;}
			set{m_baseParent = value;}
		}

		public Arrangement arrangement
		{
			get{return m_arrangement;}
			set{m_arrangement = value;}
		}

		public SlideListController controller
		{
			get
			{
				if (m_controller == null)
				{
					// The loop walks every ancestor without stopping, so the outermost one with
					// LayoutUGUIScrollSupport supplies the controller, which is added if absent.
					// The result is cached.
					for (Transform tran = transform.parent; tran != null; tran = tran.parent)
					{
						var scroll = tran.GetComponent<LayoutUGUIScrollSupport>();
						if (scroll != null)
						{
							m_controller = scroll.gameObject.GetComponent<SlideListController>();
							if (m_controller == null)
							{
								m_controller = scroll.gameObject.AddComponent<SlideListController>();
							}
						}
						
					}
				}

				return m_controller;
			}
		}

		public QuestListRoot parentList
		{
			get
			{
				if (0 < m_hierarchy)
				{
					// Searches each root of the controller for one that directly contains
					// baseParent, and caches it. Nothing is cached when no root matches, so the
					// search runs again on the next access.
					if (m_parentList == null)
					{	
						for(int i = 0; i < this.controller.rootCount; ++i)
						{
							var root = controller.GetRoot(i);
							for(int j = 0; j < root.childCount; ++j)
							{
								if (root.GetChild(j) == this.baseParent)
								{
									m_parentList = root;
									break;
								}
							}
						}
					}
				}
				return m_parentList;
			}
		}

		/// <summary>
		/// リストに含まれる要素のサイズを指定する
		/// バリアント情報は取得できないので、リストの要素内バリアントは同一サイズのみにする。
		/// 個々に異なるサイズを指定しても、その後の挿入は無視します
		/// </summary>
		/// <value>The size of the child.</value>
		public Vector2 childSize
		{
			// Setting the size marks the list for repositioning at the next DoUpdate, but does not
			// recompute listSize.
			set
			{
				m_doReplaceChild = true;
				m_childSize = value;
			}

			get{return m_childSize;}
		}

		/// <summary>
		/// 外部からのリストの基準座標指定
		/// </summary>
		/// <value>The base offset.</value>
		public Vector2 baseOffset
		{
			set
			{
				m_doReplaceChild = true;
				m_baseOffset = value;
			}
			get {return m_baseOffset;}
		}

		/// <summary>
		/// リストの現在のサイズ
		/// </summary>
		/// <value>The size of the list.</value>
		public Vector2 listSize
		{
			protected set
			{
				m_listSize = value;
			}

			get {return m_listSize;}
		}

		/// <summary>
		/// スクロールでやり取りをするコンテンツのサイズ
		/// リスト本体のサイズでは無い
		/// </summary>
		/// <value>The size of the content.</value>
		public Vector2 contentSize
		{
			protected set
			{
				m_contentSize = value;
			}

			get {return m_contentSize;}
		}

		/// <summary>
		/// リストに所属する項目数
		/// </summary>
		/// <value>The count.</value>
		public int childCount
		{
			get
			{
				return transform.childCount;
			}
		}

		/// <summary>
		/// ListControllerで全体を更新する時に呼び出される
		/// リストの要素に追加・廃棄が行われていた場合は再計算を行う
		/// </summary>
		/// <returns><c>true</c>, if update was done, <c>false</c> otherwise.</returns>
		public virtual bool DoUpdate()
		{
			// Positions are updated before content size, and the dirty flag is cleared only after
			// both steps.
			if (m_doReplaceChild)
			{
				ReplaceChild();
				CalcContentSize();
				m_doReplaceChild = false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// リストに要素を追加する
		/// </summary>
		/// <returns><c>true</c>, if child was added, <c>false</c> otherwise.</returns>
		/// <param name="child">Child.</param>
		public bool AddChild(RectTransform child)
		{
			if (child != null)
			{
				// A child that already has a parent is still moved here; the warning only records
				// it.
				if (child.parent != null)
				{
					Debug.LogWarning("child has parent.");
				}

				DyUtility.SetParent(this.transform, child, false);
				m_doReplaceChild = true;

				CalcListSize();

				return true;
			}
			else
			{
				Debug.LogWarning("child is null.");
			}

			return false;
		}

		/// <summary>
		/// リストからRectTransformを取り外します
		/// </summary>
		/// <returns><c>true</c>, if child was removed, <c>false</c> otherwise.</returns>
		/// <param name="child">Child.</param>
		public bool RemoveChild(RectTransform child)
		{
			if (child != null)
			{
				// Only a direct child is detached. Anything else logs a warning and returns false.
				if (child.parent == this.transform)
				{
					child.SetParent(null, false);
					m_doReplaceChild = true;

					CalcListSize();
					return true;
				}
				else
				{
					Debug.LogWarning("child has parent.");
				}
			}
			else
			{
				Debug.LogWarning("child is null.");
			}

			return false;
		}

		public RectTransform GetChild(int index)
		{
			// An out-of-range index returns null instead of throwing.
			if (0 <= index && index < transform.childCount)
			{
				var child = transform.GetChild(index) as RectTransform;

				return child as RectTransform;
			}
			return null;
		}

		protected void CalcListSize()
		{
			// A vertical list is one child wide and count × height tall; for example, 4 children
			// of 200×50 give 200×200. A horizontal list swaps the axes.
			int childCount = transform.childCount;
		
			if (arrangement == Arrangement.Vertical)
			{
				m_listSize.x = childSize.x;
				m_listSize.y = childCount * childSize.y;
			}
			else
			{
				m_listSize.x = childCount * childSize.x;
				m_listSize.y = childSize.y;
			}
		}

		protected virtual void CalcContentSize()
		{
				int childCount = transform.childCount;
		
				if (arrangement == Arrangement.Vertical)
				{
					m_contentSize.x = childSize.x;
					m_contentSize.y = childCount * childSize.y;
				}
				else
				{
					m_contentSize.x = childCount * childSize.x;
					m_contentSize.y = childSize.y;
				}
		}
		/// <summary>
		/// リスト項目の座標計算
		/// </summary>
		protected virtual void ReplaceChild()
		{
			// Each child is anchored and pivoted at the top-left, then placed at half its size
			// plus its slot offset plus baseOffset. For example, with childSize 100×40 in a
			// vertical list and a zero baseOffset, child 2 goes to (50, -100).
			int count = transform.childCount;

			for(int i = 0; i < count; i++)
			{
				var pos = Vector2.zero;

				pos.x = 0;

				if (arrangement == Arrangement.Vertical)
					pos.y = -i * childSize.y;
				else
					pos.x = i * childSize.x;
				
				RectTransform rectTrans = transform.GetChild(i) as RectTransform;
				rectTrans.anchorMin = new UnityEngine.Vector2(0.0f, 1.0f);
				rectTrans.anchorMax = rectTrans.anchorMin;
				rectTrans.pivot = rectTrans.anchorMin;
				rectTrans.anchoredPosition = new UnityEngine.Vector2(childSize.x * 0.5f + baseOffset.x + pos.x,
				                                                     -childSize.y * 0.5f + baseOffset.y + pos.y);
			}

		}
	}
}
