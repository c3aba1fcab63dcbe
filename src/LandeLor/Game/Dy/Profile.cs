/*
 * Drives the profile menu. Setup wires the view's callbacks to the handlers here. The entry
 * transition requests character and crystal data for the character ID passed in, rebuilds the
 * view, opens the Profile tab, and plays the main and then the sub appear animation, waiting for
 * each step to finish. Tab, show-mode and skill-detail actions disable touch while the view
 * refreshes or the popup is open, and re-enable it afterwards. Exit plays the leave animations in
 * the reverse order.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using TypeCharaList = System.Collections.Generic.List<LandeLor.Game.Common.CharacterData>;

namespace LandeLor.Game.Dy
{
	public class Profile : MenuBase
	{
		private PrflView m_myView;
		/// <summary>
		/// Casts the base menu view to PrflView on first use and caches the result.
		/// </summary>
		private PrflView myView { get { if( this.m_myView == null ) { this.m_myView = this.m_menuView as PrflView; } return this.m_myView; } }

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );

			this.myView.onClickClose = this.OnClick_Close;
			this.myView.onClickCharacter = this.OnClick_Character;
			this.myView.onClickTab = this.OnClick_Tab;
			this.myView.onClickSkillDetail = this.OnClick_SkillDetail;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// With no usable argument, the ID stays -1 and is still sent in the crystal request
			// and used for the database lookup.
			int selectedCharacterID = -1;
			UIAssetManager.Type menu = UIAssetManager.Type.StudentCharacterSelect;

			if (this.TransitionArgs != null)
			{
				int index = 0;
				if (index < this.TransitionArgs.Length)
				{
					// Only an int in the first argument is used; any other value is ignored.
					if (this.TransitionArgs[index] is int)
					{
						selectedCharacterID = (int)this.TransitionArgs[index];
					}
				}
			}

			// 倉庫情報(通常キャラ)のリクエスト
			yield return StartCoroutine( LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest( new Net.NetClosetGetCharacterList() ) );

			// キャラ情報(結晶)のリクエスト
			LandeLor.Net.NetClosetGetCharacterCrystals charaCryData = new Net.NetClosetGetCharacterCrystals();
			charaCryData.reqCharacterID = selectedCharacterID;
			// The request object itself is passed to the view afterwards, so the view reads the
			// response fields from it once this coroutine has finished.
			yield return StartCoroutine( this.Co_RequestNet( charaCryData ) );

			CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
			CharacterData charaData = cdb.GetData_( selectedCharacterID );

			this.myView.Rebuild( charaData, charaCryData );
			// Each wait in this sequence lets the previous step complete before the next one
			// starts.
			while( this.myView.isRefreshing_ ) { yield return null; }

			yield return StartCoroutine( this.Co_SwitchTab( PrflView.TabType.Profile ) );

			this.myView.AppearMain();
			while( this.myView.isPlayTransition ) { yield return null; }

			// The sub part appears only after the main animation has finished.
			this.myView.AppearSub();
			while( this.myView.isPlayTransition ) { yield return null; }

			// Tipsを非表示
			LanbeTix.Singleton<IndicatorController>.Instance.HideTips();
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// The leave animations run only while the menu is visible, sub before main, which is
			// the reverse of the entry order.
			if( this.IsVisible == true ) {
				this.myView.LeaveSub();
				while( this.myView.isPlayTransition ) { yield return null; }

				this.myView.LeaveMain();
				while( this.myView.isPlayTransition ) { yield return null; }
			}
		}

		private IEnumerator Co_SwitchTab( PrflView.TabType tab )
		{
			// タッチを無効にする
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			this.myView.SwitchTab( tab );
			// Touch stays disabled until the view reports it has stopped refreshing.
			while( this.myView.isRefreshing_ ) { yield return null; }

			// タッチを有効にする
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
		}

		private IEnumerator Co_SwitchShowMode( PrflView.ShowMode showMode )
		{
			// タッチを無効にする
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			this.myView.SwitchShowMode( showMode );
			while( this.myView.isRefreshing_ ) { yield return null; }

			// タッチを有効にする
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
		}

		public void OnClick_Character()
		{
			PrflView.ShowMode mode = PrflView.ShowMode.Profile;
			// Toggles between Profile and Character; any other current mode switches to Profile.
			if( this.myView.currentShowMode == PrflView.ShowMode.Profile ) {
				mode = PrflView.ShowMode.Character;
			}
			else if( this.myView.currentShowMode == PrflView.ShowMode.Character ) {
				mode = PrflView.ShowMode.Profile;
			}

			StartCoroutine( this.Co_SwitchShowMode( mode ) );
		}

		public void OnClick_Close()
		{
			DyScene.Instance.PrevTransition();
		}

		public void OnClick_Tab( PrflView.TabType tab )
		{
			StartCoroutine( this.Co_SwitchTab( tab ) );
		}

		public void OnClick_SkillDetail( int id, int lv )
		{
			// タッチを無効にする
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, false );

			string title = DyUtility.GetSkillName( id, false );
			string body = DyUtility.GetSkillDesc( id, lv, false ); ;

			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle( PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single );
			popup.SetupButtonText( PopupWindow.ButtonTextType.Yes );
			popup.SetupText( title, body );
			// The handler clears itself before re-enabling touch, so the shared system popup does
			// not run it again on a later close.
			popup.onClosed = () => {
				popup.onClosed = null;
				// タッチを有効にする
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
			};
			popup.Open();
		}
	}
}
