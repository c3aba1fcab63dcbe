/*
 * Drives the mission menu screen. While the screen is open, talk playback is paused. Setup wires
 * the view's close and tab callbacks. The entry transition runs in stages (main, rebuild, sub),
 * and each stage waits on the view's busy flags before the next starts. Tab switches block touch
 * input until the view finishes refreshing, and exit refetches user status so the common menu is
 * updated before the base exit runs.
 */
namespace LandeLor.Game.Dy {
    using System.Collections;
    using System.Collections.Generic;
	using UnityEngine;
    using LandeLor.Net;
    using LanbeTix;
    using LanbeTix.Gfx;

    public class Mission : WindowMenuBase {

        /// <summary>
        /// ミッション画面用の View
        /// </summary>
        /// <value>ミッションの View</value>
        MssnView m_view = null;
        /// <summary>
        /// Casts the inherited m_menuView to MssnView on first use and caches it; if the cast gives
        /// null, the cast is retried on every access.
        /// </summary>
        MssnView myView {
            get {
                if (m_view == null) {
                    m_view = m_menuView as MssnView;
                }
                return m_view;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected override IEnumerator ExecuteSetup()
        {
            yield return StartCoroutine(base.ExecuteSetup());

            // 戻るボタンのコールバック設定
            myView.onClickClose = this.OnClick_Back;

            // タブのコールバック設定
            myView.onClickTab = OnClick_Tab;
        }

        /// <summary>
        /// 開始時設定.
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected override IEnumerator ExecuteStart()
        {
            // Paired with ExecuteEnd, which clears the same flag, so the pause lasts exactly as
            // long as the screen.
            DyScene.Instance.TalkManager.IsPause = true;
            yield break;
        }

        /// <summary>
        /// 終了時設定.
        /// </summary>
        /// <returns>IEnumerator</returns>
        protected override IEnumerator ExecuteEnd()
		{
            DyScene.Instance.TalkManager.IsPause = false;

            yield break;
        }

        /// <summary>
        /// The rebuild never overlaps the main appear animation, and the sub part appears only
        /// after the rebuilt list has finished refreshing.
        /// </summary>
        protected override IEnumerator ExecuteEntryTransition()
        {
            // メインをアピール
            myView.AppearMain();

            // 処理完了待ち
            while (myView.isPlayTransition) yield return null;

            // リビルド
            myView.Rebuild(true);

            // 処理完了待ち
            while (myView.isRefreshing) yield return null;

            // サブをアピール
            myView.AppearSub();

            // 処理完了待ち
            while (myView.isPlayTransition) yield return null;
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            // The whole update is skipped when there is no common menu. The NetUserStatus request
            // is awaited first, so the three Update calls read the newly fetched data.
            if (DyScene.Instance.CommonMenu != null)
            {
                // 共通メニューの情報を更新
                yield return StartCoroutine(Co_RequestNet(new NetUserStatus()));
                DyScene.Instance.CommonMenu.UpdateAttention();
                DyScene.Instance.CommonMenu.UpdateBadges();
                DyScene.Instance.CommonMenu.UpdateUserInfo();
            }
            yield return StartCoroutine(base.ExecuteExitTransition());
        }

        IEnumerator Co_SwitchTab(MssnView.Mode _mode) {

            // Touch application for slot 1 stays off until the refresh completes, and the same
            // slot is turned back on afterwards.
            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

            myView.Refresh(_mode);

            while (myView.isRefreshing) yield return null;

            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
        }

        /// <summary>
        /// 「受け取る」ボタンのクリック
        /// </summary>
        public void OnClick_Recieve (int _missionID, int _missionType) {
        }

        /// <summary>
        /// タブが押された時の処理.
        /// </summary>
        public void OnClick_Tab(MssnView.Mode _mode) {
            StartCoroutine(Co_SwitchTab(_mode));
        }

        public override void OnClick_Back() {
            this.ExitTransitionByChild();
        }
    }
}
