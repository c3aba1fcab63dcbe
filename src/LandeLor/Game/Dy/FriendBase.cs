/*
 * Runs each friend action (apply, approve, refuse, delete, drop and cheer comment) as a coroutine
 * that drives the game's shared system popup and one network request. Each action turns menu touch
 * input off, asks for confirmation in a two-button popup, and only when the user confirms does it
 * build the matching request with the target user ID and run it through the inherited
 * Co_RequestNet. After a successful request it shows a completion popup and refreshes the scene's
 * common menu user info and badges. It then yields to that action's virtual Co_Success hook, which
 * subclasses override, before turning touch input back on. Friend-specific error return codes get
 * an extra message popup in the Co_CatchNetExceptionError override, after the base handling. Every
 * popup wait polls popup.visible once per frame, so each action only finishes after the user has
 * closed all of its popups.
 */
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// フレンドメニュー　基底クラス
	/// </summary>
	public class FriendBase : MenuBase
	{
		#region
		/// <summary>
		/// フレンド申請成功後の処理用コルーチン
		/// </summary>
		protected virtual IEnumerator Co_SuccessApply( int _userID )
		{
			// Empty hook that ends at once. A subclass overrides it to react after a successful
			// apply, and it receives the target user ID. The five other Co_Success hooks follow
			// the same pattern, and each runs as the last step of its action's success path.
			yield break;
		}

		/// <summary>
		/// フレンド承認成功後の処理用コルーチン
		/// </summary>
		protected virtual IEnumerator Co_SuccessApprove( int _userID )
		{
			yield break;
		}

		/// <summary>
		/// フレンド拒否成功後の処理用コルーチン
		/// </summary>
		protected virtual IEnumerator Co_SuccessRefuse( int _userID )
		{
			yield break;
		}

		/// <summary>
		/// フレンド解除成功後の処理用コルーチン
		/// </summary>
		protected virtual IEnumerator Co_SuccessDelete( int _userID )
		{
			yield break;
		}

		/// <summary>
		/// フレンド脱退成功後の処理用コルーチン
		/// </summary>
		protected virtual IEnumerator Co_SuccessDrop( int _userID )
		{
			yield break;
		}

		/// <summary>
		/// 応援コメント送信成功後の処理用コルーチン
		/// </summary>
		protected virtual IEnumerator Co_SuccessCheerComment( int _userID )
		{
			// Receives the userID that was passed to Co_CheerComment, which can be zero or
			// negative when the comment went to all friends.
			yield break;
		}

		/// <summary>
		/// 申請確認処理
		/// </summary>
		/// <param name="userID">対象のID</param>
		/// <param name="nickname">対象のニックネーム</param>
		protected IEnumerator Co_Apply( int userID, string nickname )
		{
			// イベントを無効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

			// 申請確認時のダイアログ表示                
			LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
			// All texts in these confirmation and completion dialogs come from the "day" message
			// bank by label. The same bank object is reused for the completion dialog further
			// down.
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank( "day" );
            // Only the popup's click handler writes this flag. It stays false unless that handler
            // sees index 1, so any other way the popup ends counts as declining.
            bool doRequest = false;
            
			{
				string title = msgBank.GetMessageByLabel( "friend_apply_confirm_title" );
                string message = msgBank.GetMessageByLabel( "friend_apply_before_confirm_message" );
                // The label text is used as a composite format string, with the nickname as
                // argument 0.
                message = string.Format( message, nickname );

				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double );
				popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .No    , LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( title, message );
				// Index 1 is taken as consent, and with the button texts set up as No then Yes,
				// that is the Yes button. The handler clears itself because GameManager's
				// systemPopup is shared, and it would otherwise keep this closure for its next
				// use.
				popup.onClick 	  = ( int idx ) => { popup.onClick = null; doRequest = ( idx == 1 ); };
				popup.onClosed	  = ()         => { popup.onClosed = null; };
				popup.Open();

				// This loop suspends the coroutine one frame at a time until the popup is hidden.
				// doRequest is read only after the loop ends, so the user's answer is final by
				// then.
				while ( popup.visible )
				{
					yield return null;
				}
			}

            // Declining skips straight to turning input back on. No request is sent, and neither
            // the completion popup nor the hook runs.
            if ( doRequest )
            {
                // --------------------------------
                // ▽【通信】フレンド申請
                // --------------------------------
                LandeLor.Net.NetFriendApplyFriend net = new LandeLor.Net.NetFriendApplyFriend();
                net.reqUserID = userID;
                // Waits for the base class to finish the request. The outcome is then read from
                // the inherited isLatestRequestNetSuccess flag, not from an exception.
                yield return StartCoroutine( Co_RequestNet( net ) );

                // On failure nothing else in this branch runs: no completion popup, no menu
                // refresh and no Co_SuccessApply.
                if( isLatestRequestNetSuccess )
                {
                    // 申請完了時のダイアログ表示
                    {
                        string title = msgBank.GetMessageByLabel( "friend_apply_confirm_title" );
                        string message = msgBank.GetMessageByLabel( "friend_apply_after_confirm_message" );
                
                        popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                        popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                        popup.SetupText       ( title, message );
                        popup.onClosed		  = ()         => { popup.onClosed = null; };
                        popup.Open();

                        while ( popup.visible )
                        {
                            yield return null;
                        }
                    }  

                    // メニューが操作できない場合は子の UpdateDisplay は飛ばされることがある
                    CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
                    // The refresh runs only when DyScene exposes a common menu. UpdateUserInfo and
                    // UpdateBadges reload the user info and badges shown there after the friend
                    // change.
                    if ( menu != null )
                    {
                        menu.UpdateUserInfo();
                        menu.UpdateBadges();
                    } 

                    // The subclass hook runs after the completion popup has closed and the menu
                    // has been refreshed. Touch input is turned back on only once the hook itself
                    // has finished.
                    yield return StartCoroutine( Co_SuccessApply( userID ) );
                }
            }

			// イベントを有効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
		}

		/// <summary>
		/// 承認確認処理
		/// </summary>
		/// <param name="userID">対象のID</param>
		/// <param name="nickname">対象のニックネーム</param>
		protected IEnumerator Co_Approve( int userID, string nickname )
		{
			// イベントを無効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

			// 承認確認時のダイアログ表示                
			LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank( "day" );
            bool doRequest = false;
            
			{
				string title = msgBank.GetMessageByLabel( "friend_approve_confirm_title" );
                string message = msgBank.GetMessageByLabel( "friend_approve_before_confirm_message" );
                message = string.Format( message, nickname );

				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double );
				popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .No    , LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( title, message );
				// Same consent rule as in Co_Apply: index 1 confirms, and the handler detaches
				// itself from the shared popup.
				popup.onClick 	  = ( int idx ) => { popup.onClick = null; doRequest = ( idx == 1 ); };
				popup.onClosed	  = ()         => { popup.onClosed = null; };
				popup.Open();

				while ( popup.visible )
				{
					yield return null;
				}
			}

            // Declining ends with only the input re-enable below.
            if ( doRequest )
            {
                // --------------------------------
                // ▽【通信】フレンド承認
                // --------------------------------
                LandeLor.Net.NetFriendAcceptApply net = new LandeLor.Net.NetFriendAcceptApply();
                net.reqUserID = userID;
                // NetFriendAcceptApply is given only the target user ID before it is run.
                yield return StartCoroutine( Co_RequestNet( net ) );

                // Only a successful request leads to the approve completion text, the menu refresh
                // and Co_SuccessApprove.
                if( isLatestRequestNetSuccess )
                {
                    // 承認完了時のダイアログ表示
                    {
                        string title = msgBank.GetMessageByLabel( "friend_approve_confirm_title" );
                        string message = msgBank.GetMessageByLabel( "friend_approve_after_confirm_message" );
                
                        popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                        popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                        popup.SetupText       ( title, message );
                        popup.onClosed		  = ()         => { popup.onClosed = null; };
                        popup.Open();

                        while ( popup.visible )
                        {
                            yield return null;
                        }
                    } 
            
                    // メニューが操作できない場合は子の UpdateDisplay は飛ばされることがある
                    CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
                    if ( menu != null )
                    {
                        menu.UpdateUserInfo();
                        menu.UpdateBadges();
                    } 

                    // Input stays off until the approve hook finishes.
                    yield return StartCoroutine( Co_SuccessApprove( userID ) );
                }
            }

			// イベントを有効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
		}

		/// <summary>
		/// 拒否確認処理
		/// </summary>
		/// <param name="userID">対象のID</param>
		/// <param name="nickname">対象のニックネーム</param>
		protected IEnumerator Co_Refuse( int userID, string nickname )
		{
			// イベントを無効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

			// 拒否確認時のダイアログ表示                
			LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank( "day" );
            bool doRequest = false;
            
			{
				string title = msgBank.GetMessageByLabel( "friend_refuse_confirm_title" );
                string message = msgBank.GetMessageByLabel( "friend_refuse_before_confirm_message" );
                message = string.Format( message, nickname );

				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double );
				popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .No    , LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( title, message );
				// Index 1 (Yes) confirms the refusal, and the handler removes itself from the
				// shared popup.
				popup.onClick 	  = ( int idx ) => { popup.onClick = null; doRequest = ( idx == 1 ); };
				popup.onClosed	  = ()         => { popup.onClosed = null; };
				popup.Open();

				while ( popup.visible )
				{
					yield return null;
				}
			}

            if ( doRequest )
            {
                // --------------------------------
                // ▽【通信】フレンド拒否
                // --------------------------------
                LandeLor.Net.NetFriendRejectApply net = new LandeLor.Net.NetFriendRejectApply();
                net.reqUserID = userID;
                // NetFriendRejectApply carries only the user ID, and its outcome is read from the
                // base flag on the next line.
                yield return StartCoroutine( Co_RequestNet( net ) );

                if( isLatestRequestNetSuccess )
                {
                    // 拒否完了時のダイアログ表示
                    {
                        string title = msgBank.GetMessageByLabel( "friend_refuse_confirm_title" );
                        string message = msgBank.GetMessageByLabel( "friend_refuse_after_confirm_message" );
                
                        popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                        popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                        popup.SetupText       ( title, message );
                        popup.onClosed		  = ()         => { popup.onClosed = null; };
                        popup.Open();

                        while ( popup.visible )
                        {
                            yield return null;
                        }
                    } 

                    // メニューが操作できない場合は子の UpdateDisplay は飛ばされることがある
                    CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
                    if ( menu != null )
                    {
                        menu.UpdateUserInfo();
                        menu.UpdateBadges();
                    } 

                    // The refuse hook runs last, after the completion popup and the menu refresh.
                    yield return StartCoroutine( Co_SuccessRefuse( userID ) );
                }
            }
            
			// イベントを有効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
		}

		/// <summary>
		/// 解除確認処理
		/// </summary>
		/// <param name="userID">対象のID</param>
		/// <param name="nickname">対象のニックネーム</param>
		protected IEnumerator Co_Delete( int userID, string nickname )
		{
			// イベントを無効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

			// 解除確認時のダイアログ表示                
			LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank( "day" );
            bool doRequest = false;
            
			{
				string title = msgBank.GetMessageByLabel( "friend_delete_confirm_title" );
                string message = msgBank.GetMessageByLabel( "friend_delete_before_confirm_message" );
                message = string.Format( message, nickname );

				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double );
				popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .No    , LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( title, message );
				// Index 1 (Yes) confirms removal of the friend.
				popup.onClick 	  = ( int idx ) => { popup.onClick = null; doRequest = ( idx == 1 ); };
				popup.onClosed	  = ()         => { popup.onClosed = null; };
				popup.Open();

				while ( popup.visible )
				{
					yield return null;
				}
			}

            if ( doRequest )
            {
                // --------------------------------
                // ▽【通信】フレンド解除
                // --------------------------------
                LandeLor.Net.NetFriendCancelFriend net = new LandeLor.Net.NetFriendCancelFriend();
                net.reqUserID = userID;
                // NetFriendCancelFriend is sent with the target user ID only.
                yield return StartCoroutine( Co_RequestNet( net ) );

                // A failed request skips the completion popup, the refresh and Co_SuccessDelete.
                if( isLatestRequestNetSuccess )
                {
                    // 解除完了時のダイアログ表示
                    {
                        string title = msgBank.GetMessageByLabel( "friend_delete_confirm_title" );
                        string message = msgBank.GetMessageByLabel( "friend_delete_after_confirm_message" );
                
                        popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                        popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                        popup.SetupText       ( title, message );
                        popup.Open();

                        while ( popup.visible )
                        {
                            yield return null;
                        }
                    } 

                    // メニューが操作できない場合は子の UpdateDisplay は飛ばされることがある
                    CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
                    if ( menu != null )
                    {
                        menu.UpdateUserInfo();
                        menu.UpdateBadges();
                    } 

                    // Runs the subclass hook for a completed removal before input comes back on.
                    yield return StartCoroutine( Co_SuccessDelete( userID ) );
                }
            }

			// イベントを有効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
		}

		/// <summary>
		/// 脱退確認処理
		/// </summary>
		/// <param name="userID">対象のID</param>
		/// <param name="nickname">対象のニックネーム</param>
		protected IEnumerator Co_Drop( int userID, string nickname )
		{
			// イベントを無効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

			// 脱退確認時のダイアログ表示                
			LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank( "day" );
            bool doRequest = false;
            
			{
				string title = msgBank.GetMessageByLabel( "friend_drop_confirm_title" );
                string message = msgBank.GetMessageByLabel( "friend_drop_before_confirm_message" );
                message = string.Format( message, nickname );

				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Double );
				popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .No    , LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( title, message );
				popup.onClick 	  = ( int idx ) => { popup.onClick = null; doRequest = ( idx == 1 ); };
				popup.onClosed	  = ()         => { popup.onClosed = null; };
				popup.Open();

				while ( popup.visible )
				{
					yield return null;
				}
			}
			// Co_Drop differs from the other actions here: it turns touch input back on as soon as
			// the confirmation closes. A declined drop therefore ends with input on.
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );


			if ( !doRequest )
			{
				yield break;
			}
		    // Once the user has confirmed, input is turned off again for the request and the
		    // completion dialog.
		    LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

		    
            // --------------------------------
            // ▽【通信】フレンド脱退
            // --------------------------------
            LandeLor.Net.NetFriendWithdrawal net = new LandeLor.Net.NetFriendWithdrawal();
            net.reqUserID = userID;
            yield return StartCoroutine( Co_RequestNet( net ) );

            // Success is judged from the request's own returnCode rather than the base flag. Any
            // nonzero code ends the coroutine at this point, with no completion popup, menu
            // refresh or Co_SuccessDrop.
            if( net.returnCode != 0 )
            {
                	yield break;
            }
            
            // 脱退完了時のダイアログ表示
            {
				string title = msgBank.GetMessageByLabel( "friend_drop_confirm_title" );
                string message = msgBank.GetMessageByLabel( "friend_drop_after_confirm_message" );
                
				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( title, message );
				popup.onClosed		  = ()         => { popup.onClosed = null; };
				popup.Open();

				while ( popup.visible )
				{
					yield return null;
				}
            } 

            // メニューが操作できない場合は子の UpdateDisplay は飛ばされることがある
            CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
            if ( menu != null )
            {
                menu.UpdateUserInfo();
                menu.UpdateBadges();
            } 

            // The drop hook runs after the refresh. Input is turned back on only after it returns.
            yield return StartCoroutine( Co_SuccessDrop( userID ) );

			// イベントを有効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
		}
		
		/// <summary>
		/// 応援コメント送信確認処理
		/// </summary>
		/// <param name="userID">対象のID</param>
		/// <param name="nickname">対象のニックネーム</param>
		protected IEnumerator Co_CheerComment( int userID, string nickname )
		{
			// イベントを無効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );

			// 応援コメント確認時のダイアログ表示                
			LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
			LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank( "day" );
			// The school database holds the last sent cheer comment. It is used to prefill the
			// input field and is overwritten after a successful send.
			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour< LandeLor.Game.Common.Database >.Instance.school;
            bool doRequest = false;
            
            // メッセージにセットするテキスト
            string title = msgBank.GetMessageByLabel( "friend_comment_confirm_title" );
            string editComment = sdb.cheerComment;
            // A null or empty saved comment falls back to the default comment text from the bank.
            if ( string.IsNullOrEmpty( editComment ) )
            {
                editComment = msgBank.GetMessageByLabel( "friend_comment_default_comment" );
            }
            
            // 確認メッセージのダイアログ表示
            string message = string.Empty;
            // A positive userID targets one friend, whose nickname is formatted into the prompt.
            // Zero or a negative ID uses the prompt for all friends, which has no placeholder
            // argument.
            if ( 0 < userID )
            {
                message = msgBank.GetMessageByLabel( "friend_comment_before_confirm_message_single" );
                message = string.Format( message, nickname );
            }
            else
            {
                message = msgBank.GetMessageByLabel( "friend_comment_before_confirm_message_all" );
            }
             
			{
				popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Input, LandeLor.Game.Common.PopupWindow.ButtonType.Double );
				popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Cancel, LandeLor.Game.Common.PopupWindow.ButtonTextType .Send );
				popup.SetupInputTextStyle( LandeLor.Game.Common.PopupWindow.InputTextType.Long, 25, LandeLor.Game.Common.PopupWindow.InputFieldContentType.Standard );
                popup.SetupText       ( title, message );
                popup.SetupInputText  ( editComment );
                // Each edit stores the new text after passing it through ReplaceRichTextTag by
                // reference. The comment that is later checked, sent and saved is therefore the
                // processed text.
                popup.onEditedInputText = ( string _text ) => { editComment = _text; LanbeTix.Utility.ReplaceRichTextTag( ref editComment ); };
				// Clicking either button detaches both the edit handler and the click handler, so
				// editComment cannot change after the choice. Index 1 (Send, the second button)
				// sets doRequest.
				popup.onClick 	  = ( int idx ) => { popup.onEditedInputText = null; popup.onClick = null; doRequest = ( idx == 1 ); };
				popup.onClosed	  = ()         => { popup.onClosed = null; };
                popup.Open();

				while ( popup.visible )
				{
					yield return null;
				}
			}

            // 入力チェック
            string noticeLabel = null;
            // Validation runs on editComment after the popup has closed. The NG-word check is
            // tested before the blank check, so exactly one notice label is chosen, in that order.
            if ( LanbeTix.Singleton< LandeLor.Core.NGWordManager >.Instance.Check( editComment ) )
            {
                noticeLabel = LandeLor.Game.Common.GameConst.MSG_LABEL_NGWORD; 
            }
            else if ( LanbeTix.StringExtension.IsNullOrWhiteSpace( editComment ) )
            {
                noticeLabel = LandeLor.Game.Common.GameConst.MSG_LABEL_BLANK; 
            }
            
            // 不備ありならダイアログ表示して終了
            if ( noticeLabel != null )
            {
                // The notice text is looked up in the same "day" bank using the GameConst label,
                // and is shown in a body-only popup with an empty title.
                message = msgBank.GetMessageByLabel( noticeLabel );
                
                // エラーメッセージ表示
                popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( string.Empty, message );
				popup.onClosed	  = ()         => { popup.onClosed = null; };
                popup.Open();

                while ( popup.visible )
                {
                    yield return null;
                }
        
                // イベントを有効
                LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
                // Ends after turning input back on, so an invalid comment is never sent and no
                // completion popup or hook follows.
                yield break;
            }

			// Only a Send click reaches the request. Cancel falls through to the input re-enable
			// at the end.
			if ( doRequest )
			{
                // --------------------------------
                // ▽【通信】フレンド応援コメント送信
                // --------------------------------
                LandeLor.Net.NetFriendSendComment net = new LandeLor.Net.NetFriendSendComment();
                net.reqUserID = userID;
                net.reqCheerComment = editComment;
                // The request carries the target ID, which is negative for the all-friends case,
                // together with the validated comment.
                yield return StartCoroutine( Co_RequestNet( net ) );

                if( isLatestRequestNetSuccess )
                {
                    // 送信完了時のダイアログ表示
                    {
                        // 操作履歴を保存
                        sdb.cheerComment = editComment;
                        // The comment is saved only after the server has accepted it. The next
                        // cheer prompt is then prefilled with the last sent text.
                        sdb.SaveOperationInfo();

                        // 獲得した応援数を取得
                        int getTP = net.retAcquiredTP;
            
                        // レスポンスの全体応援をもとにメッセージを生成
                        if ( userID < 0 )
                        { 
                            // In the all-friends branch, a positive retAcquiredTP such as 3
                            // selects the all_tp label and formats 3 into it. Zero or less selects
                            // the plain all-friends label.
                            if ( 0 < getTP )
                            {
                                message = msgBank.GetMessageByLabel( "friend_comment_after_confirm_message_all_tp" );
                                message = string.Format( message, getTP );
                            }
                            else
                            {
                                message = msgBank.GetMessageByLabel( "friend_comment_after_confirm_message_all" );
                            }
                        }
                        // レスポンスの指定の応援をもとにメッセージを生成
                        else
                        { 
                            // Same choice for a single friend: a positive getTP selects the _tp
                            // label and fills in the count, otherwise the plain label is used.
                            if ( 0 < getTP )
                            {
                                message = msgBank.GetMessageByLabel( "friend_comment_after_confirm_message_tp" );
                                message = string.Format( message, getTP );
                            }
                            else
                            {
                                message = msgBank.GetMessageByLabel( "friend_comment_after_confirm_message" );
                            }
                        }

                        popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.TitleBody, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                        popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                        popup.SetupText       ( title, message );
                        popup.onClosed		  = ()         => { popup.onClosed = null; };
                        popup.Open();

                        while ( popup.visible )
                        {
                            yield return null;
                        }
                    } 

                    // メニューが操作できない場合は子の UpdateDisplay は飛ばされることがある
                    CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
                    // The menu refresh and the hook run only on a successful send, after the
                    // completion popup has closed.
                    if ( menu != null )
                    {
                        menu.UpdateUserInfo();
                        menu.UpdateBadges();
                    } 

                    // Co_SuccessCheerComment receives the same userID that was sent, including the
                    // all-friends value.
                    yield return StartCoroutine( Co_SuccessCheerComment( userID ) );
                }
			}

			// イベントを有効
			LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
		}

		/// <summary>
		/// ネット通信エラー処理
		/// </summary>
		/// <param name="_returnCode">リターンコード</param>
		/// <param name="_net">通信</param>
		protected override IEnumerator Co_CatchNetExceptionError( LandeLor.Net.NetConst.ReturnCode _returnCode, LandeLor.Net.NetBase _net )
		{
			// The base error handling runs first and completes before any friend-specific popup is
			// shown.
			yield return StartCoroutine( base.Co_CatchNetExceptionError( _returnCode, _net ) );

            // Unlike the action dialogs, these error texts come from the "common" bank.
            LanbeTix.MessageBank msgBank = LanbeTix.Singleton< LanbeTix.MessageManager >.Instance.GetBank("common");
            string message = string.Empty;
            bool isErrorMessage = false;
                        
			// Only the listed friend and player codes produce a popup. Any other code leaves
			// isErrorMessage false, so this override adds nothing beyond the base handling.
			switch ( _returnCode )
			{
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_TRANSMISSION_NUM_MAX_OVER:
                    message = msgBank.GetMessageByLabel("net_error_friend_transmission_num_max_over");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_RECEPTION_NUM_MAX_OVER:
                    message = msgBank.GetMessageByLabel("net_error_friend_reception_num_max_over");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_NUM_MAX_OVER:
                    message = msgBank.GetMessageByLabel("net_error_friend_num_max_over");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_PARTNER_NUM_MAX_OVER:
                    message = msgBank.GetMessageByLabel("net_error_friend_partner_num_max_over");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_COMMENT_MAX_OVER:
                    message = msgBank.GetMessageByLabel("net_error_friend_comment_max_over");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_NOT:
                    message = msgBank.GetMessageByLabel("net_error_friend_not_found");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_ERROR_CHANGE_INFO:
                    message = msgBank.GetMessageByLabel("net_error_friend_change_info");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.FRIEND_SENDUSER_NOT_FOUND:
                    message = msgBank.GetMessageByLabel("net_error_friend_senduser_not_found");
                    isErrorMessage = true;
                    break;
			    case LandeLor.Net.NetConst.ReturnCode.PLAYER_NOT_FOUND:
                    // This case uses a literal string instead of a bank label, so its text does
                    // not pass through the message bank.
                    message = "プレイヤーが見つかりません";
                    isErrorMessage = true;
                    break;
            }
            
            if ( isErrorMessage )
            {
                // Touch input is off while the error popup is shown, and is turned back on once
                // the popup is no longer visible.
                LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );
                
                LandeLor.Game.Common.PopupWindow popup = GameManager.Instance.systemPopup;
                popup.SetupWindowStyle( LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Single );
                popup.SetupButtonText ( LandeLor.Game.Common.PopupWindow.ButtonTextType .Yes );
                popup.SetupText       ( string.Empty, message );
                popup.onClosed		  = ()         => { popup.onClosed = null; };
                popup.Open();

                while ( popup.visible )
			    {
			    	yield return null;
    			}
    			
                LanbeTix.SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
            }
		}
		#endregion
	}


}
