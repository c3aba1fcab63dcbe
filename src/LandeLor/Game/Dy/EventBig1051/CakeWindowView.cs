/*
 * Runs the cake pick screen. The owner supplies the won items and a sound setting, and Rebuild
 * places one loaded cake per attach point, with the winning cakes at shuffled positions. Each pick
 * marks its slot, plays its animation, disables its touch and plays a tap sound. isAllSelect and
 * isAnyPlayAnim let the owner wait until every slot is picked and all animations are done.
 * Co_Clear frees each cake as the prefab type it was loaded from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	/// <summary>ケーキウィンドウ.</summary>
	public class CakeWindowView : UIObject
	{
		[SerializeField] private List<RectTransform> m_attachItemList = null;

		// 取得したアイテム一覧.
		private List<NetGetItemData> m_getDataList = new List<NetGetItemData>();
		private OpenEventSoundSetting m_soundSetting = null;

		/// <summary>
		/// Parallel to m_itemList and m_attachItemList: entry i becomes true once slot i has been
		/// picked.
		/// </summary>
		private List<bool> m_selectFlagList = new List<bool>();
		/// <summary>アイテムリスト</summary>
		private List<CakeItem> m_itemList = null;

		/// <summary>クリック時のCallback : 全て選択</summary>
		public Action onClickAllSelect { get; set; }

		/// <summary>初期化.</summary>
		/// <param name="layout">layout情報.</param>
		/// <param name="uvMan">uv情報.</param>
		/// <returns>結果.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_tap01_msg") as AbsoluteLayout;

			return true;
		}

		/// <summary>再初期化コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_animInOutAbs.StartSiblingAnimDefault();

			SubRefreshCount();
			yield break;
		}

		/// <summary>再初期化コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_itemList != null)
			{
				for (int i = 0; i < m_itemList.Count; i++)
				{
					var item = m_itemList[i];
					var prefType = item.isAtari ? UIAssetManager.Type.EvBig1051CakeAtariItem : UIAssetManager.Type.EvBig1051CakeHazureItem;
					// Winning and losing cakes come from different prefabs, so the flag decides
					// which type each object is freed as.
					yield return StartCoroutine(Co_FreePrefab(prefType, item.gameObject));
				}

				m_itemList.Clear();
				m_itemList = null;
			}

			SubRefreshCount();
			yield break;
		}

		public OpenEventSoundSetting soundSetting
		{
			get { return m_soundSetting; }
		}

		/// <summary>全て選択したか？</summary>
		public bool isAllSelect
		{
			get
			{
				// 選択済みフラグが立っている数 == 表示しているアイテム数.
				if (m_selectFlagList != null)
				{
					// An empty list counts as all selected, so this reads true before Rebuild.
					for (int i = 0; i < m_selectFlagList.Count; i++)
					{
						if (!m_selectFlagList[i])
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		/// <summary>アニメーション可能か</summary>
		public bool isAnyPlayAnim
		{
			get
			{
				if (m_itemList != null)
				{
					for (int i = 0; i < m_itemList.Count; i++)
					{
						if (m_itemList[i].isPlayAnim)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>アイテム取得情報設定</summary>
		/// <param name="_dataList"></param>
		public void SetGetItemList(List<NetGetItemData> _dataList)
		{
			// Copies the entries, so later changes to the caller's list do not affect placement.
			// Null leaves the list empty, which makes every slot a losing one.
			m_getDataList.Clear();
			if (_dataList != null)
			{
				m_getDataList.AddRange(_dataList);
			}
		}

		/// <summary>サウンド設定の設定.</summary>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		/// <summary>再構築.</summary>
		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			int numItemMax = m_attachItemList.Count;

			var retList = new List<bool>(numItemMax);
			for (int i = 0; i < numItemMax; ++i)
			{
				// The first min(items, slots) entries are winners: 2 items over 4 attach points
				// give true, true, false, false. Items beyond the slot count are never shown.
				retList.Add((i < m_getDataList.Count));
			}

			// Ten times, a random entry is moved to the end as a partial shuffle: taking index 0
			// from true, true, false, false gives true, false, false, true.
			for (int i = 0; i < 10; ++i)
			{
				int swapIndex = UnityEngine.Random.Range(0, retList.Count);
				bool temp = retList[swapIndex];
				retList.RemoveAt(swapIndex);
				retList.Add(temp);
			}

			m_itemList = new List<CakeItem>(retList.Count);
			m_selectFlagList.Clear();

			int idx = 0;
			int itemIdx = 0;
			CakeItem item;
			while (idx < retList.Count)
			{
				item = null;
				if (retList[idx])
				{
					// Winners take data in slot order, so the first winning slot gets the first
					// item.
					var data = m_getDataList[itemIdx];
					// Each load is awaited before the slot is filled, and the callback assigns
					// item, which the lines below use.
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1051CakeAtariItem, (loadObj) => { item = loadObj.GetComponent<CakeItem>(); }, true));
					item.isAtari = true;
					item.itemData = data;
					++itemIdx;
				}
				else
				{
					yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1051CakeHazureItem, (loadObj) => { item = loadObj.GetComponent<CakeItem>(); }, true));
					item.isAtari = false;
				}

				// The slot index ties the cake to the entries at the same position in
				// m_selectFlagList, m_itemList and m_attachItemList.
				item.index = idx;
				item.UpdateDisplay();
				item.SetEnableTouch(true);
				item.onClickSelect = OnClick_Item;

				m_itemList.Add(item);

				var attachRT = m_attachItemList[idx];
				var attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.transform, false);

				m_selectFlagList.Add(false);

				++idx;
			}

			isRefreshing_ = false;
		}

		public void OnClick_Item(int _index)
		{
			// Indices outside the lists are ignored.
			if (0 <= _index && _index < m_selectFlagList.Count)
			{
				m_selectFlagList[_index] = true;
			}

			if(0 <= _index && _index < m_itemList.Count)
			{
				var item = m_itemList[_index];
				item.PlayAnim();
				item.SetEnableTouch(false);
			}

			// サウンド処理.
			if (m_soundSetting != null)
			{
				var soundData = m_soundSetting.GetSoundSetting("Se_CakeTap");
				if (soundData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, soundData);
				}
			}
		}
	}
}
