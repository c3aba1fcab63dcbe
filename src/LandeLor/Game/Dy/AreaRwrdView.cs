/*
 * Shows an area's rewards in a recycling scroll list and plays the list's open and close
 * animations. Co_RefreshList copies four reward lists (clear, rank, perfect, score) into fields
 * and sizes the scroll content to their combined count. OnUpdateItem then maps each flat data
 * index back into one of those lists, in that fixed order, and fills an AreaRwrdListItem.
 * Appearing plays the frame animation first and then starts the items one after another; leaving
 * runs the same steps in reverse order. OnClick_Back forwards to the onClickBack delegate.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;

// ReSharper disable once CheckNamespace
namespace LandeLor.Game.Dy
{
	public class AreaRwrdView : UIObject
	{
		[SerializeField] private UnlimitedScroll m_scroll;
		public Action onClickBack { get; set; }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Root layout whose sibling in/out animation frames the whole list; Co_Appear and
			// Co_Leave wait on it, so it must be found here before either runs.
			m_animInOutAbs = layout.FindViewByExId("root_1_reward_list") as AbsoluteLayout;
			
			return (true);
		}

		public override IEnumerator Co_Restart()
		{
			// The refresh count is raised for as long as the scroll builds its items and is
			// lowered only after that coroutine ends.
			AddRefreshCount();
			yield return StartCoroutine(m_scroll.Co_Initialize());
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			yield return StartCoroutine(m_scroll.Co_Clear());
			SubRefreshCount();
		}

		/// <summary>
		/// Passed to every item filled by OnUpdateItem, so items bound after the list has appeared
		/// start in the appeared state instead of hidden.
		/// </summary>
		private bool m_isAppeared = false;

		public bool isRefreshing { get { return (m_isRefreshing); } }
		private bool m_isRefreshing = false;

		/// <summary>
		/// True from the start to the end of Co_Appear or Co_Leave; isPlayTransition reports it so
		/// callers can wait for the transition.
		/// </summary>
		private bool m_isAppearOrLeave = false;

		#region リフレッシュ

		/// <summary>
		/// リストの全アイテム数を返却
		/// </summary>
		private int totalRewardCount { get { return m_rewardDataList.Count + m_rankDataList.Count + m_perfectDataList.Count + m_scoreDataList.Count; } }

		/// <summary>
		/// リフレッシュ
		/// </summary>
		public void RefreshList(List<NetBattleGetStage.RewardData> _rewardDataList, List<NetBattleGetStage.RewardData> _rankDataList, List<NetBattleGetStage.RewardData> _perfectDataList, List<NetBattleGetStage.RewardData> _scoreDataList)
		{
			StartCoroutine(Co_RefreshList(_rewardDataList, _rankDataList, _perfectDataList, _scoreDataList));
		}

		public IEnumerator Co_RefreshList(List<NetBattleGetStage.RewardData> _rewardDataList, List<NetBattleGetStage.RewardData> _rankDataList, List<NetBattleGetStage.RewardData> _perfectDataList, List<NetBattleGetStage.RewardData> _scoreDataList)
		{
			m_isRefreshing = true;

			m_rewardDataList.Clear();
			m_rankDataList.Clear();
			m_perfectDataList.Clear();
			m_scoreDataList.Clear();

			// The incoming lists are copied element by element, so later changes to the caller's
			// lists do not reach the view.
			m_rewardDataList.AddRange(_rewardDataList);
			m_rankDataList.AddRange(_rankDataList);
			m_perfectDataList.AddRange(_perfectDataList);
			m_scoreDataList.AddRange(_scoreDataList);
			
			// Content height is item height times the total count, e.g. an item height of 120 with
			// 2 + 3 + 1 + 4 rewards gives 1200; zero rewards give a height of 0.
			var size = m_scroll.GetItemSize();
			size.y *= totalRewardCount;
			m_scroll.UpdateContentSize(size);

			m_isRefreshing = false;
			yield break;
		}

		private List<NetBattleGetStage.RewardData> m_rewardDataList = new List<NetBattleGetStage.RewardData>();
		private List<NetBattleGetStage.RewardData> m_rankDataList = new List<NetBattleGetStage.RewardData>();
		private List<NetBattleGetStage.RewardData> m_perfectDataList = new List<NetBattleGetStage.RewardData>();
		private List<NetBattleGetStage.RewardData> m_scoreDataList = new List<NetBattleGetStage.RewardData>();

		#endregion

		#region 開閉演出

		public override bool isPlayTransition { get { return (m_isAppearOrLeave); } }

		/// <summary>
		/// 表示開始
		/// </summary>
		public override void AppearMain()
		{
			StartCoroutine(Co_Appear());
		}

		private IEnumerator Co_Appear()
		{
			m_isAppearOrLeave = true;
			m_animInOutAbs.StartSiblingAnimIn();
			// The frame animation must finish before the items start, so the items animate inside
			// a visible frame.
			while (m_animInOutAbs.IsPlaying()) { yield return null; }	// 演出待ち

			// 開始演出
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf)
				{
					var item = go.GetComponent<AreaRwrdListItem>();

					item.AppearMain();
					// Each active item starts m_transitionItemInterval seconds after the previous
					// one, giving a staggered cascade; inactive slots add no delay.
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}

			// 終了待ち
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf)
				{
					var item = go.GetComponent<AreaRwrdListItem>();

					// The second pass waits until every active item has finished, so the whole
					// transition ends with the slowest item.
					while (item.isPlayTransition)
					{
						yield return null;
					}
				}
			}

			m_isAppeared = true;
			m_isAppearOrLeave = false;
		}

		/// <summary>
		/// 表示終了
		/// </summary>
		public override void LeaveMain()
		{
			StartCoroutine(Co_Leave());
		}

		private IEnumerator Co_Leave()
		{
			m_isAppearOrLeave = true;

			// 開始演出
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf)
				{
					var item = go.GetComponent<AreaRwrdListItem>();

					item.LeaveMain();
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}

			// 終了待ち
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				var go = m_scroll.GetItem(i);
				if (go.activeSelf)
				{
					var item = go.GetComponent<AreaRwrdListItem>();

					while (item.isPlayTransition)
					{
						yield return null;
					}
				}
			}

			// On leave the frame closes only after all items have left, the reverse of Co_Appear.
			m_animInOutAbs.StartSiblingAnimOut();
			while (m_animInOutAbs.IsPlaying()) { yield return null; }	// 演出待ち

			m_isAppeared = false;
			m_isAppearOrLeave = false;
		}

		/// <summary>
		/// Delay in seconds between starting consecutive item animations, limited to 0 to 20 in the
		/// inspector.
		/// </summary>
		[Range(0f, 20f)]
		[SerializeField]
		private float m_transitionItemInterval = 0.05f;

		#endregion

		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Slots outside 0 to totalRewardCount - 1 are hidden; the scroll may ask for indices
			// past the data.
			bool active = 0 <= dataIndex && dataIndex < totalRewardCount;
			go.SetActive(active);
			if (go.activeSelf)
			{
				var rewardType = NetBattleGetStage.RewardData.RewardType.ClearReward;
				NetBattleGetStage.RewardData rewardData = null;

				if (dataIndex < m_rewardDataList.Count)
				{
					rewardType = NetBattleGetStage.RewardData.RewardType.ClearReward;
					rewardData = m_rewardDataList[dataIndex];
				}
				else
				{
					// The index is reduced by each list's count in turn, e.g. with counts 2, 3, 1,
					// 4 index 6 becomes 4, then 1, then 0, and selects m_scoreDataList[0] as a
					// score reward.
					dataIndex -= m_rewardDataList.Count;

					if (dataIndex < m_rankDataList.Count)
					{
						rewardType = NetBattleGetStage.RewardData.RewardType.RankAhieve;
						rewardData = m_rankDataList[dataIndex];
					}
					else
					{
						dataIndex -= m_rankDataList.Count;

						if (dataIndex < m_perfectDataList.Count)
						{
							rewardType = NetBattleGetStage.RewardData.RewardType.PerfectAhieve;
							rewardData = m_perfectDataList[dataIndex];
						}
						else
						{
							dataIndex -= m_perfectDataList.Count;

							if (dataIndex < m_scoreDataList.Count)
							{
								rewardType = NetBattleGetStage.RewardData.RewardType.ScoreAchive;
								rewardData = m_scoreDataList[dataIndex];
							}
						}
					}
				}

				var item = go.GetComponent<AreaRwrdListItem>();
				
				item.rewardType = rewardType;
				item.rewardData = rewardData;
				item.UpdateDisplay();
				// Syncs a recycled item with the current appear state so scrolling does not replay
				// or skip its animation.
				item.SetAppeared(m_isAppeared);
			}
		}

		public void OnClick_Back()
		{
			if (onClickBack != null)
			{
				onClickBack();
			}
		}

	}

}
