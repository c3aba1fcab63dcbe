/*
 * Shows member character cells, a message frame, an event point count and a progress bar on the
 * upper screen. Co_Restart loads one character cell per attach point and a message frame, and
 * Co_Clear frees them. Refresh fills the cells from the list given to SetMember and applies
 * eventPoint and barProgress, so Co_Restart must run before it. While tapping is enabled, Update
 * turns a tap outside UGUI controls into the onClickScreenTap callback. Leaving runs in one step
 * through Co_LeaveMain, or in two stages through LeaveNext1 and then LeaveNext2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>上画面表示ビュー</summary>
	public class ActivityMenuView : BaseMenuView
	{
		/// <summary>メッセージ配置レクトトランスフォーム</summary>
		[SerializeField]
		private RectTransform m_attachMessage;

		/// <summary>キャラ配置情報</summary>
		[SerializeField]
		private List<RectTransform> m_attachCharaList;

		/// <summary>イベントポイントReplaceText</summary>
		[SerializeField]
		private ReplaceTextFont m_rpltxtEventPoint;

		/// <summary>キャラセルのリスト</summary>
		private List<CmnCharaListItem> m_charaItemList;

		/// <summary>メッセージフレーム</summary>
		private MessageFrame m_msgFrame;

		/// <summary>プログレスバー</summary>
		private AbsoluteLayout m_absLytBar;

		/// <summary>タップガイド</summary>
		private ViewBase m_viewTapGuide;

		/// <summary>画面タップ可能か</summary>
		private bool m_isEnableScreenTap;

		/// <summary>表示中か</summary>
		private bool m_isVisible;

		/// <summary>メンバーキャラクターデータリスト</summary>
		private List<CharacterData> m_memberCharaDataList = new List<CharacterData>();

		/// <summary>個別処理にするビュー情報</summary>
		private List<ViewBase> m_absLytExtLeaveList = new List<ViewBase>();

		/// <summary>コールバック処理を保持します</summary>
		public Action onClickScreenTap
		{
			// Invoked by OnClick_ScreenTap, which Update calls on a qualifying tap; left null,
			// taps do nothing.
			get;
			set;
		}

		/// <summary>レイアウトから初期化</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			//--------------------------------------
			// 基本インアウトアニメ情報取得
			//--------------------------------------
			m_animInOutAbs = layout.FindViewByExId("root_ptr_chara") as AbsoluteLayout;

			//--------------------------------------
			// タップガイド
			//--------------------------------------
			m_viewTapGuide = layout.FindViewByExId("root_ptr_msg");

			//--------------------------------------
			// バー
			//--------------------------------------
			m_absLytBar = layout.FindViewByExId("swfrm_ptr_bar_anim_load_bar_01") as AbsoluteLayout;

			//--------------------------------------
			// 個別処理するビュー情報
			//--------------------------------------
			m_absLytExtLeaveList = new List<ViewBase>();
			// These two views are skipped by Co_LeaveNext1 and animated out by Co_LeaveNext2, so
			// the bar can leave after the rest of the view.
			m_absLytExtLeaveList.Add(layout.FindViewByExId("root_ptr_bar_base"));
			m_absLytExtLeaveList.Add(layout.FindViewByExId("root_ptr_bar"));

			// EPポ数非表示
			ViewBase epPntVB = layout.FindViewByExId("sw_ptr_event_point_num");
			// The layout's own number view is hidden; refleshPoint writes the count to
			// m_rpltxtEventPoint.
			if (epPntVB != null) epPntVB.enabled = false;

			return true;
		}

		/// <summary>更新.</summary>
		protected override void Update()
		{
			//--------------------------------------
			// タップ判定
			//--------------------------------------
			if (!m_isEnableScreenTap)
			{
				return;
			}

			// スクリーン上にある、UGUIオブジェクトに触れているか
			if (!Utility.IsPointerOverGameObject())
			{
				// Reached only when the pointer is not over a UGUI object, so a tap on a UI
				// control is not also handled as a screen tap. Only touch index 0 is checked.
				TouchInfo info = InputManager.Instance.GetTouchInfo(0);
				if (info != null && DyConst.IsTap(info))
				{
					OnClick_ScreenTap();
				}
			}
		}

		/// <summary>リスタートコルーチン.</summary>
		public override IEnumerator Co_Restart()
		{
			// Every path through this coroutine pairs this call with SubRefreshCount at the end.
			AddRefreshCount();

			// キャラセルの準備
			yield return StartCoroutine(Co_SetupCharaItem());

			// メッセージの準備
			yield return StartCoroutine(Co_SetupMessageFrame());

			// イベントポイント表示の準備
			if (null != m_rpltxtEventPoint)
			{
				yield return StartCoroutine(m_rpltxtEventPoint.Co_Restart());
			}

			// UI操作不可
			m_isEnableScreenTap = false;
			// Restarting leaves the view hidden, untappable and at zero points; Co_AppearMain sets
			// m_isVisible again and the owner re-enables tapping.
			m_isVisible = false;
			eventPoint = 0;

			// タップガイドを非表示
			SetVisibleTapGuide(false);

			SubRefreshCount();
		}

		/// <summary>クリアコルーチン.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_charaItemList != null)
			{

				for (int i = 0;i < m_charaItemList.Count;i++)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_charaItemList[i].gameObject));
				}
				m_charaItemList.Clear();
				// With the list nulled, Refresh cannot run again until Co_Restart has rebuilt the
				// cells.
				m_charaItemList = null;
			}

			if (m_msgFrame != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MessageFrame, m_msgFrame.gameObject));
				m_msgFrame = null;
			}

			if (null != m_rpltxtEventPoint)
			{
				yield return StartCoroutine(m_rpltxtEventPoint.Co_Clear());
			}

			SubRefreshCount();
		}

		/// <summary>キャラセルの準備をするコルーチン.</summary>
		private IEnumerator Co_SetupCharaItem()
		{
			// キャラセルの準備
			m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);
			for (int i = 0;i < m_attachCharaList.Count;i++)
			{
				CmnCharaListItem item = null;
				// The load callback assigns item, and the lines below read it once the load
				// coroutine has finished.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS, (_loadObj) =>
				{
					item = _loadObj.GetComponent<CmnCharaListItem>();
				}, true));
				// Cells are display-only: result style, condition always shown, and touch turned
				// off.
				item.useType = CmnCharaListItem.UseType.Result;
				item.isForceShowCondition = true;
				item.showMode = DyConst.ParamDispMode.Condition;
				item.SetEnableTouch(false);
				m_charaItemList.Add(item);

				// フレームアタッチ
				RectTransform attachRT = m_attachCharaList[i];
				// The layout view matching each attach RectTransform is looked up so the cell is
				// parented into the runtime layout. The cells keep the same order as
				// m_attachCharaList.
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				DyUtility.SetParent(attachRT, attachAbs, item.rectTransform, false);
			}
		}

		/// <summary>メッセージフレームの準備をするコルーチン.</summary>
		private IEnumerator Co_SetupMessageFrame()
		{
			// メッセージの準備
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.MessageFrame, (_loadObj) =>
			{
				m_msgFrame = _loadObj.GetComponent<MessageFrame>();
			}, true));
			m_msgFrame.SetFramePositionX(0f);
			// The frame is centred horizontally and takes only the Y position of the attach point.
			m_msgFrame.SetFramePositionY(m_attachMessage.localPosition.y);
		}

		/// <summary>イン演出メイン処理コルーチン.</summary>
		protected override IEnumerator Co_AppearMain()
		{
			m_isVisible = true;
			yield return StartCoroutine(base.Co_AppearMain());
		}

		/// <summary>アウト演出メイン処理コルーチン.</summary>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// メッセージフレーム格納を開始
			bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
			// The frame's exit is started before the base exit so both animate together.
			// m_isVisible stays true until both have finished.
			if (doLeaveMsgFrame)
			{
				m_msgFrame.LeaveMain();
			}

			// アウト演出
			yield return StartCoroutine(base.Co_LeaveMain());

			// 格納するメッセージがあれば
			if (doLeaveMsgFrame)
			{
				// メッセージフレーム格納まで待機
				while (m_msgFrame.isPlayTransition)
				{
					// Waited on only when this coroutine started the frame's exit.
					yield return null;
				}
			}

			// ロジック判定用フラグ操作
			m_isVisible = false;

			SubTransitionCount();
		}

		/// <summary>
		/// 1回目の格納アニメ呼び出し用.
		/// </summary>
		public void LeaveNext1()
		{
			// ビュー格納コルーチン始動
			StartCoroutine(Co_LeaveNext1());
		}

		/// <summary>次に格納すべきビュー格納コルーチン.</summary>
		protected IEnumerator Co_LeaveNext1()
		{
			AddTransitionCount();

			// メッセージフレーム格納を開始
			bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
			if (doLeaveMsgFrame)
			{
				m_msgFrame.LeaveMain();
			}

			// アウト演出
			if (m_animInOutAbs != null && (m_animInOutAbs.Parent != null))
			{
				// Every child of the chara root's parent is animated out, except the views listed
				// in m_absLytExtLeaveList.
				AbsoluteLayout absLytRoot = m_animInOutAbs.Parent as AbsoluteLayout;
				for (int idx = 0;idx < absLytRoot.viewCount;idx++)
				{
					// 最上位の自身を除いた一段下位の全てのビューを一括制御
					ViewBase vb = absLytRoot[idx];
					bool bPlayLeave = true;
					for (int j = 0;j < m_absLytExtLeaveList.Count;j++)
					{
						if (vb == m_absLytExtLeaveList[j])
						{
							// 個別処理するビューのため演出再生しない
							bPlayLeave = false;
							break;
						}
					}
					if (bPlayLeave && vb != null)
					{
						vb.StartAnimOut();
					}
				}

				// 格納まで待機
				yield return null;
				// One frame passes before IsPlaying is polled. Only m_animInOutAbs is waited on,
				// and unlike Co_LeaveMain, m_isVisible is left unchanged.
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}

			// 格納するメッセージがあれば
			if (doLeaveMsgFrame)
			{
				// メッセージフレーム格納まで待機
				while (m_msgFrame.isPlayTransition)
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 2回目の格納アニメ呼び出し用.
		/// </summary>
		public void LeaveNext2()
		{
			// ビュー格納コルーチン始動
			StartCoroutine(Co_LeaveNext2());
		}

		/// <summary>次に格納すべきビュー格納コルーチン.</summary>
		protected IEnumerator Co_LeaveNext2()
		{
			AddTransitionCount();

			// アウト演出
			if (m_absLytExtLeaveList != null)
			{
				ViewBase waitVB = null;
				for (int j = 0;j < m_absLytExtLeaveList.Count;j++)
				{
					ViewBase vb = m_absLytExtLeaveList[j];
					if (vb != null)
					{
						vb.StartAnimOut();
						// Every listed view is started, but only the first non-null one is waited
						// on. For example, if the bar base lookup returned null, the wait is on
						// the bar alone.
						if (waitVB == null)
						{
							waitVB = vb;
						}
					}
				}

				// 個別処理ビュー格納まで待機
				if (waitVB != null)
				{
					yield return null;
					while (waitVB.IsPlaying())
					{
						yield return null;
					}
				}
			}

			SubTransitionCount();
		}

		/// <summary>メッセージフレーム.</summary>
		public MessageFrame msgFrame
		{
			get
			{
				return m_msgFrame;
			}
		}

		/// <summary>表示中か.</summary>
		public bool isVisible
		{
			get
			{
				return m_isVisible;
			}
		}

		/// <summary>EPポ数.</summary>
		public int eventPoint
		{
			get;
			set;
		}

		/// <summary>プログレスバーの進捗.</summary>
		public int barProgress
		{
			get;
			set;
		}

		/// <summary>メンバーデータリストを適用</summary>
		public void SetMember(List<CharacterData> _dataList)
		{
			m_memberCharaDataList.Clear();
			if (_dataList != null)
			{
				m_memberCharaDataList.AddRange(_dataList);
			}
		}

		/// <summary>情報をセットします</summary>
		public void Refresh()
		{
			refleshPoint();

			// キャラセル反映
			for (int i = 0;i < m_charaItemList.Count;i++)
			{
				var item = m_charaItemList[i];
				// Cells past the member count are hidden; with 4 cells and 3 members, cell 3 is
				// hidden. Members past the cell count are not shown.
				if (i < m_memberCharaDataList.Count)
				{
					var charaData = m_memberCharaDataList[i];
					item.gameObject.SetActive(true);
					item.characterData = charaData;
					item.UpdateDisplay();
				}
				else
				{
					item.gameObject.SetActive(false);
				}
			}

			// プログレスバー反映
			if (m_absLytBar != null)
			{
				// Start and end are both barProgress, whereas PlayProgress takes separate values.
				m_absLytBar.StartSiblingAnimGoStop(barProgress, barProgress);
			}
		}

		/// <summary>ポイント反映</summary>
		private void refleshPoint()
		{
			// ptのUGUIフォント取得
			int epNo = UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;
			// The number is followed by the image-font glyph registered for "pt"; eventPoint 120
			// shows as "120" plus that glyph. Requires m_rpltxtEventPoint to be assigned.
			m_rpltxtEventPoint.uiText.text = eventPoint.ToString() + (char)epNo;
		}

		/// <summary>バーの演出を再生します</summary>
		public void PlayProgress(int _st, int _ed)
		{
			if (m_absLytBar != null)
			{
				m_absLytBar.StartSiblingAnimGoStop(_st, _ed);
			}
		}

		/// <summary>プログレスバー演出中か.</summary>
		public bool IsPlayProgress()
		{
			// Reports false when the bar view was not found.
			var ret = false;
			if (m_absLytBar != null)
			{
				ret = m_absLytBar.IsPlaying();
			}
			return ret;
		}

		/// <summary>タップガイド表示状態を適用</summary>
		public void SetVisibleTapGuide(bool _isVisible)
		{
			if (m_viewTapGuide != null)
			{
				// A missing tap guide view makes this a no-op.
				m_viewTapGuide.enabled = _isVisible;
			}
		}

		/// <summary>スクリーンタップ可能判定をセット</summary>
		public void SetEnableScreenTap(bool _isEnable)
		{
			m_isEnableScreenTap = _isEnable;
		}

		/// <summary>スクリーンタップコールバック</summary>
		public void OnClick_ScreenTap()
		{
			if (onClickScreenTap != null)
			{
				onClickScreenTap();
			}
		}
	}
}
