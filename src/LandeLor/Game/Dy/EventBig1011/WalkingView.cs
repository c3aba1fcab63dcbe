/*
 * Drives the event's walking screen. On restart it loads one character list item per serialized
 * anchor plus a message frame, then resets the event point, takoyaki count and bonus time display.
 * The caller sets eventPoint, haveCard, bonusTimeEndDate and the party through SetMember, then
 * calls Refresh to push them to the UI. For a positive end date, Refresh also starts a per-frame
 * countdown coroutine. Button presses and screen taps are forwarded through the onClickBack,
 * onClickShooting and onClickScreenTap actions; screen taps are polled in Update only after
 * SetEnableScreenTap(true). Co_Clear frees the loaded prefabs and stops the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx; // Layout, TexUVListManager, ViewBase ...

namespace LandeLor.Game.Dy.EventBig1011
{
	public class WalkingView : UIObject
	{
		[UnityEngine.SerializeField]
		private RectTransform 	m_attachMessage  = null;			// メッセージフレーム位置情報.

		[UnityEngine.SerializeField]
		private List<RectTransform> m_attachCharaList = null;

		[SerializeField]
		private ManualNumberDigit m_uiEventPoint = null;			// [DB]イベントポイント数

		[SerializeField]
		private ManualNumberDigit m_uiHaveCard = null;				// [DB]「たこやき」がいくつ入ってるか

		[SerializeField]
		private Text m_uiBonusTime = null;							// [DB]ボーナスタイム文言

		private List<CmnCharaListItem> m_charaItemList = null;
		/// <summary>
		/// Filled by SetMember; Refresh shows entry N in slot N.
		/// </summary>
		private System.Collections.Generic.List<CharacterData> m_memberCharaDataList = new System.Collections.Generic.List<CharacterData>();

		/** [DB]メッセージフレームのプレハブ */
		private MessageFrame 	m_msgFrame 			= null;

		/** [DB]ボーナスタイム終了時間のテキスト. */
		private ViewBase m_viewBonusTimeRoot = null;

		/** [DB]タップガイド表示プレート. */
		private ViewBase m_viewTapGuide = null;

		/** タップ待ち受け事項を有効にするか */
		private bool m_isEnableScreenTap = false;


		/** 表示制御 */
		private bool m_isVisible = false;

		/** 戻るボタンを押した */
		public System.Action onClickBack{ get; set; }

		/** 射撃ボタンを押した */
		public System.Action onClickShooting{ get; set; }

		/** 画面タップを押した */
		public System.Action onClickScreenTap{ get; set; }

		/** レイアウトのデシリアライズ. */
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			m_animInOutAbs = layout.FindViewByExId( "root_ptr_chara" ) as AbsoluteLayout;
			m_viewBonusTimeRoot = layout.FindViewByExId("root_ptr_bonus_time") as ViewBase;
			m_viewTapGuide = layout.FindViewByExId("root_ptr_msg") as ViewBase;

			return true;
		}

		/** 描画更新処理前.	ButtonのPointer判定前に呼ばれます */
		protected override void Update()
		{
			// Screen taps are detected only while enabled through SetEnableScreenTap, and
			// Co_Restart turns this off again.
			if (!m_isEnableScreenTap)
			{
				return;
			}

			// タッチしたか.
			if (!Utility.IsPointerOverGameObject())
			{
				// Only the first touch is examined.
				TouchInfo touchInfo = InputManager.Instance.GetTouchInfo (0);

				if (null != touchInfo && DyConst.IsTap(touchInfo))
				{
					OnClick_ScreenTap();
				}
			}
		}

		/** リスタート. */
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// The character items and the message frame finish loading before the display reset
			// below, and the refresh count stays raised until both are done.
			yield return StartCoroutine(Co_SetupCharaItem());
			yield return StartCoroutine(Co_SetupMessageFrame());


			// 表示情報をリセットしておく.
			m_isEnableScreenTap = false;
			m_isVisible = false;
			eventPoint = 0;
			haveCard = 0;
			bonusTimeEndDate = 0;
			m_uiEventPoint.SetNumber(eventPoint, false);
			m_uiHaveCard.SetNumber(haveCard, false);
			m_uiBonusTime.text = string.Empty;
			m_viewBonusTimeRoot.enabled = false;
			SetVisibleTapGuide(false);


			SubRefreshCount();
		}

		/** クリア */
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_charaItemList != null)
			{
				for (int ii = 0; ii < m_charaItemList.Count; ++ii)
				{
					// Each item is freed under the same asset type it was loaded with.
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS , m_charaItemList[ii].gameObject));
				}
				m_charaItemList.Clear();
				m_charaItemList = null;
			}

			if( m_msgFrame != null)
			{
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.MessageFrame, m_msgFrame.gameObject ) );
				m_msgFrame = null;
			}

			if(m_workWatchBonus!=null)
			{
				// Stopping the countdown keeps it from writing to the bonus text after the screen
				// is cleared.
				StopCoroutine(m_workWatchBonus);
				m_workWatchBonus = null;
			}

			SubRefreshCount();
		}

		/** キャラアイテムを生成 */
		private IEnumerator Co_SetupCharaItem()
		{
			m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);
			for (int ii = 0; ii < m_attachCharaList.Count; ++ii)
			{
				CmnCharaListItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref (UIAssetManager.Type.CmnCharaListItemS, _loadObj =>
				{
					item = _loadObj.GetComponent<CmnCharaListItem> ();
				}, true));
				// Items are set up as non-touchable result entries that always show the condition.
				item.useType = CmnCharaListItem.UseType.Result;
				item.isForceShowCondition = true;
				item.showMode = DyConst.ParamDispMode.Condition;
				item.SetEnableTouch(false);

				m_charaItemList.Add(item);

				// 位置をつかんでる相手にセット
				RectTransform attachRT = m_attachCharaList[ii];
				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
				// The item is parented under its anchor's view so it takes that slot's position.
				DyUtility.SetParent(attachRT, attachAbs, item.rectTransform, false);
			}
		}

		/** メッセージフレームを生成 */
		private IEnumerator Co_SetupMessageFrame()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.MessageFrame, _loadObj =>
			{
				m_msgFrame = _loadObj.GetComponent<MessageFrame>();
			}, true));

			// 表示位置.
			m_msgFrame.SetFramePositionX(0);
			// The frame is centered horizontally and lined up vertically with the m_attachMessage
			// anchor.
			m_msgFrame.SetFramePositionY(m_attachMessage.localPosition.y);
		}

		/** 開始演出を初期化します */
		protected override IEnumerator Co_AppearMain()
		{
			// The flag is set before the base appear animation runs, so isVisible is already true
			// during it.
			m_isVisible = true;

			yield return StartCoroutine(base.Co_AppearMain());
		}

		/** 終了演出を初期化します */
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// まだ、アニメ中の可能性がある.
			bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
			if (doLeaveMsgFrame)
			{
				m_msgFrame.LeaveMain();
			}

			yield return StartCoroutine(base.Co_LeaveMain());

			if (doLeaveMsgFrame)
			{
				// Waiting on the frame's own leave transition keeps the transition count raised
				// until that transition ends too.
				while (m_msgFrame.isPlayTransition)
				{
					yield return null;
				}
			}

			// 表示制御.
			m_isVisible = false;

			SubTransitionCount();
		}




		/** メッセージフレーム */
		public MessageFrame msgFrame { get { return m_msgFrame; } }

		/** 表示中か */
		public bool isVisible { get { return m_isVisible; } }

		/** [PROP]表示するイベントポイント */
		public int eventPoint { get; set; }

		/** [PROP]読み込むたこやきの数 */
		public int haveCard { get; set; }

		/** [PROP]ボーナス期間終了時間 */
		public long bonusTimeEndDate { get; set; }

		/** [メソッド]メンバー情報を設定 */
		public void SetMember(List<LandeLor.Game.Common.CharacterData> _dataList)
		{
			m_memberCharaDataList.Clear();
			if (_dataList != null)
			{
				m_memberCharaDataList.AddRange(_dataList);
			}
		}

		/** 表示更新 */
		public void Refresh()
		{
			m_uiEventPoint.SetNumber(eventPoint, false);
			m_uiHaveCard.SetNumber(haveCard, false);

			// キャラ情報を設定
			for (int ii = 0; ii < m_charaItemList.Count; ++ii)
			{
				CmnCharaListItem item = m_charaItemList[ii];

				// Slots beyond the member count are hidden. With 4 slots and 3 members, the fourth
				// item is deactivated.
				if (ii < m_memberCharaDataList.Count)
				{
					CharacterData member = m_memberCharaDataList[ii];
					item.gameObject.SetActive(true);
					item.characterData = member;
					item.UpdateDisplay();
				}
				else
				{
					item.gameObject.SetActive(false);
				}
			}

			// ボーナスタイム用表示.
			if (bonusTimeEndDate > 0L)
			{
				// A running countdown is stopped and replaced, so only one coroutine writes the
				// text. A zero or negative end date leaves any running countdown and the bonus
				// root as they are.
				if (m_workWatchBonus != null)
				{
					StopCoroutine(m_workWatchBonus);
				}
				m_workWatchBonus = Co_WatchBonusTime ();
				StartCoroutine(m_workWatchBonus);
			}
		}

		/** ボーナスタイムを監視 */
		private IEnumerator m_workWatchBonus = null;
		private IEnumerator Co_WatchBonusTime()
		{
			long nowDate = Utility.GetCurrentUnixTime();
			string remainDateText = string.Empty;
			m_viewBonusTimeRoot.enabled = true;

			for (; ; )
			{
				// The remaining time is recomputed each frame from the current Unix time. With an
				// end of 1000 and a now of 940, the text is built from 60.
				long remainDate = bonusTimeEndDate - nowDate;
				if(remainDate<=0)
				{
					break;
				}

				remainDateText = DyUtility.GetRemainingTimeText(remainDate);
				if(m_uiBonusTime!=null)
				{
					m_uiBonusTime.text = remainDateText;
				}

				// 更新.
				yield return null;
				nowDate = Utility.GetCurrentUnixTime();
			}



			// Once the end date is reached, the bonus root is hidden and the handle cleared, so
			// Refresh and Co_Clear see no running countdown.
			m_viewBonusTimeRoot.enabled = false;
			m_workWatchBonus = null;
		}

		/** [M]タップガイド表示制御 */
		public void SetVisibleTapGuide(bool _isVisible)
		{
			// Does nothing when the layout had no root_ptr_msg view.
			if (m_viewTapGuide != null)
			{
				m_viewTapGuide.enabled = _isVisible;
			}
		}
		

		/** タップ待ち受け事項を有効にするかのセッター */
		public void SetEnableScreenTap(bool _isEnable){m_isEnableScreenTap=_isEnable;}


		/** 戻るボタンを押した時の処理 */
		public void OnClick_Back()
		{
			// WalkingViewBtnParts calls this when its Back button is decided.
			if (onClickBack != null)
			{
				onClickBack.Invoke ();
			}
		}

		/** 射撃ボタンを押した */
		public void OnClick_Shooting()
		{
			if(onClickShooting!=null)
			{
				onClickShooting.Invoke();
			}
		}

		/** 画面タップした */
		public void OnClick_ScreenTap()
		{
			if(onClickScreenTap!=null)
			{
				onClickScreenTap.Invoke();
			}
		}
	}
}
