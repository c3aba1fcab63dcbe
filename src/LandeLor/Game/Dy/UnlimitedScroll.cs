/*
 * Displays an arbitrarily long list with a fixed pool of equal-size items per registered
 * ScrollItemData, moving each line of items to whichever line is in view. Callers register data
 * with RegistItemBase and then run Initialize, whose coroutine loads and measures the items one at
 * a time. They then call UpdateContentSize or ResetPosition to size the content and place the
 * first lines. After that, Update tracks the first visible line each frame, and UpdateLines reuses
 * slots by line number modulo slot count, with PlaceLine positioning the items and raising
 * onUpdateItem. Clear frees every item so Initialize can rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 同じサイズのアイテムを使い回して、いくらでも長いリストを表示するスクロール。
	/// </summary>
	/// <remarks>
	/// アイテムは ScrollItemData ごとに itemNum ライン分だけ生成し、見えている範囲のラインに並べ直す。
	/// 並べ直したアイテムは onUpdateItem で [アイテムID. データの番号. アイテム] を通知する
	/// (データの番号がリストの外なら、受け手がアイテムを隠す)。
	/// </remarks>
	public class UnlimitedScroll : UIBehaviour, IMenuTouchObject, ILayoutUGUIPaste
	{
		/// <summary>
		/// スクロールアイテムの更新を受け取る処理。引数は[アイテムID. データの番号. アイテム]です。
		/// </summary>
		[Serializable]
		public class OnUpdateItem : UnityEvent<int, int, GameObject>
		{
		};

		/// <summary>
		/// 1種類のアイテムの使い回し情報。
		/// </summary>
		private class ItemGroup
		{
			/// <summary>
			/// Registered data the group was built from; PlaceLine reads its id, numPerLine and
			/// size, and Co_Clear reads its assetID.
			/// </summary>
			public ScrollItemData data;
			/// <summary>生成したアイテム (ライン順、1ライン numPerLine 個)。</summary>
			public List<RectTransform> items = new List<RectTransform>();
			/// <summary>各ライン枠が今表示しているラインNo (-1: 未配置)。</summary>
			public int[] lineNos;
		}

		/// <summary>
		/// Decides which content coordinate anchoredPosition reads, which ScrollRect axis
		/// UpdateTouch enables, and whether PlaceLine stacks lines down or to the right.
		/// </summary>
		public DyConst.Direction direction;

		[SerializeField]
		private int m_touchLayer = 1;
		[SerializeField]
		private List<ScrollItemData> m_itemBaseList = new List<ScrollItemData>();
		/// <summary>
		/// Built by Co_Initialize and set back to null by Co_Clear; Update, ResetPosition and
		/// ForceCallUpdate do nothing while it is null, and UpdateLines relies on its callers to
		/// check.
		/// </summary>
		private List<ItemGroup> m_groupList = null;

		/// <summary>
		/// 今最初に表示しているラインNo。
		/// </summary>
		protected int m_currentItemLineNo = 0;

		/// <summary>
		/// Pending Initialize or Clear enumerator. While it is set, Initialize and Clear start
		/// nothing and OnEnable restarts it; each coroutine clears it when done or skipped.
		/// </summary>
		private IEnumerator m_work = null;
		private bool m_isWorking = false;
		private bool m_isInitialized = false;
		private bool m_isEnableLayer = true;
		private bool m_isEnableTouch = true;
		public OnUpdateItem onUpdateItem = new OnUpdateItem();

		public bool isWorking
		{
			get { return m_isWorking; }
		}

		public bool isInitialized
		{
			get { return m_isInitialized; }
		}

		protected RectTransform rectTransform
		{
			get
			{
				if (m_rectTransform == null)
				{
					m_rectTransform = this.scrollRect.content;
				}
				return m_rectTransform;
			}
		}
		private RectTransform m_rectTransform = null;

		/// <summary>
		/// スクロール量 (縦は下へ、横は右へ進むほど大きい)。
		/// </summary>
		private float anchoredPosition
		{
			get
			{
				// Content x goes negative as the list scrolls right, so it is negated: an x of
				// -250 reads as 250, the same sign as y in the vertical case.
				return (direction == DyConst.Direction.Vertical ? this.rectTransform.anchoredPosition.y : -this.rectTransform.anchoredPosition.x);
			}
		}

		public ScrollRect scrollRect
		{
			get
			{
				if (this.m_scrollRect == null)
				{
					m_scrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>(this.transform);
				}
				return m_scrollRect;
			}
		}
		private ScrollRect m_scrollRect = null;

		public LayoutElement layoutElement
		{
			get
			{
				if (m_layoutElement == null)
				{
					m_layoutElement = this.GetComponent<LayoutElement>();
				}
				return m_layoutElement;
			}
		}
		private LayoutElement m_layoutElement = null;

		public int touchLayer
		{
			get { return m_touchLayer; }
			set { m_touchLayer = value; }
		}

		public virtual bool enableLayer
		{
			get { return m_isEnableLayer; }
			set
			{
				m_isEnableLayer = value;
				this.UpdateTouch();
			}
		}

		public virtual bool enableTouch
		{
			get { return m_isEnableTouch; }
			set
			{
				m_isEnableTouch = value;
				this.UpdateTouch();
			}
		}

		private void UpdateTouch()
		{
			if (m_isEnableLayer && m_isEnableTouch)
			{
				this.scrollRect.horizontal = (direction == DyConst.Direction.Horizontal);
				this.scrollRect.vertical = (direction == DyConst.Direction.Vertical);
			}
			else
			{
				this.scrollRect.horizontal = false;
				this.scrollRect.vertical = false;
			}
		}

		public bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// A coroutine stopped by deactivating the object leaves m_work set, and handing the
			// same enumerator to StartCoroutine continues it where it stopped.
			if (m_work != null)
			{
				StartCoroutine(m_work);
			}
			if (SingletonBehaviour<MenuTouchManager>.HasInstance)
			{
				SingletonBehaviour<MenuTouchManager>.Instance.RegistTouchObject(this);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (SingletonBehaviour<MenuTouchManager>.HasInstance)
			{
				SingletonBehaviour<MenuTouchManager>.Instance.UnregistTouchObject(this);
			}
		}

		/// <summary>
		/// アイテムの元データを登録する (同じIDの登録は置き換える)。初期化前に呼ぶ。
		/// </summary>
		public void RegistItemBase(ScrollItemData itemData)
		{
			// Replacing in place keeps registration order, which GetItemSize and Update rely on
			// through the first entry; registrations made after initialization only apply at the
			// next Initialize.
			for (int i = 0; i < m_itemBaseList.Count; i++)
			{
				if (m_itemBaseList[i].id == itemData.id)
				{
					m_itemBaseList[i] = itemData;
					return;
				}
			}
			m_itemBaseList.Add(itemData);
		}

		/// <summary>
		/// target のメソッド methodName(int id, int dataIndex, GameObject go) を onUpdateItem に登録する。
		/// </summary>
		public void RegistListenerRuntime(object target, string methodName)
		{
			UnityAction<int, int, GameObject> call = (UnityAction<int, int, GameObject>)Delegate.CreateDelegate(typeof(UnityAction<int, int, GameObject>), target, methodName);
			onUpdateItem.AddListener(call);
		}

		public void Initialize()
		{
			if (m_work == null && m_isInitialized == false)
			{
				m_work = Co_Initialize();
				StartCoroutine(m_work);
			}
		}

		public IEnumerator Co_Initialize()
		{
			if (m_isInitialized || m_isWorking)
			{
				m_work = null;
				yield break;
			}
			m_isWorking = true;
			UpdateTouch();

			m_groupList = new List<ItemGroup>(m_itemBaseList.Count);
			for (int i = 0; i < m_itemBaseList.Count; i++)
			{
				ScrollItemData itemData = m_itemBaseList[i];
				ItemGroup group = new ItemGroup();
				group.data = itemData;
				GameObject srcItem = null;
				// itemNum is the number of line slots: 5 lines with numPerLine 3 make 15 items,
				// stored line by line so that slot s owns indices s*3 to s*3+2.
				int instItemNum = itemData.itemNum * itemData.numPerLine;
				for (int j = 0; j < instItemNum; j++)
				{
					GameObject go = null;
					// Waits frame by frame until the load callback supplies the object, so items
					// load strictly one after another.
					GameManager.Instance.uiAssetManager.LoadPrefab(itemData.assetID, (loadGO) => { go = loadGO; });
					while (go == null)
					{
						yield return null;
					}
					RectTransform itemRT = go.transform as RectTransform;
					UIObject item = itemRT.GetComponent<UIObject>();
					// The first item is set up with null, and every later one with the first item
					// as its source.
					if (srcItem == null && 0 < j)
					{
						srcItem = group.items[0].gameObject;
					}
					item.Setup(srcItem);

					while (item.isReady == false) { yield return null; }
					item.Restart();
					while (item.doRefreshing) { yield return null; }
					// Taken once the refresh settles; each item rewrites it, so the last item's
					// size is kept.
					itemData.size = item.size;

					itemRT.name = string.Format("Item_{0}_{1}", itemData.id, j);
					itemRT.SetParent(this.transform, false);
					// A top-left anchor and pivot make anchoredPosition an offset from the
					// content's top-left corner, matching the positive x and negative y used by
					// PlaceLine.
					itemRT.anchorMin = new Vector2(0, 1);
					itemRT.anchorMax = itemRT.anchorMin;
					itemRT.pivot = itemRT.anchorMin;
					group.items.Add(itemRT);
					itemRT.gameObject.SetActive(false);
				}
				// -1 marks a slot empty so the next UpdateLines fills it. At the top of the list
				// Update sees no line change, so items stay hidden until ResetPosition or
				// UpdateContentSize runs.
				group.lineNos = new int[itemData.itemNum];
				for (int j = 0; j < group.lineNos.Length; j++)
				{
					group.lineNos[j] = -1;
				}
				m_groupList.Add(group);
			}
			m_currentItemLineNo = 0;
			m_work = null;
			m_isWorking = false;
			m_isInitialized = true;
			yield break;
		}

		public void Clear()
		{
			if (m_work == null && m_isInitialized == true)
			{
				m_work = Co_Clear();
				StartCoroutine(m_work);
			}
		}

		public IEnumerator Co_Clear()
		{
			if (m_isInitialized == false || m_isWorking)
			{
				m_work = null;
				yield break;
			}
			m_isWorking = true;

			if (m_groupList != null)
			{
				for (int i = 0; i < m_groupList.Count; i++)
				{
					ItemGroup group = m_groupList[i];
					for (int j = 0; j < group.items.Count; j++)
					{
						// Each item is detached and activated before UIObject.Clear, and its
						// refresh is awaited before FreePrefab returns it under its group's
						// assetID.
						UIObject uiObject = group.items[j].GetComponent<UIObject>();
						uiObject.transform.SetParent(null, false);
						uiObject.gameObject.SetActive(true);
						uiObject.Clear();
						while (uiObject.doRefreshing) { yield return null; }
						GameManager.Instance.uiAssetManager.FreePrefab(
							group.data.assetID,
							uiObject.gameObject);
					}
				}
				m_groupList.Clear();
				m_groupList = null;
			}
			layoutElement.minWidth = 0;
			layoutElement.minHeight = 0;
			scrollRect.normalizedPosition = new Vector2(0, 1);
			scrollRect.StopMovement();
			m_currentItemLineNo = 0;

			m_work = null;
			// m_itemBaseList is kept, so a later Initialize rebuilds the same groups.
			m_isInitialized = false;
			m_isWorking = false;
			yield break;
		}

		/// <summary>
		/// アイテム1個のサイズ (最初に登録したアイテム)。
		/// </summary>
		public Vector2 GetItemSize()
		{
			if (0 < m_itemBaseList.Count)
			{
				return m_itemBaseList[0].size;
			}
			return Vector2.zero;
		}

		/// <summary>
		/// 生成したアイテムの総数。
		/// </summary>
		public int GetItemCount()
		{
			int count = 0;
			if (m_groupList != null)
			{
				for (int i = 0; i < m_groupList.Count; i++)
				{
					count += m_groupList[i].items.Count;
				}
			}
			return count;
		}

		/// <summary>
		/// 生成したアイテム (登録順の通し番号)。
		/// </summary>
		public GameObject GetItem(int index)
		{
			// Counts through the groups in registration order: with groups of 6 and 4 items, index
			// 7 is item 1 of the second group; out-of-range indices give null.
			if (m_groupList != null && 0 <= index)
			{
				for (int i = 0; i < m_groupList.Count; i++)
				{
					List<RectTransform> items = m_groupList[i].items;
					if (index < items.Count)
					{
						return items[index].gameObject;
					}
					index -= items.Count;
				}
			}
			return null;
		}

		/// <summary>
		/// スクロールの中身のサイズを決めて、先頭から並べ直す。
		/// </summary>
		public void UpdateContentSize(Vector2 size)
		{
			layoutElement.minWidth = size.x;
			layoutElement.minHeight = size.y;
			ResetPosition();
		}

		/// <summary>
		/// スクロールを先頭に戻して、全アイテムを並べ直す。
		/// </summary>
		public void ResetPosition()
		{
			scrollRect.normalizedPosition = new Vector2(0, 1);
			scrollRect.StopMovement();
			m_currentItemLineNo = 0;
			if (m_groupList == null)
			{
				return;
			}
			for (int i = 0; i < m_groupList.Count; i++)
			{
				ItemGroup group = m_groupList[i];
				// Emptying every slot forces UpdateLines to place and notify each one again, even
				// lines already shown.
				for (int j = 0; j < group.lineNos.Length; j++)
				{
					group.lineNos[j] = -1;
				}
			}
			UpdateLines(m_currentItemLineNo);
		}

		/// <summary>
		/// 今の位置のまま、全アイテムの更新を通知し直す。
		/// </summary>
		public void ForceCallUpdate()
		{
			if (m_groupList == null)
			{
				return;
			}
			for (int i = 0; i < m_groupList.Count; i++)
			{
				ItemGroup group = m_groupList[i];
				for (int j = 0; j < group.lineNos.Length; j++)
				{
					if (0 <= group.lineNos[j])
					{
						PlaceLine(group, j, group.lineNos[j]);
					}
				}
			}
		}

		/// <summary>
		/// firstLineNo から始まる範囲のラインを、ライン枠 (ラインNo % ライン枠数) に並べる。表示中のラインはそのまま。
		/// </summary>
		private void UpdateLines(int firstLineNo)
		{
			for (int i = 0; i < m_groupList.Count; i++)
			{
				ItemGroup group = m_groupList[i];
				int slotNum = group.lineNos.Length;
				for (int lineNo = firstLineNo; lineNo < firstLineNo + slotNum; lineNo++)
				{
					int slot = lineNo % slotNum;
					if (group.lineNos[slot] != lineNo)
					{
						PlaceLine(group, slot, lineNo);
					}
				}
			}
		}

		/// <summary>
		/// ライン枠 slot のアイテムをラインNo lineNo の位置に置いて、更新を通知する。
		/// </summary>
		private void PlaceLine(ItemGroup group, int slot, int lineNo)
		{
			ScrollItemData itemData = group.data;
			group.lineNos[slot] = lineNo;
			for (int j = 0; j < itemData.numPerLine; j++)
			{
				RectTransform itemRT = group.items[slot * itemData.numPerLine + j];
				itemRT.anchoredPosition = (direction == DyConst.Direction.Vertical ?
					new Vector2(itemData.size.x * j, -itemData.size.y * lineNo) :
					new Vector2(itemData.size.x * lineNo, -itemData.size.y * j));
				itemRT.gameObject.SetActive(true);
				onUpdateItem.Invoke(itemData.id, lineNo * itemData.numPerLine + j, itemRT.gameObject);
			}
		}

		void Update()
		{
			if (this.isInitialized == false || m_groupList == null || m_groupList.Count == 0)
			{
				return;
			}

			// 先頭に見えているラインを求めて、変わっていれば見えなくなったラインのアイテムを新しく見えたラインへ回す。
			Vector2 lineSize = m_groupList[0].data.size;
			// The first group's line length measures every group, so groups are expected to share
			// it.
			float lineLength = (direction == DyConst.Direction.Vertical ? lineSize.y : lineSize.x);
			int firstLineNo = 0;
			if (0 < lineLength)
			{
				firstLineNo = Mathf.Max(0, Mathf.FloorToInt(this.anchoredPosition / lineLength));
			}
			if (firstLineNo != m_currentItemLineNo)
			{
				m_currentItemLineNo = firstLineNo;
				UpdateLines(m_currentItemLineNo);
			}
		}
	}
}
