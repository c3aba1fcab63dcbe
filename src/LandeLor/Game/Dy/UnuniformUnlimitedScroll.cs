/*
 * A pooled, recycling scroll list inside a Unity ScrollRect, where entries can be of several kinds
 * with different sizes. Co_Initialize loads itemNum × numPerLine prefab instances for each kind in
 * m_itemBaseList and stores them by kind id in m_itemDic. SetItemMap turns a sequence of kind ids
 * into lines, ResetPosition lays the pooled items out from the top, and UpdateContentSize sizes
 * the LayoutElement. Each frame, Update compares the content offset with m_diffPreFramePosition
 * and the front line's size, moving instances between lines that leave and enter view. Every
 * reassignment is reported through onUpdateItem so the owner can fill in the item. Initialize and
 * Clear run as coroutines held in m_work, which OnEnable resumes.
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
using LanbeTix.Script;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Registers with MenuTouchManager while enabled and unregisters when disabled.
	/// </summary>
	public class UnuniformUnlimitedScroll : UIBehaviour, IMenuTouchObject, ILayoutUGUIPaste
	{
		/// <summary>
		/// スクロールアイテムの更新を受け取る処理。
		/// </summary>
		/// <remarks>
		/// UnuniformUnlimitedScrollが受け取る引数は[アイテムID. アイテムの全体番号. アイテムの固有インデックス. アイテム]です。
		/// </remarks>
		[Serializable]
		public class OnUpdateItem : UnityEvent<int, int, int, GameObject>{
		};

		/// <summary>
		/// Chooses the axis for every position calculation and which ScrollRect axis UpdateTouch
		/// enables.
		/// </summary>
		public DyConst.Direction direction;
		/// <summary>
		/// Update does nothing while this is false; Co_Initialize sets it to true when it finishes.
		/// </summary>
		public bool m_isScrollEnable { get; set; }

		[SerializeField]
		private int m_touchLayer = 1;
		[SerializeField]
		private List<ScrollItemData> m_itemBaseList = new List<ScrollItemData>();
		/// <summary>
		/// Holds the pooled instances for each kind id. It is null before initialization and again
		/// after Co_Clear.
		/// </summary>
		private Dictionary<int, UUScrollItemList> m_itemDic = null;
		/// <summary>
		/// The line layout built by SetItemMap; each line holds entries of one kind only.
		/// </summary>
		private UUScrollItemMap m_itemMap = new UUScrollItemMap();
		/// <summary>
		/// アイテムを扱う時に前フレームとの差を振れ幅詳細度に応じて計算して、
		/// 1つ目のアイテムをまたげれば、そのアイテムはスクロールリストのラインをずれている。
		/// ラインが末尾から底へ飛び移ったら、アイテムも末尾から底に移動する。
		/// </summary>
		protected float m_diffPreFramePosition = 0;
		/// <summary>
		/// 今最初に画面のに描かれているラインNo。
		/// </summary>
		protected int m_currentItemLineNo = 0;
		/// <summary>
		/// 今最初に描かれているアイテムに対する真ん前のアイテムのサイズ。（サイズはアイテムの位置じゃなくて、ラインにします）
		/// </summary>
		protected float m_currentFrontSize = 0;

		/// <summary>
		/// The running init or clear coroutine. While it is non-null, Initialize and Clear will not
		/// start another.
		/// </summary>
		private IEnumerator m_work = null;
		private bool m_isWorking = false;
		private bool m_isInitialized = false;
		private bool m_isEnableLayer = true;
		private bool m_isEnableTouch = true;
		/// <summary>
		/// The arguments are, in order: kind id, the entry's position in the SetItemMap list, its
		/// ordinal among entries of the same kind, and the instance. An index of -1 means the
		/// instance is being blanked.
		/// </summary>
		public OnUpdateItem onUpdateItem = new OnUpdateItem();

		public bool isWorking
		{
			get{ return m_isWorking; }
		}

		public bool isInitialized
		{
			get{ return m_isInitialized; }
		}

		protected RectTransform rectTransform
		{
			get
			{
				if ( m_rectTransform == null )
				{
					// Items position themselves against the ScrollRect's content, which is cached
					// on first use.
					m_rectTransform = this.scrollRect.content;
				}
				return m_rectTransform;
			}
		}
		private RectTransform m_rectTransform = null;

		private float anchoredPosition
		{
			get
			{
				// The vertical offset is negated so that both axes share one sign convention:
				// Update treats a more negative value as further along the list.
				return (direction == DyConst.Direction.Vertical ? -this.rectTransform.anchoredPosition.y : this.rectTransform.anchoredPosition.x);
			}
		}

		public ScrollRect scrollRect
		{
			get{
				if(this.m_scrollRect == null){
					// Found by searching upward from this transform and cached.
					m_scrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>(this.transform);
				}
				return m_scrollRect;
			}
		}
		private ScrollRect m_scrollRect = null;

		public LayoutElement layoutElement
		{
			get{
				if(m_layoutElement == null){
					// Its minimum size is used as the content extent by UpdateContentSize and by
					// the end-of-list placement in Update.
					m_layoutElement = this.GetComponent<LayoutElement>();
				}
				return m_layoutElement;
			}
		}
		private LayoutElement m_layoutElement = null;

		public int touchLayer
		{
			get{ return m_touchLayer; }
			set{ m_touchLayer = value; }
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
			get{ return m_isEnableTouch; }
			set
			{
				m_isEnableTouch = value;
				this.UpdateTouch();
			}
		}

		private void UpdateTouch()
		{
			// Only the axis matching direction is enabled, and only when both the layer flag and
			// the touch flag are on.
			if( m_isEnableLayer && m_isEnableTouch )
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
						
			// Resumes an init or clear coroutine that was cut off when the object was disabled.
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

		public void Initialize()
		{
			// This is ignored while a coroutine is running or once the list is already
			// initialized.
			if(m_work == null && m_isInitialized == false)
			{
				m_work = Co_Initialize();
				StartCoroutine(m_work);
			}
		}

		public IEnumerator Co_Initialize()
		{
			// This guard covers direct calls that bypass Initialize.
			if ( m_isInitialized || m_isWorking )
			{
				m_work = null;
				yield break;
			}
			m_isWorking = true;
			UpdateTouch();

			m_itemDic = new Dictionary<int, UUScrollItemList>( m_itemBaseList.Count );
			for( int i = 0; i < m_itemBaseList.Count; i++ )
			{
				ScrollItemData itemData = m_itemBaseList[i];
				GameObject srcItem = null;
				// Example: itemNum 3 and numPerLine 4 create 12 instances of this kind.
				int instItemNum = itemData.itemNum * itemData.numPerLine;
				UUScrollItemList itemList = new UUScrollItemList();
				for(int j = 0; j < instItemNum; j++ )
				{
					GameObject go = null;
					// The prefab arrives through the callback, and the loop below polls once a
					// frame until go is set.
					GameManager.Instance.uiAssetManager.LoadPrefab( itemData.assetID, (loadGO)=>{ go = loadGO; });
					while( go == null )
					{
						yield return null;
					}
					RectTransform itemRT = go.transform as RectTransform;
					UIObject item = itemRT.GetComponent<UIObject>();
					// The first instance is set up with null, and every later instance gets the
					// first instance of the same kind as its source.
					if(srcItem == null && 0 < j )
					{
						srcItem = itemList[0].item.gameObject;
					}
					item.Setup( srcItem );

					while( item.isReady == false ) { yield return null; }
					item.Restart();
					while(item.doRefreshing) { yield return null; }
					// Each instance overwrites the kind's size, so the last measured size is the
					// one used for all layout.
					itemData.size = item.size;

					itemRT.name = string.Format("Item_{0}_{1}", itemData.id, j);
					itemRT.SetParent( this.transform, false );
					// Anchor and pivot are both at the top-left, so anchoredPosition is measured
					// from the parent's top-left corner.
					itemRT.anchorMin = new Vector2(0, 1);
					itemRT.anchorMax = itemRT.anchorMin;
					itemRT.pivot = itemRT.anchorMin;
					itemList.AddItemRectTransform( itemRT );
					itemRT.gameObject.SetActive(false);
				}
				// Registers the kind's pool only after all of its instances are ready.
				m_itemDic.Add( itemData.id, itemList );

			}
			m_work = null;
			m_isWorking = false;
			m_isInitialized = true;
			m_isScrollEnable = true;
			yield break;
		}


		public void Clear()
		{
			// Runs only when the list is initialized and idle.
			if(m_work == null && m_isInitialized == true )
			{
				m_work = Co_Clear();
				StartCoroutine(m_work);
			}
		}

		public IEnumerator Co_Clear()
		{
			if( m_isInitialized == false || m_isWorking )
			{
				m_work = null;
				yield break;
			}
			m_isWorking = true;

			if( m_itemDic != null )
			{
				for(int i = 0; i < m_itemBaseList.Count; i++ )
				{
					ScrollItemData data = m_itemBaseList[i];
					// Assumes every kind in the base list has a pool, which Co_Initialize
					// guarantees.
					UUScrollItemList list = m_itemDic[data.id];
					for(int j = 0; j < list.count; j++ )
					{
						UUScrollItem sItem = list[j];
						UIObject uiObject = sItem.item.GetComponent<UIObject>();
						// Each instance is detached, activated and cleared. Only after its refresh
						// ends is it returned through FreePrefab.
						uiObject.transform.SetParent(null,false);
						uiObject.gameObject.SetActive(true);
						uiObject.Clear();
						while(uiObject.doRefreshing){ yield return null; }
						GameManager.Instance.uiAssetManager.FreePrefab(
							data.assetID,
							uiObject.gameObject );
					}
				}

				m_itemDic.Clear();
				m_itemDic = null;
			}
			layoutElement.minWidth = 0;
            layoutElement.minHeight = 0;
			// Returns the scroll to the start and stops any inertia, so a later Initialize begins
			// at the top.
			scrollRect.normalizedPosition = new Vector2(0, 1);
			scrollRect.StopMovement();

			// サマリをリセットする。
			m_diffPreFramePosition = 0;
			m_currentItemLineNo = 0;
			m_currentFrontSize = 0;

			m_work = null;
			// m_isScrollEnable stays true, but Update still returns early until the list is
			// initialized again.
			m_isInitialized = false;
			m_isWorking = false;
			yield break;
		}

		/// <summary>
		/// Needs an initialized list because m_itemDic is used directly. An unknown id returns 0.
		/// </summary>
		public int GetItemCount( int id )
		{
			UUScrollItemList itemList = null;
			if( m_itemDic.TryGetValue( id, out itemList ) )
			{
				return itemList.count;
			}
			return 0;
		}
		public GameObject GetItem( int id, int index )
		{
			UUScrollItemList itemList = null;
			if( m_itemDic.TryGetValue( id, out itemList ) )
			{
				if( 0 <= index && index < itemList.count )
				{
					return itemList[index].item.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Counts data entries rather than instances, as the last entry's list position plus 1.
		/// Example: a list of [1, 1, 9, 2] where 9 is unknown gives a last index of 3, so the
		/// result is 4.
		/// </summary>
		public int GetItemCount()
		{
			if ( 0 < m_itemMap.lineCount )
			{
				UUScrollItemMap.LineElems line = m_itemMap.GetLine(m_itemMap.lineCount-1);
				return line[(line.count-1)].index+1;
			}
			return 0;
		}

		/// <summary>
		/// Finds the pooled instance currently showing that list position. It returns null when no
		/// instance holds it.
		/// </summary>
		public GameObject GetItem( int index )
		{
			foreach( UUScrollItemList itemList in m_itemDic.Values )
			{
				for(int i = 0; i < itemList.count; i++ )
				{
					if( itemList[i].index == index )
					{
						return itemList[i].item.gameObject;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Rewinds the scroll and releases every instance, then walks the lines from the top,
		/// placing items until each kind's pool runs out.
		/// </summary>
		public void ResetPosition()
		{
			// サマリをリセットする。
			scrollRect.normalizedPosition = new Vector2(0, 1);
			scrollRect.StopMovement();
			m_diffPreFramePosition = 0;
			m_currentItemLineNo = 0;
			m_currentFrontSize = 0;
			// 使っているやつを全部処分しておく。
			foreach(UUScrollItemList itemList in m_itemDic.Values)
			{
				itemList.UnusedAll();
				for(int i = 0; i < itemList.count; i++ )
				{
					itemList[i].item.gameObject.SetActive(false);
				}
			}
	
			float contentSize = 0;
			for( int i = 0; i < m_itemMap.lineCount; i++ )
			{
				UUScrollItemMap.LineElems lineElems = m_itemMap.GetLine(i);
				int id = lineElems.id;
				ScrollItemData itemData = GetItemData(id);
				UUScrollItemList itemList = m_itemDic[id];

				contentSize += (direction == DyConst.Direction.Vertical ? -itemData.size.y * 0.5f : itemData.size.x * 0.5f) ;
				// The cross-axis cursor starts at half an item and moves one full item per
				// element. Example: width 80 gives 40, 120, 200.
				float size = (direction == DyConst.Direction.Vertical ? itemData.size.x * 0.5f : itemData.size.y * -0.5f);
				for(int j = 0 ; j < lineElems.count; j ++ )
				{
					int itemIndex = lineElems[j].index;
					int groupIndex = lineElems[j].groupIndex;
					UUScrollItem item = itemList.GetUnusedItem();

					// When a kind's pool is exhausted, the element is skipped but the cursors
					// still advance.
					if(item != null)
					{
						RectTransform itemRT = item.item;
						IUIObject uiObject = itemRT.GetComponent<IUIObject>();
						item.index = itemIndex;
						item.groupIndex = groupIndex;
						onUpdateItem.Invoke( id, itemIndex, groupIndex, itemRT.gameObject );
						itemRT.anchoredPosition = (direction == DyConst.Direction.Vertical ?
							 new Vector2(size, contentSize) :
							 new Vector2(contentSize, size) );
					}
					size += (direction == DyConst.Direction.Vertical ?
						itemData.size.x : -itemData.size.y);
				}
				contentSize += (direction == DyConst.Direction.Vertical ? 
					-itemData.size.y * 0.5f : itemData.size.x * 0.5f);
			}

			// The front line's size is the first threshold Update checks. The null branch covers
			// an empty map.
			UUScrollItemMap.LineElems firstLineElems = m_itemMap.GetLine(0);
			if ( firstLineElems == null )
			{
				m_currentFrontSize = 0;
			}
			else
			{
				ScrollItemData itemData = GetItemData( firstLineElems.id );
				m_currentFrontSize = (direction == DyConst.Direction.Vertical ?
					itemData.size.y : itemData.size.x);
			}
		}

		public void UpdateContentSize()
		{
			Vector2 size = Vector2.zero;

			for( int i = 0; i < m_itemBaseList.Count; i++ )
			{
				ScrollItemData itemData = m_itemBaseList[i];
				if(direction == DyConst.Direction.Vertical)
				{
					if(size.x < itemData.size.x * itemData.numPerLine)
						size.x = itemData.size.x * itemData.numPerLine;
				}
				else
				{
					if(size.y < itemData.size.y * itemData.numPerLine)
						size.y = itemData.size.y * itemData.numPerLine;
				}
			}

			for( int i = 0; i < m_itemMap.lineCount; i++ )
			{
				UUScrollItemMap.LineElems lineElems = m_itemMap.GetLine(i);
				int id = lineElems.id;
				ScrollItemData itemData = GetItemData(id);
				if(direction == DyConst.Direction.Vertical)
				{
					size.y += itemData.size.y;
				}
				else
				{
					size.x += itemData.size.x;
				}
			}

			layoutElement.minWidth = size.x;
            layoutElement.minHeight = size.y;
		}

		/// <summary>
		/// Unlike the other overload, this one also rebuilds the layout.
		/// </summary>
		public void UpdateContentSize(Vector2 size)
		{
			layoutElement.minWidth = size.x;
			layoutElement.minHeight = size.y;
			ResetPosition();
		}

		/// <summary>
		/// For each line of the current map, the in-use item that GetUsedItemBack returns for that
		/// line's kind is set to -1 and reported. The items are not released here.
		/// </summary>
		public void ScrollItemClear()
		{
			if( m_itemMap.lineCount == 0 )
			{
				return;
			}

			//ひとまず、もともとあった情報をすべて表示から閉じる。
			for(int i = 0; i < m_itemMap.lineCount; i++ )
			{
				UUScrollItemMap.LineElems lineElems = m_itemMap.GetLine(i);
				int id = lineElems.id;
				UUScrollItemList itemList = m_itemDic[id];
				UUScrollItem item = itemList.GetUsedItemBack();
				if( item != null )
				{
					RectTransform itemRT = item.item;
					item.index = -1;
					item.groupIndex = item.index;
					onUpdateItem.Invoke( id, item.index, item.groupIndex, itemRT.gameObject );
				}
			}
		}

		/// <summary>
		/// Same-kind neighbours share a line up to numPerLine. Example with A at 2 per line and B
		/// at 1, for [A, A, A, B, A]: the lines are [A0, A1], [A2], [B0] and [A3], with the kind
		/// ordinals shown.
		/// </summary>
		public void SetItemMap(List<int> dataList)
		{
			ScrollItemClear();

			// アイテム作成表を作る…。
			m_itemMap.Clear();
			// Counts entries per kind to produce each element's group index.
			Dictionary<int, int> groupIDCount = new Dictionary<int, int>(m_itemBaseList.Count);

			for( int i = 0; i < m_itemBaseList.Count; i++ )
			{
				groupIDCount.Add( m_itemBaseList[i].id, 0 );
			}

			// Tracks the kind of the previous kept entry; the initial -1 makes the first entry
			// open a new line.
			int id = -1;
			for(int i = 0; i < dataList.Count; i++ )
			{
				int itemID = dataList[i];
				ScrollItemData itemData = GetItemData(itemID);

				if( itemData == null )
				{
					// Unknown ids are dropped but still use up their list position i, so later
					// indices keep their original positions.
					continue;
				}

				UUScrollItemMap.LineElems lineElems = null;
				if( id != itemID )
				{
					id = itemID;
					lineElems = m_itemMap.AddLine(itemID);
				}
				else
				{
					lineElems = m_itemMap.GetLine(m_itemMap.lineCount-1);
					if( itemData.numPerLine <= lineElems.count)
					{
						lineElems = m_itemMap.AddLine(itemID);
					}
				}
				UUScrollItemMap.Elem elem = new UUScrollItemMap.Elem(i, groupIDCount[itemData.id]);
				lineElems.Add( elem );
				groupIDCount[itemData.id]++;
			}

			ResetPosition();
		}

		/// <summary>
		/// A linear search by id that returns null for an unknown id.
		/// </summary>
		private ScrollItemData GetItemData(int id)
		{
			for(int i = 0; i < m_itemBaseList.Count; i++ )
			{
				if( m_itemBaseList[i].id == id )
				{
					return m_itemBaseList[i];
				}
			}
			return null;
		}

		void Update()
		{
			if(this.isInitialized == false )
			{
				return;
			}
			if(m_isScrollEnable == false )
			{
				return;
			}

			// アイテムを扱う時に前フレームとの差を振れ幅詳細度に応じて計算して、
			// 1つ目のアイテムをまたげれば、そのアイテムはスクロールリストのラインをずれている。
			// ラインが末尾から底へ飛び移ったら、アイテムも末尾から底に移動する。
			while(this.anchoredPosition - m_diffPreFramePosition < -m_currentFrontSize)
			{
				if( m_itemMap.lineCount <= m_currentItemLineNo+1 || m_currentItemLineNo+1 < 0 )
				{
					break;
				}
				// Moves the boundary past the line that just scrolled off.
				m_diffPreFramePosition -= m_currentFrontSize;
				int id = -1;
				UUScrollItemMap.LineElems lineElems = m_itemMap.GetLine(m_currentItemLineNo);
				if( lineElems == null )
				{    // これは、前アイテムリストが無くて、ただ単に一定延長したい場合、感性させて先にアイテムを整理しておく。
					// Without a map line, the in-use item with the highest index across all kinds
					// decides which kind gets recycled next.
					int targetID = 0;
					int targetGroupIndex = 0;
					int itemIndex = -1;    // -1 は絶対に使われていないから。
					for(int i = 0; i < m_itemBaseList.Count; i++ )
					{
						UUScrollItemList itemList = m_itemDic[m_itemBaseList[i].id];
						UUScrollItem item = itemList.GetUsedItemBack();
						if(itemIndex < item.index)
						{
							targetID = m_itemBaseList[i].id;
							targetGroupIndex = item.groupIndex;
							itemIndex = item.index;
						}
					}
					UUScrollItemList targetItemList = m_itemDic[targetID];
					UUScrollItemMap.LineElems targetLine = m_itemMap.GetContainLine(targetID, targetGroupIndex);
					int targetLineUseNum = 0;
					// 見切れたぎりぎりのアイテムを含むラインのアイテムがすべて使われている時は次のラインを対象にする。
					for(int i = 0; i < targetLine.count; i++ )
					{
						for(int j = 0; j < targetItemList.count; j ++ )
						{
							if( targetLine[i].groupIndex == targetItemList[j].groupIndex )
							{
								targetLineUseNum++;
							}
						}
					}
					// If every element of that item's line has a pooled instance with a matching
					// group index, the following line's kind is used instead.
					if(targetLine.count == targetLineUseNum )
					{
						id = m_itemMap.GetLine(targetLine.index+1).id;
					}
					else
					{
						id = targetID;
					}
					UUScrollItemList nextItemList = m_itemDic[id];
					for(int i = 0; i < nextItemList.count; i++ )
					{
						// Releases the blanked instances, those with a negative group index, so
						// they can be refilled.
						if(nextItemList[i].groupIndex < 0 )
						{
							nextItemList[i].Unuse();
						}
					}
				}
				else
				{
					id = lineElems.id;
					UUScrollItemList itemList = m_itemDic[id];

					// Releases the instances of the line that scrolled off.
					for(int i = 0; i < lineElems.count; i++ )
					{
						int groupIndex = lineElems[i].groupIndex;
						itemList.Unused(groupIndex);
					}
				}

				ScrollItemData itemData = GetItemData(id);

				UUScrollItemList nextItemList2 = m_itemDic[id];
				int tgtLineIndex = 0;
				int tgtElemIndex = 0;
				Vector2 tgtPos = Vector2.zero;
				// The last in-use instance of this kind becomes the anchor. New items continue
				// from its position, in the slot after it on its line.
				UUScrollItem tgtItem = nextItemList2.GetUsedItemBack();
				UUScrollItemMap.LineElems tgtLineElems = null;
				if( tgtItem != null )
				{
					tgtLineElems = m_itemMap.GetContainLine(id, tgtItem.groupIndex);
				}
				if( tgtLineElems != null )
				{
					tgtPos = tgtItem.item.anchoredPosition;
					tgtLineIndex = tgtLineElems.index;
					for(int i = 0; i < tgtLineElems.count; i ++ )
					{
						if(tgtLineElems[i].groupIndex == tgtItem.groupIndex)
						{
							tgtElemIndex = i+1;
							break;
						}
					}
				}else{	// これは、前アイテムリストが無くて、ただ単に一定延長したい場合、先にアイテムが整理されているのでout of rangeにしておく。
					// With no anchor, the line index is set past the end so that placement goes
					// straight to the end-of-map branch.
					tgtLineIndex = m_itemMap.lineCount;
				}
				// ここに来たつまり1つのアイテム分詰まった空きができたと言う話なので、1つ目を表示する。

				float posCursor = (direction == DyConst.Direction.Vertical ? tgtPos.y : tgtPos.x);
				// The cross cursor is one item past the anchor.
				float posCursor2 = (direction == DyConst.Direction.Vertical ? tgtPos.x + itemData.size.x : tgtPos.y - itemData.size.y);
				// Keeps placing items until this kind has no free instance left.
				while(nextItemList2.GetUnusedItem() != null )
				{
					UUScrollItemMap.LineElems nextLineElems = m_itemMap.GetLine( tgtLineIndex );
					// When no lines remain, items go past the content end with an index one above
					// the map's highest.
					if(nextLineElems == null )
					{
						// もう表示するアイテムは一切存在しない。
						nextLineElems = m_itemMap.GetLine(m_itemMap.lineCount-1);
						ScrollItemData nextData = GetItemData( nextLineElems.id );
						UUScrollItemList nextList = m_itemDic[nextLineElems.id];
						posCursor = (direction == DyConst.Direction.Vertical ? -layoutElement.minHeight - itemData.size.y*0.5f : layoutElement.minWidth+ itemData.size.x*0.5f);
						posCursor2 = (direction == DyConst.Direction.Vertical ? itemData.size.x *0.5f: -itemData.size.y*0.5f);
						UUScrollItem item = nextItemList2.GetUnusedItem();
						RectTransform itemRT = item.item;
						item.index = m_itemMap.GetMaxItemIndex () + 1;
						item.groupIndex = item.index;
						onUpdateItem.Invoke(itemData.id, item.index, item.groupIndex, itemRT.gameObject );
						itemRT.anchoredPosition = (direction == DyConst.Direction.Vertical ? new Vector2(posCursor2, posCursor) : new Vector2(posCursor, posCursor2) );
					}
					else
					{
						// Fills the remaining slots of the current line.
						for( ; tgtElemIndex < nextLineElems.count; tgtElemIndex++)
						{
							UUScrollItem item = nextItemList2.GetUnusedItem();
							if(item == null )
							{
								break;
							}
							UUScrollItemMap.Elem elem = nextLineElems[tgtElemIndex];
							RectTransform itemRT = item.item;
							item.index = elem.index;
							item.groupIndex = elem.groupIndex;
							onUpdateItem.Invoke(nextLineElems.id, item.index, item.groupIndex, itemRT.gameObject );
							itemRT.anchoredPosition = (direction == DyConst.Direction.Vertical ? new Vector2(posCursor2, posCursor) : new Vector2(posCursor, posCursor2) );
							posCursor2 += (direction == DyConst.Direction.Vertical ? itemData.size.x : -itemData.size.y);
						}
						tgtElemIndex = 0;
						// ここに来たのはあたらしいラインを開かないといけないから。
						tgtLineIndex++;
						// Example, vertical: with A 100 tall, B 60 tall and lines A, B, A, the
						// cursor moves from A's center at -50 to -150, then B adds -60, giving
						// -210 for the next A line.
						posCursor += ( direction == DyConst.Direction.Vertical ? -itemData.size.y : itemData.size.x);
						posCursor2 = (direction == DyConst.Direction.Vertical ? itemData.size.x *0.5f: -itemData.size.y*0.5f);
						// Skips lines of other kinds, adding their sizes, until the next line of
						// this kind.
						for( ; tgtLineIndex < m_itemMap.lineCount; tgtLineIndex++)
						{
							UUScrollItemMap.LineElems targetLelem = m_itemMap.GetLine(tgtLineIndex);
							if(targetLelem.id == itemData.id)
							{
								break;
							}
							else
							{
								ScrollItemData newData = GetItemData(targetLelem.id);
								posCursor += ( direction == DyConst.Direction.Vertical ? -newData.size.y : newData.size.x);
							}
						}
					}
				}

				// The next line becomes the front, and its size is the next threshold. The check
				// at the top of the loop ensures this line exists.
				m_currentItemLineNo++;
				UUScrollItemMap.LineElems nextLine = m_itemMap.GetLine(m_currentItemLineNo);
				ScrollItemData nextItemDataa = GetItemData(nextLine.id);
				m_currentFrontSize = (direction == DyConst.Direction.Vertical ?
					nextItemDataa.size.y : nextItemDataa.size.x);
			}
			// 戻る方向のループ。
			while(this.anchoredPosition - m_diffPreFramePosition >  0)
			{
				// The backward loop runs while the offset is ahead of the boundary, and it stops
				// at the first line.
				if(m_currentItemLineNo-1 < 0){
					break;
				}
				// The line in front of the current front is restored and becomes the new front.
				m_currentItemLineNo--;

				int id = -1;
				UUScrollItemMap.LineElems lineElems = m_itemMap.GetLine(m_currentItemLineNo);
				if( lineElems == null )
				{
					// Without a map line, the newest in-use item's line decides which instances
					// are blanked to -1.
					int targetID = 0;
					int targetGroupIndex = 0;
					int itemIndex = -1;    // -1 は絶対に使われていないから。
					for(int i = 0; i < m_itemBaseList.Count; i++ )
					{
						UUScrollItemList itemList = m_itemDic[m_itemBaseList[i].id];
						UUScrollItem item = itemList.GetUsedItemBack();
						if(itemIndex < item.index)
						{
							targetID = m_itemBaseList[i].id;
							targetGroupIndex = item.groupIndex;
							itemIndex = item.index;
						}
					}
					UUScrollItemMap.LineElems targetLelem = m_itemMap.GetContainLine(targetID, targetGroupIndex);
					ScrollItemData itemData = GetItemData(targetID);
					UUScrollItemList itemList2 = m_itemDic[targetID];
					float posCursor = (direction == DyConst.Direction.Vertical ? itemData.size.y *0.5f: itemData.size.x*0.5f);
					float posCursor2 = (direction == DyConst.Direction.Vertical ? itemData.size.x *0.5f: -itemData.size.y*0.5f);
					for(int i =0; i < targetLelem.count; i++ )
					{
						UUScrollItem item = itemList2.GetUsedItemBack();
						RectTransform itemRT = item.item;
						item.index = -1;
						item.groupIndex = item.index;
						onUpdateItem.Invoke(itemData.id, item.index, item.groupIndex, itemRT.gameObject );
						itemRT.anchoredPosition = (direction == DyConst.Direction.Vertical ? new Vector2(posCursor2, posCursor) : new Vector2(posCursor, posCursor2) );
					}

					m_currentFrontSize = ( direction == DyConst.Direction.Vertical ? itemData.size.y : itemData.size.x);
				}else{
					id = lineElems.id;
					ScrollItemData itemData = GetItemData(id);
					UUScrollItemList itemList = m_itemDic[id];

					// ここで、1つ上段の行のアイテムも全部使われていない状態にしておくとシームレスに使ってくれるはずです。
					for(int i = 0; i < lineElems.count; i++ )
					{
						// As many in-use instances of this kind as the line holds are released, so
						// they can be reused for the restored line.
						UUScrollItem item = itemList.GetUsedItemBack();
						item.Unuse();
					}

					UUScrollItemMap.LineElems nextLineElem = m_itemMap.GetLine(m_currentItemLineNo+1);
					UUScrollItemList nextItemList = m_itemDic[nextLineElem.id];
					ScrollItemData nextItemData = GetItemData(nextLineElem.id);
					UUScrollItem nextLinefItem = nextItemList.GetUsedItemFront();
					// Starts from the front in-use item of the following line: its center plus
					// half its size is the boundary, and adding half of this line's size gives
					// this line's center. Example, vertical: a center of -210 and height 100 give
					// -160; a height of 60 gives -130.
					float posCursor = (direction == DyConst.Direction.Vertical ? nextLinefItem.item.anchoredPosition.y + nextItemData.size.y *0.5f : nextLinefItem.item.anchoredPosition.x - nextItemData.size.x *0.5f);
					posCursor += (direction == DyConst.Direction.Vertical ? itemData.size.y * 0.5f: -itemData.size.x*0.5f);
					float posCursor2 = (direction == DyConst.Direction.Vertical ? itemData.size.x*0.5f : -itemData.size.y*0.5f);
					for(int i = 0; i < lineElems.count; i++ )
					{
						UUScrollItemMap.Elem elem = lineElems[i];
						UUScrollItem newItem = itemList.GetUnusedItem();
						RectTransform itemRT = newItem.item;
						newItem.index = elem.index;
						newItem.groupIndex = elem.groupIndex;
						onUpdateItem.Invoke(lineElems.id, newItem.index, newItem.groupIndex, itemRT.gameObject );
						itemRT.anchoredPosition = (direction == DyConst.Direction.Vertical ? new Vector2(posCursor2, posCursor) : new Vector2(posCursor, posCursor2) );
						posCursor2 += (direction == DyConst.Direction.Vertical ? itemData.size.x : -itemData.size.y);
					}
					ScrollItemData nextD = GetItemData(lineElems.id);
					
					m_currentFrontSize = (direction == DyConst.Direction.Vertical ?  nextD.size.y : nextD.size.x );
				}
				// Moves the boundary back by the restored line's size.
				m_diffPreFramePosition += m_currentFrontSize;
			}
		}
	}
}
