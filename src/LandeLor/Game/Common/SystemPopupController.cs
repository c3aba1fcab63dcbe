/*
 * Shows the shared system popup for a fixed set of error kinds, each described by a table entry
 * holding its message label, text builder, button layout and captions. The public OpenPopup_*
 * methods first fill the two-slot click and close handler arrays, then OpenPopup builds the text
 * and wires PopupOnClick and PopupOnClosed to the window. When a button is pressed or the window
 * closes, those wrappers detach themselves and dispatch to the handler stored for the pressed
 * button's index.
 */
using System;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Common
{
    //=================================================================================
    //! @brief システムポップアップコントローラー
    //=================================================================================
    public class SystemPopupController : Singleton<SystemPopupController>, IDisposable
    {
        /// <summary>
        /// Values index mList directly, so their order must match the order of the Add calls in the
        /// constructor; there are fourteen of each.
        /// </summary>
        public enum Type
        {
            TimeOut = 0,

            NetFail,

            FileFail,

            AppUpdate,

            Maintenance,

            ServiceEnd,

            Unavailable,

            SessionExpired,

            DoubleLogin,

            ResumeTimeout,

            ClientVersion,

            ResetRequest,

            AbnormalCode,
                       
            WWWFileFail,
        }

        /// <summary>
        /// One row of the popup table. The defaults give a two-button window captioned Title and
        /// Retry that closes on button click, which is what TimeOut and NetFail use.
        /// </summary>
        private class Action
        {
            public Action(string la, Func<string, string> ms, bool ecc = true, PopupWindow.ButtonType bt = PopupWindow.ButtonType.Double, PopupWindow.ButtonTextType btt1 = PopupWindow.ButtonTextType.Title, PopupWindow.ButtonTextType btt2 = PopupWindow.ButtonTextType.Retry)
            {
                msgLabel = la;
                makeString = ms;
                buttonType = bt;
                // Always two captions, indexed by button; single-button entries still fill the
                // second slot.
                buttonTexts = new PopupWindow.ButtonTextType[2];
                buttonTexts[0] = btt1;
                buttonTexts[1] = btt2;
                enableClickClose = ecc;
            }

            /// <summary>
            /// May be null for entries whose builder ignores the label.
            /// </summary>
            public String msgLabel;
            /// <summary>
            /// Receives msgLabel and returns the final body text that OpenPopup shows.
            /// </summary>
            public Func<string, string> makeString;

            public PopupWindow.ButtonType buttonType;
            public PopupWindow.ButtonTextType[] buttonTexts;
            public bool enableClickClose;
        };

        private List<Action> mList;

        /// <summary>
        /// Indexes 0 and 1 correspond to the popup's two buttons. Every OpenPopup_* method
        /// overwrites all four slots before opening, so handlers from an earlier popup never carry
        /// over.
        /// </summary>
        private System.Action[] mOnClick = new System.Action[2];
        private System.Action[] mOnClosed = new System.Action[2];

        //=================================================================================
        //! @brief コンストラクタ
        //=================================================================================
        public SystemPopupController()
        {
            // Capacity is the enum count, and the list is filled in enum order so that
            // mList[(int)Type.X] is the entry for X.
            mList = new List<Action>(Utility.EnumCount<Type>());

            // タイムアウト
            mList.Add(new Action(
                "system_net_timeout",
                MakeStringDefault));

            // 接続不調
            mList.Add(new Action(
                "system_net_failed",
                MakeStringNetFailed));

            // ファイルダウンロード失敗
            mList.Add(new Action(
                "system_file_failed",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // アップデート
            mList.Add(new Action(
                "system_app_update",
                MakeStringDefault,
                false,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Yes,
                PopupWindow.ButtonTextType.Retry));

            // メンテナンス
            mList.Add(new Action(
                null,
                MakeStringService,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Yes,
                PopupWindow.ButtonTextType.Retry));

            // サービス提供時間外
            mList.Add(new Action(
                null,
                MakeStringService,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Yes,
                PopupWindow.ButtonTextType.Retry));

            // アカウント利用不可
            mList.Add(new Action(
                "system_user_unavailable",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // セッション切れ
            mList.Add(new Action(
                "system_session_expired",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // セッション切れ（重複ログイン）
            mList.Add(new Action(
                "system_double_login_error",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // レジューム時のセッションタイムアウト
            mList.Add(new Action(
                "system_resume_timeout",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // クライアントバージョンエラー
            mList.Add(new Action(
                "system_client_version",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // リセット要請
            mList.Add(new Action(
                "system_reset_request",
                MakeStringDefault,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // サーバステータスコードが異常な場合のエラー
            mList.Add(new Action(
                "system_abnormal_code",
                MakeStringNetFailed,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.Title,
                PopupWindow.ButtonTextType.Retry));

            // Wwwで失敗する場合のポップアップ
            mList.Add(new Action(
                "system_wwwfile_failed",
                MakeStringWWWFail,
                true,
                PopupWindow.ButtonType.Single,
                PopupWindow.ButtonTextType.OK,
                PopupWindow.ButtonTextType.Retry));
        }

        //=================================================================================
        //! @brief デストラクタ
        //=================================================================================
        public void Dispose()
        {
        }

        //=================================================================================
        //! @brief テキストを作成
        //=================================================================================
        private string MakeStringWWWFail(string label)
        {
            // Reads message 0 of the label from the system bank, the same lookup as
            // MakeStringDefault.
            var mb = Singleton<MessageManager>.Instance.GetBank("system");

            string msg = mb.GetMessageByLabel(label, 0);

            return msg;
        }

        //=================================================================================
        //! @brief テキストを作成（デフォルト）
        //=================================================================================
        private string MakeStringDefault(string label)
        {
            var mb = Singleton<MessageManager>.Instance.GetBank("system");
            return mb.GetMessageByLabel(label, 0);
        }

        //=================================================================================
        //! @brief 通信エラー用テキストを作成
        //=================================================================================
        private string MakeStringNetFailed(string label)
        {
            var mb = Singleton<MessageManager>.Instance.GetBank("system");
            string msg = mb.GetMessageByLabel(label, 0);

            // Fills the {0} placeholder with NetState.returnCode as an integer and drops a
            // trailing "\n{1}" line. A message "Error {0}\n{1}" with code 503 becomes "Error 503".
            // NetFail and AbnormalCode use this builder.
            msg = msg.Replace("{0}", ((int)NetState.returnCode).ToString());
            msg = msg.Replace("\n{1}", string.Empty);

            return msg;
        }

        //=================================================================================
        //! @brief サービス提供時間外用テキストを作成
        //=================================================================================
        private string MakeStringService(string label)
        {
            // The label is unused. Maintenance and ServiceEnd register a null label and show
            // NetState.serviceText as is.
            return NetState.serviceText;
        }

        //=================================================================================
        //! @brief ポップアップボタン押下時のコールバック
        //!@param index ボタンのインデックス
        //=================================================================================
        private void PopupOnClick(int index)
        {
            // The window's click hook is detached before dispatch, so one opening delivers at most
            // one click to mOnClick.
            GameManager.Instance.systemPopup.onClick = null;

            if (mOnClick[index] != null)
            {
                // index is the pressed button and selects slot 0 or 1; an empty slot makes the
                // click a no-op here.
                mOnClick[index]();
            }
        }

        //=================================================================================
        //! @brief ポップアップクローズのコールバック
        //=================================================================================
        private void PopupOnClosed()
        {
            // Detached first so the close hook runs once per opening.
            GameManager.Instance.systemPopup.onClosed = null;

            //タップされたボタンに応じて処理する
            int click_button = GameManager.Instance.systemPopup.clickButtonIndex;
            // The button that closed the window chooses the handler. For OpenPopup_Title, slot 0
            // returns to the title; for OpenPopup_TitleRetry, slot 1 runs the retry action.
            if (mOnClosed[click_button] != null)
            {
                // Indicator tips are hidden only when a close handler ran; closing through an
                // empty slot leaves them as they are.
                mOnClosed[click_button]();


                //IndicatorのTipsツールチップを非表示にする
                Singleton<IndicatorController>.Instance.HideTips();
            }
        }

        //=================================================================================
        //! @brief ポップアップクローズのコールバック
        //=================================================================================
        private void PopupOnClosed_Title()
        {
            GameManager.Instance.systemPopup.onClosed = null;

            // Starts RestartController's guarded fade transition; any clear callback registered
            // there runs inside it.
            RestartController.GoToTitle();
        }

        //=================================================================================
        //! @brief アプリアップデート時の選択ボタンのコールバック
        //=================================================================================
        private void PopupOnClick_AppUpdate()
        {
            // Installed as button 0's click handler by OpenPopup_AppUpdate; that popup gets no
            // close handler.
            GameManager.OpenURL(NetController.applicationURL);
        }

        //=================================================================================
        //! @brief エラーポップアップの表示
        //!@param pt エラー種類
        //=================================================================================
        private void OpenPopup(Type pt)
        {
            // Direct index into the table, so a Type value outside the fourteen entries throws
            // here.
            var a = mList[(int)pt];

            // The entry's builder decides how the label is used: three builders look it up in the
            // system message bank and MakeStringService ignores it.
            string text = a.makeString(a.msgLabel);

            var w = GameManager.Instance.systemPopup;
            // Body style with the entry's one or two buttons, captions given in button order.
            w.SetupWindowStyle(PopupWindow.WindowType.Body, a.buttonType);
            w.SetupButtonText(
                    a.buttonTexts[0],
                    a.buttonTexts[1]
            );
            w.SetupText(null, text);
            // Only the AppUpdate entry sets this to false.
            w.enableButtonClickClose = a.enableClickClose;

            // The wrappers, not the caller's handlers, are installed, so dispatch always goes
            // through mOnClick and mOnClosed as set just before this call.
            w.onClick = PopupOnClick;
            w.onClosed = PopupOnClosed;

            w.Open();
        }

        //=================================================================================
        //! @brief エラーポップアップを単体で表示
        //!@param エラー種類
        //=================================================================================
        public void OpenPopup_Single(Type pt)
        {
            // Clears every handler, so no button triggers a follow-up action from this class.
            mOnClick[0] = null;
            mOnClick[1] = null;
            mOnClosed[0] = null;
            mOnClosed[1] = null;

            OpenPopup(pt);
        }

        //=================================================================================
        //! @brief エラーポップアップ（アプリアップデート）を表示
        //=================================================================================
        public void OpenPopup_AppUpdate()
        {
            // Button 0 opens NetController.applicationURL. AppUpdate is a single-button entry and
            // the only one with enableClickClose false.
            mOnClick[0] = PopupOnClick_AppUpdate;
            mOnClick[1] = null;
            mOnClosed[0] = null;
            mOnClosed[1] = null;

            OpenPopup(Type.AppUpdate);
        }

        //=================================================================================
        //! @brief エラーポップアップをタイトル遷移リトライ付で表示
        //!@param    pt  ポップアップタイプ
        //!@param    retryAction 選択ボタン押下時のコールバック
        //=================================================================================
        public void OpenPopup_TitleRetry(Type pt, System.Action retryAction)
        {
            mOnClick[0] = null;
            mOnClick[1] = null;
            // Closing via button 0 returns to the title and closing via button 1 runs retryAction;
            // a null retryAction makes button 1 do nothing here.
            mOnClosed[0] = PopupOnClosed_Title;
            mOnClosed[1] = retryAction;

            OpenPopup(pt);
        }

        //=================================================================================
        //! @brief エラーポップアップをタイトル遷移付で表示
        //!@param ポップアップタイプ
        //=================================================================================
        public void OpenPopup_Title(Type pt)
        {
            mOnClick[0] = null;
            mOnClick[1] = null;
            // Only button 0 has a close action, and it returns to the title.
            mOnClosed[0] = PopupOnClosed_Title;
            mOnClosed[1] = null;

            OpenPopup(pt);
        }

        //=================================================================================
        //! @brief ポップアップが表示されているかのフラグゲッター
        //=================================================================================
        public bool isShowing
        {
            get
            {
                // Reads the shared window's visibility directly; this class keeps no open state of
                // its own.
                return GameManager.Instance.systemPopup.visible;
            }
        }
    }
}
