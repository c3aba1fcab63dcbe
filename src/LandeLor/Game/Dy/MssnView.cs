/*
 * Mission list screen that fetches normal or friend missions from the server, turns them into rows
 * of a scroll list, and handles the reward-claim and review buttons on each row. Rebuild sends an
 * update request and can chain into Refresh. Refresh fetches the chosen mode's list, copies it
 * into the view's own list, builds an index list and a per-row type map for the scroll, and
 * updates the tab buttons. OnUpdateItem fills a row GameObject from those lists and m_isAppeared.
 * Rebuild and Refresh share m_isRefreshing, which callers poll to wait for them to finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using NetConst = LandeLor.Net.NetConst;

namespace LandeLor.Game.Dy
{
	public class MssnView : UIObject
	{
		#region Enum

		/// <summary>
		/// Selects which mission list is shown; each tab-type MssnViewBtnParts also carries one of
		/// these values as the tab it stands for.
		/// </summary>
		public enum Mode
		{
			Normal,
			Friend,
		}
		/// <summary>
		/// Row type ids put into the scroll's item map; OnUpdateItem compares its id argument
		/// against these values to choose the row component and the data list.
		/// </summary>
		private enum ListItemType
		{
			Normal,
			Friend,
		}
		#endregion
		#region Inspector

		[SerializeField]
		private UnuniformUnlimitedScroll	m_scroll;
		[SerializeField]
		private List<MssnViewBtnParts>		m_btnList;
		#endregion

		#region Member

		/// <summary>
		/// Row indices into the current mode's mission list, 0 to count-1 in order; OnUpdateItem
		/// deactivates any row whose index falls outside it.
		/// </summary>
		private List<int> 					m_dataList;
		/// <summary>
		/// True from the end of the appear transition until the end of the leave transition; each
		/// row gets it through SetAppeared as it is filled, so a row filled later matches the
		/// panel's state.
		/// </summary>
		private bool						m_isAppeared;
		/// <summary>
		/// Copies of the last server response for each mode; after the first fetch the same list
		/// objects are cleared and refilled rather than replaced.
		/// </summary>
		private List<NetMissionData>		m_normalMissionDataList;
		private List<NetFriendMissionData>	m_friendMissionDataList;
		private ViewBase					m_uiNewMarkNormal;
		private ViewBase 					m_uiNewMarkFriend;
		private Mode						m_mode;
		/// <summary>
		/// Set while Rebuild or Refresh runs; both coroutines set it on entry and clear it on exit,
		/// and callers poll isRefreshing to wait.
		/// </summary>
		private bool						m_isRefreshing;
		#endregion

		#region Callback
		public	Action<int, int>			onClickRecieve			{ get; set; }
		/// <summary>
		/// Raised by OnClick_Tab when a tab button is released; nothing happens if it is unset.
		/// </summary>
		public	Action<Mode>				onClickTab				{ get; set; }
		public	Action						onClickClose			{ get; set; }
		#endregion

		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// Keeps the layout node with this id as the in/out animation root; the as cast leaves
			// it null if that node is not an AbsoluteLayout.
			m_animInOutAbs = layout.FindViewByExId( "root_1_mission_list" ) as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// The refresh counter is raised here and lowered before the coroutine ends.
			AddRefreshCount();

			for( int a = 0 ; a < m_btnList.Count ; a++ ){
				MssnViewBtnParts btn = m_btnList[ a ];
				// Guide parts are hidden on each restart; tab and close parts keep their current
				// visibility.
				if( btn.partsType == MssnViewBtnParts.PartsType.Guide ){
					btn.SetVisible( false );
				}
			}

			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			
			// Waits for the scroll to clear before the counter is lowered.
			yield return StartCoroutine( m_scroll.Co_Clear() );

			SubRefreshCount();
		}

		public Mode mode{ get{ return m_mode; } }
		public bool isRefreshing{ get{ return m_isRefreshing; } }

		/// <summary>
		/// Starts Co_Rebuild without waiting; poll isRefreshing to know when it has finished.
		/// </summary>
		public void Rebuild( bool _doRefresh = false ) { StartCoroutine( Co_Rebuild( _doRefresh ) ); }

		/** 初期化処理 */
		public IEnumerator Co_Rebuild( bool _doRefresh = false )
		{
			m_isRefreshing				= true;

			// インジケータ表示
			Singleton<IndicatorController>.Instance.Show();

			// スクロールリストを初期化
			yield return StartCoroutine( m_scroll.Co_Initialize() );
			
			// 通信
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( new NetMissionUpdateMission() ) );

			// Refresh runs Co_Refresh up to its first yield at once, so the flag is still true
			// when the loop starts and the loop waits for Co_Refresh to clear it; this method then
			// clears it again.
			if( _doRefresh ){
				Refresh( mode );

				while( isRefreshing ){
					yield return null;
				}
			}

			m_isRefreshing				= false;
		}

		/// <summary>
		/// StartCoroutine runs Co_Refresh up to its first yield immediately, so m_isRefreshing is
		/// already true when this returns.
		/// </summary>
		public void Refresh( Mode _mode ) { StartCoroutine( Co_Refresh( _mode ) ); }

		// 各種データの初期化
		public IEnumerator Co_Refresh(Mode _mode){
			m_isRefreshing				= true;

			// インジケータ表示
			Singleton<IndicatorController>.Instance.Show();

			// リスト候補を作る
			if( _mode == Mode.Normal ){
				NetMissionGetMission net = new NetMissionGetMission();
				yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( net ) );

				// 参照を切るためにリストを再作成
				if( m_normalMissionDataList == null ){
					// The capacity comes from the first response only; later calls reuse this
					// list.
					m_normalMissionDataList = new List<NetMissionData>( net.retNormalMissionList.Count );
				}
				m_normalMissionDataList.Clear();
				m_normalMissionDataList.AddRange( net.retNormalMissionList );
				// 達成報酬一括取得用に、達成数を計算しておく
				int completeNum = 0;
				if(m_normalMissionDataList.Count > 0){
					for(int i = 0;i<m_normalMissionDataList.Count;i++){
						if(m_normalMissionDataList[i].complete == 1){
							completeNum++;
						}
					}
				}
			}else{
				NetMissionGetMissionFriend net = new NetMissionGetMissionFriend();
				yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( net ) );
				// 参照を切るためにリストを再作成
				if( m_friendMissionDataList == null ){
					m_friendMissionDataList = new List<NetFriendMissionData>( net.retFriendMissionList.Count );
				}
				m_friendMissionDataList.Clear();
				m_friendMissionDataList.AddRange( net.retFriendMissionList );
			}
			// モードを保持
			m_mode						= _mode;

			// 表示用リストを作る
			if( m_dataList == null ){
				m_dataList				= new List<int>();
			}
			m_dataList.Clear();

			// The count comes from the list just filled; only the chosen mode is fetched, so the
			// other mode's list keeps its last contents.
			int count = 0;
			if( _mode == Mode.Normal ){
				count					= m_normalMissionDataList.Count;
			}
			else{
				count					= m_friendMissionDataList.Count;
			}

			for( int a = 0; a < count; ++a ){
				m_dataList.Add( a );
			}
			// リストの配置１つ目か２つ目目を決めておく
			List<int>itemPlaceList 		= new List<int>();
			// Example: three missions give m_dataList [0,1,2] and an item map
			// [Normal,Normal,Normal], or three Friend entries in friend mode.
			for (int a = 0; a < m_dataList.Count; a++) {
				if( _mode == Mode.Friend ){
					itemPlaceList.Add( (int)ListItemType.Friend );
				}else{
					itemPlaceList.Add( (int)ListItemType.Normal );
				}
			}
			// Every row of one refresh gets the same type, because only one mode is shown at a
			// time.
			m_scroll.SetItemMap( itemPlaceList );

			// One frame passes after the item map is set before the content size is recomputed.
			yield return null;

			// リスト再初期化
			m_scroll.UpdateContentSize();

			// Tabs are updated after the data and content size are in place.
			SetTab( _mode );

			// インジケータ非表示
			Singleton<IndicatorController>.Instance.Hide();
			
			m_isRefreshing				= false;
		}

		/** タブの状態を更新 */
		private void SetTab( Mode _mode )
		{
			// The tab matching _mode is held in its decided look and made untouchable, so pressing
			// the current tab raises nothing. Every other tab returns to idle and accepts touch.
			// Close and guide parts are skipped.
			for (int a = 0; a < m_btnList.Count; a++) {
				MssnViewBtnParts b = m_btnList[a];
				if( b.partsType == MssnViewBtnParts.PartsType.Tab ){
					if (b.tabType == _mode)
					{
						b.ForceDecideIdle();
						b.SetEnableTouch(false);
					}
					else
					{
						b.ForceOffIdle();
						b.SetEnableTouch(true);
					}
				}
			}
		}

		/// <summary>
		/// The first pass starts each active row's appear animation m_transitionItemInterval
		/// seconds apart, and the second waits until every one has stopped. With 10 active rows and
		/// 0.05, the last row starts about 0.45 s after the first. Missing or inactive rows are
		/// skipped in both passes.
		/// </summary>
		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();

			for (int i = 0; i < m_scroll.GetItemCount(); i += 1)
			{
				GameObject go = m_scroll.GetItem(i);
				if (go != null && go.activeSelf)
				{
					UIObject item = go.GetComponent<UIObject>();
					item.AppearMain();
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}

			for (int i = 0; i < m_scroll.GetItemCount(); i += 1)
			{
				GameObject go = m_scroll.GetItem(i);
				if (go != null && go.activeSelf)
				{
					UIObject item = go.GetComponent<UIObject>();
					while (item.isPlayTransition)
					{
						yield return null;
					}
				}
			}
			
			// Set only after all rows finish, so a row filled during the animation gets the
			// earlier state.
			m_isAppeared = true;
			SubTransitionCount();
		}
		
		/// <summary>
		/// Mirrors Co_AppearSub with LeaveMain; the flag is cleared only after every row has
		/// finished leaving.
		/// </summary>
		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();

			for (int i = 0; i < m_scroll.GetItemCount(); i += 1)
			{
				GameObject go = m_scroll.GetItem(i);
				if (go != null && go.activeSelf)
				{
					UIObject item = go.GetComponent<UIObject>();
					item.LeaveMain();
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}

			for (int i = 0; i < m_scroll.GetItemCount(); i += 1)
			{
				GameObject go = m_scroll.GetItem(i);
				if (go != null && go.activeSelf)
				{
					UIObject item = go.GetComponent<UIObject>();
					while (item.isPlayTransition)
					{
						yield return null;
					}
				}
			}
			
			m_isAppeared = false;
			SubTransitionCount();
		}

		public void OnUpdateItem( int id, int indexOfAll, int index, GameObject go )
		{
			// A row is shown only while a data list exists and indexOfAll is in range. Slots
			// beyond the mission count are therefore deactivated and left unfilled.
			go.SetActive(m_dataList != null && (0 <= indexOfAll && indexOfAll < m_dataList.Count));
			if (!go.activeSelf)
				return;
			
			int i = m_dataList[indexOfAll];
			// An id matching neither row type leaves the row active but unchanged.
			if( id == (int)ListItemType.Normal ){
				NetMissionData normalData	= null;
				if( m_normalMissionDataList != null ){
					if (m_normalMissionDataList.Count > 0)
					{
						normalData = m_normalMissionDataList[indexOfAll];
					}
					MssnDailyListItem item	= go.GetComponent<MssnDailyListItem>();
					item.missionData		= normalData;
					item.missionType		= (NetMissionConst.MissionType)normalData.missionType;
					item.UpdateDisplay();
					item.SetAppeared( m_isAppeared );
					// Callbacks are assigned on every fill because the same GameObject can be
					// handed in again for a different row.
					item.onClickRecieve		= OnClick_Recieve;
					item.onClickReview		= OnClicl_Review;
				}
			}
			else if( id == (int)ListItemType.Friend ){
				NetFriendMissionData friendData	= null;
				if( m_friendMissionDataList != null ){
					if (m_friendMissionDataList.Count > 0)
					{
						friendData = m_friendMissionDataList[indexOfAll];
					}
					MssnFriendListItem item		= go.GetComponent<MssnFriendListItem>();
					item.missionData			= friendData;
					item.UpdateDisplay();
					item.SetAppeared( m_isAppeared );
					item.onClickRecieve			= OnClick_Recieve;
				}
			}
		}

		// アプリのレビューを見るボタンを押したときの訴求レビューを開く処理
		private IEnumerator Co_Review()
		{
			// The URL is opened before the touch lock and the request, so the link opens whatever
			// the server replies.
			GameManager.OpenURL( NetController.reviewURL );
			
			// Touch is disabled with argument 1 for the request and the rebuild. It is re-enabled
			// at the end whether or not the request succeeded.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );
			
			
			NetMissionCompleteReview net = new NetMissionCompleteReview();
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( net ) );
			
			yield return null;

			// 成功時
			if (net.returnCode == (long)NetConst.ReturnCode.SUCCESS)
			{
				// Rebuild sets m_isRefreshing before it returns, so this loop waits for the whole
				// rebuild, including the chained refresh.
				Rebuild( true );
				while (isRefreshing)
				{
					yield return null;
				}
			}
			
			// タッチ戻す
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
		}
		// 報酬を受け取る
		private IEnumerator Co_RewardMission( int _missionID, int _missionType )
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			NetMissionRewardMission net = new NetMissionRewardMission( _missionID, _missionType );
			// Exception failures of this request are routed to OnCallback_NetExceptionFail, which
			// handles a missing mission.
			net.exceptionFailCallback = this.OnCallback_NetExceptionFail;
			yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( net ) );
			
			// 成功時
			if (net.returnCode == (long)NetConst.ReturnCode.SUCCESS)
			{
				PopupWindow popup = GameManager.Instance.systemPopup;
				MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank( "day" );
				string message = msgBank.GetMessageByLabel( "mission_reward_success_message" );
				
				popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
				popup.SetupButtonText(  PopupWindow.ButtonTextType.Yes );
				popup.SetupText(  string.Empty, message );
				
				// Both handlers clear onClick on the shared system popup, so this lambda is not
				// left attached for the popup's next user.
				popup.onClick				= (_btnIndex) => { popup.onClick = null; };
				popup.onClosed				= () => { popup.onClick = null; };
				popup.Open();
				
				// The reward message must be dismissed before the user info and the list are
				// updated.
				while( popup.visible ){
					yield return null;
				}

				// Updates the shared common menu's user info, if a menu exists, before the list is
				// rebuilt.
				CommonMenu menu = DyScene.Instance.CommonMenu;
				if ( menu != null ) {
					menu.UpdateUserInfo();
				}

				Rebuild( true );
				while (isRefreshing)
				{
					yield return null;
				}
			}
			
			// Also reached when the request did not succeed, so touch is restored on both paths.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
		}

		public void OnClick_Recieve(int _missionID, int _missionType) {
			StartCoroutine(Co_RewardMission( _missionID, _missionType));
		}
		public void OnClicl_Review() {
			StartCoroutine(Co_Review());
		}
		public void OnClick_Tab( Mode _mode ){
			if( onClickTab != null ){
				onClickTab( _mode );
			}
		}
		public void OnClick_Close(){
			if( onClickClose != null ){
				onClickClose();
			}
		}
		private IEnumerator Co_NetExceptionFail( NetBase net )
		{
			// Waits until the controller reports completion before reading returnCode.
			while( !SingletonBehaviour<NetController>.Instance.isCompleted ){
				yield return null;
			}
			
			NetConst.ReturnCode errorCode = (LandeLor.Net.NetConst.ReturnCode)net.returnCode;
			// Only MISSION_NOT_FOUND is handled; other codes leave the switch with no action here.
			switch( errorCode )
			{
			case NetConst.ReturnCode.MISSION_NOT_FOUND:
				#region エラー文

				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );
				PopupWindow popup			= GameManager.Instance.systemPopup;
				MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank( "day" );
				string message = msgBank.GetMessageByLabel("mission_failed_mission_not_found");

				popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
				popup.SetupButtonText(  PopupWindow.ButtonTextType.Yes );
				popup.SetupText(  string.Empty, message );
				
				popup.onClosed				= () => { popup.onClick = null; };
				popup.Open();
				
				while( popup.visible ){
					yield return null;
				}
				
				// Starts a refresh of the current mode without waiting for it, then restores
				// touch.
				Refresh( this.m_mode );
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
				#endregion
				break;
			}
		}
		public void OnCallback_NetExceptionFail( LanbeTix.Net.UrlRequest request )
		{
			// Runs the handling as a coroutine so it can wait on the controller and the popup.
			StartCoroutine( Co_NetExceptionFail( request as NetBase ) );
		}

		/// <summary>
		/// Seconds between the starts of successive row animations in Co_AppearSub and Co_LeaveSub;
		/// the inspector limits it to 0 through 20.
		/// </summary>
		[RangeAttribute( 0, 20)]
		[SerializeField]
		private float					m_transitionItemInterval		= 0.05f;
	}
}
