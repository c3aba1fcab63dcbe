/*
 * Shows received items in the skeleton ornament window and tracks which of them the player has
 * tapped. SetGetItemList copies the received data. Rebuild then loads a normal or rare item prefab
 * for each entry, up to the number of attach points, and parents it under its attach point with an
 * unselected flag. OnClick_Item marks an item selected, plays its animation, disables its touch
 * and plays the tap sound. isAllSelect and isAnyPlayAnim let the caller poll for completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using UnityEngine;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1141 {
	/// <summary>
	/// 骨装飾品ウィンドウ
	/// </summary>
	public class SkeletonWindowView : UIObject {
		#region Exported Members

		/// <summary> 装着点リスト </summary>
		[SerializeField] private List<RectTransform> m_attachItemList;

		#endregion Exported Members

		#region Private Members

		/// <summary> SE再生</summary>
		private OpenEventSoundSetting m_soundSetting = null;

		/// <summary> アイテムリスト </summary>
		private List<SkeletonItem> m_itemList = null;

		/// <summary>	受け取りアイテムリスト </summary>
		private List<NetCampusExecute.NetCampusGetItemData> m_getDataList = new List<NetCampusExecute.NetCampusGetItemData>();

		/// <summary>	選択済みフラグ </summary>
		private List<bool> m_selectFlagList = new List<bool>();

		#endregion Private Members

		#region Properties

		/// <summary>
		/// すべてが選択された時に呼ばれるコールバック
		/// </summary>
		public Action onClickAllSelect { get; set; }

		#endregion Properties

		#region Public Functions

		/// <summary>
		/// レイアウトからの初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			// アニメ管理ビュー
			m_animInOutAbs = layout.FindViewByExId("root_1_tap01_msg") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart() {
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear() {
			AddRefreshCount();

			// Each item is freed with the asset type chosen from its itemData rarity, matching the
			// type Co_Rebuild loaded it with.
			if (m_itemList != null) {
				for (int i = 0; i < m_itemList.Count; i++) {
					SkeletonItem item = m_itemList[i];
					UIAssetManager.Type asset_type = item.itemData.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal ?
						UIAssetManager.Type.EventBig1141SkeletonItem : UIAssetManager.Type.EventBig1141RareSkeletonItem;
					yield return StartCoroutine(Co_FreePrefab(asset_type, item.gameObject));
				}

				m_itemList.Clear();
				m_itemList = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// すべて選択されたか
		/// </summary>
		public bool isAllSelect {
			get {
				// True when every flag is set. An empty flag list, as before Rebuild or with no
				// data, also counts as all selected.
				if(m_selectFlagList != null) {
					for(int i=0; i<m_selectFlagList.Count;++i) {
						if(m_selectFlagList[i] == false) {
							return false;
						}
					}
				}

				return true;
			}
		}

		/// <summary>
		/// 再生中のアニメがあるか
		/// </summary>
		public bool isAnyPlayAnim {
			get {
				if(m_itemList != null) {
					for (int i = 0; i < m_itemList.Count; ++i) {
						if(m_itemList[i].isPlayAnim) {
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// SE情報
		/// </summary>
		public OpenEventSoundSetting soundSetting {
			get {
				return m_soundSetting;
			}
		}

		/// <summary>
		/// 受け取りアイテム配列セット
		/// </summary>
		public void SetGetItemList(List<NetCampusExecute.NetCampusGetItemData> _dataList) {
			// Entries are copied into this window's own list, so later changes to the caller's
			// list do not affect it; null just empties it.
			m_getDataList.Clear();

			if(_dataList != null) {
				m_getDataList.AddRange(_dataList);
			}
		}

		/// <summary>
		/// サウンド設定受付
		/// </summary>
		/// <param name="_soundSetting"></param>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting) {
			m_soundSetting = _soundSetting;
		}

		/// <summary>
		/// 再構築
		/// </summary>
		public void Rebuild() {
			StartCoroutine(Co_Rebuild());
		}

		/// <summary>
		/// 再構築
		/// </summary>
		private System.Collections.IEnumerator Co_Rebuild() {
			isRefreshing_ = true;
			// Items are capped by the attach points: 3 points and 5 entries build 3 items.
			int numItemMax = Mathf.Min(m_attachItemList.Count, m_getDataList.Count);

			m_itemList = new List<SkeletonItem>();
			// Flags are rebuilt in step with the items, so flag i always belongs to item i.
			m_selectFlagList.Clear();

			for (int i = 0; i < numItemMax; ++i) {
				NetCampusExecute.NetCampusGetItemData data = m_getDataList[i];

				SkeletonItem item = null;
				// Loads one item at a time and waits for each. Any rarity other than Normal uses
				// the rare prefab.
				yield return StartCoroutine(Co_LoadUIObjectPref(
					data.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal ? 
					UIAssetManager.Type.EventBig1141SkeletonItem : UIAssetManager.Type.EventBig1141RareSkeletonItem, 
					(loadObj) => {
						item = loadObj.GetComponent<SkeletonItem>();
					},
					true
				));
				item.itemData = data;
				// The index set here is the position OnClick_Item uses to find this item's flag
				// and entry.
				item.index = i;
				item.UpdateDisplay();
				item.SetEnableTouch(true);
				item.onClickSelect = OnClick_Item;
				m_itemList.Add(item);

				RectTransform attachRT = m_attachItemList[i];
				// The attach point's layout view is looked up so DyUtility.SetParent receives both
				// the transform and its view.
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;

				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);

				m_selectFlagList.Add(false);

			}
			isRefreshing_ = false;
		}

		/// <summary>
		/// アイテムクリック時イベント
		/// </summary>
		public void OnClick_Item(int _index) {
			// チェック
			if(0 <= _index && _index < m_selectFlagList.Count) {
				// An index outside either list is ignored for that list.
				m_selectFlagList[_index] = true;
			}

			if(0 <= _index && _index < m_itemList.Count) {
				SkeletonItem item = m_itemList[_index];
				item.PlayAnim();
				item.SetEnableTouch(false);
			}

			if(m_soundSetting != null) {
				// The tap sound plays only when a sound setting was given and it has a
				// 'Se_FlowerTap' entry.
				OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("Se_FlowerTap");
				if(data != null) {
					OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
				}
			}
		}
		#endregion Public Functions
	}
}
