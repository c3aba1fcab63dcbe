/*
 * Builds the flower selection screen and tracks which flowers the player has tapped. The caller
 * supplies item data with SetGetItemList and a sound setting with SetSoundSetting, then calls
 * Rebuild. Rebuild loads one flower prefab per attach point, using the basic or the special asset
 * by rare type, and parents each under its attach point. It also records an unselected flag per
 * item. A tap marks the flag, plays the item's animation, blocks further touches and plays a
 * sound. isAllSelect and isAnyPlayAnim let the caller wait for every tap and animation. Co_Clear
 * frees each prefab under the asset type it was loaded with.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using LandeLor.Core;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1101
{
	/// <summary>
	/// 花選択画面.
	/// </summary>
    public class FlowerWindowView : UIObject
    {
        /// <summary>
        /// The count of attach points decides how many items Rebuild creates, so m_getDataList
        /// needs at least that many entries.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_attachItemList = null;

		private OpenEventSoundSetting m_soundSetting = null;

		private List<FlowerItem> m_itemList = null;

		/// <summary>
		/// Holds its own list, filled by SetGetItemList, so later changes to the caller's list do
		/// not affect it.
		/// </summary>
		private List<NetCampusExecute.NetCampusGetItemData> m_getDataList = new List<NetCampusExecute.NetCampusGetItemData>();

		/// <summary>
		/// Parallel to m_itemList by index, and false until that item is tapped.
		/// </summary>
		private List<bool> m_selectFlagList = new List<bool>();

		public System.Action onClickAllSelect
		{
			get; set;
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_tap01_msg") as AbsoluteLayout;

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
				for (int i = 0;i < m_itemList.Count;++ i)
				{
					var item = m_itemList[i];
					// Uses the same rule as Co_Rebuild: Normal maps to the basic asset and every
					// other rare type to the special one.
					Common.UIAssetManager.Type assetType = (item.itemData.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal) ?
						Common.UIAssetManager.Type.EvBig1101FlowerItemBasic : 
							Common.UIAssetManager.Type.EvBig1101FlowerItemSpecial;
					yield return StartCoroutine(Co_FreePrefab(assetType, item.gameObject));
				}

				// Setting it to null makes isAnyPlayAnim return false and lets a second Co_Clear
				// skip the loop; m_selectFlagList keeps its flags until the next rebuild.
				m_itemList.Clear();
				m_itemList = null;
			}
			SubRefreshCount();

			yield break;
		}

		public OpenEventSoundSetting soundSetting
		{
			get
			{
				return m_soundSetting;
			}
		}

		/// <summary>
		/// An empty or null flag list counts as all selected, for example before Rebuild has run.
		/// </summary>
		public bool isAllSelect
		{
			get
			{
				if (m_selectFlagList != null)
				{
					for (int i = 0;i < m_selectFlagList.Count;++ i)
					{
						if (m_selectFlagList[i] == false)
						{
							return false;
						}
					}
				}
				return true;
			}
		}

		public bool isAnyPlayAnim
		{
			get
			{
				if (m_itemList != null)
				{
					for(int i = 0;i < m_itemList.Count;++ i)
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

		/// <summary>
		/// Passing null just empties the stored list.
		/// </summary>
		public void SetGetItemList(List<NetCampusExecute.NetCampusGetItemData> _dataList)
		{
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

        /// <summary>
        /// Runs without waiting; isRefreshing_ stays true until every item is loaded and attached.
        /// </summary>
        public void Rebuild()
        {
            StartCoroutine(Co_Rebuild());
        }

        private IEnumerator Co_Rebuild()
        {
            isRefreshing_ = true;

            int numItemMax = m_attachItemList.Count;

            m_itemList = new List<FlowerItem>();
			m_selectFlagList.Clear();

            for(int idx = 0; idx < numItemMax; ++idx)
            {
                // Data is indexed by attach index, so a data list shorter than m_attachItemList
                // throws here.
                NetCampusExecute.NetCampusGetItemData data = m_getDataList[idx];

                FlowerItem item = null;
				// The load callback assigns item before this yield resumes, and the lines below
				// rely on that.
				yield return StartCoroutine(Co_LoadUIObjectPref(
                    (data.RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Normal)?
                    UIAssetManager.Type.EvBig1101FlowerItemBasic :
                    UIAssetManager.Type.EvBig1101FlowerItemSpecial, loadObj =>
                {
                    item = loadObj.GetComponent<FlowerItem>();
                }, true));
                item.itemData = data;
                item.index = idx;
                item.UpdateDisplay();
				item.SetEnableTouch(true);
				// Each item reports the index set above, and OnClick_Item uses it to address both
				// lists.
				item.onClickSelect = OnClick_Item;
                m_itemList.Add(item);

                RectTransform attachRT = m_attachItemList[idx];
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
                DyUtility.SetParent(attachRT, attachAbs, item.transform, false);

				// The flag is added alongside each item, so both lists share length and index.
				m_selectFlagList.Add(false);
            }
            isRefreshing_ = false;
        }

		public void OnClick_Item(int _index)
		{
			// Each list is bounds-checked on its own, so an out-of-range index is ignored but the
			// tap sound still plays.
			if (0 <= _index && _index < m_selectFlagList.Count)
			{
				m_selectFlagList[_index] = true;
			}

			if (0 <= _index && _index < m_itemList.Count)
			{
				var item = m_itemList[_index];

				item.PlayAnim();
				item.SetEnableTouch(false);
			}

			if (m_soundSetting != null)
			{
				// If there is no sound setting, or no entry for this key, the tap stays silent.
				var setting = m_soundSetting.GetSoundSetting("Se_FlowerTap");
				if (setting != null)
				{
					OpenEventSoundSetting.PlaySimple(m_soundSetting, setting);
				}
			}
		}
    }
}
