/*
 * Shows a dish of takoyaki where some pieces hide obtained items. Rebuild fills each serialized
 * anchor slot with a hit or miss prefab, placing as many hits as there are results from
 * SetGetItemList and shuffling which slots they take. Each piece reports clicks back to
 * OnClick_Item through its index, which marks the slot selected, plays the piece's animation,
 * turns off its touch and plays the eat sound from the setting passed to SetSoundSetting. The
 * caller can poll isAllSelect and isAnyPlayAnim for progress. Co_Clear returns the pieces to the
 * asset manager before the next rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx; // Layout, TexUVListManager, ViewBase ...

namespace LandeLor.Game.Dy.EventBig1011
{
	public class TakoyakiWndwView : UIObject
	{
		/// <summary>
		/// Filled by SetGetItemList; hit slots consume these results in order, one per hit.
		/// </summary>
		private System.Collections.Generic.List<LandeLor.Net.NetGetItemData> m_getDataList = new System.Collections.Generic.List<LandeLor.Net.NetGetItemData>();	// アイテム取得結果リスト

		[UnityEngine.SerializeField]
		private List<RectTransform> m_attachItemList = null;        // アイテム配置位置情報リスト。    

		/** 音設定 */
		private OpenEventSoundSetting m_soundSetting = null;

		/** アイテムリスト */
		private System.Collections.Generic.List<TakoyakiItem> m_itemList = null;

		/** 選択フラグリスト */
		private System.Collections.Generic.List<bool> m_selectFlagList = new System.Collections.Generic.List<bool> ();

		/** 全選択イベント */
		public System.Action onClickAllSelect { get; set; }

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			m_animInOutAbs = layout.FindViewByExId( "root_1_tako_tako_dish" ) as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			SubRefreshCount();

			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if (m_itemList != null)
			{
				for (int ii = 0; ii < m_itemList.Count; ++ii)
				{
					TakoyakiItem item = m_itemList[ii];
					// The piece is freed under the same asset type it was loaded with, chosen from
					// its hit flag.
					UIAssetManager.Type assetType = item.isAtari ? UIAssetManager.Type.EvBig1011TakoyakiAtariItem : UIAssetManager.Type.EvBig1011TakoyakiHazureItem;

					yield return StartCoroutine(Co_FreePrefab(	assetType, item.gameObject));
				}
				m_itemList.Clear ();
				// With the list nulled, isAnyPlayAnim reports false until the next rebuild.
				m_itemList = null;
			}
			SubRefreshCount();
			yield break;
		}

		/** SE再生の為にインスタンスを取得 */
		public OpenEventSoundSetting soundSetting{get{return m_soundSetting;}}

		/** 全選択 */
		public bool isAllSelect
		{
			get {
				if (m_selectFlagList != null)
				{
					for (int ii = 0; ii < m_selectFlagList.Count; ++ii)
					{
						if (!m_selectFlagList[ii])
						{
							return false;
						}
					}
				}
				// An empty or null flag list counts as all selected.
				return true;
			}
		}

		/** アニメ中か */
		public bool isAnyPlayAnim
		{
			get {
				if (m_itemList != null)
				{
					for (int ii = 0; ii < m_itemList.Count; ++ii)
					{
						if (m_itemList[ii].isPlayAnim)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/** アイテム取得結果を設定 */
		public void SetGetItemList(System.Collections.Generic.List<LandeLor.Net.NetGetItemData> _dataList)
		{
			m_getDataList.Clear();
			if (_dataList != null)
			{
				// The entries are copied, so later changes to the caller's list do not change the
				// dish.
				m_getDataList.AddRange(_dataList);
			}
		}

		/** 音設定を設定 */
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting){m_soundSetting = _soundSetting;}

		/** 再構築 */
		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// リストの用意
			int numItemMax = m_attachItemList.Count;
			System.Collections.Generic.List<bool> retList = new System.Collections.Generic.List<bool>(numItemMax);

			// あたり分を設定
			for (int ii = 0; ii < numItemMax; ++ii)
			{
				// The first slots become hits, one per result. With 5 anchors and 2 results this
				// gives [T,T,F,F,F]. Results beyond the anchor count get no slot.
				retList.Add(ii < m_getDataList.Count);
			}

			// ある程度スワップ
			for (int ii = 0; ii < 10; ++ii)
			{
				// Each of the ten passes moves a random entry to the end, which keeps the hit
				// count. For example, picking index 0 turns [T,T,F,F,F] into [T,F,F,F,T].
				int swapIndex = UnityEngine.Random.Range(0, retList.Count);
				bool temp = retList[swapIndex];
				retList.RemoveAt(swapIndex);
				retList.Add(temp);
			}

			// 配置
			m_itemList = new System.Collections.Generic.List<TakoyakiItem> (retList.Count);
			m_selectFlagList.Clear ();
			int idx = 0;
			int itemIdx = 0;
			TakoyakiItem item;
			while (idx < retList.Count)
			{
				item = null;
				if (retList[idx])
				{
					// あたり
					LandeLor.Net.NetGetItemData data = m_getDataList[itemIdx];
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1011TakoyakiAtariItem, loadObj =>{
						item = loadObj.GetComponent<TakoyakiItem> ();
					}, true));
					item.isAtari = true;
					item.itemData = data;

					// The counter advances only on hits, so the Nth hit slot shows the Nth result
					// wherever that slot ends up.
					++itemIdx;
				}
				else
				{
					// ハズレ
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1011TakoyakiHazureItem, loadObj =>{
						item = loadObj.GetComponent<TakoyakiItem> ();
					}, true));
					item.isAtari = false;
				}

				// The piece passes its slot index to OnClick_Item, so the index matches both
				// m_itemList and m_selectFlagList.
				item.index = idx;
				item.UpdateDisplay ();
				// タッチを有効状態に
				item.SetEnableTouch(true);
				item.onClickSelect = OnClick_Item;
				m_itemList.Add(item);


				// 位置をつかんでる相手にセット
				RectTransform attachRT = m_attachItemList[idx];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);
				m_selectFlagList.Add(false);
				++idx;
			}
			isRefreshing_ = false;
		}

		/** アイテムがクリック時 */
		public void OnClick_Item(int _index)
		{
			// Each list is bounds-checked on its own, and an out-of-range index is ignored.
			if(0<=_index && _index< m_selectFlagList.Count)
			{
				m_selectFlagList[_index] = true;
			}

			// アニメを再生
			if(0<=_index && _index < m_itemList.Count)
			{
				TakoyakiItem item = m_itemList[_index];
				item.PlayAnim();
				item.SetEnableTouch(false);
			}

			// SE再生
			if(m_soundSetting != null)
			{
				// The sound is skipped when no setting was supplied or when the setting has no
				// Takoyaki_Eat entry.
				OpenEventSoundSetting.Data sndData = m_soundSetting.GetSoundSetting("Takoyaki_Eat");
				if(sndData!=null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, sndData);
				}
			}
		}
	}
}
