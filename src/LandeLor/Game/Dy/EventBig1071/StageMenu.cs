/*
 * Shows the event's stage list by merging areas from two battle stages fetched from the server
 * into one indexed list that the view and area clicks share. Start runs the stage request
 * alongside the info load and waits for its result. On Fail, the base start, entry and exit
 * transitions are skipped. Clicking an area copies its event id, stage and area records into the
 * sortie data and opens formation. An out-of-period error for the first stage is swallowed, so
 * that stage simply contributes no areas.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LandeLor.Game.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class StageMenu : BaseRootMenu
	{
		//-----------------------------------------------------------------------------------------
		//	Constants/enums/const-classes:
		public class extAreaData
		{
			public int		EventId { get; set; }
			public int		Stage { get; set; }
			public NetBattleGetStage.AreaData	AreaData { get; set; }
		}

		//-----------------------------------------------------------------------------------------
		//	Members:

		private eNetResult 				m_net_resut_on_execute_start	 = eNetResult.None;
		/// <summary>
		/// Rebuilt on each networking run; its indices are the ones passed to OnClick_Area.
		/// </summary>
		private List<extAreaData>		m_extAreaList	 = new List<extAreaData>();

		public List<extAreaData> extAreaList
		{
			get{ return m_extAreaList;}
		}

		//-----------------------------------------------------------------------------------------
		//	Implements:

		private StageMenuView	myView	 { 
			get { 
				if (m_myView == null) { 
					m_myView = m_menuView as StageMenuView; 
				} 
				return m_myView; 
			} 
		}
		private StageMenuView	m_myView	 = null;

		protected override IEnumerator ExecuteStart()
		{
			SchoolDatabase		sdb		 = SingletonBehaviour<Database>.Instance.school;
			SortieData			sortie	 = sdb.sortieData;

			this.setMessageBank("big_event_1071", MessageLoader.eSheet.big_event_1071);

			m_net_resut_on_execute_start	 = eNetResult.None;
			// Not awaited. The request runs alongside the info load, and its callback stores the
			// result so the loop below can wait for it. If the callback never fires, this
			// coroutine keeps waiting.
			StartCoroutine( this.co_networking_on_execute_start(null, (eNetResult e)=>{m_net_resut_on_execute_start=e;}) );
			yield return StartCoroutine( this.co_loadinfo_on_execute_start() );

			while (m_net_resut_on_execute_start == eNetResult.None)
			{
				yield return null;
			}
			// On Fail the base start is skipped, and both transitions check the same state.
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				yield break;
			}

			yield return StartCoroutine( base.ExecuteStart() );
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				yield break;
			}

			// The view is rebuilt once the data from ExecuteStart is ready, and BGM starts before
			// the base entry animation.
			myView.Rebuild();
			while (myView.isRefreshing_ == true)
			{
				yield return null;
			}
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_StageMenu");
			if (bgmSetting != null)
			{
				DyScene.Instance.PlayBGM (bgmSetting.BgmID);
			}

			yield return StartCoroutine( base.ExecuteEntryTransition() );
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// The base exit animations run only when the start succeeded and the view was built.
			if (m_net_resut_on_execute_start == eNetResult.Success)
			{
				yield return StartCoroutine( base.ExecuteExitTransition() );
			}

			UIAssetManager.Type	nxtTrans	 = nextTransition;
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans	 = TransitionRoot.GetCrntTransition();
			}

			// Moving to the active-event transition fades the screen out and waits for the fade to
			// finish before the exit ends.
			if (m_activeEventTransition == nxtTrans)
			{
				GameManager.FadeOut(0.4f);
				while (GameManager.IsFading())
				{
					yield return null;
				}
			}
		}

		//-----------------------------------------------------------------------------------------
		//	RootMenu用通信(同期)

		/**
		* 通信
		*/
		protected override IEnumerator co_networking_on_execute_start(string _battleStage, Action<eNetResult> _callback)
		{
			// Cleared so that repeated runs do not append duplicates.
			m_extAreaList.Clear();
			m_net_activeEvInfo	= null;
			{
				// A failure of this first request is not fatal: the block is skipped and the menu
				// continues with the second stage's areas only. Only areas at Normal difficulty
				// that are not yet cleared are kept, each tagged with event 1073.
				NetBattleGetStage	netGetStage		 = new NetBattleGetStage("B_01_000_0_1073", false);
				yield return StartCoroutine( this.Co_RequestNet( netGetStage ) );

				if (this.isLatestRequestNetSuccess)
				{
					NetBattleGetStage.StageData stgData = null;
					if((null != netGetStage.retStageList)&&(netGetStage.retStageList.Count>0))
					{
						for (int iStg = 0; iStg < netGetStage.retStageList.Count; ++iStg) {
							stgData = netGetStage.retStageList [iStg];
							List <NetBattleGetStage.AreaData> areaList = stgData.diffStageDic [DyConst.DifficultyType.Normal].areaList;
							for (int i = 0; i < areaList.Count; i++) {
								if (!areaList [i].isCleared) {
									extAreaData ad = new extAreaData ();
									ad.AreaData = areaList [i];
									ad.Stage = stgData.index;
									ad.EventId = 1073;
									m_extAreaList.Add (ad);
								}
							}
						}
					}
				}
			}

			{
				// This request is required, and its failure reports Fail. Every Normal area is
				// appended after the first stage's areas; for example, with 2 uncleared areas from
				// the first stage, this stage's first area sits at index 2.
				NetBattleGetStage	netGetStage		 = new NetBattleGetStage("B_01_001_N_1071", false);
				yield return StartCoroutine( this.Co_RequestNet( netGetStage ) );

				if (!this.isLatestRequestNetSuccess)
				{
					_callback.Invoke(eNetResult.Fail);
					yield break;
				}

				{
					NetBattleGetStage.StageData stgData = null;
					if((null != netGetStage.retStageList)&&(netGetStage.retStageList.Count>0))
					{
						for (int iStg = 0; iStg < netGetStage.retStageList.Count; ++iStg) {
							stgData = netGetStage.retStageList [iStg];
							List <NetBattleGetStage.AreaData> areaList = stgData.diffStageDic [DyConst.DifficultyType.Normal].areaList;
							for (int i = 0; i < areaList.Count; i++) {
								extAreaData ad = new extAreaData ();
								ad.AreaData = areaList [i];
								ad.Stage = stgData.index;
								ad.EventId = 1071;
								m_extAreaList.Add (ad);
							}
						}
					}
				}
			}

			// Reached only when the second request succeeded.
			_callback.Invoke(eNetResult.Success);
		}

		//-----------------------------------------------------------------------------------------
		//	Delegate-methods:
		public override void OnClick_Area(int _areaIndex)
		{
			// The index counts into the merged list, so one handler serves areas of both events.
			extAreaData		ad			 = extAreaList[_areaIndex];
			NetBattleGetStage.AreaData	areaData	 = ad.AreaData;

			SortieData		sortie	 = SingletonBehaviour<Database>.Instance.school.sortieData;
			// Quest type and world index are fixed values; every other field comes from the chosen
			// area's record and its list entry.
			sortie.playAreaID.questType		 = 8;
			sortie.playAreaID.worldIndex	 = 1;
			sortie.playAreaID.eventID		 = ad.EventId;
			sortie.playAreaID.areaIndex		 = areaData.index;
			sortie.playAreaID.stageIndex	 = ad.Stage;
			sortie.playAreaID.difficulty	 = (int)areaData.difficulty;
			sortie.areaHighScore			 = areaData.highScore;
			sortie.areaBestTime				 = areaData.bestTime;
			sortie.areaBestRank				 = (int)areaData.rank;
			sortie.beginEventID				 = areaData.beginCutSceneID;
			sortie.endEventID				 = areaData.endCutSceneID;


			SchoolDatabase		sdb		 = SingletonBehaviour<Database>.Instance.school;
			// Sets this menu as the place to return to after battle before moving to formation.
			sdb.SetReturnMenuFromShooter(transitionName, null);

			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true);
		}

		/**
		 * 通信失敗時共通処理
		 */
		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			// An out-of-period reply to the first stage request ends here without the base error
			// handling, so the first block in co_networking_on_execute_start just sees a failed
			// request and skips it. Every other error goes to the base handler.
			if (_net is NetBattleGetStage)
			{
				var netBattleGetStage	 = _net as NetBattleGetStage;
				if (_returnCode == NetConst.ReturnCode.BATTLE_OUT_PERIOD && netBattleGetStage.reqStageID.CompareTo("B_01_000_0_1073") == 0 )
				{
					yield break;
				}
			}

			yield return this.StartCoroutine( base.Co_CatchNetExceptionError(_returnCode, _net) );
		}
	}
}
