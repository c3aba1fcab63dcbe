/*
 * Shows the matching list for the Matching menu. Matching passes in the server list through
 * SetMatchingData, calls Refresh to update the empty message, status panel and scroll size, and
 * polls isRefreshing_. The scroll calls OnUpdateItem for each row, and row taps are forwarded
 * through onClickPlayer only once until Co_Restart clears m_IsSelected. The reload button reaches
 * onClickReload through MatchingViewBtnParts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// Matching View.
	/// </summary>
	public class MatchingView : UIObject
	{
		/// <summary>uiPvp상태</summary>
		[SerializeField] private PlayerPvpStatus	m_uiPvpStatus;
		/// <summary>uiScroll</summary>
		[SerializeField] private UnlimitedScroll	m_uiScroll;

		/// <summary>uiEmpty Message</summary>
		[SerializeField] private Text				m_uiEmptyMessage;
		/// <summary>isSelected</summary>
		bool m_IsSelected = false;

		/// <summary>onClick리로드</summary>
		public Action onClickReload		{ get; set; }
		
		/// <summary>onClickプレイヤー</summary>
		public Action<bool, int> onClickPlayer	{get;set;}

		/// <summary>workRefresh</summary>
		private IEnumerator m_workRefresh	= null;

		/// <summary>matchingList</summary>
		private List<NetPvpMatchingData> m_matchingList = new List<NetPvpMatchingData>();

		///<summary>
		///초기화.
		///</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs	= layout.FindViewByExId("root_1_pvp_battle_select_list_change") as AbsoluteLayout;
			m_uiEmptyMessage.enabled	= false;
			return true;
		}
		
		///<summary>
		///開始.
		///</summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			yield return StartCoroutine(m_uiScroll.Co_Initialize());
			// Clearing the flag lets one new opponent selection through on each restart.
			m_IsSelected = false;
			m_uiEmptyMessage.enabled	= false;

			SubRefreshCount();
		}

		///<summary>
		///終了.
		///</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Stops a pending refresh before the scroll is cleared.
			if (null != m_workRefresh)
			{
				StopCoroutine(m_workRefresh);
				m_workRefresh	= null;
			}

			yield return StartCoroutine(m_uiScroll.Co_Clear());

			m_uiEmptyMessage.enabled	= false;

			SubRefreshCount();
		}

		///<summary>
		///マッチングデータ設定.
		///</summary>
		public void SetMatchingData(List<NetPvpMatchingData> _dataList)
		{
			m_matchingList.Clear();
			// A null list leaves the copy empty, and Co_Refresh then shows the empty message.
			if (null != _dataList)
			{
				m_matchingList.AddRange(_dataList);
			}
		}

		///<summary>
		///マッチングデータ取得.
		///</summary>
		public NetPvpMatchingData GetMatchingData(bool _isNPC, int _userID)
		{
			for (int i = 0; i < m_matchingList.Count; i++)
			{
				NetPvpMatchingData data	= m_matchingList[i];
				// An entry matches only if both the NPC flag and the id agree, so an NPC and a
				// player with the same id stay apart. The first match is returned, or null if none
				// matches.
				if (data.isNPC == _isNPC)
				if (data.userID == _userID)
				{
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public void Refresh()
		{
			// Only one Co_Refresh runs at a time; any earlier one is stopped before the new one
			// starts.
			if (null != m_workRefresh)
			{
				StopCoroutine(m_workRefresh);
			}
			
			m_workRefresh	= Co_Refresh();
			StartCoroutine(m_workRefresh);
		}

		///<summary>
		///更新.
		///</summary>
		private IEnumerator Co_Refresh()
		{
			isRefreshing_	= true;

			m_uiEmptyMessage.enabled	= (m_matchingList.Count <= 0);
			if (m_uiEmptyMessage.enabled)
			{
				// The text stays empty when the "pvp" message bank is missing.
				m_uiEmptyMessage.text	= string.Empty;
				if (Singleton<MessageManager>.Instance.IsExistBank("pvp"))
				{
					m_uiEmptyMessage.text	= Singleton<MessageManager>.Instance.GetMessage("pvp", "pvp_matching_empty");
				}
			}

			m_uiPvpStatus.UpdateDisplay();

			UnityEngine.Vector2 size	= m_uiScroll.GetItemSize();
			// Content height is one item height times the entry count; with an item height of 120
			// and 5 entries the content is 600 high.
			size.y	*= m_matchingList.Count;
			m_uiScroll.UpdateContentSize(size);

			isRefreshing_	= false;
			m_workRefresh	= null;
			yield break;
		}

		///<summary>
		///스크롤 아이템 갱신.
		///</summary>
		public void OnUpdateItem(int id, int index, GameObject go)
		{
			// Rows outside the list are hidden; with 3 entries, index 3 is deactivated and its
			// data is not read.
			go.SetActive(((0<=index) && (index < m_matchingList.Count)));

			if(go.activeSelf)
			{
				NetPvpMatchingData matchingData	= m_matchingList[index];

				MtchngListItem matchingItem = go.GetComponent<MtchngListItem>();
				matchingItem.matchingData	= matchingData;
				matchingItem.UpdateDisplay();
				// The handler and data are set on every update, so whichever row object shows an
				// entry sends taps for that entry.
				matchingItem.onClickSelect	= OnClick_Player;
			}
		}
	
		/// <summary>リロードをthe tap한 경우</summary>
		public void OnClick_Reload()
		{
			if (null != onClickReload)
			{
				onClickReload.Invoke();
			}
		}
		
		/// <summary>エントリー상대をthe tap한 경우</summary>
		public void OnClick_Player(bool _isNPC, int _userID)
		{
			if (null != onClickPlayer)
			{
				// m_IsSelected is set even when a tap is ignored; nothing is forwarded while no
				// handler is assigned.
				if(false == m_IsSelected)
				{
					onClickPlayer.Invoke(_isNPC, _userID);
				}
				m_IsSelected = true;
					
			}
		}
	}
}
