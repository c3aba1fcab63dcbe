/*
 * Runs the member selection screen before a patrol. On start it requests the condition list, then
 * the equip-effect list only if that succeeds, and loads the event's sound asset. It then lists
 * all characters and preselects the remembered festival members who can still go out. Clicks
 * toggle members up to three, and Go Search saves the selection to the school database and moves
 * to the walking menu. A second mode gathers characters for one batch cure, which fires by itself
 * once MULTI_CURE_MEMBER_MAX are picked. Entry and exit transitions run only when the latest
 * request succeeded.
 */
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1051 {
	public class MemberSelectMenu : BaseMenu {

		OpenEventSoundSetting	m_sound_setting;	// BGM.

		MemberSelectMenuView m_myView;
		/// <summary>
		/// Lazily casts the base m_menuView; this gives null if that view is not a
		/// MemberSelectMenuView.
		/// </summary>
		private MemberSelectMenuView myView {
			get {
				if( m_myView == null ) {
					m_myView = m_menuView as MemberSelectMenuView;
				}
				return m_myView; 
			}
		}

		protected override IEnumerator ExecuteSetup() {
			yield return StartCoroutine( base.ExecuteSetup() );
		}

		protected override IEnumerator ExecuteStart() {
			SchoolDatabase sdb = SingletonBehaviour< Database >.Instance.school;

			yield return StartCoroutine( base.ExecuteStart() );

			yield return StartCoroutine( Co_RequestNet(
				new NetClosetGetCharacterConditionList()
				) );

			// A failure in either request leaves isLatestRequestNetSuccess false, which skips the
			// setup below and the entry and exit transitions.
			if( isLatestRequestNetSuccess == true ) {
				yield return StartCoroutine( Co_RequestNet(
					new NetClosetGetEquipEffectList( sdb.joinOpenEventData.EventID, "B_01_001_N_1051_00" )
					) );
				if( isLatestRequestNetSuccess == false ) { yield break; }
			}

			if( isLatestRequestNetSuccess == true ) {
				CharacterDatabase cdb = SingletonBehaviour< Database >.Instance.chara;

				//	読み込んでいるオープンイベント毎の SettingがあるAssetBundle情報を取得.
				OpenEventSettingAssetManager.openEventSettingAssets assets = null;
				// LoadStart reports through a callback, so the coroutine polls once per frame
				// until the callback supplies a non-null value.
				SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart( sdb.joinOpenEventData.EventID, delegate ( OpenEventSettingAssetManager.openEventSettingAssets _assets ) {
					assets = _assets;
				} );
				while( assets == null ){ yield return null; }
				// The as-cast yields null when the asset has no matching object of this type.
				m_sound_setting = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;

				//	キャラ情報.
				List< CharacterData > charaList = new List< CharacterData >();

				//	選択済みキャラ情報.
				List< int > selectCharaList = new List<int>();
				// Starts from the members saved by the last Go Search.
				for( int i = 0; i < sdb.SchoolFesMemberCount; i++ ) {
					selectCharaList.Add( sdb.GetSchoolFesMember( i ) );
				}

				//	出勤していて再度出撃可能なキャラのみ選択可能にする.
				for( int i = 0; i < cdb.GetDataNum_(); i++ ) {
					CharacterData charaData = cdb.GetDataByIndex_( i );

					// Every character is listed for display; only the preselection below is
					// filtered.
					charaList.Add( charaData );

					if( charaData.IsAttendance == false
					    || charaData.condition == DyConst.Condition.Down
					    || charaData.condition == DyConst.Condition.Exhaustion
						) {
						// Drops a saved member who is absent, Down or Exhausted; List.Remove takes
						// out only the first matching id and ignores ids not present.
						selectCharaList.Remove( charaData.id );
					}
				}
				
				myView.SetCharacterData( charaList );
				myView.SetSelectMember( selectCharaList );

				myView.Rebuild();
				while( myView.isRefreshing_ == true ) {
					yield return null;
				}

				// Go Search is enabled only with at least three selected.
				myView.SetValidGoSearch( 3 <= myView.selectMemberCount );
			}
		}

		protected override IEnumerator ExecuteEnd() {
			yield return StartCoroutine( base.ExecuteEnd() );
		}

		protected override IEnumerator ExecuteEntryTransition() {
			if( isLatestRequestNetSuccess == true ) {
				SchoolDatabase sdb = SingletonBehaviour< Database >.Instance.school;
				SortieData sortieData = sdb.sortieData;

				//	BGM再生.
				OpenEventSoundSetting.Data bgmSetting = m_sound_setting.GetSoundSetting( "BGM_MemberSelectMenu" );
				if( null != bgmSetting ) {
					DyScene.Instance.PlayBGM( bgmSetting.BgmID, false );	// @note アタマからにしたい.
				}

				yield return StartCoroutine( base.ExecuteEntryTransition() );
			}
		}

		protected override IEnumerator ExecuteExitTransition() {
			if( isLatestRequestNetSuccess == true ) {
				yield return StartCoroutine( base.ExecuteExitTransition() );
			}
		}
		
		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ) {

			switch( _cate ) {
			case BaseMenuBtnParts.CategoryType.GoSearch:
				OnClick_GoSearch();
				break;
			case BaseMenuBtnParts.CategoryType.ModeCureMulti:
				OnClick_ExecCureMulti();
				break;
			case BaseMenuBtnParts.CategoryType.ModeCancelCureMulti:
				OnClick_CancelCureMulti();
				break;
			}
		}

		/// <summary>
		/// After a single cure only the view is refreshed, and the current mode stays.
		/// </summary>
		protected override IEnumerator Co_SuccessCure( int _characterID ) {
			// 個別リフレッシュ.
			myView.Refresh();

			yield break;
		}

		/// <summary>
		/// After a batch cure the view is refreshed and returned to patrol mode.
		/// </summary>
		protected override IEnumerator Co_SuccessCure( int[] _characterIDs ) {

			// 個別リフレッシュ.
			myView.Refresh();

			// モードは抜ける.
			myView.SwitchMode( MemberSelectMenuView.Mode.Patrol );

			yield break;
		}

		public void OnClick_Chara( int _charaID ) {
			// A selected member is deselected; otherwise the member is added only if fewer than
			// three are chosen.
			if( myView.IsExistSelectMember( _charaID ) == true ) {
				myView.UnselectMember( _charaID );
			} else {
				if( myView.selectMemberCount >= 3 ) {
					//	最大数の場合は止める.
					SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );
					MessageBank messageBank = Singleton< MessageManager >.Instance.GetBank( Const.MSG_BANK_NAME );
					string infoMsg = messageBank.GetMessageByLabel( "warning_patrol_member_over" );
					var popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
					popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
					popup.SetupText( "", infoMsg );
					popup.onClosed = delegate () {
						popup.onClosed = null;
						SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
					};
					popup.Open();
				} else {
					myView.SelectMember( _charaID );
				}
			}
			myView.SetValidGoSearch( 3 <= myView.selectMemberCount );
		}
		public void OnClick_CureMulti( int _charaID ) {
			if( myView.cureMemberList.Contains( _charaID ) == true ) {
				myView.UnselectCureMember( _charaID );
			} else {
				// Same popup guard as member selection, using the batch-cure limit.
				if( myView.cureMemberList.Count >= Const.MULTI_CURE_MEMBER_MAX ) {
					//	最大数の場合は止める.
					SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );
					MessageBank messageBank = Singleton< MessageManager >.Instance.GetBank( Const.MSG_BANK_NAME );
					string infoMsg = messageBank.GetMessageByLabel( "warning_cure_member_excessive" );
					var popup = GameManager.Instance.systemPopup;
					popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
					popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
					popup.SetupText( "", infoMsg );
					popup.onClosed = delegate () {
						popup.onClosed = null;
						SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
					};
					popup.Open();
				} else {
					myView.SelectCureMember( _charaID );
					// Example: with the limit of 5, picking the fifth character calls
					// OnClick_ExecCureMulti, which in Cure mode sends all five ids at once.
					if( myView.cureMemberList.Count >= Const.MULTI_CURE_MEMBER_MAX ) {
						// 限界数なら即決行.
						OnClick_ExecCureMulti();
					}
				}
			}
			// The batch-cure button is enabled whenever at least one character is gathered.
			myView.SetValidCureMulti( 0 < myView.cureMemberList.Count );
		}
		public void OnClick_Back() {
			DyScene.Instance.PrevTransition( true );
		}

		public void OnClick_GoSearch() {
			// Repeats the three-member check already used by SetValidGoSearch, showing a popup
			// instead of proceeding.
			if( myView.selectMemberCount < 3 ) {
				// 誤操作防止.
				SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, false );
				MessageBank messageBank = Singleton< MessageManager >.Instance.GetBank( Const.MSG_BANK_NAME );
				string infoMsg = messageBank.GetMessageByLabel( "warning_patrol_member_shortage" );
				var popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
				popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
				popup.SetupText( "", infoMsg );
				popup.onClosed = delegate () {
					popup.onClosed = null;
					SingletonBehaviour< MenuTouchManager >.Instance.SetEnableApply( 1, true );
				};
				popup.Open();
			} else {
				//	「お祭り」編成を記憶.
				SchoolDatabase sdb = SingletonBehaviour< Database >.Instance.school;
				// The saved party is cleared before re-adding, so it matches the current selection
				// in the view's order.
				sdb.ClearSchoolFes();
				for( int i = 0; i < myView.selectMemberCount; i++ ) {
					sdb.AddSchoolFesMember( myView.GetSelectMember( i ) );
				}

				MenuTransition( UIAssetManager.Type.EvBig1051WalkingMenu, true );
			}
		}

		public void OnClick_ExecCureMulti() {
			// The first press switches to Cure mode. A press while already in Cure mode cures the
			// gathered ids, and does nothing if none are gathered.
			if( myView.currentMode == MemberSelectMenuView.Mode.Cure ) {
				if( 0 < myView.cureMemberList.Count ) {
					OnClick_Cure( myView.cureMemberList.ToArray() );
				}
			} else {
				myView.SwitchMode( MemberSelectMenuView.Mode.Cure );
			}
		}

		public void OnClick_CancelCureMulti() {
			myView.SwitchMode( MemberSelectMenuView.Mode.Patrol );
		}


		/// <summary>
		/// Only forwards to the base handler.
		/// </summary>
		protected override IEnumerator Co_CatchNetExceptionError( NetConst.ReturnCode _returnCode, NetBase _net ) {
			yield return StartCoroutine( base.Co_CatchNetExceptionError( _returnCode, _net ) );
		}
	}
}
