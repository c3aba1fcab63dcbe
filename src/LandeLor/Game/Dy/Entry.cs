/*
 * Shows the user's mail address, shiftCode and shiftPassword, and lets the user register a mail
 * address or issue a new password. Each action turns off touch application, sends its request
 * through NetController and, on a zero return code, reloads the view from the user database and
 * turns touch back on. Logic failures go to OnCallback_NetExceptionFail, which waits for the
 * request to complete and shows an error popup for the two return codes it handles before turning
 * touch back on. The entry transition refreshes the view first, then plays its main and sub appear
 * animations one after the other.
 */
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 引き継ぎ登録画面.
    /// </summary>
    public class Entry : MenuBase
    {
        /// <summary>
        /// ビュー.
        /// </summary>
        private EntryView m_myView = null;

        /// <summary>
        /// ビュー.
        /// </summary>
        private EntryView myView
        {
            get
            {
                if (m_myView == null)
                {
                    m_myView = m_menuView as EntryView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// セットアップ処理.
        /// </summary>
        protected override IEnumerator ExecuteSetup()
        {
            // The view callbacks are hooked once, after the base setup finishes.
            yield return StartCoroutine(base.ExecuteSetup());

            //コールバック登録
            myView.onClickEntryMailAddress = OnClick_EntryMailAddress;
            myView.onClickIssuePassword = OnClick_IssuePassword;
        }

        /// <summary>
        /// 開始トランジション処理.
        /// </summary>
        protected override IEnumerator ExecuteEntryTransition()
        {
            yield return StartCoroutine(Co_Refresh());

            // The common menu's slide manager appears alongside the main view; main and sub then
            // animate in sequence, each waiting until isPlayTransition clears.
            var comMenu = DyScene.Instance.CommonMenu4Menu;
            var csm = comMenu.slideMgr;
            csm.Appear(null);
            myView.AppearMain();
            while (myView.isPlayTransition)
            {
                yield return null;
            }

            myView.AppearSub();
            while (myView.isPlayTransition)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 更新.
        /// </summary>
        /// <returns>The refresh.</returns>
        private IEnumerator Co_Refresh()
        {
            UserData udb = Database.Instance.user;
            // Reads the values straight from the user database, so the view shows whatever the
            // database holds when this is called.
            myView.Refresh(udb.mailAddress, udb.shiftCode, udb.shiftPassword);

            while (myView.isRefreshing)
            {
                yield return null;
            }
        }

        /// <summary>
        /// メールアドレス登録.
        /// </summary>
        private IEnumerator Co_EntryMailAddress(string _mailAddress)
        {
            MenuTouchManager menuTouchMan = MenuTouchManager.Instance;
            // Touch application index 1 is turned off for the request; it comes back on below on
            // success, or through Co_NetExceptionFail for the return codes it handles.
            menuTouchMan.SetEnableApply(1, false);

            var net = new NetUserRegistMail();
            net.reqMailAddress = _mailAddress;
            // Logic failures are routed to OnCallback_NetExceptionFail instead of this coroutine.
            net.exceptionFailCallback = OnCallback_NetExceptionFail;
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));

            // Only a zero returnCode counts as success here, and the view is reloaded before touch
            // is turned back on.
            if (net.returnCode == 0L)
            {
                yield return StartCoroutine(Co_Refresh());
                MenuTouchManager.Instance.SetEnableApply(1, true);
            }
        }

        /// <summary>
        /// パスワード発行.
        /// </summary>
        private IEnumerator Co_IssuePassword()
        {
            MenuTouchManager menuTouchMan = MenuTouchManager.Instance;
            menuTouchMan.SetEnableApply(1, false);

            // No input is needed; the same success handling as for mail registration follows.
            var net = new NetAuthSetAccountShiftPass();
            net.exceptionFailCallback = OnCallback_NetExceptionFail;
            yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));

            if (net.returnCode == 0L)
            {
                yield return StartCoroutine(Co_Refresh());
                MenuTouchManager.Instance.SetEnableApply(1, true);
            }
        }

        /// <summary>
        /// コルーチン：通信で HTTP OK != Logic OK 系の処理.
        /// </summary>
        /// <param name="net">通信に使用したクラス.</param>
        /// <returns>IEnumerator</returns>
        protected virtual IEnumerator Co_NetExceptionFail(NetBase net)
        {
            // Waits until NetController reports completion before it reacts to the return code.
            while (!NetController.Instance.isCompleted)
            {
                yield return null;
            }

            // Return codes other than MAIL_NO_GOOD and ACCOUNT_SHIFT_MAIL_ERROR fall through with
            // no popup.
            switch ((NetConst.ReturnCode)net.returnCode)
            {
                case NetConst.ReturnCode.MAIL_NO_GOOD:
                    {
                        // Touch stays off while the single-button popup shows a title and body
                        // from the common message bank, and it is turned back on once the popup is
                        // no longer visible.
                        MenuTouchManager.Instance.SetEnableApply(1, false);

                        //メールアドレスが正しくない旨のポップアップ表示して終了.
                        MessageBank msgBankCommon = Singleton<MessageManager>.Instance.GetBank("common");
                        PopupWindow sysPop = GameManager.Instance.systemPopup;
                        sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
                        sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                        sysPop.SetupText(msgBankCommon.GetMessageByLabel("net_error_title", 0), msgBankCommon.GetMessageByLabel("net_error_mail_no_good", 0));
                        sysPop.Open();

                        //ポップアップ表示待ち.
                        while (sysPop.visible)
                        {
                            yield return null;
                        }

                        MenuTouchManager.Instance.SetEnableApply(1, true);

                        //終了間際.
                        yield break;
                    }
                // Same flow as above, using the account shift mail message.
                case NetConst.ReturnCode.ACCOUNT_SHIFT_MAIL_ERROR:
                    {
                        MenuTouchManager.Instance.SetEnableApply(1, false);

                        //引き継ぎメールのエラー旨のポップアップ表示して終了.
                        MessageBank msgBankCommon = Singleton<MessageManager>.Instance.GetBank("common");
                        PopupWindow sysPop = GameManager.Instance.systemPopup;
                        sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
                        sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                        sysPop.SetupText(msgBankCommon.GetMessageByLabel("net_error_title", 0), msgBankCommon.GetMessageByLabel("net_error_account_shift_mail", 0));
                        sysPop.Open();

                        //ポップアップ表示待ち.
                        while (sysPop.visible)
                        {
                            yield return null;
                        }

                        MenuTouchManager.Instance.SetEnableApply(1, true);

                        //終了間際.
                        yield break;
                    }
            }
        }

        /// <summary>
        /// メールアドレス登録クリック.
        /// </summary>
        public void OnClick_EntryMailAddress()
        {
            MessageBank msgBankDay = Singleton<MessageManager>.Instance.GetBank("day");

            // doInput and inputText are captured by the lambdas below, so they outlive this method
            // and carry the popup's result to onClosed.
            bool doInput = false;
            string inputText = string.Empty;

            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Input, PopupWindow.ButtonType.Double);
            // The buttons are given as No then Yes, so index 1 in onClick is Yes.
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupInputTextStyle(PopupWindow.InputTextType.Long, 0, PopupWindow.InputFieldContentType.Standard);
            sysPop.SetupInputText(string.Empty);
            sysPop.SetupText(
                msgBankDay.GetMessageByLabel("ENTRY_INPUT_MAIL_ADDRESS_TITLE", 0),
                msgBankDay.GetMessageByLabel("ENTRY_INPUT_MAIL_ADDRESS_MESSAGE", 0),
                msgBankDay.GetMessageByLabel("ENTRY_INPUT_MAIL_ADDRESS_INSTRUCTIONS", 0));
            // Keeps the latest edited text, which is what gets sent; it stays an empty string if
            // nothing is edited.
            sysPop.onEditedInputText = (_inpTxt) =>
                {
                    inputText = _inpTxt;
                };

            sysPop.onClick = (int _idx) =>
                {
                    // The system popup is shared, so each handler clears itself and does not fire
                    // for a later popup.
                    sysPop.onEditedInputText = null;
                    sysPop.onClick = null;

                    doInput = (_idx == 1);
                };

            // The request starts only after the popup has closed, and only when Yes was chosen.
            sysPop.onClosed = () =>
                {
                    sysPop.onClosed = null;
                    if (doInput)
                    {
                        StartCoroutine(Co_EntryMailAddress(inputText));
                    }
                };

            sysPop.Open();
        }

        /// <summary>
        /// パスワード発行　クリック.
        /// </summary>
        public void OnClick_IssuePassword()
        {
            StartCoroutine(Co_IssuePassword());
        }

        /// <summary>
        /// サーバの結果を受けて、処理を先に進めるかどうか.
        /// </summary>
        /// <param name="request">リクエスト.</param>
        public void OnCallback_NetExceptionFail(UrlRequest request)
        {
            // The cast to NetBase gives access to returnCode, and the handler is started as a
            // coroutine because it waits on the controller and on the popup.
            StartCoroutine(Co_NetExceptionFail(request as NetBase));
        }
    }
}
