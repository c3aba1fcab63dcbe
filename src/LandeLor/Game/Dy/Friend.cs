/*
 * Runs the friend menu screen. On first use it takes a FrndView from the inherited menu view, and
 * during setup it binds every view click callback to a handler here. On entry it refreshes user
 * status, opens the tab named by the first transition argument (FriendList by default), and plays
 * the main and sub appear transitions in turn. Co_SwitchTab moves focus to a tab and then loads
 * that tab's list through Co_UpdatePage, which picks the matching net request and pushes page data
 * and notice counts into the view. The ID and name searches use the shared system popup. They
 * return to the recommend list on cancel and reopen themselves when the input is empty. The
 * inherited success hooks reload the current tab.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class Friend : FriendBase
	{
		/// <summary>
		/// Cached view; it stays null until myView is first read.
		/// </summary>
		FrndView m_view = null;
		/// <summary>
		/// Casts m_menuView on first access. If the cast yields null, the cast is tried again on
		/// every later read.
		/// </summary>
		private FrndView myView
		{
			// @memo 必要になる時に取得
			get{ if( m_view == null ){ m_view = m_menuView as FrndView; } return m_view; }
		}
		public FrndView.Mode currentMode
		{
			// Reports FriendList until a view is available, the same default that entry uses.
			get { return (myView == null) ? FrndView.Mode.FriendList : myView.mode; }
		}

		protected override IEnumerator ExecuteSetup()
		{
			// Waits for the base setup coroutine to finish before any callback is bound to myView.
			yield return StartCoroutine( base.ExecuteSetup() );

			myView.onClickTab = OnClick_Tab;
			myView.onClickSearch = OnClick_Search;
			myView.onClickRecommend = OnClick_Recommend;
			myView.onClickCheerAll = OnClick_CheerAll;
			myView.onClickApply = OnClick_Apply;
			myView.onClickApprove = OnClick_Approve;
			myView.onClickRefuse = OnClick_Refuse;
			myView.onClickDrop = OnClick_Drop;
			myView.onClickDelete = OnClick_Delete;
			myView.onClickCheer = OnClick_Cheer;
			myView.onClickTeam = OnClick_Team;
			myView.onClickSearchName = OnClick_SearchName;
			myView.onClickPagePrev = OnClick_PagePrev;
			myView.onClickPageNext = OnClick_PageNext;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			FrndView.Mode mode = FrndView.Mode.FriendList;
			// A missing or empty argument array keeps FriendList. Otherwise the first element is
			// unboxed as int and cast to a mode; for example, a boxed int holding ApproveList's
			// value opens that tab.
			if ( TransitionArgs != null && 0 < TransitionArgs.Length )
			{
				mode = (FrndView.Mode)(int)TransitionArgs[ 0 ];
			}

			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.isEnableBackButton = true;
			
			// 表示データの取得.
			yield return StartCoroutine( Co_RequestNet (new NetUserStatus() ) ); // 念のため
			comMenu.slideMgr.Appear();
			myView.AppearMain();
			while( myView.isPlayTransition ) yield return null;

			// The tab content is requested before AppearSub. For every tab except SearchFriend,
			// the list is loaded before the sub transition starts.
			yield return StartCoroutine( Co_SwitchTab( mode ) );
			myView.AppearSub();
			while( myView.isPlayTransition ) yield return null;
		}

		////////////////////////////////////////////////////////////////
		// 処理
		private IEnumerator Co_UpdatePage( FrndView.Mode _mode, int _page )
		{
			// Only the comment tab sends _page to the server; the other list requests ignore it.
			NetBase net = null;
			switch( _mode )
			{
			case FrndView.Mode.SearchFriend:
				net = new NetFriendGetPushUserList();
				break;
			case FrndView.Mode.FriendList:
				net = new NetFriendGetFriendList();
				break;
			case FrndView.Mode.ApplyingList:
				net = new NetFriendGetTransmissionList();
				break;
			case FrndView.Mode.ApproveList:
				net = new NetFriendGetReceptionList();
				break;
			case FrndView.Mode.CheerCommnet:
				net = new NetFriendGetComment(){ reqPage = _page };
				break;
			}
			yield return StartCoroutine( Co_RequestNet (net ) );
			// エラー時は抜ける
			if( isLatestRequestNetSuccess )
			{
				// Page and max page stay at 1 for every tab except CheerCommnet, which takes both
				// values from the response.
				int page = 1;
				int maxPage = 1;
				List<OtherUserData> dataList = null;
				
				switch( _mode )
				{
				case FrndView.Mode.SearchFriend:
					{
						var apiRet = net as NetFriendGetPushUserList;
						// Each list response is copied into a new List before it is handed to the
						// view.
						dataList = new List<OtherUserData>( apiRet.retUserList );
					}
					break;
				case FrndView.Mode.FriendList:
					{
						var apiRet = net as NetFriendGetFriendList;
						dataList = new List<OtherUserData>( apiRet.retFriendList );
					}
					break;
				case FrndView.Mode.ApplyingList:
					{
						var apiRet = net as NetFriendGetTransmissionList;
						dataList = new List<OtherUserData>( apiRet.retUserList );
					}
					break;
				case FrndView.Mode.ApproveList:
					{
						var apiRet = net as NetFriendGetReceptionList;
						dataList = new List<OtherUserData>( apiRet.retUserList );
					}
					break;
				case FrndView.Mode.CheerCommnet:
					{
						var apiRet = net as NetFriendGetComment;
						page = apiRet.retPage;
						maxPage = apiRet.retMaxPage;
						dataList = new List<OtherUserData>( apiRet.retFriendList );
					}
					break;
				}

				// 申請ボタンの通知更新.
				CommonMenu2 menu = DyScene.Instance.CommonMenu4Menu;
				// Updates the badges, then the approve count and the comment notice from Database,
				// and finally the list. After the list it waits until the view clears
				// isRefreshing_.
				if ( menu != null ){ menu.UpdateBadges(); }

				myView.RefreshApproveCount( (int)Database.Instance.user.friendNoticeCount );
				myView.RefreshCommentNotice( Database.Instance.user.unidentifiedComment );
				myView.RefreshList( page, maxPage, dataList );
				while( myView.isRefreshing_ ) yield return null;
			}
		}

		private IEnumerator Co_SwitchTab( FrndView.Mode mode )
		{
			// Tab focus changes at once, even before any data arrives.
			myView.SetFocusTab( mode );

			// For SearchFriend the recommend load is started but not awaited, so Co_SwitchTab
			// finishes while that list may still be loading.
			if( mode == FrndView.Mode.SearchFriend )
			{
				// おすすめ表示
				StartCoroutine( Co_SearchRecommend() );
			}
			else
			{
				// Turns MenuTouchManager's SetEnableApply(1, ...) off for the page load and back
				// on once it completes.
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				yield return StartCoroutine( Co_UpdatePage( mode, 1 ) );
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
		}

		// おすすめ.
		private IEnumerator Co_SearchRecommend()
		{
			// おすすめ表示
			myView.SetFocusSearchMode( FrndView.SearchMode.Recommend );

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			yield return StartCoroutine( Co_UpdatePage( FrndView.Mode.SearchFriend, 1 ) );
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		// 検索.
		private IEnumerator Co_SearchFriend()
		{
			myView.SetFocusSearchMode( FrndView.SearchMode.Search );

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// All popup texts come from the "day" message bank.
			var	msgBank	 = Singleton<MessageManager>.Instance.GetBank( "day" );

			bool doSearch = true;
			string searchCustomerID = string.Empty;
			string title = msgBank.GetMessageByLabel( "friend_search_confirm_title" );
			string message = msgBank.GetMessageByLabel( "friend_search_before_confirm_message" );
			
			var popup = GameManager.Instance.systemPopup;
			// Sets up a two-button input popup with Cancel and Search buttons and integer-number
			// content.
			popup.SetupWindowStyle( ( PopupWindow.WindowType.Input ), PopupWindow.ButtonType.Double );
			popup.SetupButtonText( PopupWindow.ButtonTextType.Cancel, PopupWindow.ButtonTextType.Search );
			popup.SetupInputTextStyle( PopupWindow.InputTextType.Long, 10, PopupWindow.InputFieldContentType.IntegerNumber );
			popup.SetupText( title, message );
			popup.SetupInputText( string.Empty );
			// The text is captured as it changes. The click handler clears itself and sets
			// doSearch true only for index 1; any other index cancels.
			popup.onChangedInputText = (string _text)=>{ searchCustomerID = _text; };
			popup.onClick = (int index)=>{ popup.onClick = null; 
				doSearch = ( index == 1 ); };
			popup.Open();
			while( popup.visible ) yield return null;

			// Restored as soon as the popup closes, before any outcome is handled.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

			popup.onEditedInputText = null;
			
			// Cancel goes back to the recommend list as a new coroutine.
			if( !doSearch )
			{
				// 戻る
				StartCoroutine( Co_SearchRecommend() );
				yield break;
			}

			// Non-empty input sends the ID search; empty input falls through to the error popup.
			if( 0 < searchCustomerID.Length )
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				var net = new NetFriendSearchFriend();
				net.reqCustomerID = searchCustomerID;
				yield return StartCoroutine( Co_RequestNet( net ) );
				if( isLatestRequestNetSuccess )
				{
					int page = 1;
					int maxPage = 1;
					List<OtherUserData> dataList = new List<OtherUserData>();
					// When the response has no user, the list is refreshed with zero entries.
					if( net.retUserData != null )
					{
						dataList.Add( net.retUserData );
					}
					myView.RefreshList( page, maxPage, dataList );
					while( myView.isRefreshing_ ) yield return null;

					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				}
				yield break;
			}

			// Empty input shows a one-button message and then starts Co_SearchFriend again. The
			// prompt keeps repeating until the user cancels or enters text.
			message = msgBank.GetMessageByLabel( "friend_search_invalid_customer_id" );
			popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
			popup.SetupText( title, message );
			popup.SetupInputText( string.Empty );
			popup.Open();
			while( popup.visible ) yield return null;
			
			// 再確認
			StartCoroutine( Co_SearchFriend() );
		}

		// 名前で検索.
		private IEnumerator Co_SearchName()
		{
			// Follows the same flow as the ID search, but with standard text content and the name
			// request.
			myView.SetFocusSearchMode( FrndView.SearchMode.SearchName );

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			var	msgBank	 = Singleton<MessageManager>.Instance.GetBank( "day" );
			
			bool doSearch = true;
			string serachNameString = string.Empty;
			string title = msgBank.GetMessageByLabel( "friend_search_confirm_title" );
			string message = msgBank.GetMessageByLabel( "friend_searchname_before_confirm_message" );
			
			var popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle( ( PopupWindow.WindowType.Input ), PopupWindow.ButtonType.Double );
			popup.SetupButtonText( PopupWindow.ButtonTextType.Cancel, PopupWindow.ButtonTextType.Search );
			popup.SetupInputTextStyle( PopupWindow.InputTextType.Long, 15, PopupWindow.InputFieldContentType.Standard );
			popup.SetupText( title, message );
			popup.SetupInputText( string.Empty );
			popup.onChangedInputText = ( string _text )=>{ serachNameString = _text; };
			popup.onClick = ( int index )=>{ popup.onClick = null; 
				doSearch = ( index == 1 ); };
			popup.Open();
			while( popup.visible ) yield return null;

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

			popup.onEditedInputText = null;

			if( !doSearch )
			{
				// 戻る
				StartCoroutine( Co_SearchRecommend() );
				yield break;
			}
			
			if( 0 < serachNameString.Length )
			{
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				var net = new NetFriendSearchFriendName();
				net.reqCustomerName = serachNameString;
				yield return StartCoroutine( Co_RequestNet( net ) );
				if ( isLatestRequestNetSuccess )
				{
					int page = 1;
					int maxPage = 1;
					// The response list is passed to the view directly, not copied as in
					// Co_UpdatePage.
					myView.RefreshList( page, maxPage, net.retUserList );
					while( myView.isRefreshing_ ) yield return null;

					LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				}
				yield break;
			}
			
			// Empty name input reuses the same invalid-ID message label.
			message = msgBank.GetMessageByLabel( "friend_search_invalid_customer_id" );
			popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
			popup.SetupText( title, message );
			popup.SetupInputText( string.Empty );
			popup.Open();
			while( popup.visible ) yield return null;

			// 再確認
			StartCoroutine( Co_SearchName() );
		}

		/// <summary>
		/// Each success hook reloads the current tab through Co_SwitchTab without waiting for it
		/// and ends immediately.
		/// </summary>
		protected override IEnumerator Co_SuccessApply( int _userID )
		{
			// リストを更新.
			StartCoroutine( Co_SwitchTab( myView.mode ) );
			yield break;
		}
		protected override IEnumerator Co_SuccessApprove( int _userID )
		{
			StartCoroutine( Co_SwitchTab( myView.mode ) );
			yield break;
		}
		protected override IEnumerator Co_SuccessRefuse( int _userID )
		{
			StartCoroutine( Co_SwitchTab( myView.mode ) );
			yield break;
		}
		protected override IEnumerator Co_SuccessDelete( int _userID )
		{
			StartCoroutine( Co_SwitchTab( myView.mode ) );
			yield break;
		}
		protected override IEnumerator Co_SuccessDrop( int _userID )
		{
			StartCoroutine( Co_SwitchTab( myView.mode ) );
			yield break;
		}
		protected override IEnumerator Co_SuccessCheerComment( int _userID )
		{
			// A successful cheer comment triggers no list reload.
			yield break;
		}

		////////////////////////////////////////////////////////////////
		// タッチ
		public void OnClick_Tab( FrndView.Mode mode )
		{
			StartCoroutine( Co_SwitchTab( mode ) );
		}
		
		public void OnClick_Search()
		{
			this.StartCoroutine( Co_SearchFriend() );
		}
		
		public void OnClick_SearchName()
		{
			this.StartCoroutine( Co_SearchName() );
		}
		
		public void OnClick_Recommend()
		{
			this.StartCoroutine( Co_SearchRecommend() );
		}
		
		public void OnClick_CheerAll()
		{
			// Cheer-all passes user ID -1 with an empty nickname to the inherited cheer coroutine.
			this.StartCoroutine( Co_CheerComment( -1, string.Empty ) );
		}
		
		public void OnClick_Apply( int userID, string nickname )
		{
			this.StartCoroutine( Co_Apply( userID, nickname ) );
		}
		
		public void OnClick_Approve( int userID, string nickname )
		{
			this.StartCoroutine( Co_Approve( userID, nickname ) );
		}
		
		public void OnClick_Refuse( int userID, string nickname )
		{
			this.StartCoroutine( Co_Refuse( userID, nickname ) );
		}
		
		public void OnClick_Drop( int userID, string nickname )
		{
			this.StartCoroutine( Co_Drop( userID, nickname ) );
		}
		
		public void OnClick_Cheer( int userID, string nickname )
		{
			this.StartCoroutine( Co_CheerComment( userID, nickname ) );
		}
		
		private IEnumerator Co_ShowTeam( int userID, string nickname )
		{
			// Fills the static TeamShowWindow config and hides the list. It then opens the team
			// show asset and waits until config.visible becomes false before showing the list
			// again.
			TeamShowWindow.config.userID = userID;
			TeamShowWindow.config.nickname = nickname;
			TeamShowWindow.config.visible = true;
			myView.Hide();
			TransitionRoot.ChangeChildOverTransition(UIAssetManager.Type.FormationEditTeamShow, null, true);
			while( TeamShowWindow.config.visible ) yield return null;
			myView.Show();
		}
		public void OnClick_Team( int userID, string nickname )
		{
			this.StartCoroutine( Co_ShowTeam( userID, nickname ) );
		}
		
		public void OnClick_Delete( int userID, string nickname )
		{
			this.StartCoroutine( Co_Delete( userID, nickname ) );
		}

		public void OnClick_PagePrev()
		{
			// Requests currentPage minus one; from page 3 it asks for page 2. Only the comment tab
			// sends the page number to the server.
			this.StartCoroutine( Co_UpdatePage( myView.mode, myView.currentPage - 1 ) );
		}
		
		public void OnClick_PageNext()
		{
			// Requests currentPage plus one for the current mode, using the same Co_UpdatePage
			// path.
			this.StartCoroutine( Co_UpdatePage( myView.mode, myView.currentPage + 1 ) );
		}
	}
}
