/*
 * A crab window that places one reward cell at each serialized attach point and records which
 * cells have been picked. The owner calls SetGetItemList and SetSoundSetting and then Rebuild,
 * which runs in the background and loads a food prefab for Normal rewards and a treasure prefab
 * for every other rarity. Each cell's click goes to OnClick_Item, which marks the cell picked,
 * plays its animation, turns off its touch and plays a sound. The owner polls isAllSelect and
 * isAnyPlayAnim to know when every pick and animation has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;
using NetCampusGetItemData = LandeLor.Net.NetCampusExecute.NetCampusGetItemData;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>蟹ウィンドウ表示ビュー</summary>
	public class CrabWindowView : UIObject
	{
		/// <summary>アイテム配置情報リスト</summary>
		[SerializeField]
		private List<RectTransform> m_attachItemList;

		/// <summary>蟹の音情報</summary>
		private OpenEventSoundSetting m_soundSetting;

		/// <summary>蟹アイテムリスト</summary>
		private List<CrabItem> m_itemList;

		/// <summary>獲得報酬情報リスト</summary>
		private List<NetCampusGetItemData> m_getDataList = new List<NetCampusGetItemData>();

		/// <summary>報酬の選択状態を保持します</summary>
		private List<bool> m_selectFlagList = new List<bool>();

		/// <summary>選択時コールバック</summary>
		public System.Action onClickAllSelect
		{
			get;
			set;
		}

		/// <summary>レイアウトから初期化</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 基本インアウト情報
			m_animInOutAbs = layout.FindViewByExId("root_1_tap01_msg") as AbsoluteLayout;

			return true;
		}

		/// <summary>リスタートコルーチン.</summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// 本文ウィンドウ
			m_animInOutAbs.StartSiblingAnimDefault();

			SubRefreshCount();
			yield break;
		}

		/// <summary>クリアコルーチン.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// アイテム
			if (m_itemList != null)
			{
				for (int i = 0;i < m_itemList.Count;i++)
				{
					var item = m_itemList[i];
					// Each cell is freed under the same asset type it was loaded with, derived
					// from its reward rarity by the same rule as in Co_Rebuild.
					UIAssetManager.Type assetType = (item.itemData.RareType == NetCampusGetItemData.eRareType.Normal) ? UIAssetManager.Type.CmnCrabFood : UIAssetManager.Type.CmnCrabTreasure;
					yield return StartCoroutine(Co_FreePrefab(assetType, item.gameObject));
				}
				m_itemList.Clear();
				m_itemList = null;
			}

			SubRefreshCount();
			yield break;
		}

		/// <summary>蟹音設定.</summary>
		public OpenEventSoundSetting soundSetting
		{
			get
			{
				return m_soundSetting;
			}
		}

		/// <summary>全報酬を選び終えているか判定.</summary>
		public bool isAllSelect
		{
			get
			{
				// An empty list gives true, as it does before Rebuild. Flags of [true, false,
				// true] give false.
				if (m_selectFlagList != null)
				{
					for (int i = 0;i < m_selectFlagList.Count;i++)
					{
						if(m_selectFlagList[i] == false)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		/// <summary>演出中のアイテムがあるか.</summary>
		public bool isAnyPlayAnim
		{
			get
			{
				if (m_itemList != null)
				{
					for (int i = 0;i < m_itemList.Count;i++)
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

		/// <summary>獲得報酬情報リストを適用</summary>
		public void SetGetItemList(List<NetCampusGetItemData> _dataList)
		{
			m_getDataList.Clear();
			if (_dataList != null)
			{
				m_getDataList.AddRange(_dataList);
			}
		}

		/// <summary>蟹の音設定を適用.</summary>
		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		/// <summary>報酬アイテムを配置して表示を更新します</summary>
		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}
		private IEnumerator Co_Rebuild()
		{
			// This sets the refresh flag directly instead of using the Add/SubRefreshCount pair.
			isRefreshing_ = true;

			// The slot count sets how many cells are built, so m_getDataList must hold at least
			// that many entries. With 3 slots and 5 rewards, only the first 3 rewards are shown.
			int numItemMax = m_attachItemList.Count;

			m_itemList = new List<CrabItem>();
			m_selectFlagList.Clear();
			for (int i = 0;i < numItemMax;i++)
			{
				var data = m_getDataList[i];

				CrabItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref((data.RareType == NetCampusGetItemData.eRareType.Normal) ? UIAssetManager.Type.CmnCrabFood : UIAssetManager.Type.CmnCrabTreasure, (loadObj) =>
				{
					item = loadObj.GetComponent<CrabItem>();
				}, true));

				item.itemData = data;
				// The index is the slot position; the button reports it on click, and OnClick_Item
				// uses it to index both lists.
				item.index = i;
				item.UpdateDisplay();

				// タッチ処理の登録
				item.SetEnableTouch(true);
				item.onClickSelect = OnClick_Item;

				m_itemList.Add(item);

				// フレームアタッチ
				RectTransform attachRT = m_attachItemList[i];
				AbsoluteLayout attach = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attach, item.transform, false);

				// A flag is added with each cell, so flag i always belongs to cell i.
				m_selectFlagList.Add(false);
			}

			isRefreshing_ = false;
		}

		/// <summary>カニ報酬選択時をコールバック.</summary>
		public void OnClick_Item(int _index)
		{
			// 選択済みフラグを立てる
			if (0 <= _index && _index < m_selectFlagList.Count)
			{
				// Indexes outside the list are ignored here and for the animation below, but the
				// sound still plays.
				m_selectFlagList[_index] = true;
			}

			if (0 <= _index && _index < m_itemList.Count)
			{
				CrabItem ci = m_itemList[_index];
				ci.PlayAnim();
				// Touch is turned off so the same cell cannot be picked again.
				ci.SetEnableTouch(false);
			}

			// 音を鳴らす.
			if (m_soundSetting != null)
			{
				var soundSetData = m_soundSetting.GetSoundSetting("Se_CrabTap");
				if (soundSetData != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, soundSetData);
				}
			}
		}
	}
}
