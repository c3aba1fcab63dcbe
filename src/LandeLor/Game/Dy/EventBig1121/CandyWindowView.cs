/*
 * Reward-selection window view that shows one CandyItem per received item. SetGetItemList stores
 * the data and Rebuild creates the items in a coroutine. The coroutine pairs data entries with
 * attach points by index and picks the prefab by each entry's rarity. Each tap on an item marks
 * its selection flag, plays its decide animation, disables its touch and plays a sound effect.
 * isAllSelect becomes true once every flag is set. Co_Clear frees the items using the same
 * rarity-based prefab type they were loaded with.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1121 {
	/// <summary>
	/// 報酬アイテム選択ウィンドウのビュー
	/// </summary>
	public class CandyWindowView : UIObject {
		/// <summary>
		/// Attach points in slot order; slot i receives item i, and the count limits how many items
		/// are built.
		/// </summary>
		[SerializeField]
		List<RectTransform> m_attachItemList;

		/// <summary>
		/// Stays null until SetSoundSetting is called, in which case taps play no sound.
		/// </summary>
		OpenEventSoundSetting m_soundSetting = null;
		public OpenEventSoundSetting soundSetting {
			get { return m_soundSetting; }
		}

		private List<CandyItem> m_itemList;
		/// <summary>
		/// Holds this view's own copy of the data list, so the caller can reuse its list after
		/// SetGetItemList.
		/// </summary>
		private List<NetCampusExecute.NetCampusGetItemData> m_getDataList = new List<NetCampusExecute.NetCampusGetItemData>();
		/// <summary>
		/// One flag per built item, in the same order as m_itemList, filled with false by
		/// Co_Rebuild.
		/// </summary>
		private List<bool> m_selectFlagList = new List<bool>();
		/// <summary>アイテム選択時</summary>
		public System.Action onClickAllSelect { get; set; }

		//-------------------------------------------------------------------
		// パーツの登録
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			//入退場アニメ
			m_animInOutAbs = layout.FindViewByExId("root_1_tap01_msg") as AbsoluteLayout;

			return true;
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 再構築
		/// </summary>
		public override IEnumerator Co_Restart () {
			// 再生中カウントを増やす
			AddRefreshCount();

			//入場アニメ
			m_animInOutAbs.StartSiblingAnimDefault();

			//終了
			SubRefreshCount();
			yield break;
		}

		//-------------------------------------------------------------------
		public override IEnumerator Co_Clear() {
			AddRefreshCount();

			// Null before the first rebuild; after clearing it is set to null again so a repeat
			// clear is a no-op.
			if (null != m_itemList) {
				for (int i = 0; i < m_itemList.Count; ++i) {
					var item = m_itemList[i];
					// The prefab type must match the one chosen at load time in Co_Rebuild, so
					// rarity is checked again here.
					var assetType = item.itemData.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal
						? UIAssetManager.Type.CandyFlower
						: UIAssetManager.Type.CandyFlowerGoldenWeek;
					yield return StartCoroutine(Co_FreePrefab(assetType, item.gameObject));
				}
				m_itemList.Clear();
				m_itemList = null;
			}

			SubRefreshCount();
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 選択されているかどうかの取得
		/// </summary>
		public bool isAllSelect {
			get {
				// With no flags, for example before a rebuild or with zero items, this returns
				// true.
				if (m_selectFlagList != null) {
					for (int i = 0; i < m_selectFlagList.Count; ++i) {
						if (!m_selectFlagList[i]) {
							return false;
						}
					}
				}
				return true;
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// アイテムのどれかがアニメ中かどうかの取得
		/// </summary>
		public bool isAnyPlayAnim {
			get {
				if (m_itemList != null) {
					for (int i = 0; i < m_itemList.Count; ++i) {
						// True as soon as any single item is still animating.
						if (m_itemList[i].isPlayAnim) {
							return true;
						}
					}
				}
				return false;
			}
		}

		//-------------------------------------------------------------------
		public void SetGetItemList(List<NetCampusExecute.NetCampusGetItemData> _dataList) {
			// The old entries are dropped first; a null argument leaves the list empty, so a
			// rebuild then creates no items.
			m_getDataList.Clear();
			if (_dataList != null) {
				m_getDataList.AddRange(_dataList);
			}
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		//-------------------------------------------------------------------
		public void Rebuild() {
			StartCoroutine(Co_Rebuild());
		}

		//-------------------------------------------------------------------
		IEnumerator Co_Rebuild() {
			// Set for the whole coroutine so callers can poll it to know when the items are ready.
			isRefreshing_ = true;

			//-------------------------------
			// アイテムオブジェクトを作成する場所の数だけ用意
			int numItemMax = Mathf.Min(m_attachItemList.Count, m_getDataList.Count);
			// アイテム
			m_itemList = new List<CandyItem>();
			m_selectFlagList.Clear();

			for (int idx = 0; idx < numItemMax; ++idx) {
				var data = m_getDataList[idx];
				CandyItem item = null;

				// Normal rarity loads CandyFlower; any other rarity loads CandyFlowerGoldenWeek.
				yield return StartCoroutine(Co_LoadUIObjectPref(
					data.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal
					? UIAssetManager.Type.CandyFlower
					: UIAssetManager.Type.CandyFlowerGoldenWeek,
						(loadObj) =>
						{
							item = loadObj.GetComponent<CandyItem>();
						},
						true));

				// Data and index must be set before UpdateDisplay, which pushes the index into the
				// button part.
				item.itemData = data;
				item.index = idx;

				item.UpdateDisplay();
				item.SetEnableTouch(true);	// 親から入る
				// Routes the item's select callback to this view's tap handling, keyed by the
				// item's index.
				item.onClickSelect = OnClick_Item;

				m_itemList.Add(item);

				RectTransform attachRT = m_attachItemList[idx];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				// Parents the item under attach point idx without keeping its world position.
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);

				m_selectFlagList.Add(false);
			}

			isRefreshing_ = false;
		}

		//-------------------------------------------------------------------
		public void OnClick_Item(int _index) {
			// フラグ処理
			if (0 <= _index && _index < m_selectFlagList.Count) {
				// Out-of-range indices are ignored for both the flag and the animation.
				m_selectFlagList[_index] = true;
			}
			// アニメ再生
			if (0 <= _index && _index < m_itemList.Count) {
				var item = m_itemList[_index];
				item.PlayAnim();
				// Touch is turned off after the first tap so the same item cannot be tapped again.
				item.SetEnableTouch(false);
			}
			// SE再生
			if (m_soundSetting != null)
			{
				// The sound plays only when a sound setting is present and it has an
				// "Se_FlowerTap" entry.
				var settingData = m_soundSetting.GetSoundSetting("Se_FlowerTap");
				if (settingData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
				}
			}
		}
	}
}
