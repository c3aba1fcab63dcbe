/*
 * Builds the chocolate pick screen. SetGetItemList stores the won items, and Rebuild loads one
 * ChocoItem prefab per attach point in shuffled order. Each OnClick_Item marks that slot selected,
 * plays its animation, turns off its touch and plays a sound. Callers poll isAllSelect and
 * isAnyPlayAnim to learn when every slot is open and every animation has ended. Co_Clear frees
 * each item as the same prefab type it was loaded with, so the rarity rule in Co_Clear and
 * Co_Rebuild must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class ChocoWindowView : UIObject
	{
		[SerializeField]
		List<RectTransform> m_attachItemList = null;

		/// <summary> 選択決定アクション </summary>
		public Action onClickAllSelect { get; set; }

		private OpenEventSoundSetting m_soundSetting = null;
		/// <summary>
		/// Both lists are indexed by display position: m_itemList[i] and m_selectFlagList[i]
		/// describe the same slot.
		/// </summary>
		private List<ChocoItem> m_itemList = null;
		private List<Net.NetCampusExecute.NetCampusGetItemData> m_getDataList = new List<Net.NetCampusExecute.NetCampusGetItemData>();
		private List<bool> m_selectFlagList = new List<bool>();

		/// <summary> レイアウトから初期化 </summary>
		public override bool InitializeFromLayout(Layout _layout, TexUVListManager _uvMan)
		{
			base.InitializeFromLayout(_layout, _uvMan);
			m_animInOutAbs = _layout.FindViewByExId("root_1_tap01_msg") as AbsoluteLayout;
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
				for (int i = 0; i < m_itemList.Count; ++i)
				{
					ChocoItem item = m_itemList[i];
					item.onClickSelect = null;
					// The prefab type is recomputed with the rule Co_Rebuild used. No data gives
					// Hazure, Normal rarity gives SmallHit, and any other rarity gives BigHit.
					UIAssetManager.Type assetType = UIAssetManager.Type.EvBig1081ChocoItemHazure;
					if (item.itemData != null)
					{
						assetType = ((item.itemData.RareType == Net.NetCampusExecute.NetCampusGetItemData.eRareType.Normal)	//< Nmlの時
							? UIAssetManager.Type.EvBig1081ChocoItemSmallHit : UIAssetManager.Type.EvBig1081ChocoItemBigHit);	//< Rareの時
					}
					yield return StartCoroutine(Co_FreePrefab(assetType, item.gameObject));
				}
				m_itemList.Clear();
				m_itemList = null;
			}
			SubRefreshCount();
			yield break;
		}

		public OpenEventSoundSetting soundSetting { get { return m_soundSetting; } }

		/// <summary> 全選択チェック </summary>
		public bool isAllSelect {
			get
			{
				// An empty list counts as all selected, so this is also true before Rebuild has
				// added any flags.
				if (m_selectFlagList != null)
				{
					for (int i = 0; i < m_selectFlagList.Count; ++i)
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

		/// <summary> 動作チェック用 </summary>
		public bool isAnyPlayAnim
		{
			get
			{
				if (m_itemList != null)
				{
					for (int i = 0; i < m_itemList.Count; ++i)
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

		/// <summary> アイテム集合体セッティング </summary>
		public void SetGetItemList(List<Net.NetCampusExecute.NetCampusGetItemData> _dataList)
		{
			// The entries are copied into this view's own list. A null argument leaves the list
			// empty, and Rebuild then fills every slot with a Hazure prefab.
			m_getDataList.Clear();
			if (_dataList != null)
			{
				m_getDataList.AddRange(_dataList);
			}
		}

		public void SetSoundSetting(OpenEventSoundSetting _soundSetting)
		{
			m_soundSetting = _soundSetting;
		}

		public void Rebuild()
		{
			// Returns at once. isRefreshing_ stays true until every prefab has loaded and been
			// attached.
			StartCoroutine(Co_Rebuild());
		}

		IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;
			// The number of slots comes from the serialized attach points, not from the number of
			// won items.
			int viewItemNumMax = m_attachItemList.Count;
			// アイテム並びを決定
			List<int> itmOrderList = new List<int>();
			for (int idx = 0; idx < viewItemNumMax; ++idx)
			{
				itmOrderList.Add(idx);
			}
			// Each position idx swaps with a random position other than itself. The draw covers
			// Count-1 values and is shifted up past idx. With 3 slots, Range(0, 2) gives 0 or 1;
			// at idx 1 a draw of 0 stays 0 and a draw of 1 becomes 2.
			for (int idx = 0; idx < viewItemNumMax; ++idx)
			{
				int iRnd = UnityEngine.Random.Range(0, itmOrderList.Count - 1);
				iRnd = iRnd < idx ? iRnd : iRnd + 1;
				int tmpOdrNo = itmOrderList[iRnd];
				itmOrderList[iRnd] = itmOrderList[idx];
				itmOrderList[idx] = tmpOdrNo;
			}

			m_itemList = new List<ChocoItem>();
			m_selectFlagList.Clear();
			for (int idx = 0; idx < itmOrderList.Count; ++idx)
			{
				int odrNo = itmOrderList[idx];
				Net.NetCampusExecute.NetCampusGetItemData getItemData = null;
				// Order numbers beyond the data count get no item and fall back to the Hazure
				// prefab. For example, with 5 slots and 2 items, order numbers 0 and 1 get the
				// items and 2 to 4 get Hazure, at shuffled positions.
				if (m_getDataList.Count > odrNo)
				{
					getItemData = m_getDataList[odrNo];
				}
				ChocoItem chocoItem = null;
				UIAssetManager.Type assetType = UIAssetManager.Type.EvBig1081ChocoItemHazure;
				if (getItemData != null)
				{
					assetType = ((getItemData.RareType == Net.NetCampusExecute.NetCampusGetItemData.eRareType.Normal)	//< Nmlの時
						? UIAssetManager.Type.EvBig1081ChocoItemSmallHit : UIAssetManager.Type.EvBig1081ChocoItemBigHit);	//< Rareの時
				}
				yield return StartCoroutine(Co_LoadUIObjectPref(assetType, (GameObject loadObj) => {
					chocoItem = loadObj.GetComponent<ChocoItem>();
				}));
				chocoItem.itemData = getItemData;
				// itemIndex is the display position, which matches the position in m_itemList and
				// m_selectFlagList that OnClick_Item looks up.
				chocoItem.itemIndex = idx;
				chocoItem.UpdateDisplay();
				chocoItem.SetEnableTouch(true);
				chocoItem.onClickSelect = OnClick_Item;
				m_itemList.Add(chocoItem);

				RectTransform attachRT = m_attachItemList[idx];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, chocoItem.transform, false);
				m_selectFlagList.Add(false);
			}

			isRefreshing_ = false;
		}

		/// <summary> アイテム selectが押された時のtap </summary>
		public void OnClick_Item(int _index)
		{
			// Out-of-range indices are ignored. A second tap on the same slot only sets its flag
			// to true again.
			if (0 <= _index && _index < m_selectFlagList.Count)
			{
				m_selectFlagList[_index] = true;
			}
			if (0 <= _index && _index < m_itemList.Count)
			{
				ChocoItem item = m_itemList[_index];
				item.PlayAnim();
				item.SetEnableTouch(false);
			}

			// se再生
			if (m_soundSetting != null)
			{
				OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("Se_ChocoTap");
				if (data != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
				}
			}
		}
	}
}
