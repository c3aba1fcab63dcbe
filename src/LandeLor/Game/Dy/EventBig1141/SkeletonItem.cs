/*
 * One selectable item slot in the skeleton ornament window. Co_Restart loads a common item prefab
 * and attaches it under the 'icon_item' layout. The owner then sets index and itemData and calls
 * UpdateDisplay to push the item ID, quantity and button index. PlayAnim and isPlayAnim trigger
 * and poll the decide animation on the 'pict' layout, and Co_Clear returns the loaded prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141 {
	/// <summary>
	/// 骨装飾品選択時のアイテム表示
	/// </summary>
	public class SkeletonItem : UIObject {
		#region Exported Members

		/// <summary>
		/// UpdateDisplay sets its BtnIndex to index, and SetEnableTouch toggles its touch.
		/// </summary>
		[SerializeField] private BaseMenuBtnParts m_btnParts;

		#endregion Exported Members

		#region Private Members

		/// <summary> アイテム装着用レイアウト </summary>
		private AbsoluteLayout m_absLytItemAttach = null;
		/// <summary> アイテム描画コンポーネント </summary>
		private CmnItemItem m_cmnItem = null;

		#endregion Private Members

		#region Public Functions

		/// <summary>
		/// 選択時のコールバック
		/// </summary>
		public Action<int> onClickSelect { get; set; }

		/// <summary>
		/// レイアウトからの初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			// アニメ管理ビュー
			m_animInOutAbs = layout.FindViewById("pict") as AbsoluteLayout;

			// アイテム装着場所
			m_absLytItemAttach = layout.FindViewById("icon_item") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart() {
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			// アイテム読み込み
			m_cmnItem = null;
			// Waits for the load to finish, since the component stored by the callback is attached
			// right after. UpdateDisplay can show data only after Co_Restart completes.
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) => {
				m_cmnItem = loadObj.GetComponent<CmnItemItem>();
			}, true));

			// アイテム装着
			RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytItemAttach);
			DyUtility.SetParent(rtfAttach, m_absLytItemAttach, m_cmnItem.transform, false);

			//	初期化
			index = 0;
			// index and itemData are reset after attaching, so the owner must assign them again
			// after every restart.
			itemData = null;

			SubRefreshCount();
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear() {
			AddRefreshCount();

			// アイテムの削除
			if (null != m_cmnItem) {
				// Freed only when one was loaded, then nulled so a second Co_Clear does nothing.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject));
				m_cmnItem = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// リストインデックス
		/// </summary>
		public int index { get; set; }

		/// <summary>
		/// データ
		/// </summary>
		public NetCampusExecute.NetCampusGetItemData itemData {get; set;}

		/// <summary>
		/// アニメ再生中か
		/// </summary>
		public bool isPlayAnim {
			get {
				if (m_animInOutAbs != null) {
					return m_animInOutAbs.IsPlaying();
				}
				return false;
			}
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void UpdateDisplay() {
			m_btnParts.BtnIndex = index;

			// アイテム
			if (null != m_cmnItem && itemData != null) {
				m_cmnItem.itemID = itemData.itemID;
				m_cmnItem.itemNum = itemData.quantity;
				m_cmnItem.UpdateDisplay();
			}
		}

		/// <summary>
		/// ボタン有効/無効化
		/// </summary>
		public void SetEnableTouch(bool _isEnable) {
			if (m_btnParts != null) {
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		/// <summary>
		/// 選択中アニメ再生
		/// </summary>
		public void PlayAnim() {
			if (m_animInOutAbs != null) {
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}
		#endregion Public Functions
	}
}
