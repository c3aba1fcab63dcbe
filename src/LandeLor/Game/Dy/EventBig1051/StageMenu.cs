/*
 * Area list for one stage of event 1051. ExecuteStart takes a zero-based stage index from
 * transition argument 0 and requests stage data using stage number index+1. It copies the
 * Normal-difficulty area list of that stage, then loads messages, lock texts and sound settings.
 * The entry transition rebuilds the view from the copied list, plays the BGM and runs the base
 * entry. Choosing an area fills the sortie data and moves to Formation, with the event root menu
 * set as the return target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class StageMenu : BaseMenu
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
		private int m_stage_index = 0;
		/// <summary>
		/// Copy of the Normal-difficulty area list. Every OnClick_AreaSelect index refers to it.
		/// </summary>
		private List<NetBattleGetStage.AreaData> m_list_areadata = null;

		public int StageIndex
		{
			get{ return m_stage_index; }
		}
		public List<NetBattleGetStage.AreaData> ListArea
		{
			get{ return m_list_areadata; }
		}

		public StageMenu()
			: base()
		{
		}

		private StageMenuView myView
		{
			get
			{
				if ( m_myView == null )
				{
					m_myView = m_menuView as StageMenuView;
				}
				return m_myView;
			}
		}
		private StageMenuView m_myView = null;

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
				// Expected to be the boxed int area index that StageGrpMenu sends.
				m_stage_index = (int)TransitionArgs[ 0 ];
			}

			sortieData.playAreaID.questType = 8; //!< イベントクエスト
			sortieData.playAreaID.eventID = sdb.joinOpenEventData.EventID; //!< イベントID
			sortieData.playAreaID.worldIndex = 1; //!< 章
			// The play-area stage number is one-based, so index 0 becomes stage 1.
			sortieData.playAreaID.stageIndex = m_stage_index+1; //!< ステージ番号
			string strStageId = sortieData.playAreaID.stageID;
			NetBattleGetStage netBtlGetStage = new NetBattleGetStage( strStageId, false );
			yield return StartCoroutine( Co_RequestNet( netBtlGetStage ) );
			if( false == isLatestRequestNetSuccess )
			{
				yield break;
			}
			// The response list is indexed by the zero-based StageIndex, and a Normal entry must
			// exist in diffStageDic, otherwise the indexer throws.
			List<NetBattleGetStage.AreaData> ariaList						// エリア一覧
				= netBtlGetStage.retStageList[StageIndex].diffStageDic[ DyConst.DifficultyType.Normal ].areaList;

			//! エリアリストの参照が変わっちゃうとめんどくさいので
			//  リストコピーしておく
			m_list_areadata = new List<NetBattleGetStage.AreaData>( ariaList );

			yield return StartCoroutine( base.ExecuteStart() );

			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			if( false == Singleton<MessageManager>.Instance.IsExistBank( "big_event_1051" ) )
			{
				MessageLoader.Instance.Request( MessageLoader.eSheet.big_event_1051 );
				while( MessageLoader.Instance.IsLoading ) { yield return null; }
			}

			myView.strLockEP		= Singleton<MessageManager>.Instance.GetMessage( "common", "format_ep_unlock" );
			myView.strLockPreArea	= Singleton<MessageManager>.Instance.GetMessage( "common", "warning_locked_prearea" );

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart( joinEvData.EventID, (OpenEventSettingAssetManager.openEventSettingAssets s)=>
			{
				assets = s;
			} );
			while( assets == null ){ yield return null; }
			// Stored for the BGM lookup at entry only. This menu registers no extra sound effects.
			m_sound_settings = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			if( false == isLatestRequestNetSuccess ){ yield break; }

			// The view is rebuilt from the copied list, and the entry waits until it has finished.
			myView.Rebuild( m_list_areadata );
			while( myView.isRefreshing_ ){ yield return null; }

			// BGM再生
			if( null != m_sound_settings )
			{
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting( "BGM_StageMenu" );
				if( bgmSetting != null)
				{
					DyScene.Instance.PlayBGM( bgmSetting.BgmID );
				}
			}

			yield return StartCoroutine( base.ExecuteEntryTransition() );
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			if( isLatestRequestNetSuccess )
			{
				yield return StartCoroutine( base.ExecuteExitTransition() );
			}
		}

		public override void OnClick_AreaSelect( int _areaIndex )
		{
			// _areaIndex must lie within the copied list.
			NetBattleGetStage.AreaData area = m_list_areadata[ _areaIndex ];

			//! 決め打ち
			area.difficulty = DyConst.DifficultyType.Normal;

			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			//playAreaIDにはStageID後方のデータを分割して入れる
			sortieData.playAreaID.questType			= 8; //!< イベントクエスト
			sortieData.playAreaID.eventID			= 1051; //!< イベント(イベント実装案件のため、ここだけ1051)
			sortieData.playAreaID.worldIndex			= 1; //!< 章
			sortieData.playAreaID.stageIndex			= m_stage_index+1; //!< ステージ番号
			// One-based as well, so area index 2 becomes area 3.
			sortieData.playAreaID.areaIndex			= _areaIndex+1; //!< エリア番号
			sortieData.playAreaID.difficulty		= (int)area.difficulty; //!< 難易度

			// The area's records and cut-scene IDs go to the sortie so the battle flow can use
			// them.
			sortieData.areaHighScore			= area.highScore; //! エリアのハイスコア
			sortieData.areaBestTime				= area.bestTime; //! エリアのベストタイム
			sortieData.areaBestRank				= (int)area.rank; //! エリアのベストランク
			sortieData.beginEventID				= area.beginCutSceneID; //! ストーリーイベントID
			sortieData.endEventID				= area.endCutSceneID; //! ストーリーイベントID

			// After the shooter finishes, the game returns to the event's root menu.
			sdb.SetReturnMenuFromShooter( UIAssetManager.Type.EvBig1051RootMenu, null );
			DyScene.Instance.MenuTransition(
				UIAssetManager.Type.Formation
				,true
			);
		}
	}
}
