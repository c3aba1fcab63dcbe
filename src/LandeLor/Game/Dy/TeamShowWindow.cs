/*
 * A menu window that shows another user's team and lets the player send that user a cheer comment.
 * Callers set the static config (userID, nickname) before the window starts. ExecuteStart launches
 * a network fetch of the friend team. The entry transition waits until that fetch is no longer
 * Working, then rebuilds the view and plays the main and then the sub appear animations. Touch
 * apply channel 1 is disabled while a request or the comment dialog runs and is re-enabled on
 * every way out. ExecuteEnd waits for the view refresh and player loading, then unloads the friend
 * animator and clears config.visible.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using LandeLor.Game.Common;
using LanbeTix;
using LandeLor.Core;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
    public class TeamShowWindow : WindowMenuBase
    {
        /// <summary>
        /// Character load info with a position number added.
        /// </summary>
        public class ModelLoadInfo : DyPlayerManager.CharaLoadInfo
        {
            public int positionNo = 0;
        }

        /// <summary>
        /// State of the friend team request started in ExecuteStart; Co_Execute polls it to know
        /// when it may build the view.
        /// </summary>
        private enum eNetResult
        {
            None,
            Working,
            Success,
            Fail,
        }

        /// <summary>
        /// Static, so one instance is shared by every window of this class and by whoever opens it.
        /// Defaults are userID -1, an empty nickname and not visible.
        /// </summary>
        public class Config
        {
            public Config()
            {
                userID = -1;
                nickname = string.Empty;
                visible = false;
            }

            public int userID { get; set; }
			public string nickname { get; set; }
			public bool visible { get; set; }

        }
        public static Config config = new Config();

        /// <summary>
        /// Starts as None, and Co_Execute waits only while it is Working. A Fail result lets the
        /// view build anyway, without team data.
        /// </summary>
        private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

        private int m_teamNo;
        private TeamData m_teamData;
        private TeamShowWindowView m_myView;
        private int m_userID = -1;
        /// <summary>
        /// Lazily casts the base class's view; stays null if that view is not a TeamShowWindowView.
        /// </summary>
        private TeamShowWindowView myView
        {
            get
            {
                if (null == m_myView)
                {
                    m_myView = m_menuView as TeamShowWindowView;
                }

                return m_myView;
            }
        }
        protected DyPlayerManager m_overridePlayerManager = null;
        /// <summary>
        /// An explicitly assigned manager wins over the scene's manager; with neither available
        /// this is null, and ExecuteEnd checks for that.
        /// </summary>
        public DyPlayerManager playerManager
        {
            get
            {
                if (m_overridePlayerManager != null)
                {
                    return m_overridePlayerManager;
                }
                if (DyScene.Instance != null)
                {
                    return DyScene.Instance.PlayerManager;
                }
                return null;
            }
            set
            {
                m_overridePlayerManager = value;
            }
        }

        protected override IEnumerator ExecuteSetup()
        {
            yield return StartCoroutine(base.ExecuteSetup());

			// The view's comment and close buttons are routed to this window only after base setup
			// has run.
			myView.cbClickComment = OnClickComment;
			myView.cbClickClose = OnClickClose;
        }


        protected override IEnumerator ExecuteStart()
        {
            yield return StartCoroutine(base.ExecuteStart());

			// Stays true until the very end of ExecuteEnd.
			config.visible = true;

            m_userID = config.userID;
			// Not awaited. StartCoroutine runs the request up to its first yield right away, so
			// the state is already Working when the entry transition begins polling.
			StartCoroutine(Co_RequestFriendTeam(m_userID));

            myView.SetPlayerManager(playerManager);
        }

        protected override IEnumerator ExecuteEntryTransition()
        {
            // Co_Execute runs on its own, so the entry transition itself finishes at once.
            StartCoroutine(Co_Execute());
            yield break;
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            yield return StartCoroutine(base.ExecuteExitTransition());
        }

        protected override IEnumerator ExecuteEnd()
        {
            // The view is cleared first, and then its refresh is awaited before anything is
            // unloaded.
            myView.Clear();

            while (myView.doRefreshing)
            {
                yield return null;
            }

            // The loading indicator is shown only if a load is actually running, and it is hidden
            // again once that load ends.
            if (playerManager != null && playerManager.IsLoading)
            {
                LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();
                while (playerManager.IsLoading)
                {
                    yield return null;
                }
                LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
            }

			if (playerManager != null) {
				playerManager.UnloadAnimator ((int)DyPlayerManager.eLoadCoroutineType.FRIEND);
			}
			yield return StartCoroutine(base.ExecuteEnd());

            // Cleared only after the base end sequence has completed.
            config.visible = false;
        }

        /// <summary>
        /// Reuses one TeamData instance and overwrites it with a copy of the database team at the
        /// given index.
        /// </summary>
        private void CreateTeamData(int _teamNo)
        {
            if (m_teamData == null) {
                m_teamData = new TeamData ();
            }
            var characterData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
            characterData.GetTeamDataByIndex_ (_teamNo).CopyTo (m_teamData);
        }

        private IEnumerator Co_Execute()
        {
            while (m_e_netresult_on_menu_start == eNetResult.Working)
            {
                yield return null;
            }

            myView.Rebuild();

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

        private IEnumerator Co_RequestFriendTeam(int _userID)
        {
            // Blocks touch application on channel 1 until the request resolves either way.
            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

            m_e_netresult_on_menu_start = eNetResult.Working;

            NetFormationGetFriendTeam net = new NetFormationGetFriendTeam(_userID);
            yield return StartCoroutine(Co_RequestNet(net));

            // On failure the view gets no team data, but input is still restored.
            if (!isLatestRequestNetSuccess)
            {
                m_e_netresult_on_menu_start = eNetResult.Fail;

                LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                yield break;
            }

            m_e_netresult_on_menu_start = eNetResult.Success;

			// The response object itself is handed to the view as its team data.
			this.myView.teamData = net;

            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
        }

        private IEnumerator Co_CheerCommentInner(int _userID, string _nickname)
        {
            // Non-positive IDs such as the default -1 end here, before input is disabled, so
            // nothing needs restoring.
            if (0 >= _userID)
            {
                yield break;
            }

            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

            var popup = LandeLor.Game.GameManager.Instance.systemPopup;
            var msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
            var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

            bool doRequest = false;

            var title = msgBank.GetMessageByLabel("friend_comment_confirm_title");
            // Pre-fills the input with the last sent comment, or with the default message if none
            // has been saved.
            var editComment = sdb.cheerComment;
            if (string.IsNullOrEmpty(editComment))
            {
                editComment = msgBank.GetMessageByLabel("friend_comment_default_comment");
            }

            string message = string.Empty;
            message = msgBank.GetMessageByLabel("friend_comment_before_confirm_message_single");
            message = string.Format(message, _nickname);

            popup.SetupWindowStyle(PopupWindow.WindowType.Input, PopupWindow.ButtonType.Double);
            popup.SetupButtonText(PopupWindow.ButtonTextType.Cancel, PopupWindow.ButtonTextType.Send);
            popup.SetupInputTextStyle(PopupWindow.InputTextType.Long, 25, PopupWindow.InputFieldContentType.Standard);

            popup.SetupText(title, message);
            popup.SetupInputText(editComment);
            // The closure writes to the local editComment as the user types, with rich-text tags
            // replaced, so the checks below see the final edited text.
            popup.onEditedInputText = (_text) =>
            {
                editComment = _text;
                LanbeTix.Utility.ReplaceRichTextTag(ref editComment);
            };
            // Send is the second button, so an index of 1 means send and any other index means
            // cancel. Both callbacks are detached so they cannot fire again.
            popup.onClick = (idx) =>
            {
                popup.onEditedInputText = null;
                popup.onClick = null;

                doRequest = idx == 1;
            };
            popup.onClosed = () =>
            {
                popup.onClosed = null;
            };

            popup.Open();

            while (popup.visible)
            {
                yield return null;
            }

            string label = null;
            // These checks run whether Send or Cancel was pressed. An NG word takes priority over
            // the blank check.
            if (LanbeTix.Singleton<LandeLor.Core.NGWordManager>.Instance.Check(editComment))
            {
                label = GameConst.MSG_LABEL_NGWORD;
            }
            else if (LanbeTix.StringExtension.IsNullOrWhiteSpace(editComment))
            {
                label = GameConst.MSG_LABEL_BLANK;
            }

            // An error popup is shown, input is restored, and nothing is sent.
            if (label != null)
            {
                message = msgBank.GetMessageByLabel(label);
                popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                popup.SetupText(string.Empty, message);

                popup.onClosed = () =>
                {
                    popup.onClosed = null;
                };
                popup.Open();
                while (popup.visible)
                {
                    yield return null;
                }

                LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                yield break;
            }

            if (doRequest)
            {
                LandeLor.Net.NetFriendSendComment net = new LandeLor.Net.NetFriendSendComment();
                net.reqUserID = _userID;
                net.reqCheerComment = editComment;
                yield return StartCoroutine(Co_RequestNet(net));

                if (isLatestRequestNetSuccess)
                {
                    // Only a successful send stores the comment as the new pre-fill and persists
                    // it.
                    sdb.cheerComment = editComment;
                    sdb.SaveOperationInfo();

                    var getTP = net.retAcquiredTP;
                    // A positive TP amount, for example 5, is formatted into the message. Zero or
                    // less uses the plain message.
                    if (getTP > 0)
                    {
                        message = msgBank.GetMessageByLabel("friend_comment_after_confirm_message_tp");
                        message = string.Format(message, getTP);
                    }
                    else
                    {
                        message = msgBank.GetMessageByLabel("friend_comment_after_confirm_message");
                    }

                    popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
                    popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);

                    popup.SetupText(title, message);
                    popup.onClosed = () =>
                    {
                        popup.onClosed = null;
                    };
                    popup.Open();
                    while (popup.visible)
                    {
                        yield return null;
                    }

                    // Refreshes the common menu's user info and badges, presumably because the
                    // send may change them.
                    var menu = DyScene.Instance.CommonMenu4Menu;
                    if (menu != null)
                    {
                        menu.UpdateUserInfo();
                        menu.UpdateBadges();
                    }
                }
            }

            // Reached after a cancel, a failed request, or a completed send.
            LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
        }


		public void OnClickComment() {
			// Reads the shared config rather than m_userID, so the current config values are used
			// at click time.
			StartCoroutine(Co_CheerCommentInner(config.userID, config.nickname));
		}

		public void OnClickClose() {
			// Closing returns to the previous transition instead of closing the window directly.
			TransitionRoot.PrevTransition(true, null);
		}
    }
}
