/*
 * One slot in the chocolate pick grid. Co_Restart loads a shared item-icon prefab under the
 * icon_item anchor and resets the slot's index and data. The owner then sets itemIndex and
 * itemData and calls UpdateDisplay, which pushes them into the icon and into the button part's
 * BtnIndex. Co_Clear releases the icon prefab again.
 */
using System;
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class ChocoItem : UIObject
	{

		/// <summary> アイテムindex </summary>
		public int itemIndex { get; set; }
		/// <summary> アイテム獲得データ </summary>
		public Net.NetCampusExecute.NetCampusGetItemData itemData { get; set; }
		/// <summary> 動作チェック用 </summary>
		public bool isPlayAnim
		{
			get
			{
				// Returns false when no "pict" layout was found, so a caller polling this flag
				// does not wait on a slot with no animation.
				if (m_animInOutAbs != null)
				{
					return m_animInOutAbs.IsPlaying();
				}
				return false;
			}
		}

		[SerializeField]
		private BaseMenuBtnParts m_btnParts = null;

		/// <summary> 選択決定アクション </summary>
		public Action<int> onClickSelect { get; set; }

		private AbsoluteLayout m_absLytItemAttach = null;
		private CmnItemItem m_cmnItem = null;

		/// <summary> レイアウトから初期化 </summary>
		public override bool InitializeFromLayout(Layout _layout, TexUVListManager _uvMan)
		{
			base.InitializeFromLayout(_layout, _uvMan);
			m_animInOutAbs = _layout.FindViewById("pict") as AbsoluteLayout;
			m_absLytItemAttach = _layout.FindViewById("icon_item") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			m_animInOutAbs.StartSiblingAnimDefault();
			if (m_absLytItemAttach != null)
			{
				m_cmnItem = null;
				// The coroutine waits for the load to finish, because m_cmnItem is only set inside
				// the callback and is parented right after it.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem,
					(GameObject loadObj) => {
						m_cmnItem = loadObj.GetComponent<CmnItemItem>();
					}));

				RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytItemAttach);
				DyUtility.SetParent(rtfAttach, m_absLytItemAttach, m_cmnItem.transform, false);
			}
			// The index and data are cleared on every restart, so the owner must set them again
			// before calling UpdateDisplay.
			itemIndex = 0;
			itemData = null;
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if (null != m_cmnItem)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_cmnItem.gameObject));
				m_cmnItem = null;
			}
			SubRefreshCount();
			yield break;
		}

		/// <summary> 表示更新 </summary>
		public void UpdateDisplay()
		{
			// BtnIndex is copied on every update, so the button carries the slot's current index
			// even when the icon or its data is missing.
			m_btnParts.BtnIndex = itemIndex;
			if (null != m_cmnItem && itemData != null)
			{
				m_cmnItem.itemID = itemData.itemID;
				m_cmnItem.itemNum = itemData.quantity;
				m_cmnItem.UpdateDisplay();
			}
		}

		/// <summary> ボタンタッチ制御 </summary>
		public void SetEnableTouch(bool _isEnable)
		{
			if (m_btnParts != null)
			{
				m_btnParts.SetEnableTouch(_isEnable);
			}
		}

		/// <summary> アニメ再生 </summary>
		public void PlayAnim()
		{
			if (m_animInOutAbs != null)
			{
				// Plays the decide animation, and isPlayAnim reports true while it runs.
				m_animInOutAbs.StartSiblingAnimGoStop("go_bot_on", "st_bot_decide");
			}
		}
	}
}
