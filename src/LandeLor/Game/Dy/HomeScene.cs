/*
 * Home scene transitions. Entering starts DyScene's home entry, unpauses the talk manager, runs
 * the notices in Co_Notify and then waits for the common menu to slide in. Leaving slides the menu
 * out if it is open, and after the transition the scene waits for DyScene.LeaveHome. Co_Notify
 * does nothing during the tutorial or in app mode. Otherwise it shows post-tutorial campaign
 * messages once, opens the information web view at most once per 86400 seconds using a time stored
 * in PlayerPrefs, and then runs the active-event item and information notifications one after the
 * other.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class HomeScene : TransitionRoot
	{
	#region overrideMethod
		/// <summary>
		/// トランジションにより開始する処理
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
            // 演出中止を解除
            StartCoroutine(DyScene.Instance.EnterHome());
            // EnterHome is started without being awaited, so it runs alongside the notices that
            // follow.
            DyScene.Instance.TalkManager.IsPause = false;

            // 通知
			yield return StartCoroutine(Co_Notify());

            // メニュー表示
            CommonMenuSlideManager slideMgr = DyScene.Instance.CommonMenu.slideMgr;

            // The slide-in reports completion only through its callback, so a local flag is set
            // there and polled each frame.
            bool isAppeared = false;
            slideMgr.Appear(() =>
            {
                isAppeared = true;
            });
            while (isAppeared == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// ユーザー操作の受付を終了する処理
        /// </summary>
        protected override IEnumerator ExecuteExitTransition()
        {
            CommonMenuSlideManager slideMgr = DyScene.Instance.CommonMenu.slideMgr;
            // The slide-out is awaited only when the menu is open; otherwise there would be no
            // completion to wait for.
            if (slideMgr.isOpenMenu)
            {
                bool isLeaved = false;
                slideMgr.Leave(() =>
                {
                    isLeaved = true;
                });
                while (isLeaved == false)
                {
                    yield return null;
                }
            }
        }

		/// <summary>
		/// 遷移後の処理
		/// </summary>
		protected override IEnumerator ExecutePostTransition()
		{
			yield return StartCoroutine(DyScene.Instance.LeaveHome());
        }
    #endregion // overrideMethod

    #region privateMethod
        private IEnumerator Co_Notify()
        {
			//***********************************
			// チュートリアル中は通知をしない処理
			while (TutorialManager.IsValid) {
				// Used as a single check: the loop body exits the coroutine the first time it
				// runs.
				yield break;
			}
			//***********************************
			//***********************************
			// ゲストログイン起動中は通知をしない処理
			if (GameManager.IsAppMode()) {
				yield break;
			}
			//***********************************
			// チュートリアル終了から、再ログインして最初の画面を表示した場合
			SchoolDatabase sdb = Database.Instance.school;
			if( sdb.isNotifyTutorialFinish ){
				// Cleared before any popup is shown, so these messages appear only on the first
				// home entry after the flag was set.
				sdb.isNotifyTutorialFinish = false;

				MessageBank advertiseMessageBank = null;
				if (Singleton<MessageManager>.Instance.IsExistBank("day") == true) {
					advertiseMessageBank = Singleton<MessageManager>.Instance.GetBank("day");

					// Each label is used only if it exists in the "day" bank with a non-empty
					// text, so zero, one or two popups follow.
					List<string> msgList = new List<string>();
					string msg = string.Empty;
					string advertiseMessageLabel = null;
					advertiseMessageLabel = "advanced_registration_campaign_window_message"; //事前登録メッセージ用ラベル
					if (advertiseMessageBank.IsExist(advertiseMessageLabel) == true) {
						msg = advertiseMessageBank.GetMessageByLabel(advertiseMessageLabel);
						if( string.IsNullOrEmpty(msg) == false ){							
							msgList.Add(msg);
						}
					}
					advertiseMessageLabel = "start_dash_campaign_window_message";			//ダッシュ購入セール用ラベル
					if (advertiseMessageBank.IsExist(advertiseMessageLabel) == true) {
						msg = advertiseMessageBank.GetMessageByLabel(advertiseMessageLabel);
						if( string.IsNullOrEmpty(msg) == false ){
							msgList.Add(msg);
						}
					}

					for( int i = 0; i < msgList.Count; i++ ){
						//システムポップアップ
						while( GameManager.IsFading() == true ){
							yield return null;
						}
						GameManager.Instance.systemPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
						GameManager.Instance.systemPopup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
						GameManager.Instance.systemPopup.SetupText("", msgList[i]);
						GameManager.Instance.systemPopup.Open();

						while (GameManager.Instance.systemPopup.visible) {
							yield return null;
						}
					}
				}
			}

            // 前回通知時の時刻を取得し、1日過ぎているかをチェックしお知らせを表示
            string prevTimeStr = PlayerPrefs.GetString("NotifyInfoTime", "0");
            long prevTime;
            // An unparsable stored value leaves prevTime at 0, and the default "0" does the same,
            // so the difference is large and the page is shown.
            Int64.TryParse(prevTimeStr, out prevTime);
            long current = Utility.GetCurrentUnixTime();
            long diff = current - prevTime;
            // 86400 is the number of seconds in 24 hours: with prevTime 1000, a current time of
            // 87400 shows the page, while 87399 does not.
            if (diff >= 86400L)
            {
                // The new time is saved before the web view opens, so the next check counts from
                // this moment.
                PlayerPrefs.SetString("NotifyInfoTime", current.ToString());
                PlayerPrefs.Save();

                while (GameManager.IsFading())
                {
                    yield return null;
                }

                DyUtility.ExecuteWebView(DyUtility.GetInfomationURL(), DyScene.Instance.TalkManager.NoticeCallback);
			}

			// アクティブイベントのアイテム獲得
			bool doneNotifyActiveEvent = false;
			// Each TryNotify reports completion only through its callback; the loop below waits on
			// that before the next notification starts.
			NotifyActiveEventItemWindow.TryNotify(
				()=>
				{
					doneNotifyActiveEvent = true;
				}
			);

			while (doneNotifyActiveEvent == false)
			{
				yield return null;
			}

            bool doneNotifyInfo = false;
            NotifyInfoWindow.TryNotify(
                ()=>
                {
                    doneNotifyInfo = true;
                }
            );

            while (doneNotifyInfo == false)
            {
                yield return null;
            }
        }
    #endregion // privateMethod
    }
}
