/*
 * Stage group list of event 1051. ExecuteStart takes the event point from transition argument 0,
 * points the sortie's play area at this event's world 1 with stage index 0, and requests the stage
 * list. It keeps a copy of that list along with each stage's unlock flag, loads the lock messages
 * and the event sound settings, and runs the base start in between. The entry transition plays the
 * menu BGM, runs the base entry and then the view's new-stage unlock animation. Picking an area
 * opens StageMenu with the chosen index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class StageGrpMenu : BaseMenu
	{
		private enum eNetResult
		{
			None,
			Working,
			Success,
			Fail,
		}
		private OpenEventSoundSetting m_sound_settings = null;

		private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

		///////////////////////////////////////////////////
		private int m_event_point = 0;
		/// <summary>
		/// Copied from the response, so it does not depend on the response's own list object. The
		/// view reads it through ListStage.
		/// </summary>
		private List<NetBattleGetStage.StageData> m_list_stagedata = null;
		/// <summary>
		/// Index-aligned with m_list_stagedata: true where a stage's unlockFlag is 1. For example,
		/// flags [1, 0, 1] become [true, false, true].
		/// </summary>
		private List<bool> m_list_new_unlock = null;

		public OpenEventSoundSetting SoundSetting
		{
			get{ return m_sound_settings; }
		}
		public int EventPoint
		{
			get{ return m_event_point; }
		}
		public List<NetBattleGetStage.StageData> ListStage
		{
			get{ return m_list_stagedata; }
		}
		public List<bool> ListNewUnlock
		{
			get{ return m_list_new_unlock; }
		}

		public StageGrpMenu()
			: base()
		{
		}

		private StageGrpMenuView myView
		{
			get
			{
				if ( m_myView == null )
				{
					m_myView = m_menuView as StageGrpMenuView;
				}
				return m_myView;
			}
		}
		private StageGrpMenuView m_myView = null;

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );
		}

		protected override IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			if( TransitionArgs != null && 0 < TransitionArgs.Length )
			{
				// Argument 0 must be a boxed int, such as the retEP that RootMenu passes, for the
				// unboxing cast to succeed.
				m_event_point = (int)TransitionArgs[ 0 ];
			}

			// The request uses the stage ID built from these play-area fields, with stage index 0,
			// to fetch the event's stage list.
			sortieData.playAreaID.questType = 8; //!< イベントクエスト
			sortieData.playAreaID.eventID = sdb.joinOpenEventData.EventID; //!< イベントID
			sortieData.playAreaID.worldIndex = 1; //!< 章
			sortieData.playAreaID.stageIndex = 0; //!< ステージ番号
			string strStageId = sortieData.playAreaID.stageID;
			NetBattleGetStage netBtlGetStage = new NetBattleGetStage( strStageId, false );
			yield return StartCoroutine( Co_RequestNet( netBtlGetStage ) );
			// On failure the method stops before base.ExecuteStart, the messages and the sounds.
			// The entry and exit transitions test the same flag and skip their work.
			if( false == isLatestRequestNetSuccess )
			{
				yield break;
			}
			List<NetBattleGetStage.StageData> ariaList = netBtlGetStage.retStageList;
			//! ステージリストの参照が変わっちゃうとめんどくさいので
			//  リストコピーしておく
			m_list_stagedata = new List<NetBattleGetStage.StageData>( ariaList );

			//! NEWフラグを保存(データが返ってきた時点でflagはOFFになる)
			m_list_new_unlock = new List<bool>();
			for( int i = 0; i < m_list_stagedata.Count; ++i )
			{
				m_list_new_unlock.Add( ( 1 == m_list_stagedata[ i ].unlockFlag )?(true):(false) );
			}

			///////////////////////////////////////////////
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			if( false == Singleton<MessageManager>.Instance.IsExistBank( "big_event_1051" ) )
			{
				MessageLoader.Instance.Request( MessageLoader.eSheet.big_event_1051 );
				while( MessageLoader.Instance.IsLoading ) { yield return null; }
			}

			// The lock texts are given to the view before base.ExecuteStart runs.
			myView.strLockEP		= Singleton<MessageManager>.Instance.GetMessage( "common", "format_ep_unlock" );
			myView.strLockPreArea	= Singleton<MessageManager>.Instance.GetMessage( "common", "warning_locked_prestage" );

			yield return StartCoroutine( base.ExecuteStart() );

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart( joinEvData.EventID, (OpenEventSettingAssetManager.openEventSettingAssets s)=>
			{
				assets = s;
			} );
			while( assets == null ){ yield return null; }

			m_sound_settings = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;
			if( null != m_sound_settings )
			{
				OpenEventSoundSetting.RegisterExtraSe( m_sound_settings );
			}
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// The stage-list request is the last request this menu makes, so this flag reflects
			// its result.
			if( false == isLatestRequestNetSuccess ){ yield break; }

			// BGM再生
			if( null != m_sound_settings )
			{
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting( "BGM_StageGrpMenu" );
				if( bgmSetting != null)
				{
					DyScene.Instance.PlayBGM( bgmSetting.BgmID );
				}
			}

			yield return StartCoroutine( base.ExecuteEntryTransition() );
			// m_myView was cached by the myView uses in ExecuteStart. The unlock animation runs on
			// the view itself and is waited for.
			yield return m_myView.StartCoroutine( m_myView.Co_UnlockNewStage() );
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// The base exit runs only after a successful load, but sound unregistration always
			// happens.
			if( isLatestRequestNetSuccess )
			{
				yield return StartCoroutine( base.ExecuteExitTransition() );
			}

			if( null != m_sound_settings )
			{
				OpenEventSoundSetting.UnRegisterExtraSe( m_sound_settings );
			}
		}

		/// <summary>
		/// The chosen index becomes argument 0 of StageMenu, which reads it as its stage index.
		/// </summary>
		public override void OnClick_AreaSelect( int _areaIndex )
		{
			DyScene.Instance.MenuTransition(
				UIAssetManager.Type.EvBig1051StageMenu
				,false
				, new object[]{ _areaIndex }
			);
		}
	}
}
