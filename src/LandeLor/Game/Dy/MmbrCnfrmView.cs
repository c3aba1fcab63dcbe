/*
 * The member list view. Co_Rebuild copies the joined characters and unjoined IDs, then gives the
 * scroll one group value per row: 0 for Career attendance, 2 for other attendance, and 1 for each
 * unjoined ID. The scroll calls OnUpdateItem to bind each row by its overall index: indices below
 * the joined count map to charaData, and the rest map to unjoined IDs. Row buttons come back
 * through OnClick_*, which find the CharacterData by ID and raise the view's own callbacks. The
 * appear and leave transitions stagger the rows, then wait for all of them. Scrolling stays off
 * from a rebuild until the rows have appeared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メンバー確認画面　ビュー
	/// </summary>
	public class MmbrCnfrmView : UIObject
	{
		/// <summary>
		/// リストアイテム種別
		/// </summary>
		private enum ListItemType
		{
			/// <summary>
			/// Refresh loops once per member of this enum, three groups in all.
			/// </summary>
			S,			//待機
			L,			//出撃
			O,			//その他
		}
		#region 設定一覧
		[SerializeField]
		private UnuniformUnlimitedScroll m_scroll = null;		//スクロールコンテンツ
		#endregion
		/// <summary>
		/// True only while Co_Rebuild runs.
		/// </summary>
		private bool m_isRebuild = false;


		[SerializeField]
		private List<MmbrCnfrmViewBtnParts> m_btnList = null;

		#region 実行時
		/// <summary>
		/// The view keeps its own copies, so later changes to the caller's lists do not affect the
		/// rows.
		/// </summary>
		private List<CharacterData> m_charaDataList = new List<CharacterData>();
		private List<int> m_notEntryCharaIDList = new List<int>();	//未加入キャラリスト
		#endregion

		#region パブリックプロパティ
		/// <summary>
		/// 作り直し完了フラグ
		/// </summary>
		public bool isRebuild{ get{ return m_isRebuild; } }

		/// <summary>
		/// 回復ボタンを押したときのコールバック
		/// </summary>
		public Action<CharacterData> onClickCure{ get; set; }
		/// <summary>
		/// 履歴ボタンを押したときのコールバック
		/// </summary>
		public Action<CharacterData> onClickHistory{ get; set; }
		/// <summary>
		/// 交友レベル見るときのコールバック
		/// </summary>
		public Action<CharacterData> onClickFriendshipLv{ get; set; }
		/// <summary>
		/// 閉じるのを押したときのコールバック
		/// </summary>
		public Action onClickClose{ get; set; }
		/// <summary>
		/// ヘルプを押したときのコールバック
		/// </summary>
		public Action onClickHelp{ get; set; }
		/// <summary>
		/// チーム回復を押したときのコールバック
		/// </summary>
		public Action onClickTeamCure{ get; set; }
		#endregion

		/// <summary>
		/// Delay in seconds between starting the transitions of successive rows.
		/// </summary>
		[SerializeField]
		[Range(0, 20)]
		private float m_transitionItemInterval = 0.1f;

		/// <summary>
		/// レイアウトから値を取得して初期化する
		/// </summary>
		/// <param name="layout">レイアウト</param>
		/// <param name="uvMan">レイアウトに使用するテクスチャUVマネージャ</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_money_list_bg") as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart ()
		{
			yield break;
		}
		public override IEnumerator Co_Clear ()
		{
			// Clearing the view clears the scroll contents.
			yield return StartCoroutine(m_scroll.Co_Clear());
		}



		/// <summary>
		/// 実体を作り直す
		/// </summary>
		/// <param name="_charaDataList">キャラ情報一覧</param>
		public void Rebuild(List<CharacterData> _charaDataList, List<int> _notEntryCharaIDList)
		{
			// Runs without waiting; callers can poll isRebuild to know when it is finished.
			StartCoroutine(Co_Rebuild(_charaDataList, _notEntryCharaIDList));
		}
		/// <summary>
		/// 実体を作り直す
		/// </summary>
		/// <param name="_charaDataList">キャラ情報一覧</param>
		public IEnumerator Co_Rebuild(List<CharacterData> _charaDataList, List<int> _notEntryCharaIDList)
		{
			m_isRebuild = true;

			// The scroll is initialized only the first time.
			if(!m_scroll.isInitialized){ yield return StartCoroutine(m_scroll.Co_Initialize()); }

			// Scrolling stays off until Co_AppearSub finishes.
			m_scroll.m_isScrollEnable = false;

			m_charaDataList.Clear();
			m_charaDataList.AddRange(_charaDataList);

			m_notEntryCharaIDList.Clear();
			m_notEntryCharaIDList.AddRange(_notEntryCharaIDList);

			// One entry per row, in the same order OnUpdateItem reads the rows.
			List<int> itemPlaceList = new List<int>();
			for(int i = 0; i < m_charaDataList.Count; i++)
			{
				if(m_charaDataList[i].attendance == DyConst.AttendanceType.Career)
				{
					itemPlaceList.Add(0);
				}
				else
				{
					itemPlaceList.Add(2);
				}
			}
			// Unjoined rows are appended after every joined row. With 3 joined characters and 2
			// unjoined IDs, overall index 3 maps to the first unjoined ID.
			for(int i = 0; i < m_notEntryCharaIDList.Count; i++)
			{
				itemPlaceList.Add(1);
			}
		
			m_scroll.SetItemMap(itemPlaceList);
			m_scroll.UpdateContentSize();
			m_isRebuild = false;
		}
		/// <summary>
		/// 作り直しをスキップして表示を更新する
		/// </summary>
		public void Refresh()
		{
			// Touches only rows already active in each group and updates their display without
			// rebuilding the map.
			for(int i = 0; i < System.Enum.GetNames(typeof(ListItemType)).Length; i++)
			{
				int itemCount = m_scroll.GetItemCount(i);
				for(int j = 0; j < itemCount; j++)
				{
					GameObject goItem = m_scroll.GetItem(i, j);
					if(goItem.activeSelf)
					{
						MmbrCnfrmMemberItem memberConfirmItem = goItem.GetComponent<MmbrCnfrmMemberItem>();
						memberConfirmItem.UpdateDisp();
					}
				}
			}
		}

		protected override IEnumerator Co_AppearMain ()
		{
			// Every appear hides the team-cure button and shows every other button.
			if(m_btnList!=null)
			{	
				for(int i =0; i<m_btnList.Count; ++i)
				{
					if( m_btnList[i].partsType == MmbrCnfrmViewBtnParts.PartsType.TeamCure)
					{
						m_btnList[i].SetVisible(false);
					}else{
						m_btnList[i].SetVisible(true);
					}
				}
			}
			return base.Co_AppearMain();
		}
		protected override IEnumerator Co_AppearSub()
		{
			// The transition count stays raised across both loops, so isPlayTransition stays true
			// until every row has finished.
			AddTransitionCount();
			for(int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeInHierarchy)
				{
					MmbrCnfrmMemberItem item = go.GetComponent<MmbrCnfrmMemberItem>();
					item.AppearMain();
					// Starts each visible row one interval after the previous one.
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}
			// Second pass: waits for each row's transition to end.
			for(int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeInHierarchy)
				{
					MmbrCnfrmMemberItem item = go.GetComponent<MmbrCnfrmMemberItem>();
					while(item.isPlayTransition)
					{
						yield return null;
					}
				}
			}
			m_scroll.m_isScrollEnable = true;
			SubTransitionCount();
		}
		protected override IEnumerator Co_LeaveSub()
		{
			// Mirrors Co_AppearSub: rows leave one interval apart, then the coroutine waits for
			// all of them before the count drops.
			AddTransitionCount();
			for(int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeInHierarchy)
				{
					MmbrCnfrmMemberItem item = go.GetComponent<MmbrCnfrmMemberItem>();
					item.LeaveMain();
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}
			for(int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);
				if(go != null && go.activeInHierarchy)
				{
					MmbrCnfrmMemberItem item = go.GetComponent<MmbrCnfrmMemberItem>();
					while(item.isPlayTransition)
					{
						yield return null;
					}
				}
			}
			SubTransitionCount();
		}

		/// <summary>
		/// スクロール一覧から呼ばれる更新処理
		/// </summary>
		/// <param name="id">リストグループ</param>
		/// <param name="indexOfAll">総合インデックス番号</param>
		/// <param name="index">リストインデックス</param>
		/// <param name="go">操作対象</param>
		public void OnUpdateItem(int id, int indexOfAll, int index, GameObject go)
		{
			// Pooled rows past the combined count, or with a negative index, are hidden and left
			// unbound.
			go.SetActive(m_charaDataList != null && m_notEntryCharaIDList != null && 0 <= indexOfAll && indexOfAll < (m_charaDataList.Count + m_notEntryCharaIDList.Count));
			if(!go.activeSelf){ return; }

			MmbrCnfrmMemberItem memberConfirmItem = go.GetComponent<MmbrCnfrmMemberItem>();
			// Rows are reused, so the previous binding and callbacks are cleared first; otherwise
			// data from an earlier row would remain.
			memberConfirmItem.notEntryCharaID = -1;
			memberConfirmItem.charaData = null;
			memberConfirmItem.onClickCure = null;
			memberConfirmItem.onClickHistory = null;
			memberConfirmItem.onClickFriendshipLv = null;
			if(indexOfAll < m_charaDataList.Count)
			{
				memberConfirmItem.charaData = m_charaDataList[indexOfAll];
				// Only joined rows get button callbacks.
				memberConfirmItem.onClickCure = OnClick_Cure;
				memberConfirmItem.onClickHistory = OnClick_History;
				memberConfirmItem.onClickFriendshipLv = OnClick_FriendshipLv;
			}
			else
			{
				// Turns the overall index into an index into the unjoined list.
				indexOfAll -= m_charaDataList.Count;
				memberConfirmItem.notEntryCharaID = m_notEntryCharaIDList[indexOfAll];
			}
			memberConfirmItem.UpdateDisp();
		}
		/// <summary>
		/// キャラIDからキャラ情報を取得する
		/// </summary>
		/// <param name="charaID">キャラID</param>
		/// <returns>キャラ情報</returns>
		private CharacterData GetCharaData(int charaID)
		{
			// Linear search; returns null when no joined character has that ID.
			for(int i = 0; i < m_charaDataList.Count; i++)
			{
				if(m_charaDataList[i].id == charaID)
				{
					return m_charaDataList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// キャラクター回復ボタンを押す
		/// </summary>
		public void OnClick_Cure(int charaID)
		{
			if(onClickCure != null)
			{
				onClickCure(GetCharaData(charaID));
			}
		}
		/// <summary>
		/// キャラクター履歴ボタンを押す
		/// </summary>
		public void OnClick_History(int charaID)
		{
			if(onClickHistory != null)
			{
				onClickHistory(GetCharaData(charaID));
			}
		}
		/// <summary>
		/// 交友レベル見るときのコールバック
		/// </summary>
		public void OnClick_FriendshipLv(int charaID)
		{
			if(onClickFriendshipLv != null)
			{
				onClickFriendshipLv(GetCharaData(charaID));
			}
		}
		/// <summary>
		/// とじるボタンを押す
		/// </summary>
		public void OnClick_Close()
		{
			if(onClickClose != null)
			{
				onClickClose();
			}
		}
		/// <summary>
		/// ヘルプボタンを押す
		/// </summary>
		public void OnClick_Help()
		{
			if(onClickHelp != null)
			{
				onClickHelp();
			}
		}
		/// <summary>
		/// チーム回復ボタンを押す
		/// </summary>
		public void OnClick_TeamCure()
		{
			if(onClickTeamCure != null)
			{
				onClickTeamCure();
			}
		}
	}
}
