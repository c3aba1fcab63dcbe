/*
 * Shows the playback list screen with three tabs (Start, Middle, End), each backed by its own cut
 * scene list. Rebuild copies the lists, and Refresh picks one by mode, resizes the scroll content
 * and updates the tab buttons. The scroll calls OnUpdateItem to bind rows to the current list. Row
 * clicks and tab clicks are passed up through onClickPlay and onClickTab, and the clicked row
 * index is kept so a caller can return to it. Show and Hide run the root animation together with a
 * staggered appear or leave over the active rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using CutSceneType = LandeLor.Net.CutSceneType;
using Mode = LandeLor.Game.Dy.PlybckView.Mode;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class PlybckView : UIObject
	{
		[SerializeField] private Text m_uiEmptyMessage = null;
		[SerializeField] private UnlimitedScroll m_scroll = null;
		[SerializeField] private List<PlybckViewBtnParts> m_btnParts = null;

		// scroll用のデータ
		// 選択されてるタブによってこの配列を toggle する
		private List<NetCutSceneData> m_currentCutSceneList = null;

		// 各モードごとのインスタンスを持っておく
		private List<NetCutSceneData> m_questList = new List<NetCutSceneData>();
		/// <summary>
		/// Filled only by Co_Rebuild, which clears and refills them in place so
		/// m_currentCutSceneList stays valid.
		/// </summary>
		private List<NetCutSceneData> m_eventList = new List<NetCutSceneData>();
		private List<NetCutSceneData> m_princessList = new List<NetCutSceneData>();

		// 演出関連
		// アニメ用表示リストObj
		private AbsoluteLayout m_animListSwitchAbs = null;
		// アニメーションの更新の間隔 [s]
		[Range(0.0f, 20.0f)]
		[SerializeField] private float m_transitionItemInterval = 0.05f;
		// 表示演出中か
		private bool m_isAppeared = false;

		// 遷移時の戻り先タブ
		private Mode m_mode = Mode.Start;

		public enum Mode
		{
			Start,
			Middle,
			End,
		}

		public System.Action<CutSceneType, int, int> onClickPlay { get; set; }
		public System.Action<Mode> onClickTab { get; set; }

		// 遷移後のインデックス
		private int m_index = 0;

		// リスト選択中か
		private bool m_isRefreshing = false;

		#region Initialize
		public override bool InitializeFromLayout(Layout layout,TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_menu_playback_list") as AbsoluteLayout;

			(m_uiEmptyMessage as Behaviour).enabled = false;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			m_uiEmptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("day", "PLAYBACK_EMPTY");
			yield return StartCoroutine(m_scroll.Co_Initialize());
			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			yield return StartCoroutine(m_scroll.Co_Clear());
			this.SubRefreshCount();
		}
		#endregion

		#region 遷移末アクセサ
		public Mode mode
		{
			get { return m_mode; }
		}
		public int index
		{
			get { return m_index; }
		}

		public bool isRefreshing
		{
			get { return m_isRefreshing; }
		}
		#endregion

		#region CutSceneListなど汎用的なリビルド・リフレッシュ
		public void Rebuild(List<NetCutSceneData> _questList, List<NetCutSceneData> _eventList, List<NetCutSceneData> _princessList, bool _doRefresh = false)
		{
			StartCoroutine(Co_Rebuild(_questList, _eventList, _princessList, _doRefresh));
		}

		/// <summary>
		/// Null arguments leave that tab's list empty. With _doRefresh, the current mode and last
		/// clicked index are applied right away.
		/// </summary>
		public IEnumerator Co_Rebuild(List<NetCutSceneData> _questList, List<NetCutSceneData> _eventList, List<NetCutSceneData> _princessList, bool _doRefresh = false)
		{
			m_isRefreshing = true;

			m_questList.Clear();
			m_eventList.Clear();
			m_princessList.Clear();
			
			if (_questList != null)
			{
				m_questList.AddRange(_questList);
			}
			if (_eventList != null)
			{
				m_eventList.AddRange(_eventList);
			}
			if (_princessList != null)
			{
				m_princessList.AddRange(_princessList);
			}

			if (_doRefresh)
			{
				Refresh(mode, index);
				// Co_Refresh has no yield before its end, so it clears isRefreshing within the
				// Refresh call itself and this loop usually exits at once.
				while (isRefreshing)
				{
					yield return null;
				}
			}

			m_isRefreshing = false;
		}

		// モードとインデックスとから表示するリストの更新を呼び出す
		public void Refresh(Mode _mode, int _focusIndex)
		{
			StartCoroutine(Co_Refresh(_mode, _focusIndex));
		}

		// モードとインデックスとから表示するリストを更新する
		public IEnumerator Co_Refresh(Mode _mode, int _focusIndex)
		{
			m_isRefreshing = true;

			// モードから更新する配列を制御
			switch (_mode)
			{
				case Mode.Start:
					{
						m_currentCutSceneList = m_questList;
						break;
					}
				case Mode.Middle:
					{
						m_currentCutSceneList = m_eventList;
						break;
					}
				case Mode.End:
					{
						m_currentCutSceneList = m_princessList;
						break;
					}
			}

			// The message shows only for an empty list.
			m_uiEmptyMessage.enabled = m_currentCutSceneList.Count <= 0;

			// storyList 
			{
				// リストのサイズを更新
				var size = m_scroll.GetItemSize();
				// Content height is one item height times the count, so 100-unit items and seven
				// scenes give 700.
				size.y *= m_currentCutSceneList.Count;
				m_scroll.UpdateContentSize(size);
			}

			UpdateTab(_mode);

			// m_mode changes only after the tabs are updated; _focusIndex is not used in this
			// body.
			m_mode = _mode;
			m_isRefreshing = false;
			yield break;
		}

		/// <summary>
		/// タブの状態を更新する
		/// </summary>
		/// <param name="_mode"></param>
		private void UpdateTab(Mode _mode)
		{
			// The selected tab is held in its decided state and cannot be touched, while the
			// others return to off and can be touched again. Parts whose type is not Tab are
			// skipped.
			for (int i = 0; i < m_btnParts.Count; i++)
			{
				PlybckViewBtnParts parts = m_btnParts[i];
				if (parts.partsType == PlybckViewBtnParts.PartsType.Tab)
				{
					if (parts.tabType == _mode)
					{
						parts.ForceDecideIdle();
						parts.SetEnableTouch(false);
				    }
					else
					{
						parts.ForceOffIdle();
						parts.SetEnableTouch(true);
					}
				}
			}
		}
		#endregion

		//--------------------------------------------------------------------
		#region Appear / Leave

		protected override IEnumerator Co_AppearSub()
		{
			// 表示演出開始
			AddTransitionCount();

			// アニメーション
			{
				// パーツを表示状態に
				for (int i = 0; i < m_scroll.GetItemCount(); ++i)
				{
					// 使われているものだけ
					GameObject go = m_scroll.GetItem(i);
					if (go.activeInHierarchy)
					{
						PlybckListItem item = go.GetComponent<PlybckListItem>();
						item.AppearMain();

						yield return new WaitForSeconds(m_transitionItemInterval);
					}
				}
			}

			{
				// 演出終了待たないと遷移が終わらない
				for (int i = 0; i < m_scroll.GetItemCount(); ++i)
				{
					// 使われているものだけ
					GameObject go = m_scroll.GetItem(i);
					if (go.activeInHierarchy)
					{
						PlybckListItem item = go.GetComponent<PlybckListItem>();
						while (item.isPlayTransition)
						{
							yield return null;
						}
					}
				}
			}

			// Set only after every active row has finished its transition.
			m_isAppeared = true;

			// 表示演出終了
			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveSub()
		{
			// 表示演出開始
			AddTransitionCount();

			// アニメーション
			{
				for (int i = 0; i < m_scroll.GetItemCount(); ++i)
				{
					// 使われているものだけ
					GameObject go = m_scroll.GetItem(i);
					// Unlike appear, this pass checks activeSelf.
					if (go.activeSelf)
					{
						PlybckListItem item = go.GetComponent<PlybckListItem>();
						item.LeaveMain();

						yield return new WaitForSeconds(m_transitionItemInterval);
					}
				}
			}

			{
				// 演出終了待たないと遷移が終わらない
				for (int i = 0; i < m_scroll.GetItemCount(); ++i)
				{
					// 使われているものだけ
					GameObject go = m_scroll.GetItem(i);
					if (go.activeSelf)
					{
						PlybckListItem item = go.GetComponent<PlybckListItem>();
						while (item.isPlayTransition)
						{
							yield return null;
						}
					}
				}
			}

			m_isAppeared = false;

			// 表示演出終了
			SubTransitionCount();
		}

		protected override IEnumerator Co_Show()
		{
			// 表示演出開始
			AddTransitionCount();

			// 本体
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			// Rows run inside the root animation, and the root must also finish before the
			// transition count drops.
			yield return StartCoroutine(Co_AppearSub());
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			// 表示演出終了
			SubTransitionCount();
		}

		protected override IEnumerator Co_Hide()
		{
			// 表示演出開始
			AddTransitionCount();

			// 本体
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			yield return StartCoroutine(Co_LeaveSub());
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			// 表示演出終了
			SubTransitionCount();
		}
		#endregion

		//--------------------------------------------------------------------
		#region Callback
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Rows whose dataIndex falls outside the current list are deactivated and not bound.
			bool isItemView = m_currentCutSceneList != null
				&& 0 <= dataIndex && dataIndex < m_currentCutSceneList.Count;
			
			go.SetActive(isItemView);

			if(go.activeSelf)
			{
				NetCutSceneData sceneData = m_currentCutSceneList[dataIndex];

				var item = go.GetComponent<PlybckListItem>();
				item.index = dataIndex;
				item.cutSceneData = sceneData;
				item.UpdateDisplay();
				item.SetAppeared(m_isAppeared);
				// Rebinding sets index, data, display, appear state and click handler every time,
				// since the scroll reuses row objects.
				item.onClickPlay = OnClick_Play;
			}
		}

		public void OnClick_Play(CutSceneType _cutSceneType, int _cutSceneID, int _index)
		{
			// Saved before the callback so the index is already there when the caller starts the
			// transition.
			m_index = _index;
			if(onClickPlay != null)
			{
				onClickPlay(_cutSceneType, _cutSceneID, _index);
			}
		}

		public void OnClick_Tab(Mode _mode)
		{
			if(onClickTab != null)
			{
				onClickTab(_mode);
			}
		}
		#endregion
	}
}
