/*
 * Menu controller for the playback screen. On entry it reads an optional tab and focus index from
 * TransitionArgs, shows the slide menu and the view, and fetches the playback lists from the
 * server. It then rebuilds the view with those lists and switches to the requested tab before the
 * view's second appear step. Tab presses refresh the view with touch locked. A play press records
 * the cut scene as confirmed on the server before moving to the playback player menu.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class Playback : MenuBase
	{
		private PlybckView  m_view;

		/// <summary>
		/// Cast lazily from m_menuView; it is null when that view is not a PlybckView.
		/// </summary>
		private PlybckView myView
		{ 
			get {
				if( m_view == null){
					m_view			= m_menuView as PlybckView;
				}
				return m_view;
			}
		}
		
		protected override IEnumerator ExecuteSetup()
		{
			// 各種設定
			yield return StartCoroutine( base.ExecuteSetup() );
			
			// Handlers are hooked after the base setup has finished.
			myView.onClickPlay			= OnClick_Play;
			myView.onClickTab			= OnClick_Tab;
		}
		
		protected override IEnumerator ExecuteEntryTransition()
		{
			PlybckView.Mode focusTab	= PlybckView.Mode.Start;
			int focusIndex				= 0;
			// Argument 0 is the tab and argument 1 the focus index, and missing ones keep Start
			// and 0. For example, {2, 5} opens tab (Mode)2 focused on 5. Both are unboxed with
			// (int), so each must be a boxed int.
			if ( TransitionArgs != null ) {
				int index = 0;
				if ( index < TransitionArgs.Length ) {
					focusTab			= (PlybckView.Mode)(int)TransitionArgs[index];
				}
				index++;
				if ( index < TransitionArgs.Length ) {
					focusIndex			= (int)TransitionArgs[index];
				}
			}

			// スライドメニュー生成
			CommonMenu2 comMenu			= DyScene.Instance.CommonMenu4Menu;
			comMenu.slideMgr.Appear();

			myView.AppearMain();
			while( myView.isPlayTransition ){
				yield return null;
			}

			NetPlaybackGetPlaybackList net = new NetPlaybackGetPlaybackList();
			yield return StartCoroutine( Co_RequestNet( net ) );
			// When the request fails, the view stays appeared but is not rebuilt or given its
			// second appear step.
			if( isLatestRequestNetSuccess ){

				myView.Rebuild( net.retQuestList, net.retEventList, net.retPrincessList, false );
				while( myView.isRefreshing ){
					yield return null;
				}

				// Passes false, so the tab switch during entry does not toggle touch.
				yield return StartCoroutine( Co_SwitchTab( focusTab, focusIndex, false) );

				myView.AppearSub();
				
				while( myView.isPlayTransition ){
					yield return null;
				}
			}
		}
		

		#region Control
		private IEnumerator Co_SwitchTab( PlybckView.Mode _mode, int _focusIndex, bool _doTouchCtrl = true )
		{
			if( _doTouchCtrl ){
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );
			}

			myView.Refresh( _mode, _focusIndex );
			while( myView.isRefreshing ){
				yield return null;
			}
			
			if( _doTouchCtrl ){
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
			}
		}

		private IEnumerator Co_Play( CutSceneType _cutSceneType, int _cutSceneID, int _index )
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			NetPlayBackUpdConfirm net	= new NetPlayBackUpdConfirm();
			// Registers this cut scene on the confirm request before it is sent.
			net.AddUpdateCutScene( _cutSceneType, _cutSceneID );
			yield return StartCoroutine( Co_RequestNet( net ) );
			if( isLatestRequestNetSuccess )
			{
				// Passes the cut scene id and the view's current mode and index to the
				// PlaybackPlay menu.
				DyScene.Instance.MenuTransition( UIAssetManager.Type.PlaybackPlay, true, new object[] { _cutSceneID, myView.mode, myView.index } );
			}
		}

		private void SetupSortieTeamForCutScene()
		{
			CharacterDatabase			charaDB		= SingletonBehaviour<Database>.Instance.chara;
			SchoolDatabase				schoolDB	= SingletonBehaviour<Database>.Instance.school;
			
			//エリア出撃時にキャラクターの重複判定を行わないために、居残りの子のみを同行させるのではなく、
			//エリア出撃時の出撃キャラリストのみ使用する形に改修した
			schoolDB.sortieData.sortieCharaList.Clear();
			// Copies team 0's character IDs position by position, keeping -1 for empty positions;
			// for example, positions [12, -1, 7] give the list [12, -1, 7] and a sortie count of
			// 2.
			TeamData					sortieTeam	= charaDB.GetTeamDataByNo_( 0 );
			int							teamNum		= sortieTeam.GetPositionNum();
			int							sortieNum	= 0;
			for( int index = 0; index < sortieTeam.GetPositionNum(); ++index ){
				int					chara			= sortieTeam.GetCharacterID( index );
				schoolDB.sortieData.sortieCharaList.Add( chara );
				if( chara != -1 ){
                    sortieNum++;												
				}
			}
		}
					
		public void OnClick_Play( CutSceneType _cutSceneType, int _cutSceneID, int _index) {
			StartCoroutine( Co_Play(_cutSceneType, _cutSceneID, _index ) );
		}
		
		public void OnClick_Tab( PlybckView.Mode _mode )
		{
			// A tab press always focuses index 0 and locks touch while the view refreshes.
			StartCoroutine( Co_SwitchTab( _mode, 0 ) );
		}
		#endregion

	}
}
