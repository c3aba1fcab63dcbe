/*
 * Root menu of event 1051. ExecuteStart launches co_networking_on_menu_startup, which fetches
 * event data, the Christmas-event info, the ranking and the closet condition list in sequence, and
 * records Working, Success or Fail in m_e_netresult_on_menu_start. The rest of ExecuteStart loads
 * the message bank and the event's sound settings at the same time. The entry transition waits for
 * that state, fades in and, only on Success, fills the view, plays an optional rare-boss encounter
 * and the BGM, and checks for treasure. The exit transition leaves the view, and the common menu
 * on some routes, then unregisters the extra sound effects. The click handlers route to the
 * event's sub-menus using the fetched data.
 */
using System.Collections;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class RootMenu : BaseMenu
	{
		/// <summary>
		/// Progress of the startup network sequence. The entry and exit transitions act only on
		/// Success.
		/// </summary>
		private enum eNetResult
		{
			None,
			Working,
			Success,
			Fail,
		}

		/// <summary>
		/// Loaded in ExecuteStart and registered for extra sound effects there. It is unregistered
		/// in ExecuteExitTransition.
		/// </summary>
		private OpenEventSoundSetting m_sound_settings = null;

		private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

		/// <summary>
		/// Both fields are assigned only after all four startup requests succeed, so they are
		/// non-null exactly when the state is Success. The click handlers read them without a
		/// check.
		/// </summary>
		private NetEventGetXmasInfo m_netXmasInfo = null;
		private NetEventGetRanking m_netRank = null;
		private int m_have_ticket = 0;

		public RootMenu()
			: base()
		{
		}

		private RootMenuView myView
		{
			get
			{
				if ( m_myView == null )
				{
					m_myView = m_menuView as RootMenuView;
				}
				return m_myView;
			}
		}
		private RootMenuView m_myView = null;

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );
		}

		protected override IEnumerator ExecuteStart()
		{
			// Unity runs a started coroutine synchronously up to its first yield, so the state is
			// already Working before this method continues. The entry transition therefore cannot
			// pass its wait before the requests finish.
			StartCoroutine( co_networking_on_menu_startup() );

			m_have_ticket = 0;

			yield return StartCoroutine( base.ExecuteStart() );

			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			// The event message bank is loaded on demand, and the method waits for the loader to
			// go idle.
			if( false == Singleton<MessageManager>.Instance.IsExistBank( "big_event_1051" ) )
			{
				MessageLoader.Instance.Request( MessageLoader.eSheet.big_event_1051 );
				while( MessageLoader.Instance.IsLoading ) { yield return null; }
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// LoadStart reports through a callback. The loop polls until that callback has
			// supplied a non-null asset set.
			OpenEventSettingAssetManager.Instance.LoadStart( joinEvData.EventID, (OpenEventSettingAssetManager.openEventSettingAssets s)=>
			{
				assets = s;
			} );
			while( assets == null ){ yield return null; }

			// The extra sound effects registered here are removed again in ExecuteExitTransition.
			m_sound_settings = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;
			OpenEventSoundSetting.RegisterExtraSe( m_sound_settings );
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// Waits only while the state is Working. Both Fail and Success continue.
			while( m_e_netresult_on_menu_start== eNetResult.Working ){ yield return null; }

			// The fade-in happens even on Fail, but the rest of the screen setup is then skipped.
			GameManager.FadeIn( 0.4f );

			if( m_e_netresult_on_menu_start== eNetResult.Success )
			{
				myView.SetRankingInfo( m_netRank );
				myView.SetXmasInfo( m_netXmasInfo );
				myView.Refresh();
				while( myView.isRefreshing_ ){ yield return null; }

				//---------------------------------
				// 演出
				bool bPlayEncount = false;
				// The encounter plays only when both flags equal 1: a rare boss exists and this is
				// its first appearance.
				if( 1 == m_netXmasInfo.retFlagExistRareBoss )
				{
					if( 1 == m_netXmasInfo.retFlagRareBossFirst )
					{
						bPlayEncount = true;
					}
				}

				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting( "BGM_RootMenu" );

				// Without an encounter, the common menu slides in and the BGM starts right away.
				// With one, both are deferred until the encounter animation reports completion.
				if( false == bPlayEncount )
				{
					if( comMenu != null )
					{
						comMenu.slideMgr.Appear();
					}
					if( bgmSetting != null)
					{
						DyScene.Instance.PlayBGM( bgmSetting.BgmID );
					}
				}

				if( m_menuView != null )
				{
					m_menuView.AppearMain();
					while( m_menuView.isPlayTransition ){ yield return null; }
				}

				if( bPlayEncount )
				{
					bool bEndPlay = false;
					// m_myView is already cached by the myView calls above, so the field is used
					// directly here.
					m_myView.PlayEncountBoss(()=>
					{
						bEndPlay = true;
					});
					OpenEventSoundSetting.Data seSetting = m_sound_settings.GetSoundSetting("Se_EncountRare");
					OpenEventSoundSetting.PlaySimple( m_sound_settings, seSetting );

					while( false == bEndPlay ) { yield return null; }

					if( comMenu != null )
					{
						comMenu.slideMgr.Appear();
					}

					if( bgmSetting != null)
					{
						DyScene.Instance.PlayBGM( bgmSetting.BgmID );
					}
				}

				//---------------------------------
				// トレジャー用処理
				//===
				NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
				// returnCode starts as SUCCESS, so if the treasure callback is never invoked the
				// result counts as success.
				yield return StartCoroutine(
					EvBigTreasureWindow.Co_TryTreasure(
						sdb.joinOpenEventData.EventID,
						(NetConst.ReturnCode _returnnCode)=>
						{
							returnCode = _returnnCode;
						}
					)
				);

				//===
				comMenu.UpdateUserInfo();
				// SUCCESS and EVENT_NOT_TREASURE are normal outcomes. Any other code is passed to
				// the error handler and the transition ends.
				if	( returnCode != NetConst.ReturnCode.SUCCESS
					&&returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE )
				{
					StartCoroutine( Co_CatchNetExceptionError( returnCode ) );
					yield break;
				}
			}
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// PREV is resolved to the current transition before the routes below are matched.
			UIAssetManager.Type nxtTrans = nextTransition;
			if( nxtTrans == UIAssetManager.Type.PREV )
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			if( m_e_netresult_on_menu_start == eNetResult.Success )
			{
				bool bLeaveCommenu = false;
				// The boss menu both fades out and leaves the common menu. QuestSelect and
				// EventBigDetail leave the common menu without a fade. Every other destination
				// keeps the common menu.
				switch( nxtTrans )
				{
					case UIAssetManager.Type.EvBig1051BossMenu:
					{
						GameManager.FadeOut( 0.4f );
						bLeaveCommenu = true;
						break;
					}
					case UIAssetManager.Type.QuestSelect:
					case UIAssetManager.Type.EventBigDetail:
					{
						bLeaveCommenu = true;
						break;
					}
				}

				if( bLeaveCommenu ){ DyScene.Instance.CommonMenu4Menu.slideMgr.Leave(); }

				// The sub part leaves first and then the main part, each waiting for its
				// transition to finish.
				if( IsVisible && m_menuView != null )
				{
					m_menuView.LeaveSub(); while( m_menuView.isPlayTransition ) { yield return null; }
					m_menuView.LeaveMain(); while( m_menuView.isPlayTransition ) { yield return null; }
				}

				if( bLeaveCommenu )
				{
					while( DyScene.Instance.CommonMenu4Menu.slideMgr.isShow ){ yield return null; }
				}
			}
			// Unregistration runs whether or not the startup requests succeeded.
			if( null != m_sound_settings )
			{
				OpenEventSoundSetting.UnRegisterExtraSe( m_sound_settings );
			}
		}

		//-----------------------------------------------------
		private IEnumerator co_networking_on_menu_startup()
		{
			// Earlier results are cleared so that stale data is never mistaken for this run's.
			m_netXmasInfo = null;
			m_netRank = null;
			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			m_e_netresult_on_menu_start = eNetResult.Working;

			int evId = joinEvData.EventID;

			// The four requests run in order. The first failure sets Fail and stops, so the later
			// requests are never sent.
			NetEventGetEvent netEvent = new NetEventGetEvent( NetEventGetEvent.SceneType.None );
			yield return StartCoroutine( Co_RequestNet( netEvent ) );
			if( false == isLatestRequestNetSuccess )
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			NetEventGetXmasInfo netXmasInfo = new NetEventGetXmasInfo( evId );
			yield return StartCoroutine( Co_RequestNet( netXmasInfo ) );
			if( false == isLatestRequestNetSuccess )
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			NetEventGetRanking netRank = new NetEventGetRanking( evId, string.Empty );
			yield return StartCoroutine( Co_RequestNet( netRank ) );
			if( false == isLatestRequestNetSuccess )
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			NetClosetGetCharacterConditionList netCloset = new NetClosetGetCharacterConditionList();
			yield return StartCoroutine( Co_RequestNet( netCloset ) );
			if( false == isLatestRequestNetSuccess )
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			m_netXmasInfo = netXmasInfo;
			m_netRank = netRank;

			m_e_netresult_on_menu_start = eNetResult.Success;
		}

		//-----------------------------------------------------
		private IEnumerator co_confirm_active_event( int _chara_id)
		{
			// Ends quietly if the event bank or the confirm_active_xmas label is missing.
			// Otherwise it formats the message with the character's first name, waits for the
			// yes/no popup, and on yes moves to ActiveChristmas with the character ID.
			bool bEnd = false;
			bool bResult = false;
			string strText = string.Empty;
			string msg = null;
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("big_event_1051");

			if( null != msgBank )
			{
				msg = msgBank.GetMessageByLabel( "confirm_active_xmas" );
			}

			if( null == msg )
			{
				yield break;
			}

			strText = string.Format( msg, Database.Instance.chara.GetFirstName( _chara_id ) );

			open_event_confirm_popup_direct(
				strText,
				(bool b)=>
				{
					bResult = b;
					bEnd = true;
				}
			);

			while( false == bEnd ){ yield return null; }

			if( bResult )
			{
				// チュートリアル系でシーンをまたぐ可能性があるので
				// 強制的にリーダー画像再生成するフラグを立てます
				DyScene.Instance.IsNeedGenerateGroup = true;

				MenuTransition(
					  UIAssetManager.Type.ActiveChristmas
					, true
					, new object[]{ _chara_id }
				);
			}
		}

		/// <summary>
		/// Each category maps to a menu and its arguments. StageNml passes retEP as the stage group
		/// menu's event point. Boss passes a copy of retBossArea. The two Customize entries pass
		/// the enhancement type and the event ID. Detail passes 1051 and two zero longs.
		/// </summary>
		public override void OnClick_Transition( BaseMenuBtnParts.CategoryType _cat )
		{
			switch( _cat )
			{
				case BaseMenuBtnParts.CategoryType.Patrol:
				{
					MenuTransition(
						  UIAssetManager.Type.EvBig1051MemberSelectMenu
						, false
					);
					break;
				}
				case BaseMenuBtnParts.CategoryType.StageNml:
				{
					MenuTransition(
						  UIAssetManager.Type.EvBig1051StageGrpMenu
						, false
						, new object[]{ m_netXmasInfo.retEP }
					);

					break;
				}
				case BaseMenuBtnParts.CategoryType.Boss:
				{
					MenuTransition(
						  UIAssetManager.Type.EvBig1051BossMenu
						, false
						, new object[]{ string.Copy( m_netXmasInfo.retBossArea ) }
					);

					break;
				}
				case BaseMenuBtnParts.CategoryType.Customize:
				{
					MenuTransition(
						  UIAssetManager.Type.Enhance
						, false
						, new object[]
						{
							EnhSelView.UseType.Costume
							, Database.Instance.school.joinOpenEventData.EventID
						}
					);

					break;
				}
				case BaseMenuBtnParts.CategoryType.Customize2://武装強化
				{
					MenuTransition(
						 UIAssetManager.Type.Enhance
						, false
						, new object[]
						{
							EnhSelView.UseType.Weapon
							, Database.Instance.school.joinOpenEventData.EventID
						}
					);

					break;
				}
				case BaseMenuBtnParts.CategoryType.Shop:
				{
					MenuTransition(
						  UIAssetManager.Type.Shop
						, true
					);

					break;
				}
				case BaseMenuBtnParts.CategoryType.Detail:
				{
					DyScene.Instance.MenuTransition(
						  UIAssetManager.Type.EventBigDetail
						, true
						, new object[]{ 1051, 0L, 0L }
					);
					break;
				}
			}
		}

		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			// Ignored once a transition has already been requested, which prevents double taps.
			if( IsCallNextTransition ){ return; }
			
			switch( _cate )
			{
				case BaseMenuBtnParts.CategoryType.Present:
				{
					// The present window receives the character list when it opens. Its onClosed
					// handler clears itself on the first call so it runs only once, and a negative
					// SelectCharaId means no character was chosen.
					WindowManager.Instance.OpenOver(
						UIAssetManager.Type.EvBig1051PresentCharaSelect
						,
						(WindowBase _window)=>
						{
							PresentCharaSelectWindow ctrlWindow = _window as PresentCharaSelectWindow;
							ctrlWindow.SetXmasCharInfos( m_netXmasInfo.retXmasCharaInfoList );

							ctrlWindow.onClosed = ()=>
							{
								ctrlWindow.onClosed = null;
								if( 0 <= ctrlWindow.SelectCharaId )
								{
									StartCoroutine( co_confirm_active_event( ctrlWindow.SelectCharaId ) );
								}
							};
						}
					);
					break;
				}
			}
		}
		/// <summary>
		/// Each category opens the system popup text stored under its Detail_ label. Other
		/// categories do nothing.
		/// </summary>
		public override void OnClick_Description( BaseMenuBtnParts.CategoryType _cat )
		{
			switch( _cat )
			{
				case BaseMenuBtnParts.CategoryType.Patrol:
				{
					open_evnet_system_popup( "Detail_Patrol",	null );
					break;
				}
				case BaseMenuBtnParts.CategoryType.StageNml:
				{
					open_evnet_system_popup( "Detail_Normal",	null );
					break;
				}
				case BaseMenuBtnParts.CategoryType.Boss:
				{
					open_evnet_system_popup( "Detail_Boss",		null );
					break;
				}
			}
		}
	}
}
