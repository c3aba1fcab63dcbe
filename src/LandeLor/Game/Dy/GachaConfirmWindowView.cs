/*
 * Shows a gacha confirmation popup with a message, an icon of the cost item and one or more
 * holdings readouts, and relays Yes/No taps to callers through onClickYes and onClickNo.
 * Co_Restart loads the shared item-icon prefab and parents it under m_attachItem, and Co_Clear
 * frees it again. Callers store values with SetData and then call Refresh. Refresh runs
 * Co_Refresh, which pushes those values into the text, the icon and each GchHaveCost entry in
 * m_haveCostList.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy
{
	public class GachaConfirmWindowView : UIObject
	{
		[SerializeField]
		private Text m_txtMessage;
		/// <summary>
		/// Anchor that the loaded item-icon prefab is parented under; when it is null no icon is
		/// loaded, and Co_Refresh then skips the icon.
		/// </summary>
		[SerializeField] RectTransform m_attachItem = null;
		/// <summary>
		/// Holdings readouts; Co_Refresh makes visible only those whose m_group matches the chosen
		/// group, and fills each one according to its m_index.
		/// </summary>
		[SerializeField] List<GchHaveCost> m_haveCostList = null;

		CmnItemItem m_itemIcon = null;		

		private int m_costItemID = -1;
		private bool m_isPay = false;
		private int m_costItemCost = 0;
		private string m_message = string.Empty;
		public System.Action onClickYes { get; set; }
		public System.Action onClickNo { get; set; }
		/// <summary>
		/// The running Co_Refresh enumerator, kept so that Refresh can stop an earlier run before
		/// it starts another.
		/// </summary>
		private IEnumerator m_work;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_gacha_com_window_pop") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			if (m_attachItem != null)
			{
				// m_itemIcon is assigned in the load callback, so it can be parented only after
				// this yield returns.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnItemItem, (loadObj) =>
				{
					m_itemIcon = loadObj.GetComponent<CmnItemItem>();
				}, true));

				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachItem, attachAbs, m_itemIcon.transform, false);
			}

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_itemIcon != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnItemItem, m_itemIcon.gameObject));
				m_itemIcon = null;
			}

			SubRefreshCount();
		}

		/// <summary>
		/// Only stores the values; nothing on screen changes until Refresh runs.
		/// </summary>
		public void SetData(bool _isPay,int _itemID, int _itemCost, string _message)
		{
			m_isPay = _isPay;
			m_costItemID = _itemID;
			m_costItemCost = _itemCost;
			m_message = _message;
		}

		public void Refresh()
		{
			if (m_work != null)
			{
				StopCoroutine(m_work);
			}

			m_work = Co_Refresh();

			StartCoroutine(m_work);
		}

		IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			if (null != m_txtMessage)
			{
				m_txtMessage.text = m_message;
			}

			if (null != m_itemIcon)
			{
				m_itemIcon.itemID = m_costItemID;
				m_itemIcon.itemNum = 0;
				m_itemIcon.UpdateDisplay();
			}

			if (m_haveCostList != null)
			{
				UserData udb = Database.Instance.user;				
				// Group 1, with the same amount in both slots, is the default. Group 2 is used
				// only for item 1000001 when not paying, and it shows the paid and free balances
				// separately. E.g. not paying with payMC 50 and freeMC 200: the group-2 entries
				// show 50 at index 0 and 200 at the other indices.
				int group = 1;
				int havePayCost = 0;
				int haveFreeCost = 0;
					
				if (m_costItemID == 1000001)
				{					
					if (m_isPay)
					{
						havePayCost = (int)udb.payMC;
						haveFreeCost = havePayCost;
					}
					else
					{
						group = 2;
						havePayCost = (int)udb.payMC;
						haveFreeCost = (int)udb.freeMC;
					}
				}
				else
				{
					havePayCost = udb.GetOwnDataQuantity(m_costItemID);
					haveFreeCost = havePayCost;
				}

				for (int i = 0; i < m_haveCostList.Count; ++i)
				{
					var haveCost = m_haveCostList[i];
					haveCost.SetCostItem(m_costItemID);
					haveCost.isVisible = (haveCost.m_group == group);
					// The paid mark appears only on the index-0 entry, and only for item 1000001.
					haveCost.isPay = haveCost.m_index == 0 && m_costItemID == 1000001;
					haveCost.SetHaveQuantity(haveCost.m_index == 0 ? havePayCost : haveFreeCost);
				}
			}			

			isRefreshing_ = false;

			yield break;
		}
		/// <summary>
		/// Does nothing when no callback has been set.
		/// </summary>
		public void OnClick_Yes()
		{
			if (onClickYes != null)
			{
				onClickYes();
			}
		}

		public void OnClick_No()
		{
			if (onClickNo != null)
			{
				onClickNo();
			}
		}
	}
}
