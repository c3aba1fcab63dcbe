/*
 * Runs one equipment version-up against the server and presents the result. Setup wires the view's
 * buttons, and start sets the title from the enhancement type and event ID. The entry transition
 * launches Co_ExecuteProcess without waiting for it. That coroutine fades out and sends
 * NetClosetVersionUp for the equipment selected in the school's enhancement temp database. It then
 * refreshes the view, fades in, plays the demo, and may show a training level-up popup and an
 * initial-equipment popup, switching MenuTouchManager's apply setting for index 1 off around each
 * step. On exit the demo is ended, the character list is fetched again, and the menu background is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Gfx = LanbeTix.Gfx;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
	public class EnhanceResult : MenuBase
	{
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			{
				// Assigned only after the base setup has finished, so the three view callbacks are
				// in place before the menu starts.
				myView.onClickOK = OnClick_OK;
				myView.onClickSkillDetail = OnClick_DetailSkill;
				myView.onClickTrainingDetail = OnClick_DetailTraining;
			}
		}

		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());
			{
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				if(comMenu != null)
				{
					// The title takes two integers: 0 when the enhancement type is Costume and 1
					// for any other type (for example Weapon), followed by the event ID. For
					// instance, a weapon enhancement in event 1051 passes {1, 1051}.
					comMenu.titleSetter.SetTitle(this.transitionName, new int[]{(this.tempDatabase.enhanceType == EnhSelView.UseType.Costume) ? 0 : 1, tempDatabase.eventID} );
				}
			}
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Started without being waited on, so the entry transition finishes at once while the
			// version-up process keeps running. The base entry transition is not called here.
			StartCoroutine(this.Co_ExecuteProcess() );
			yield break;
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// The demo is asked to stop, and the exit waits until isPlayingDemo turns false before
			// it issues the next request.
			myView.EndDemo();
			while( myView.isPlayingDemo)yield return null; 

			// The character list is requested again after the enhancement. The request's success
			// is not checked before the background is restored.
			var net = new NetClosetGetCharacterList();
			yield return StartCoroutine(Co_RequestNet(net ));

			DyScene.Instance.MenuBG.isShow = true;
			GameManager.FadeIn(0);
		}
		
		/// <summary>
		/// Hides the base member and lazily casts m_menuView to EnhRetView, caching the result. It
		/// yields null if the view is of another type.
		/// </summary>
		private new EnhRetView myView
		{
			get
			{
				if( m_myView == null )
				{
					m_myView = m_menuView as EnhRetView;
				}
				return m_myView;
			}
		}
		private EnhRetView m_myView = null;

		/// <summary>
		/// Returns null when either the Database singleton or its school data is missing. Otherwise
		/// it returns the shared enhancement temp database, which carries the selection made on
		/// earlier screens.
		/// </summary>
		private EnhTempDatabase tempDatabase
		{
			get
			{
				if( SingletonBehaviour<Database>.Instance != null && SingletonBehaviour<Database>.Instance.school != null )
					return SingletonBehaviour<Database>.Instance.school.enhTempDatabase;
				return null;
			}
		}

		private IEnumerator Co_ExecuteProcess()
		{
			// The fade-out starts before the request, and its completion is awaited later so the
			// request and the fade overlap.
			GameManager.FadeOut(0.4f);

			var net = new NetClosetVersionUp();
			net.reqDataID = tempDatabase.selectedEquipDataID;
			// Only these four equipment types set reqType. Any other value leaves the request's
			// default target type in place.
			switch( tempDatabase.selectedEquipType )
			{
			case DyConst.EquipmentType.Weapon: net.reqType = NetClosetData.TargetType.Weapon; break;
			case DyConst.EquipmentType.Dress: net.reqType = NetClosetData.TargetType.Dress; break;
			case DyConst.EquipmentType.Accessory: net.reqType = NetClosetData.TargetType.Accessory; break;
			case DyConst.EquipmentType.Wing: net.reqType = NetClosetData.TargetType.Wing; break;
			}

			yield return StartCoroutine(Co_RequestNet(net ));

			// On failure the coroutine ends here, so no refresh, demo or popup happens.
			if( isLatestRequestNetSuccess )
			{
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1 , false );

				// Refresh and then the wait for the fade-out from the start of the process both
				// complete before the background is hidden and the fade-in begins, so the rebuilt
				// view is only revealed once it is ready.
				myView.Refresh( tempDatabase );
				while( myView.isRefreshing ) yield return null; 

				while( GameManager.IsFading() ) yield return null;

				DyScene.Instance.MenuBG.isShow = false;
				GameManager.FadeIn(0.4f);

				while( GameManager.IsFading() ) yield return null; 

				myView.BeginDemo();
				while( myView.isPlayingDemo ) yield return null; 

				//チュートリアル進行
				if( TutorialManager.IsValid )
				{
					TutorialManager.Instance.SetVersionUpFinish();
				}

				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );

				#region 強化完了レベルアップポップアップ表示
				// Only a positive retTrainingLv triggers the popup. For example, a value of 3
				// formats the message with the dress's training name and 3. If no dress data
				// exists for retEquipID, no popup is shown, but the apply setting is still
				// switched back on at the end of this block.
				if( 0 < net.retTrainingLv )
				{
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1 , false );

					DbCostume db = SingletonBehaviour<Database>.Instance.dress.GetDbData(net.retEquipID);
					if (db != null) 
					{
						MessageBank bank = Singleton<MessageManager>.Instance.GetBank("day");
						string title = string.Empty;
						string message = bank.GetMessageByLabel("versionup_training_lvup", 0);
						message = string.Format(message, DyUtility.GetTrainingName(db.training_id), net.retTrainingLv );
						PopupWindow sysPop = GameManager.Instance.systemPopup;
						
						sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
						sysPop.SetupButtonText( PopupWindow.ButtonTextType.Yes );
						sysPop.SetupText( title, message );
						
						// ダイアログオープン
						sysPop.Open();
						
						// ダイアログが閉じるまで待つ
						while( sysPop.visible ) yield return null;
					}
					
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
				}
				#endregion

				//初期装着装備を強化したのでポップアップを表示
				if( net.retDoneInitEquip )
				{
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1 , false );

					MessageBank bank = Singleton<MessageManager>.Instance.GetBank("day");
					string message = string.Empty;
					switch( net.reqType )
					{
					case NetClosetData.TargetType.Accessory: message = bank.GetMessageByLabel("enhance_done_init_equip_accessory", 0); break;
					case NetClosetData.TargetType.Dress: message = bank.GetMessageByLabel("enhance_done_init_equip_costume", 0); break;
					case NetClosetData.TargetType.Weapon: message = bank.GetMessageByLabel("enhance_done_init_equip_weapon" , 0 ); break;
					case NetClosetData.TargetType.Wing: message = bank.GetMessageByLabel("enhance_done_init_equip_wing" , 0 ); break;
					}

					PopupWindow sysPop = GameManager.Instance.systemPopup;
					
					sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
					sysPop.SetupButtonText( PopupWindow.ButtonTextType.Yes );
					sysPop.SetupText( string.Empty , message );
					
					// ダイアログオープン
					sysPop.Open();
					
					// ダイアログが閉じるまで待つ
					while( sysPop.visible ) yield return null;
					
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply( 1, true );
				}

			}
		}

		/// <summary>
		/// Returns to the enhancement selection menu.
		/// </summary>
		public void OnClick_OK()
		{
			DyScene.Instance.MenuTransition( UIAssetManager.Type.EnhanceSelect, false, null );
		}

		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			// The base handler always runs first. Only the three codes below then show an error
			// message, wait for it to close and return to EnhanceSelect; every other code gets the
			// base handling alone.
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));

			switch (_returnCode)
			{
				//不足エラーの場合EnhanceSelectに戻る
				case NetConst.ReturnCode.CLOSET_NOT_SHORTAGE:
				case NetConst.ReturnCode.CLOSET_NOT_VERSIONUP:
				case NetConst.ReturnCode.CLOSET_EQUIP_NOT_FOUND:
					{
						string msg = Singleton<MessageManager>.Instance.GetMessage("day", "enhance_execute_error");

						PopupWindow popup = GameManager.Instance.systemPopup;
						popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
						popup.SetupButtonText(PopupWindow.ButtonTextType.Yes );
						popup.SetupText(string.Empty, msg);
						popup.Open();
						while(popup.visible )yield return null; 
						DyScene.Instance.MenuTransition( UIAssetManager.Type.EnhanceSelect, false, null );
					}
				break;
			}
		}

	}
}
