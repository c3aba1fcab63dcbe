/*
 * Runs the event's stage selection screen. Start launches a stage-list request alongside the base
 * info loading and waits on m_net_resut_on_execute_start before finishing. The request flattens
 * the Normal-difficulty areas of every stage into extAreaList. The entry transition takes scenario
 * info from the transition arguments and rebuilds the view, and an area click copies the chosen
 * entry into the sortie data and moves to formation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using DyCmn = LandeLor.Game.Common.DefinitionCommon;
using DyI2d = LanbeTix.I2DSpriteCtrl;

using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1101
{
	public class StageMenu : BaseRootMenu
	{
		/// <summary>
		/// One flattened area entry: the area's server data plus the stage index and event ID it
		/// belongs to, used to fill sortie data on click.
		/// </summary>
		public class extAreaData
		{
			public int EventId { get; set; }
			public int Stage { get; set; }
			public NetBattleGetStage.AreaData AreaData { get; set; }
		}
		
		// 結果管理.
		private eNetResult m_net_resut_on_execute_start = eNetResult.None;

		// 情報取得系.
		private NetEventGetAliceInfo m_netAliceInfo = null;
		// 取得エリア情報.
		private List<extAreaData> m_extAreaList = new List<extAreaData>();
		public List<extAreaData> extAreaList{ get{ return m_extAreaList;}}
		
		private StageMenuView m_myView = null;
		private StageMenuView myView
		{
			get
			{
				if( null == m_myView )
				{
					m_myView = m_menuView as StageMenuView;
				}

				return m_myView;
			}
		}
		
		protected override IEnumerator ExecuteStart()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// メッセージ.
			setMessageBank( "big_event_1101", MessageLoader.eSheet.big_event_1101 );

			// 初回サーバー通信.
			m_net_resut_on_execute_start = eNetResult.None;
			// The callback stores the outcome; the flag stays None until it fires, which the wait
			// loop below relies on.
			StartCoroutine(co_networking_on_execute_start(null, (e)=>
			{
				m_net_resut_on_execute_start = e;
			}));
			yield return StartCoroutine(co_loadinfo_on_execute_start());
			// 通信待ち.
			while( eNetResult.None == m_net_resut_on_execute_start ){ yield return null; }
			// 通信終了時に、エラーなら終了.
			if( eNetResult.Fail == m_net_resut_on_execute_start )
			{
				// On Fail, base.ExecuteStart is skipped and both transitions also check the flag.
				yield break;
			}

			// Defaults to empty so the view has values even when the message bank isn't loaded.
			myView.strLockEP = string.Empty;
			myView.strLockPreArea = string.Empty;
			if( Singleton<MessageManager>.Instance.IsExistBank( "big_event_1101" ) )
			{
				myView.strLockEP = Singleton<MessageManager>.Instance.GetMessage( "big_event_1101", "format_ep_unlock" );
				myView.strLockPreArea = Singleton<MessageManager>.Instance.GetMessage( "big_event_1101", "warning_locked_prearea" );
			}

			yield return StartCoroutine(base.ExecuteStart());
		}
		protected override IEnumerator ExecuteEntryTransition()
		{
			// 通信エラーなら.
			if( m_net_resut_on_execute_start == eNetResult.Fail ) { yield break;}

			// シナリオ進行情報が渡ってきている場合は取得.
			if (TransitionArgs != null)
			{
				// as gives null if the first argument isn't a NetEventGetAliceInfo; without
				// arguments the previous value is kept.
				m_netAliceInfo = TransitionArgs[0] as NetEventGetAliceInfo;
			}

			myView.SetAliceInfo( m_netAliceInfo );
			myView.Rebuild();
			while( myView.isRefreshing_ ){ yield return null; }

			// bgm再開
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_StageMenu");
			if( null != bgmSetting )
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID);
			}

			yield return StartCoroutine(base.ExecuteEntryTransition());
		}
		protected override IEnumerator ExecuteExitTransition()
		{
			// 通信エラーじゃなければ.
			if( eNetResult.Success == m_net_resut_on_execute_start )
			{
				// The base exit animation runs only after a successful fetch.
				yield return StartCoroutine(base.ExecuteExitTransition());
			}

			// 遷移先の画面をチェック.
			UIAssetManager.Type nxtTrans = nextTransition;
			if( UIAssetManager.Type.PREV == nxtTrans )
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}

			// 場面遷移.
			if( m_activeEventTransition == nxtTrans )
			{
				// FadeOut.
				GameManager.FadeOut();
				// When heading to the active event transition, waits for the fade to finish before
				// exit completes.
				while( GameManager.IsFading() ){ yield return null; }
			}
		}

		// 起動時に通信.
		protected override IEnumerator co_networking_on_execute_start(string _battleStage, Action<eNetResult> _callback)
		{
			// データを初期化.
			m_extAreaList.Clear();
			// The list is cleared first so repeated starts don't append duplicate entries.
			m_net_activeEvInfo = null;

			// 通常にいるエリア全て取ってくる.
			NetBattleGetStage netGetStage = new NetBattleGetStage("B_01_001_N_1101", false);
			// On failure the callback gets Fail and the list stays empty.
			yield return StartCoroutine(Co_RequestNet(netGetStage));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			// 情報からエリアを取ってくる.
			NetBattleGetStage.StageData stgData = null;
			if( null != netGetStage.retStageList &&
				0 < netGetStage.retStageList.Count )
			{
				// Example: two stages with three and two Normal areas give five entries, indexes 0
				// to 2 for the first stage and 3 to 4 for the second; OnClick_Area indexes this
				// flat list.
				for( int iStg = 0; iStg < netGetStage.retStageList.Count; ++iStg )
				{
					stgData = netGetStage.retStageList[iStg];
					var areaList = stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList;
					for( int i = 0; i < areaList.Count; ++i )
					{
						extAreaData ad = new extAreaData();
						ad.AreaData = areaList[i];
						ad.Stage = stgData.index;
						ad.EventId = 1101;
						m_extAreaList.Add( ad );
					}
				}
			}

			// 終了.
			_callback(eNetResult.Success);
		}

		public override void OnClick_Area(int _areaIndex)
		{
			// _areaIndex must lie within extAreaList; a value out of range throws
			// ArgumentOutOfRangeException.
			extAreaData extArea = extAreaList[_areaIndex];
			// データ受け渡し.
			NetBattleGetStage.AreaData netAreaData = extArea.AreaData;
			var sortieData = Database.Instance.school.sortieData;
			// Fills the sortie's play area and records from the entry; difficulty and rank are
			// stored as ints.
			sortieData.playAreaID.questType = 8;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.eventID	= extArea.EventId;
			sortieData.playAreaID.areaIndex = netAreaData.index;
			sortieData.playAreaID.stageIndex	= extArea.Stage;
			sortieData.playAreaID.difficulty = (int)netAreaData.difficulty;
			sortieData.areaHighScore = netAreaData.highScore;
			sortieData.areaBestTime = netAreaData.bestTime;
			sortieData.areaBestRank = (int)netAreaData.rank;
			sortieData.beginEventID = netAreaData.beginCutSceneID;
			sortieData.endEventID = netAreaData.endCutSceneID;
			// sortie構造体情報書き換えるので、返り値登録.
			Database.Instance.school.SetReturnMenuFromShooter(transitionName);
			// フォーメーション選択画面に遷移.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true);
		}
	}
}
