/*
 * Builds a character list item with a drag-and-drop box laid over it, as one UI unit. Setup loads
 * the character item first, takes its size, then loads the drop box and fits it to that size, so
 * the two steps must stay in this order.
 */
namespace LandeLor.Game.Dy
{
	public class FrmCharaBoxPair : UIObject
	{
		public DragDropBox dragDropBox { get; private set; }
		public CmnCharaListItem charaItem { get; private set; }

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_Setup( UnityEngine.GameObject src )
		{
			EqpChngEquipBoxPair srcItem = null;
			if( null != src ) {
				srcItem = src.GetComponent<EqpChngEquipBoxPair>();
			}
			// キャラアイテム生成
			yield return this.StartCoroutine( Co_SetupCharaItem() );
			
			CalcSize();
			
			// ドラッグドロップボックス生成
			yield return this.StartCoroutine( Co_SetupDragDropBox() );
		}
		
		/// <summary>
		/// キャラアイテム生成
		/// </summary>
		System.Collections.IEnumerator Co_SetupCharaItem()
		{
			yield return this.StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.CmnCharaListItemS, ( UnityEngine.GameObject loadObj )=>
			{
				charaItem = loadObj.GetComponent<CmnCharaListItem>();
			}, true ) );
			
			DyUtility.SetParent( this.transform, charaItem.transform, false );
		}
		
		/// <summary>
		/// ドラッグドロップボックス生成
		/// </summary>
		System.Collections.IEnumerator Co_SetupDragDropBox()
		{
			yield return this.StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, ( UnityEngine.GameObject loadObj )=>
			{
				dragDropBox = loadObj.GetComponent<DragDropBox>();
			}, true ) );
			dragDropBox.Reset();
			// With a size of 200 by 100, for example, the box is anchored at (-100, 50) and sized
			// 200 by 100, so it spans the same area as the character item.
			dragDropBox.rectTransform.anchoredPosition = new UnityEngine.Vector2( size.x * -0.5f, size.y * 0.5f );
			dragDropBox.rectTransform.sizeDelta = size;
			
			DyUtility.SetParent( this.transform, dragDropBox.transform, false );
		}
		
		/// <summary>
		/// サイズ計算
		/// </summary>
		protected override void CalcSize()
		{
			// Before the character item has loaded, m_size keeps its earlier value.
			if( null != charaItem ) {
				m_size = charaItem.size;
			}
		}
	}
}
