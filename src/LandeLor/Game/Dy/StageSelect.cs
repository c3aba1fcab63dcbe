/*
 * Runs the quest world and stage selection menu as a chain of coroutine hooks on QuestMenuBase.
 * Setup wires the view's button callbacks. The entry transition works out which quest and world to
 * show, and later taps switch between world-select and stage-select modes. Quest type, event ID,
 * world and stage indices live in the shared SchoolDatabase sortie data; this menu reads them to
 * build each network request and writes them as the player picks. Each list rebuild goes through
 * Co_RequestNet and touches the view only when isLatestRequestNetSuccess is true. Touch input is
 * blocked through MenuTouchManager while view switches and area-list animations run.
 */
using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>ステージ選択</summary>
	public class StageSelect : QuestMenuBase
	{
		/// <summary>ステージ参照用import情報</summary>
		static public DyConst.QuestType DirectQuestType = DyConst.QuestType.Illegal;

		/// <summary>ステージ参照用import情報</summary>
		static public int DirectMainID = -1;

		/// <summary>ステージ参照用import情報</summary>
		static public int DirectSubID = -1;

		/// <summary>このメニュー用のビュー</summary>
		private StgSelView m_myView = null;

		/// <summary>選択中のステージID</summary>
		private int m_stageID = -1;

		/// <summary>このメニュー用のビュー</summary>
		private StgSelView myView
		{
			// Casts the base class's m_menuView on first access and caches the result. If the view
			// is not a StgSelView, the cast yields null and is tried again on every access.
			get
			{
				if (null == m_myView)
				{
					m_myView = m_menuView as StgSelView;
				}
				return m_myView;
			}
		}

		/// <summary>セットアップ</summary>
		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			//コールバック初期化
			myView.onClickDifficulty = OnClick_Difficulty;
			myView.onClickShowMode = OnClick_ShowMode;
			myView.onClickRanking = OnClick_Ranking;
			myView.onClickReward = OnClick_Reward;
			myView.onClickWorld = OnClick_World;
			myView.onClickStage = OnClick_Stage;
			myView.onClickArea = OnClick_Area;
			myView.onClickBackWorldSelect = OnClick_Back;
		}

		/// <summary>遷移前</summary>
		protected override IEnumerator ExecutePreTransition()
		{
			yield break;
		}

		/// <summary>遷移後</summary>
		protected override IEnumerator ExecutePostTransition()
		{
			yield break;
		}

		/// <summary>入場演出</summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Back presses on the shared common menu are routed to this menu while it is active;
			// ExecuteEnd removes the handler again.
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.onClickBack = OnClick_Back;
			comMenu.isEnableBackButton = true;

			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			//ダイレクトの指定があるかどうか見てみる
			if (DirectQuestType != DyConst.QuestType.Illegal)
			{
				//一時保存しておく
				DyConst.QuestType directQT = DirectQuestType;
				// The direct request is copied and the statics are reset at once, so it is used
				// for a single entry only. A later entry without a new request takes the normal
				// flow.
				int directMainId = DirectMainID;
				int directSubId = DirectSubID;
				//一旦クリアしとく
				DirectQuestType = DyConst.QuestType.Illegal;
				DirectMainID = -1;
				DirectSubID = -1;
				//クエストはクリアしておく
				SortieData sd = sdb.sortieData;
				// The quest is zeroed first, so if no quest below matches, the world request is
				// sent with questType 0 and eventID 0.
				sd.playAreaID.questType = default(int);
				sd.playAreaID.eventID = default(int);
				//クエストタイプ・ステージ情報取得
				NetBattleGetQuest netq = new NetBattleGetQuest();
				// Fetches the available quests. The loop takes the first one whose type equals the
				// requested type and whose IDs match.
				yield return StartCoroutine(Co_RequestNet(netq));
				foreach (NetBattleGetQuest.QuestData qd in netq.retQuestList)
				{
					//異なるクエストタイプならばスルー
					if (qd.questType != directQT)
					{
						continue;
					}
					bool bLoopBreak = false;
					// Only the Event type has matching rules. For any other requested type, no
					// entry is ever selected and the sortie stays zeroed.
					switch (directQT)
					{
						case DyConst.QuestType.Event:
							{
								int mainEvId = DyConst.GetEventQuestMainID(qd.eventID);
								// A negative main ID never matches, while a negative sub ID
								// matches any sub ID. Example: with directMainId 3 and directSubId
								// -1, the first event whose main ID is 3 is chosen, whatever its
								// sub ID.
								if (0 <= directMainId && mainEvId == directMainId)
								{
									if (0 <= directSubId)
									{
										int subEvId = DyConst.GetEventQuestSubID(qd.eventID);
										if (subEvId != directSubId)
										{
											// This continue skips to the next quest in the
											// foreach, not just out of the switch.
											continue;
										}
									}
									sd.playAreaID.questType = (int)qd.questType;
									sd.playAreaID.eventID = qd.eventID;
									bLoopBreak = true;
								}
							}
							break;
					}
					// A break inside the switch only leaves the switch, so this flag is what stops
					// the foreach once an event is chosen.
					if (bLoopBreak)
					{
						break;
					}
				}
			}

			// Requests the world list for the quest now in the sortie data; retLatestWorldIdx
			// decides which mode opens first.
			NetBattleGetWorld net = new NetBattleGetWorld();
			net.reqQuestType = (DyConst.QuestType)sdb.sortieData.playAreaID.questType;
			net.reqEventID = sdb.sortieData.playAreaID.eventID;
			yield return StartCoroutine(Co_RequestNet(net));
			// If the request fails, no view is rebuilt and no appear animation plays.
			if (this.isLatestRequestNetSuccess)
			{
				// A positive index means a world was played before; 0 or less is treated as none.
				if (0 < net.retLatestWorldIdx)
				{
					//通常クエストは最近遊んだワールドから開始
					sdb.sortieData.playAreaID.worldIndex = net.retLatestWorldIdx;
					//以下でのダイアログ演出のタイミングを最適化するため、
					//遊んだワールドがあればステージ選択を最初に表示する
					yield return StartCoroutine(Co_RebuildView(StgSelConst.Mode.StageSelect));
				}
				else
				{
					//ワールドが未開放ならばワールド選択の演出
					switch ((DyConst.QuestType)sdb.sortieData.playAreaID.questType)
					{
						case DyConst.QuestType.Event:
							//イベントならワールドを自動で選択してやる
							sdb.sortieData.playAreaID.worldIndex = net.retWorldList[0].index;
							//ステージも自動で選択してやる
							sdb.sortieData.playAreaID.stageIndex = 1;
							sdb.sortieData.playAreaID.difficulty = (int)DyConst.DifficultyType.Normal;
							yield return StartCoroutine(Co_RebuildView(StgSelConst.Mode.StageSelect));
							break;
						// Normal quests and any unlisted type open on the world list.
						case DyConst.QuestType.Normal:
						default:
							yield return StartCoroutine(Co_RebuildView(StgSelConst.Mode.WorldSelect));
							break;
					}
				}
				//入場演出開始
				comMenu.slideMgr.Appear(null);
				// Plays the appear animation for whichever mode Co_RebuildView made current. The
				// flag is false here, whereas Co_SwitchView passes true when it comes from the
				// other mode.
				if (myView.currentMode == StgSelConst.Mode.WorldSelect)
				{
					myView.AppearWorldSelect(false);
				}
				else if (myView.currentMode == StgSelConst.Mode.StageSelect)
				{
					myView.AppearStageSelect(false);
				}

				// The coroutine ends only after the view's animation has finished.
				while (myView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		/// <summary>退場演出</summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			// While the menu is visible, the view plays its own leave animation for the current
			// mode and is given the common menu. Otherwise only the common menu's slide panel is
			// told to leave.
			if (this.IsVisible)
			{
				//メッセージビューの状態に合わせて退場演出
				if (myView.currentMode == StgSelConst.Mode.WorldSelect)
				{
					myView.LeaveWorldSelect(false, comMenu);
				}
				else if (myView.currentMode == StgSelConst.Mode.StageSelect)
				{
					myView.LeaveStageSelect(false, comMenu);
				}
				while (myView.isPlayTransition)
				{
					yield return null;
				}
			}
			else if (null != comMenu)
			{
				comMenu.slideMgr.Leave(null);
				// Polls once per frame until the slide panel no longer reports itself shown.
				while (comMenu.slideMgr.isShow)
				{
					yield return null;
				}
			}

		}

		/// <summary>終了処理</summary>
		protected override IEnumerator ExecuteEnd()
		{
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			// Detaches this menu's back handler from the shared common menu while leaving the back
			// button enabled.
			comMenu.onClickBack = null;
			comMenu.isEnableBackButton = true;
			yield return StartCoroutine(base.ExecuteEnd());
		}

		/// <summary>前画面からの入場時演出</summary>
		protected override IEnumerator ExecuteShowTransition()
		{
			// Re-shows the mode that was current when the menu was hidden, so world or stage
			// select is kept across a child screen.
			if (myView.currentMode == StgSelConst.Mode.WorldSelect)
			{
				myView.ShowWorldSelect();
			}
			else if (myView.currentMode == StgSelConst.Mode.StageSelect)
			{
				myView.ShowStageSelect();
			}
			while (myView.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>次画面への退場時演出</summary>
		protected override IEnumerator ExecuteHideTransition()
		{
			if (myView.currentMode == StgSelConst.Mode.WorldSelect)
			{
				myView.HideWorldSelect();
			}
			else if (myView.currentMode == StgSelConst.Mode.StageSelect)
			{
				myView.HideStageSelect();
			}
			while (myView.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>ビューのリビルド</summary>
		private IEnumerator Co_RebuildView(StgSelConst.Mode mode)
		{
			// Fetches the list for the requested mode and rebuilds the view from it. It then waits
			// for the rebuild and sets which back controls are active.
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			if (mode == StgSelConst.Mode.WorldSelect)
			{
				//ワールド一覧取得
				NetBattleGetWorld net = new NetBattleGetWorld();
				// The world list depends on the quest type and event ID in the sortie data, so
				// both must be set before world select is shown.
				net.reqQuestType = (DyConst.QuestType)sdb.sortieData.playAreaID.questType;
				net.reqEventID = sdb.sortieData.playAreaID.eventID;
				yield return StartCoroutine(Co_RequestNet(net));
				if (isLatestRequestNetSuccess)
				{
					//ビューのリビルド
					myView.RebuildWorldSelect(net.reqEventID, net.retWorldList);
				}
			}
			else if (mode == StgSelConst.Mode.StageSelect)
			{
				//ステージ一覧取得
				NetBattleGetStage net = new NetBattleGetStage();
				// The stage list is requested by the sortie's stageID.
				net.reqStageID = sdb.sortieData.playAreaID.stageID;
				yield return StartCoroutine(Co_RequestNet(net));
				if (isLatestRequestNetSuccess)
				{
					// Resets the open stage so that no area list counts as open in the rebuilt
					// view; OnClick_Stage toggles against this value.
					m_stageID = -1;
					// Difficulty falls back to Normal unless the first stage has an entry for the
					// saved battle difficulty. Example: a saved Hard with a first stage holding
					// only Easy and Normal gives Normal.
					DyConst.DifficultyType difficulty = DyConst.DifficultyType.Normal;
					if (0 < net.retStageList.Count)
					{
						NetBattleGetStage.StageData stageData = net.retStageList[0];
						if (stageData.diffStageDic.ContainsKey(sdb.battleDifficulty))
						{
							difficulty = sdb.battleDifficulty;
						}
					}
					//イベントクエストであればランキング情報を取得
					if (sdb.sortieData.playAreaID.questType == (int)DyConst.QuestType.Event)
					{
						// Ranking data is fetched only for events whose main ID is 1. For other
						// events, NetEventRanking keeps whatever value it had.
						int eventMainId = DyConst.GetEventQuestMainID(sdb.sortieData.playAreaID.eventID);
						switch (eventMainId)
						{
							case 1:
								{
									NetEventGetRanking netEGR = new NetEventGetRanking();
									netEGR.reqEventID = sdb.sortieData.playAreaID.eventID;
									yield return StartCoroutine(Co_RequestNet(netEGR));
									if (isLatestRequestNetSuccess)
									{
										myView.NetEventRanking = netEGR;
									}
								}
								break;
						}
					}
					//ビューのリビルド
					myView.RebuildStageSelect(sdb.sortieData.playAreaID.worldIndex, difficulty, net.retStageList);
				}
			}

			// isLatestRequestNetSuccess reflects the last request made above, which is the ranking
			// request whenever one was sent.
			if (isLatestRequestNetSuccess)
			{
				//ビューのリビルド完了まで待機
				while (myView.isRebuilding)
				{
					yield return null;
				}
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				// Events keep the common back button on and hide the back-to-world control. This
				// matches OnClick_Back, where stage select in an event leaves the menu. Other
				// quests enable the common back button only in world select, and the back-to-world
				// control only in stage select.
				if (sdb.sortieData.playAreaID.questType == (int)DyConst.QuestType.Event)
				{
					comMenu.isEnableBackButton = true;
					myView.SetEnableBackWorldSelect(false);
				}
				else
				{

					comMenu.isEnableBackButton = (mode == StgSelConst.Mode.WorldSelect);
					myView.SetEnableBackWorldSelect(mode != StgSelConst.Mode.WorldSelect);
				}
			}
		}

		/// <summary>ビューのスイッチ</summary>
		private IEnumerator Co_SwitchView(StgSelConst.Mode nextMode)
		{
			// Blocks touch input until the switch is complete; the matching re-enable is the last
			// step, so no second switch can start mid-animation.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			StgSelConst.Mode prevMode = myView.currentMode;
			if (prevMode == StgSelConst.Mode.WorldSelect)
			{
				// The order is leave, wait, rebuild, appear, so the view is rebuilt only while
				// hidden. Each leave call is told whether the next mode is the other one.
				myView.LeaveWorldSelect(nextMode == StgSelConst.Mode.StageSelect, comMenu);
			}
			else if (prevMode == StgSelConst.Mode.StageSelect)
			{
				myView.LeaveStageSelect(nextMode == StgSelConst.Mode.WorldSelect, comMenu);
			}
			while (myView.isPlayTransition)
			{
				yield return null;
			}
			yield return StartCoroutine(Co_RebuildView(nextMode));

			//入場演出開始
			comMenu.slideMgr.Appear(null);
			if (nextMode == StgSelConst.Mode.WorldSelect)
			{
				myView.AppearWorldSelect(prevMode == StgSelConst.Mode.StageSelect);
			}
			else if (nextMode == StgSelConst.Mode.StageSelect)
			{
				myView.AppearStageSelect(prevMode == StgSelConst.Mode.WorldSelect);
			}
			while (myView.isPlayTransition)
			{
				yield return null;
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>エリアリスト開閉用のコルーチンを生成</summary>
		private IEnumerator CoroutineOpenCloseAreaList(int closeStageID, int openStageID)
		{
			// The view takes the IDs in open-then-close order, the reverse of this coroutine's
			// parameters.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			myView.OpenCloseAreaList(openStageID, closeStageID);
			while (myView.isOpenOrCloseArea)
			{
				yield return null;
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>エリア報酬確認ダイアログ表示用コルーチン</summary>
		private IEnumerator Co_ConfirmAreaReward(int stageID, int areaID, int difficulty)
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			// The onClosed lambda clears isShowing and also unhooks itself, which ends the wait
			// loop below and re-enables touch input.
			bool isShowing = true;
			PopupWindow popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
			popup.SetupText("報酬確認", "報酬リストです。");
			popup.onClosed = () =>
			{
				popup.onClosed = null;
				isShowing = false;
			};
			popup.Open();
			while (isShowing)
			{
				yield return null;
			}
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>難易度変更</summary>
		private void OnClick_Difficulty(int difficulty)
		{
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			// Stores the view's current difficulty and saves it; Co_RebuildView tries to preselect
			// this battleDifficulty on the next stage list.
			sdb.battleDifficulty = myView.currentDifficulty;
			sdb.SaveOperationInfo();
		}

		/// <summary>表示モード変更</summary>
		private void OnClick_ShowMode(int showMode)
		{
		}

		/// <summary>ランキングボタンタップ</summary>
		private void OnClick_Ranking(int stageID)
		{
		}

		/// <summary>エリア報酬確認ボタンタップ</summary>
		private void OnClick_Reward(int areaID)
		{
			// Looks up the area for the current difficulty and selected stage; if there is none,
			// the tap does nothing. Otherwise the reward, rank, perfect and score lists are passed
			// to the AreaReward child menu in that order.
			int difficulty = (int)myView.currentDifficulty;
			int stageID = myView.selectStageID;
			var areaData = myView.GetAreaData(myView.currentDifficulty, stageID, areaID);
			if (null != areaData)
			{
				object[] param = { areaData.rewardList, areaData.achieveRankList, areaData.achievePerfectList, areaData.achieveScoreList };
				DyScene.Instance.ChildMenuOverTransition(UIAssetManager.Type.AreaReward, param, true);
			}
		}

		/// <summary>クエストタイプボタンタップ</summary>
		private void OnClick_World(int worldID)
		{
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			// Stores the picked world in the sortie data, so the rebuild and later requests use
			// it, then switches to stage select.
			sdb.sortieData.playAreaID.worldIndex = worldID;
			StartCoroutine(Co_SwitchView(StgSelConst.Mode.StageSelect));
		}

		/// <summary>ステージボタンタップ</summary>
		private void OnClick_Stage(int stageID)
		{
			//選択済みのステージを閉じてエリアリストから戦闘開始無しで
			//クリックされたステージでのエリアリストを開く
			int lastStageID = m_stageID;
			// Tapping the open stage again closes it, and tapping another stage closes the old one
			// and opens the new one. Example: with stage 3 open, tapping 3 gives close 3, open -1;
			// tapping 5 next gives close -1, open 5.
			int nextStageID = m_stageID == stageID ? -1 : stageID;
			m_stageID = nextStageID;
			StartCoroutine(CoroutineOpenCloseAreaList(lastStageID, nextStageID));
		}

		/// <summary>エリアボタンタップ</summary>
		private void OnClick_Area(int areaID)
		{
			// Copies the tapped area's index, difficulty, records and cut-scene IDs into the
			// sortie data, then moves to the formation menu.
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;
			DyConst.DifficultyType diffType = myView.currentDifficulty;
			int stageID = myView.selectStageID;
			NetBattleGetStage.AreaData areaData = myView.GetAreaData(diffType, stageID, areaID);
			if (null == areaData)
			{
				UnityEngine.Debug.LogError("area data is null.");
			}

			sortieData.playAreaID.stageIndex = stageID;
			sortieData.playAreaID.areaIndex = areaData.index;
			sortieData.playAreaID.difficulty = (int)areaData.difficulty;
			sortieData.areaHighScore = areaData.highScore;
			sortieData.areaBestTime = areaData.bestTime;
			sortieData.areaBestRank = (int)areaData.rank;
			sortieData.beginEventID = areaData.beginCutSceneID;
			sortieData.endEventID = areaData.endCutSceneID;

			//編成へ移行
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, false, null);
		}

		/// <summary>戻るタップ</summary>
		public override void OnClick_Back()
		{
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			// In world select, back leaves this menu after detaching the shared handler. In stage
			// select, an event also leaves, while any other quest type switches back to world
			// select.
			if (myView.currentMode == StgSelConst.Mode.WorldSelect)
			{
				if (null != DyScene.Instance.CommonMenu4Menu)
				{
					DyScene.Instance.CommonMenu4Menu.onClickBack = null;
				}
				//ステージ選択が出ていなければ一つ前に戻る
				DyScene.Instance.PrevTransition(false, null);
			}
			else if (myView.currentMode == StgSelConst.Mode.StageSelect)
			{
				DyConst.QuestType qt = (DyConst.QuestType)sdb.sortieData.playAreaID.questType;
				switch (qt)
				{
					case DyConst.QuestType.Event:
						//メニューを戻る
						DyScene.Instance.PrevTransition(false, null);
						break;
					default:
						//ワールド選択に戻る
						StartCoroutine(Co_SwitchView(StgSelConst.Mode.WorldSelect));
						break;
				}
			}
		}
	}
}
