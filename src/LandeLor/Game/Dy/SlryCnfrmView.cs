/*
 * Holds the salary balance list for the confirmation menu. Co_Refresh copies the server list and
 * gives the unlimited scroll one size entry per row: large for rows with items, small otherwise.
 * The scroll then calls OnUpdateItem to bind each row GameObject to its data. The sub appearance
 * and leave coroutines play each visible row's own animation with a stagger and wait until all are
 * done. Button parts call the OnClick methods, which forward to callbacks that SalaryConfirm sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using TransitionStep = SelectConversationManager.TransitionStep;
using SelectJokerFlag = SelectConversationManager.SelectJokerFlag;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class SlryCnfrmView : UIObject
	{
		//--------------------------------------------------------
		// p[.
		//--------------------------------------------------------
		// I.
		private enum ListItemType
		{
			S = 0,
			L = 1,
		}

		[SerializeField]
		private UnuniformUnlimitedScroll m_scroll;

		private List<NetSalaryBalanceData> m_salaryDataList;
		private bool m_isRefreshing = false;

		/// <summary>
		/// Delay between starting one row's animation and the next, passed to WaitForSeconds.
		/// </summary>
		[SerializeField, Range(0.0f, 20.0f)]
		private float m_transitionItemInterval = 0.1f;

		//--------------------------------------------------------
		// p[eBON.
		//--------------------------------------------------------
		public bool isRefreshing
		{
			// Set only by Co_Refresh; SalaryConfirm polls it after calling Refresh.
			get
			{
				return m_isRefreshing;
			}
		}

		// {^ڍ.
		public Action<int> onClickDetail
		{
			set;
			get;
		}
		// .
		public Action onClickClose
		{
			set;
			get;
		}
		// wv.
		public Action onClickHelp
		{
			set;
			get;
		}
		// {^Aij.
		public Action onClickItem
		{
			set;
			get;
		}
		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		// XVx[X.
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The background "root_1_money_list_bg" is the target for the view's in/out animation.
			m_animInOutAbs = layout.FindViewByExId("root_1_money_list_bg") as AbsoluteLayout;

			return true;
		}

		// p[Ċm.
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return this.StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		// pNA.
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}
		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		public void Refresh(List<NetSalaryBalanceData> salaryList)
		{
			StartCoroutine(Co_Refresh(salaryList));
		}

		public IEnumerator Co_Refresh(List<NetSalaryBalanceData> salaryList)
		{
			m_isRefreshing = true;
			if (null == m_salaryDataList)
			{
				// Allocated once and reused: later refreshes clear and refill it, so it never
				// aliases the caller's list.
				m_salaryDataList = new List<NetSalaryBalanceData>(salaryList.Count);
			}
			m_salaryDataList.Clear();
			m_salaryDataList.AddRange(salaryList);

			List<int> itemPlaceList = new List<int>();
			// Example: with three rows where only the second has items, the map is S, L, S, that
			// is 0, 1, 0.
			for (int i = 0; i < m_salaryDataList.Count; ++i)
			{
				if (0 < m_salaryDataList[i].itemList.Count)
				{
					itemPlaceList.Add((int)ListItemType.L);
				}
				else
				{
					itemPlaceList.Add((int)ListItemType.S);
				}
			}
			m_scroll.SetItemMap(itemPlaceList);
			// The content size is updated one frame after the item map is set.
			yield return null;

			m_scroll.UpdateContentSize();

			m_isRefreshing = false;
		}

		// ̊Jn.
		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();

			// Slots with no object or an inactive one are skipped, so only displayed rows wait out
			// the interval. Example: four active rows at 0.1 s start at 0, 0.1, 0.2 and 0.3 s.
			for (int i = 0; i < m_scroll.GetItemCount(); ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if (null != go && go.activeInHierarchy)
				{
					SlryCnfrmBillItem item = go.GetComponent<SlryCnfrmBillItem>();
					item.AppearMain();
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}
			// The second pass blocks until every started row finishes, so the view's transition
			// count stays raised until then.
			for (int i = 0; i < m_scroll.GetItemCount(); ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if (null != go && go.activeInHierarchy)
				{
					SlryCnfrmBillItem item = go.GetComponent<SlryCnfrmBillItem>();
					while (item.isPlayTransition)
					{
						yield return null;
					}
				}
			}

			SubTransitionCount();
		}

		// The end of the exit_effect.
		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();

			// Same stagger and wait as the appearance, but running each row's leave animation.
			for (int i = 0; i < m_scroll.GetItemCount(); ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if (null != go && go.activeInHierarchy)
				{
					SlryCnfrmBillItem item = go.GetComponent<SlryCnfrmBillItem>();
					item.LeaveMain();
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}
			for (int i = 0; i < m_scroll.GetItemCount(); ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if (null != go && go.activeInHierarchy)
				{
					SlryCnfrmBillItem item = go.GetComponent<SlryCnfrmBillItem>();
					while (item.isPlayTransition)
					{
						yield return null;
					}
				}
			}

			SubTransitionCount();
		}

		//--------------------------------------------------------
		// R[obNX.
		//--------------------------------------------------------
		// X~bgXV.
		public void OnUpdateItem(int id, int index, int groupIndex, GameObject go)
		{
			// Slots past the end of the data, or any slot before the first refresh, are hidden
			// instead of bound.
			go.SetActive((null != m_salaryDataList) && (0 <= index && index < m_salaryDataList.Count));
			if (false == go.activeSelf)
			{
				return;
			}
			NetSalaryBalanceData salaryData = m_salaryDataList[index];

			SlryCnfrmBillItem item = go.GetComponent<SlryCnfrmBillItem>();
			item.salaryData = salaryData;
			item.UpdateDisp();
			// Set on every bind, so whichever row object is passed in reports detail clicks back
			// to this view.
			item.onClickDetail = OnClick_Detail;
		}
		//--------------------------------------------------------
		// @.
		//--------------------------------------------------------
		public void OnClick_Detail(int charaID)
		{
			if (null != onClickDetail)
			{
				onClickDetail(charaID);
			}
		}

		public void OnClick_Close()
		{
			if (null != onClickClose)
			{
				onClickClose();
			}
		}

		public void OnClick_Help()
		{
			if (null != onClickHelp)
			{
				onClickHelp();
			}
		}

		public void OnClick_Item()
		{
			if (null != onClickItem)
			{
				onClickItem();
			}
		}
	}
}
