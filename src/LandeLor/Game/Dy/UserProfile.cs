/*
 * Runs the user profile menu. Before showing, it sets up the UsrPrflView, waits until the view is
 * ready and hooks the view's buttons to the handlers here. On entry it refreshes the view before
 * the base transition. The edit buttons open the shared system popup for text input. Confirming
 * with the second button starts Co_ChangeName or Co_ChangeComment, which block menu touches,
 * reject empty text or NG words with an error popup, and send the change to the server. On success
 * they store the change in the user database and refresh the view. The record, title and class
 * buttons open their history windows over this menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class UserProfile : MenuBase
	{
		/// <summary>
		/// Co_CheckText reports Illegal (0) when the text passes, and the change coroutines treat
		/// any nonzero value as an error. So these values double as result codes, and
		/// Co_InputTextError picks its message from them.
		/// </summary>
		private enum InputErrorType
		{
			Illegal = 0,// 不正
			Blank,		// 未入力
			NGWord,		// NGワード
			Overflow	// 文字数超過
		}

		// ビュー
		private UsrPrflView m_myView = null;
		/// <summary>
		/// This lazily casts m_menuView and caches the result. If the cast fails, the field stays
		/// null and the cast is tried again on the next access.
		/// </summary>
		private UsrPrflView myView { get { if (m_myView == null) m_myView = m_menuView as UsrPrflView; return m_myView; } }

		// Constructor.
		public UserProfile()
		{
		}

		// 初期化
		// セットアップ、エントリーに関わらず表示前準備を行う
		protected override IEnumerator ExecutePreTransition()
		{
			myView.Setup( null );
			
			// wait for myView.isReady
			while( !myView.isReady )
				yield return null;

			// The click handlers are assigned only after the view reports ready.
			myView.onClickEditName = OnClick_EditName;
			myView.onClickEditComment = OnClick_EditComment;
			myView.onClickRecord = OnClick_Record;
			myView.onClickTitle = OnClick_Title;
			myView.onClickClass = OnClick_Class;
		}
		
		protected override IEnumerator ExecuteEntryTransition()
		{
			// The base entry transition starts only after isRefresh clears.
			myView.Refresh();
			while (myView.isRefresh) yield return null;

			yield return StartCoroutine(base.ExecuteEntryTransition());
		}
		#region ユーザー情報編集処理
		/// <summary>
		/// ユーザー名を変更する処理.
		/// </summary>
		/// <param name="_text">Text.</param>
		private IEnumerator Co_ChangeName(string _text)
		{
			// UIタッチ回避
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false);

			// 名前チェック.
			int errorType = 0;
			// Co_CheckText reports through this lambda. A result of 0 means the text passed.
			yield return StartCoroutine(Co_CheckText(_text, (int _ret) => errorType = _ret));
			if (errorType != 0)
			{
				// The error popup is started without waiting. Touches stay blocked until that
				// popup closes, when its onClosed re-enables them.
				StartCoroutine(Co_InputTextError(errorType));
				yield break;
			}

			// 編集.
			var net = new LandeLor.Net.NetUserRegistNickname();
			net.reqNickname = _text;
			yield return StartCoroutine(Co_RequestNet(net));
			// Only on success is the name written locally and touches re-enabled. The database is
			// updated first, then the common menu's user info, then this view, so the refresh
			// reads the new nickname.
			if (isLatestRequestNetSuccess)
			{
				var udb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;
				udb.nickname = _text;
				var menu = DyScene.Instance.CommonMenu4Menu;
				if (menu != null)
				{
					menu.UpdateUserInfo();
				}
				myView.Refresh();
				while (myView.isRefresh) yield return null;
				
				// UIタッチ回避
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true);
			}
		}

		/// <summary>
		/// ユーザーコメントを変更する処理.
		/// </summary>
		/// <param name="_text">Text.</param>
		private IEnumerator Co_ChangeComment(string _text)
		{
			// UIタッチ回避
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false);

			// コメントチェック.
			int errorType = 0;
			yield return StartCoroutine(Co_CheckText(_text, (int _ret) => errorType = _ret));
			if (errorType != 0)
			{
				StartCoroutine(Co_InputTextError(errorType));
				yield break;
			}

			// 編集.
			var net = new LandeLor.Net.NetUserRegistComment();
			net.reqComment = _text;
			yield return StartCoroutine(Co_RequestNet(net));
			// Unlike the name change, the common menu is not updated here. Only the user database
			// and this view take the new comment.
			if (isLatestRequestNetSuccess)
			{
				var udb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;
				udb.comment = _text;
				myView.Refresh();
				while (myView.isRefresh) yield return null;

				// UIタッチ回避
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true);
			}
		}

		#region Private Methods
		/// <summary>
		/// テキストのチェック
		/// </summary>
		private IEnumerator Co_CheckText(string _text, System.Action<int> _callback)
		{
			// 未入力チェック
			int ret = (int)InputErrorType.NGWord;
			// A null or empty string gives Blank. Otherwise the result depends only on the NG word
			// check, giving Illegal (0, passed) or NGWord.
			if (_text == null || _text.Length <= 0)
			{
				ret = (int)InputErrorType.Blank;
			}
			else
			{
				// 指定された文字が入っているかチェック
				bool isContainNGWord = false;
				yield return StartCoroutine(Co_CheckNGWord(
					_text,
					(bool isOK) =>
					{
						// The callback receives true when the text is OK, so this flag is its
						// negation.
						isContainNGWord = !isOK;
					}));

				if (isContainNGWord == false)
				{
					ret = (int)InputErrorType.Illegal;
				}
				else
				{
					ret = (int)InputErrorType.NGWord;
				}
			}

			// コールバック
			if (_callback != null)
			{
				_callback(ret);
			}
		}

		/// <summary>
		/// NGワードチェック
		/// </summary>
		private IEnumerator Co_CheckNGWord(string _text, System.Action<bool> _callback)
		{
			string repText;
			// The result is treated as true when the text holds an NG word, and the callback gets
			// its negation. The check runs without waiting a frame.
			var isNG = LanbeTix.Singleton<LandeLor.Core.NGWordManager>.Instance.Check(_text, out repText);

			// コールバック
			if (_callback != null)
			{
				_callback(!isNG);
			}

			yield break;
		}

		/// <summary>
		/// エラー処理
		/// </summary>
		private IEnumerator Co_InputTextError(int _errorType)
		{
			// UIタッチ回避
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false);

			// フレーム待ち.
			yield return null;

			var popup = GameManager.Instance.systemPopup;
			var msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank( "day");
			string label = string.Empty;
			// Any code other than Blank or Overflow, including NGWord, shows the NG word message.
			switch (_errorType)
			{
			case (int)InputErrorType.Blank:
				// 未入力を伝える.
				label = LandeLor.Game.Common.GameConst.MSG_LABEL_BLANK;
				break;
			case (int)InputErrorType.Overflow:
				// 文字数超過を伝える
				label = LandeLor.Game.Common.GameConst.MSG_LABEL_OVERFLOW;
				break;
			default:
				// NGを伝える.
				label = LandeLor.Game.Common.GameConst.MSG_LABEL_NGWORD;
				break;
			}
			var message = msgBank.GetMessageByLabel(label, 0);

			popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Body ,LandeLor.Game.Common.PopupWindow.ButtonType.Single );
			popup.SetupButtonText( LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes );
			popup.SetupText(string.Empty, message);
			// The popup is shared, so onClosed clears itself before re-enabling touches. This
			// keeps the handler from running again for a later popup.
			popup.onClosed = () =>
			{
				popup.onClosed = null;
				// UIタッチ回避
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true);
			};
			popup.Open();
		}
		#endregion
		#endregion
		#region ボタンイベント

		public void OnClick_Record()
		{
			// Opens the past record window over this menu through the window manager.
			LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.PastRecordWindow, (LandeLor.Game.Common.WindowBase _window) =>
			{
				var recordWindow = _window as RecordWindow;
			});
		}

		public void OnClick_Title()
		{
			// Opens the past medal window over this menu.
			LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.PastMedalWindow, (LandeLor.Game.Common.WindowBase _window) =>
			{
				var medalWindow = _window as MedalWindow;
			});
		}

		public void OnClick_Class()
		{
			// Opens the past class window over this menu.
			LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.PastClassWindow, (LandeLor.Game.Common.WindowBase _window) =>
			{
				var classWindow = _window as ClassWindow;
			});
		}

		/// <summary>
		/// Called from UI component.
		/// </summary>
		public void OnClick_EditName()
		{
			var udb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;
			var msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank( "day");

			bool doInput = false;
			// inputText starts as the current nickname, so confirming without editing sends the
			// same name again.
			string inputText = udb.nickname;

			var sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Input ,LandeLor.Game.Common.PopupWindow.ButtonType.Double );
			sysPop.SetupButtonText( LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes );
			sysPop.SetupInputTextStyle(
				LandeLor.Game.Common.PopupWindow.InputTextType.Short,
				15,
				LandeLor.Game.Common.PopupWindow.InputFieldContentType.Standard);

			// 現在セットされているものを入れておく
			sysPop.SetupInputText(udb.nickname);
			sysPop.SetupText(
				msgBank.GetMessageByLabel("user_input_name_title",0),
				msgBank.GetMessageByLabel("user_input_name_message",0),
				msgBank.GetMessageByLabel("user_input_name_instructions",0));

			// Each edit replaces inputText and passes it through ReplaceRichTextTag, so the text
			// sent is the processed form, not the raw input.
			sysPop.onEditedInputText = (string _inpTxt) =>
			{
				inputText = _inpTxt;
				LanbeTix.Utility.ReplaceRichTextTag(ref inputText);
			};
			
			// The buttons were set up as No then Yes, so index 1 is Yes. The input and click
			// handlers are cleared on the first click, so later clicks cannot change doInput.
			sysPop.onClick = (int _idx) =>
			{
				sysPop.onEditedInputText = null;
				sysPop.onClick = null;
				doInput = _idx == 1;
			};
			
			// The change starts only after the popup has closed, and only if the click was Yes.
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				// OKだったら変更処理
				if (doInput)
				{
					// 更新.
					StartCoroutine(Co_ChangeName(inputText));
				}
			};
			
			sysPop.Open();
		}
		
		/// <summary>
		/// ユーザーコメントを変更するイベント.
		/// </summary>
		public void OnClick_EditComment()
		{
			var udb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;
			var msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank( "day");

			bool doInput = false;
			// This follows the same flow as OnClick_EditName, but uses the long input style, 25 in
			// place of 15, and the comment labels. The result goes to Co_ChangeComment.
			string inputText = udb.comment;
			
			var sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Input ,LandeLor.Game.Common.PopupWindow.ButtonType.Double );
			sysPop.SetupButtonText( LandeLor.Game.Common.PopupWindow.ButtonTextType.No, LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes );
			sysPop.SetupInputTextStyle(
				LandeLor.Game.Common.PopupWindow.InputTextType.Long,
				25,
				LandeLor.Game.Common.PopupWindow.InputFieldContentType.Standard);

			// 現在セットされているものを入れておく
			sysPop.SetupInputText(udb.comment);
			sysPop.SetupText(
				msgBank.GetMessageByLabel("user_input_comment_title",0),
				msgBank.GetMessageByLabel("user_input_comment_message",0),
				msgBank.GetMessageByLabel("user_input_comment_instructions",0));
			
			sysPop.onEditedInputText = (string _inpTxt) =>
			{
				inputText = _inpTxt;
				LanbeTix.Utility.ReplaceRichTextTag(ref inputText);
			};
			
			sysPop.onClick = (int _idx) =>
			{
				sysPop.onEditedInputText = null;
				sysPop.onClick = null;
				doInput = _idx == 1;
			};
			
			// If the popup closes after No, or with no click at all, doInput stays false and
			// nothing is sent.
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				// OKだったら変更処理
				if (doInput)
				{
					// 更新.
					StartCoroutine(Co_ChangeComment(inputText));
				}
			};
			
			sysPop.Open();
		}

		#endregion
	}
}
