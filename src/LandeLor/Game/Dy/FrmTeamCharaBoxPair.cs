/*
 * One team slot made of two drag-and-drop boxes that share the same ID and callbacks. One box
 * marks the empty slot and stays under this object. The other is moved under the character item so
 * it moves and hits together with that item. Co_Setup loads both boxes, and RegistCharaItem must
 * be called afterwards to fit and place them. The isEmpty setter needs a registered item.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ドラッグドロップ兼表示用チーム編成生成ペア
	/// </summary>
	public class FrmTeamCharaBoxPair : UIObject
	{
		/// <summary>
		/// Its active state doubles as the empty flag that isEmpty reports.
		/// </summary>
		DragDropBox emptyDragDropBox { get; set; }
		DragDropBox dragDropBox { get; set; }
		
		/// <summary>
		/// 表示キャラアイテム
		/// </summary>
		public FrmTeamCharaListItem charaItem { get; private set; }
		
		public void RegistCharaItem( FrmTeamCharaListItem charaItem )
		{
			this.charaItem = charaItem;
			
			// Sets m_size from the item's hit area, and both boxes below are sized from it.
			CalcSize();
			
			// This box stays a child of the pair, so it is placed at the item's anchored position
			// plus the (-w/2, +h/2) offset that the other box uses locally.
			emptyDragDropBox.rectTransform.anchoredPosition = new UnityEngine.Vector2( charaItem.rectTransform.anchoredPosition.x + size.x * -0.5f, charaItem.rectTransform.anchoredPosition.y + size.y * 0.5f );
			emptyDragDropBox.rectTransform.sizeDelta = size;
			
			// 子座標として登録（このDragDropBoxの子に入れるとrayの関係でひっかからないので別途作られたDragDropBoxの子にする
			DyUtility.SetParent( this.charaItem.transform, dragDropBox.transform, false );
			
			// 表示キャラアイテムの直前に持ってくる
			dragDropBox.transform.SetSiblingIndex( this.charaItem.hitArea.GetSiblingIndex() + 1 );
			dragDropBox.rectTransform.anchoredPosition = new UnityEngine.Vector2( size.x * -0.5f, size.y * 0.5f );
			dragDropBox.rectTransform.sizeDelta = size;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_Setup( UnityEngine.GameObject src )
		{
			EqpChngEquipBoxPair srcItem = null;
			if( null != src ) {
				srcItem = src.GetComponent<EqpChngEquipBoxPair>();
			}
			
			// ドラッグドロップボックス生成
			yield return this.StartCoroutine( Co_SetupDragDropBox() );
		}
		
		/// <summary>
		/// ドラッグドロップボックス生成
		/// </summary>
		System.Collections.IEnumerator Co_SetupDragDropBox()
		{
			yield return this.StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, ( UnityEngine.GameObject loadObj )=>
			{
				emptyDragDropBox = loadObj.GetComponent<DragDropBox>();
			}, true ) );
			emptyDragDropBox.Reset();
			
			// ドラッグアイテム生成
			yield return this.StartCoroutine( Co_LoadUIObjectPref( LandeLor.Game.Common.UIAssetManager.Type.DragDropBox, ( UnityEngine.GameObject loadObj )=>
			{
				dragDropBox = loadObj.GetComponent<DragDropBox>();
			}, true ) );
			dragDropBox.Reset();
			
			// Both boxes start under this object. RegistCharaItem later moves dragDropBox under
			// the character item.
			DyUtility.SetParent( this.transform, emptyDragDropBox.transform, false );
			
			DyUtility.SetParent( this.transform, dragDropBox.transform, false );
		}
		
		/// <summary>
		/// サイズ計算
		/// </summary>
		protected override void CalcSize()
		{
			if( null != charaItem ) {
				m_size = charaItem.hitArea.sizeDelta;
			}
		}
		
		public bool isEmpty
		{
			// Reads only the empty box. The setters keep the two boxes in step, so either box
			// would give the same answer.
			get{ return emptyDragDropBox.gameObject.activeSelf; }
			set{
				// Turning the item off while the empty box is on keeps exactly one of the two
				// visible.
				charaItem.SetEnableDisplay( !value );
				emptyDragDropBox.gameObject.SetActive( value );
			}
		}
		
		public int dragDropID
		{
			get{ return emptyDragDropBox.id; }
			set{
				// Both boxes get the same ID, so a drop handler decodes the same slot through
				// FrmConst whichever box was hit.
				emptyDragDropBox.id = value;
				dragDropBox.id = value;
			}
		}
		
		public bool isLockDrag
		{
			get{ return emptyDragDropBox.isLockDrag; }
			set{
				emptyDragDropBox.isLockDrag = value;
				dragDropBox.isLockDrag = value;
			}
		}
		
		public Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData> onBeginDrag
		{
			get{ return emptyDragDropBox.onBeginDrag; }
			set{
				emptyDragDropBox.onBeginDrag = value;
				dragDropBox.onBeginDrag = value;
			}
		}
		
		public Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData> onDrag
		{
			get{ return emptyDragDropBox.onDrag; }
			set{
				emptyDragDropBox.onDrag = value;
				dragDropBox.onDrag = value;
			}
		}
		
		public Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData> onEndDrag
		{
			get{ return emptyDragDropBox.onEndDrag; }
			set{
				emptyDragDropBox.onEndDrag = value;
				dragDropBox.onEndDrag = value;
			}
		}
		
		public Action<int, DragDropBox, UnityEngine.EventSystems.PointerEventData> onDrop
		{
			get{ return emptyDragDropBox.onDrop; }
			set{
				emptyDragDropBox.onDrop = value;
				dragDropBox.onDrop = value;
			}
		}
		
		public Action<int, DragDropBox> onTapSelect
		{
			get{ return emptyDragDropBox.onTapSelect; }
			set{
				emptyDragDropBox.onTapSelect = value;
				dragDropBox.onTapSelect = value;
			}
		}
		
		public Action<int, DragDropBox> onPressSelect
		{
			get{ return emptyDragDropBox.onPressSelect; }
			set{
				emptyDragDropBox.onPressSelect = value;
				dragDropBox.onPressSelect = value;
			}
		}
	}
}
