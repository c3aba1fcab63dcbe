/*
 * One selectable item in this event's item pick. It holds network item data, shows the item's
 * image, plays a go-then-stop animation and reports its index when its button part is tapped.
 * While no data is set, itemID falls back to -1 and quantity to 0, and UpdateDisplay then hides
 * the image. Co_Restart resets the index and data, and Co_Clear removes the image.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011 {
	public class TakoyakiItem : UIObject {
		[SerializeField]
		private LoadImageIcon m_uiItemImage;

		[SerializeField]
		private TakoyakiItemBtnParts m_btnParts;

		/// <summary>
		/// This index is passed to onClickSelect, so the owner can tell which item was tapped.
		/// Co_Restart resets it to 0.
		/// </summary>
		public int index;
		public bool isAtari;

		public Action<int> onClickSelect { get; set; }


		/// <summary>
		/// レイアウト情報から初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewById("tako") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 再初期化
		/// </summary>
		public override IEnumerator Co_Restart() {
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			index = 0;
			itemData = null;

			SubRefreshCount();
			yield break;
		}
		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear() {
			AddRefreshCount();

			if(m_uiItemImage != null) {
				m_uiItemImage.RemoveImage();
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// アイテム情報.
		/// </summary>
		public NetGetItemData itemData { get; set; }

		/// <summary>
		/// アイテムID.
		/// </summary>
		public int itemID {
			get {
				if(itemData != null) {
					return itemData.itemID;
				}
				return -1;
			}
		}

		/// <summary>
		/// 個数.
		/// </summary>
		public int quantity {
			get {
				if(itemData != null) {
					return itemData.quantity;
				}
				return 0;
			}
		}

		/// <summary>
		/// アニメーション再生中か.
		/// </summary>
		public bool isPlayAnim {
			get {
				if(m_animInOutAbs != null) {
					return m_animInOutAbs.IsPlaying();
				}
				return false;
			}
		}

		/// <summary>
		/// 表示の更新.
		/// </summary>
		public void UpdateDisplay() {
			if(m_uiItemImage != null) {
				// An itemID of -1 means no data is set, so the image is hidden instead of loaded.
				if(itemID != -1) {
					m_uiItemImage.SetItemImage(itemID, 1);
				} else {
					m_uiItemImage.isVisible = false;
				}
			}
		}

		/// <summary>
		/// タッチの有効化.
		/// </summary>
		public void SetEnableTouch(bool _isEnable) {
			if(m_btnParts != null) {
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		/// <summary>
		/// 表示アニメーション再生.
		/// </summary>
		public void PlayAnim() {
			if(m_animInOutAbs != null) {
				// Plays the go label, then holds on the stop label. Callers can poll isPlayAnim to
				// wait for it to finish.
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}

		#region Callbacks
		/// <summary>
		/// 選択時コールバックイベント用のハンドラ
		/// </summary>
		public void OnClick_Select() {
			if(onClickSelect != null) {
				onClickSelect(index);
			}
		}
		#endregion
	}
}
