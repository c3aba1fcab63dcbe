/*
 * One selectable reward slot in the candy window. Co_Restart plays the entry animation, loads an
 * item-icon prefab and parents it under the "icon_item" layout node, then resets index and
 * itemData. The owner must therefore set both after a restart and call UpdateDisplay.
 * UpdateDisplay copies index into the button part's BtnIndex, so a tap on the button reports this
 * slot's index, and it fills the icon from itemData. Co_Clear releases the icon prefab.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121 {
	public class CandyItem : UIObject {
		/// <summary>
		/// Button part whose BtnIndex is refreshed from index in UpdateDisplay; touch enable and
		/// disable also go through it.
		/// </summary>
		[SerializeField]
		BaseMenuBtnParts m_btnParts;

		// アイテム
		private AbsoluteLayout m_absLytItemAttach;
		private CmnItemItem m_cmnItem;

		public System.Action<int> onClickSelect { get; set; }

		//-------------------------------------------------------------------
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			//------------------------
			// インアウトアニメの登録
			m_animInOutAbs = layout.FindViewById("pict") as AbsoluteLayout;

			////------------------------
			// アイテム
			m_absLytItemAttach = layout.FindViewById("icon_item") as AbsoluteLayout;

			//------------------------
			return true;
		}

		//-------------------------------------------------------------------
		public override IEnumerator Co_Restart() {
			// Refresh count is raised for the whole rebuild and lowered at the end, bracketing the
			// asynchronous load.
			AddRefreshCount();

			//入場アニメ
			m_animInOutAbs.StartSiblingAnimDefault();

			//アイテム
			m_cmnItem = null;
			// The load waits until done; m_cmnItem is only assigned inside the callback, so it
			// stays null if the loaded object has no CmnItemItem.
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
							{
								m_cmnItem = loadObj.GetComponent<CmnItemItem>();
							},
							true));

			RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytItemAttach);
			// Attaches the loaded icon under the "icon_item" node without keeping world position.
			DyUtility.SetParent(rtfAttach, m_absLytItemAttach, m_cmnItem.transform, false);


			//------------------------
			index = 0;
			// Clears stale slot data from a previous use; the caller has to assign index and
			// itemData again afterwards.
			itemData = null;

			//------------------------
			SubRefreshCount();
		}

		//-------------------------------------------------------------------
		public override IEnumerator Co_Clear() {
			AddRefreshCount();

			//アイテム
			if (null != m_cmnItem)
			{
				// Frees the icon through the same asset type it was loaded with, then drops the
				// reference so a second clear skips it.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject));
				m_cmnItem = null;
			}

			//------------------------
			SubRefreshCount();
		}

		//===========================================================
		// 情報のセット
		//===========================================================
		/// <summary>
		/// インデックス
		/// </summary>
		public int index { get; set; }
		public NetCampusExecute.NetCampusGetItemData itemData { get; set; }

		//===========================================================
		// 状態の取得
		//===========================================================
		public bool isPlayAnim {
			get {
				if (m_animInOutAbs != null) {
					// Reports the in/out layout's animation state, which the window polls through
					// isAnyPlayAnim.
					return m_animInOutAbs.IsPlaying();
				}
				return false;
			}
		}

		//===========================================================
		// 表示の更新
		//===========================================================
		public void UpdateDisplay() {
			// Runs even when itemData is null, so the button reports the right index before any
			// item data is set.
			m_btnParts.BtnIndex = index;

			// アイテム
			if (null != m_cmnItem && null != itemData)
			{
				// The icon is only updated when both the loaded icon and the item data exist.
				m_cmnItem.itemID = itemData.itemID;
				m_cmnItem.itemNum = itemData.quantity;
				m_cmnItem.UpdateDisplay();
			}
		}

		//===================================================
		public void SetEnableTouch(bool _isEnable)
		{
			if(m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		//===================================================
		public void PlayAnim()
		{
			if (m_animInOutAbs != null)
			{
				//決定アニメ
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}

	}
}
