/*
 * Keeps a set of QuestListRoot objects inside one scroll view. Each frame it lets every root
 * update, and when any root reports a change it recomputes the scroll content size from all their
 * sizes. Add, Remove and Sort only set a flag. The reordering runs in LateUpdate: it places the
 * top-level roots first, follows each with the roots hanging from its children, and then sets the
 * Unity sibling order from that list.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 可変リストのルートオブジェクトスライドさせるコントローラ.
	/// </summary>
	public class SlideListController : MonoBehaviour
	{
		//--------------------------------------------------------------
		// 公開プロパティ.
		//--------------------------------------------------------------
		/// <summary>スクロールサポート.</summary>
		public LayoutUGUIScrollSupport scrollSp {
			get {
				// The scroll support is searched on this object first, then among the children of
				// the parent layout runtime. It is cached once found, and a failed search is
				// retried on the next access.
				if (m_scrollSp == null)
				{
					m_scrollSp = GetComponent<LayoutUGUIScrollSupport>();
					if( m_scrollSp == null ){
						var luRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
						if (luRuntime != null)
						{
							m_scrollSp = luRuntime.GetComponentInChildren<LayoutUGUIScrollSupport>();
						}
					}
				}
				return m_scrollSp;
			}
		}
		/// <summary>ルートオブジェクト数.</summary>
		public int rootCount{ get { return m_rootList.Count; } }

		private LayoutUGUIScrollSupport m_scrollSp = null;
		/// <summary>ルートリスト.</summary>
		List<QuestListRoot> m_rootList = new List<QuestListRoot>();
		/// <summary>アイテムの並び替え中フラグ.</summary>
		private bool m_isDoSort = false;

		//--------------------------------------------------------------
		/// <summary>ルートオブジェクト追加.</summary>
		public void Add(QuestListRoot root)
		{
			if( !m_rootList.Contains( root ) ){
				m_isDoSort = true;
				// The root is registered with the scroll view at 0,0, and the list is re-sorted at
				// the next LateUpdate. A root that is already present only logs a warning.
				scrollSp.AddView( root.gameObject, 0, 0 );
				m_rootList.Add(root);
			}else{
				Debug.LogWarning("is already added object.");
			}
		}
		/// <summary>ルートオブジェクト削除.</summary>
		public void Remove(QuestListRoot root, bool detachParent = true){
			if( m_rootList.Contains( root ) ){
				m_isDoSort = true;
				if (detachParent)
				{
					root.transform.SetParent(null);
				}
				m_rootList.Remove(root);
			}
		}
		/// <summary>インデックス対応ルートオブジェクトの取得.</summary>
		public QuestListRoot GetRoot(int index ){
			if( index >= 0 && index < m_rootList.Count ){
				return m_rootList[index];
			}
			return null;
		}
		/// <summary>IDからルート取得.</summary>
		public QuestListRoot GetRootByID(int id)
		{
			for (int cnt = 0; cnt < m_rootList.Count; cnt++)
			{
				if (m_rootList[cnt].id == id)
				{
					return m_rootList[cnt];
				}
			}
			return null;
		}
		/// <summary>ソート実行.</summary>
		public void Sort()
		{
			m_isDoSort = true;
		}
		//--------------------------------------------------------------
		/// <summary>更新処理.</summary>
		public void Update()
		{
			// 各子.
			bool isUpdateChild = false;
			for (int cnt = 0; cnt < m_rootList.Count; cnt++)
			{
				var listRoot = m_rootList[cnt];
				// The |= operator does not short-circuit, so DoUpdate runs on every root even
				// after one has reported a change.
				isUpdateChild |= listRoot.DoUpdate();
			}
			// 伸びたらコンテンツの再計算.
			if (isUpdateChild)
			{
				Vector2 contentSize = Vector2.zero;

				for (int cnt = 0; cnt < m_rootList.Count; cnt++)
				{
					var listRoot = m_rootList[cnt];

					// Horizon roots stack vertically: the width is the widest one and the heights
					// add up. Other roots stack sideways. For example, Horizon roots of 300x100
					// and 200x50 give a content size of 300x150.
					if (listRoot.arrangement == QuestListRoot.Arrangement.Horizon)
					{
						if (contentSize.x < listRoot.contentSize.x)
						{
							contentSize.x = listRoot.contentSize.x;
						}
						contentSize.y += listRoot.contentSize.y;
					}
					else
					{
						if (contentSize.y < listRoot.contentSize.y)
						{
							contentSize.y = listRoot.contentSize.y;
						}
						contentSize.x += listRoot.contentSize.x;
					}
				}

				scrollSp.ContentSize = contentSize;
			}
		}
		/// <summary>遅延更新処理.</summary>
		private void LateUpdate()
		{
			// 更新順.
			if (m_isDoSort) {
				SortUpdateOrder();
				m_isDoSort = false;
			}
		}
		/// <summary>更新順序変更.</summary>
		private void SortUpdateOrder(){
			var tmp = new List<QuestListRoot>();
			for(int cnt = 0; cnt < m_rootList.Count; cnt ++){
				// Roots with hierarchy 0 or less form the top level and keep their relative order
				// at the head of the list. The others are removed and put back only through
				// SortUpdateOrderRecursive.
				if( m_rootList[cnt].hierarchy <= 0 ){
					tmp.Add( m_rootList[cnt] );
				}
			}
			for( int cnt = 0; cnt < tmp.Count; cnt ++ ){
				m_rootList.Remove( tmp[cnt] );
			}
			var tmpRootList = new List<QuestListRoot>(m_rootList.Count);
			for( int cnt = 0 ; cnt < m_rootList.Count; cnt ++ ){
				tmpRootList.Add( m_rootList[cnt] );
			}
			m_rootList.Clear();
			m_rootList.AddRange(tmp);
			for( int cnt = 0; cnt < tmp.Count; cnt ++ ){
				// Each top-level root is followed, depth first, by the roots whose baseParent is
				// one of its children, so a root always comes after the root it hangs from. A root
				// reached by no such chain is not put back into the list.
				SortUpdateOrderRecursive( tmp[cnt], tmpRootList );
			}
			// UnityのHierarchy順ソート、.
			for (int i = 0; i < m_rootList.Count; i++)
			{
				// The order is reversed for siblings. With 3 roots the first gets sibling index 2
				// and the last gets 0, so earlier roots are drawn later, on top of the ones that
				// follow.
				int siblingIndex = m_rootList.Count - i - 1;
				m_rootList[i].transform.SetSiblingIndex(siblingIndex);
			}
		}
		/// <summary>更新順序変更サブ.</summary>
		private void SortUpdateOrderRecursive(QuestListRoot listRoot, List<QuestListRoot> tmpList ){
			for(int cnt = 0; cnt < listRoot.childCount; cnt ++ ){
				var childRoot = listRoot.GetChild(cnt);
				for( int targetCnt = 0; targetCnt < tmpList.Count; targetCnt ++ ){
					if( childRoot == tmpList[targetCnt].baseParent ){
						m_rootList.Add( tmpList[targetCnt] );
						SortUpdateOrderRecursive( tmpList[targetCnt], tmpList );
					}
				}
			}
		}
	}
}
