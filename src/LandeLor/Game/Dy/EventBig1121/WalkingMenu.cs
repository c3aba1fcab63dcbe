/*
 * Runs the event's patrol screen as a repeating loop. Each round fetches area info from the
 * server, refreshes stamina and checks the members, then plays a walking short event behind a
 * tap-driven chat between randomly ordered members. It then sends the patrol execute request and
 * shows the outcome: an escort event, drop or minigame windows, event points, an after voice and
 * possibly a treasure box. ExecuteStart loads the event setting assets and the message bank, and
 * ExecuteEntryTransition then launches Co_Execute without waiting for it. Fields are shared
 * between coroutines and listeners: the place and sector pick the walk section, m_tapCount and
 * m_doTalking link OnClick_ScreenTap to Co_ExecuteTalk, and m_doSkip links the movie skip button
 * to the escort event wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1121
{
	/// <summary>
	/// Dy>EventBig1121>巡回メインメニュー
	/// </summary>
	public class WalkingMenu : BaseMenu
	{
		//====================================================================================================
		// 外部からの設定項目
		//====================================================================================================


		private const int WALK_MEMBER_NUM = 3;
		private const int MOB_MEMBER_NUM = 2;
		/// <summary>
		/// メンバー選択時に入れ替えるメンバー数
		/// </summary>
		private const int SELECT_MEMBER_NUM = 5;


		//================================================================================
		// ローカル変数
		//================================================================================

		private CmnMovie m_movieUI;
		/// <summary>
		/// 場所の指定
		/// </summary>
		private Const.ePlaceType m_currentPlace;
		/// <summary>
		/// 区間指定
		/// </summary>
		private int m_currentSector;
		/// <summary>
		/// タップカウント
		/// </summary>
		private int m_tapCount;
		/// <summary>
		/// 会話中かフラグ
		/// </summary>
		private bool m_doTalking;
		/// <summary>
		/// スキップ設定フラグ
		/// </summary>
		private bool m_doSkip;
		/// <summary>
		/// パトロール設定
		/// </summary>
		private PatrolSetting m_patrolSetting;
		/// <summary>
		/// Loaded from the event assets in ExecuteStart; when it is null, Co_ExecuteTalk skips the
		/// member chatter entirely.
		/// </summary>
		private TalkSetting m_talkSetting;
		/// <summary>
		/// Its extra sound effects are registered in ExecuteStart and unregistered in ExecuteEnd,
		/// and every use is null-checked.
		/// </summary>
		private OpenEventSoundSetting m_soundSetting;

		/// <summary>
		/// Cached result of the myView cast, filled on first access.
		/// </summary>
		private WalkingMenuView m_myView;



		//================================================================================
		// ローカル変数 - アクセス用(Local variables - access to)
		//================================================================================

		/// <summary>
		/// マイビュー(参照用)
		/// </summary>
		private WalkingMenuView myView
		{
			get
			{
				// When m_menuView is not a WalkingMenuView, the cast gives null, so the cache
				// stays empty and the cast is retried on every access.
				if(m_myView == null)
				{
					m_myView = m_menuView as WalkingMenuView;
				}

				return m_myView;
			}
		}


		private DyTalkManager talkMgr
		{
			get
			{
				// Yields null when no DyScene instance exists.
				if(DyScene.Instance != null)
				{
					return DyScene.Instance.TalkManager;
				}

				return null;
			}
		}
		/// <summary>
		/// 学校データベース
		/// </summary>
		private SchoolDatabase schoolDB
		{
			get
			{
				// Yields null when the Database singleton is absent.
				if(Database.Instance != null)
				{
					return Database.Instance.school;
				}
				return null;
			}
		}
		/// <summary>
		/// キャラクターデータベース
		/// </summary>
		private CharacterDatabase charaDB
		{
			get
			{
				// Yields null when the Database singleton is absent.
				if(Database.Instance != null)
				{
					return Database.Instance.chara;
				}
				return null;
			}
		}



		//================================================================================
		// コルーチン処理担当 - セットアップ関連(Execution of the coroutine - setup related)
		//================================================================================

		/// <summary>
		/// セットアップ処理
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// The base setup runs first so the view exists before its tap callback is wired to
			// OnClick_ScreenTap.
			yield return StartCoroutine(base.ExecuteSetup());

			myView.onClickScreenTap = OnClick_ScreenTap;
		}



		//================================================================================
		// コルーチン処理担当 - スタート関連(Coroutine charge process - start-related)
		//================================================================================

		/// <summary>
		/// 実行開始
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			// Darkens the screen at once, so the loading below is hidden until the walk part fades
			// in.
			GameManager.FadeOut(0.0f);

			yield return StartCoroutine(base.ExecuteStart());

			// ウェイトとか通信用変数と判断用変数の初期化
			m_currentPlace = Const.ePlaceType.InnerCourt;
			// Sector is kept in the range 0..3, matching both the random pick in UpdatePatrolPlace
			// and the wraparound in Co_ExecuteWalkPart.
			m_currentSector = 0;

			m_tapCount = 0;
			m_doTalking = false;
			m_doSkip = false;
			// Takes the first child menu of the movie type; when none exists, m_movieUI stays null
			// and every movie step is skipped.
			for(int idx = 0; idx < childMenus.Count; ++idx)
			{
				TransitionRoot child = childMenus[idx];
				if(child.transitionName == UIAssetManager.Type.CmnMovie)
				{
					m_movieUI = child.GetComponent<CmnMovie>();
					break;
				}
			}
			if(m_movieUI != null)
			{
				// Hooks the skip button to OnClick_Skip, which raises m_doSkip for the escort
				// event wait in Co_ExecuteDropPart.
				m_movieUI.ResetSetting();
				m_movieUI.Clear();
				m_movieUI.IsManualMove = true;
				m_movieUI.onClickSkip = OnClick_Skip;
			}

			bool isBegin = false;
			// The first transition argument is cast to bool. When it is true, place and sector are
			// randomized; otherwise they stay InnerCourt and sector 0.
			if(TransitionArgs != null && 0 < TransitionArgs.Length)
			{
				isBegin = (bool)TransitionArgs[0];
			}
			if(isBegin)
			{
				UpdatePatrolPlace(true);
			}


			// イベント設定アセット読み込み
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The load reports through a callback, so the loop below polls each frame until the
			// callback has stored the asset set.
			OpenEventSettingAssetManager.Instance.LoadStart(schoolDB.joinOpenEventData.EventID, 
			(OpenEventSettingAssetManager.openEventSettingAssets s) => { assets = s; });
			for(; assets == null; )
			{
				yield return null;
			}
			// Each lookup uses an `as` cast, so an asset that is missing or of another type leaves
			// its field null.
			m_patrolSetting = assets.GetAssetObject("PatrolSetting") as PatrolSetting;
			m_talkSetting = assets.GetAssetObject("TalkSetting") as TalkSetting;
			m_soundSetting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			if(null != m_soundSetting)
			{
				// Paired with UnRegisterExtraSe in ExecuteEnd.
				OpenEventSoundSetting.RegisterExtraSe(m_soundSetting);
			}


			// メッセージロード
			if(!Singleton<MessageManager>.Instance.IsExistBank("big_event_1121"))
			{
				MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1121);
				for(; MessageLoader.Instance.IsLoading; )
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// エントリートランジション実行
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			if(null != m_soundSetting)
			{
				// The BGM entry is looked up by key, and music plays only when both the sound
				// setting and the entry exist.
				OpenEventSoundSetting.Data setting = m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
				if(setting != null)
				{
					DyScene.Instance.PlayBGM(setting.BgmID, false);
				}
			}
			// Co_Execute is started without being awaited, so the entry transition completes at
			// once and the patrol loop runs on its own.
			StartCoroutine(Co_Execute());
			yield break;
		}


		//================================================================================
		// コルーチン処理担当 - エンド関連(Charge process of the coroutine - end related)
		//================================================================================

		/// <summary>
		/// イグジットトランジション実行
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			// Taps are turned off first so that a late tap cannot advance the message frame during
			// the leave animation.
			myView.SetEnableScreenTap(false);

			if(IsVisible && myView.isVisible)
			{
				// 退場時演出を再生
				myView.LeaveMain();

				// 再生終了までウェイト
				while(myView.isPlayTransition) { yield return null; }
			}
		}

		/// <summary>
		/// 実行終了
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator ExecuteEnd()
		{
			// Any running short event is finished before the base teardown, and the movie and
			// extra sound effects are released after it.
			yield return StartCoroutine(Co_ReleaseEvent());
			if(m_movieUI != null)
			{
				m_movieUI.ResetSetting();
			}
			if(null != m_soundSetting)
			{
				OpenEventSoundSetting.UnRegisterExtraSe(m_soundSetting);
			}
			yield return StartCoroutine(base.ExecuteEnd());
		}



		//================================================================================
		// プライベートメソッド
		//================================================================================
		#region private method

		/// <summary>
		/// 実行処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_Execute()
		{
			// Patrol state is local to this coroutine; only place, sector, tap and skip live in
			// fields.
			int eventId = schoolDB.joinOpenEventData.EventID;
			bool isNetError = false;
			bool isAllMemberDown = false;
			int eventPoint = 0;
			int curPtrlProg = 0;
			NetCampusExecute netExecute = null;
			NetEventGetSpringInfo netInfo = null;
			GameManager.FadeOut(0.0f);

			if(!isNetError)
			{
				// Gives the view the character data of each festival member; an id without data is
				// passed as whatever GetData_ returns.
				List<CharacterData> memberCharaList = new List<CharacterData>();
				for(int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
				{
					int charaID = schoolDB.GetSchoolFesMember(i);
					memberCharaList.Add(charaDB.GetData_(charaID));
				}
				myView.SetMember(memberCharaList);
			}

			// Each pass is one patrol step: info, home notify, stamina, talk, execute, drops, and
			// then moving to the next place.
			while(!isNetError && !isAllMemberDown)
			{
				// エリア情報を取得
				netInfo = new NetEventGetSpringInfo(eventId);
				yield return StartCoroutine(Co_RequestNet(netInfo));
				if(!isLatestRequestNetSuccess)
				{
					isNetError = true;
					break;
				}
				// When the server's current count has reached the maximum, the bar restarts from
				// zero; for example now 10 with max 10 gives 0.
				curPtrlProg = (int)netInfo.retPatrolNowCnt;
				eventPoint = (int)netInfo.retRankingEP;
				if(curPtrlProg >= netInfo.retPatrolMaxCnt)
				{
					curPtrlProg = 0;
				}




				// 現状から次の状態に繋げる
				//--------------------------------
				// イベントホーム画面表示
				NetEventGetEvent netGetEv = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
				yield return StartCoroutine(Co_RequestNet(netGetEv));
				if(!isLatestRequestNetSuccess)
				{
					isNetError = true;
					break;
				}


				bool doneNotifyInfo = false;
				// The loop waits until the notify window reports it has finished, whether or not
				// anything was shown.
				NotifyInfoWindow.TryNotify(() =>
				{
					doneNotifyInfo = true;
				});
				for(; !doneNotifyInfo; ) { yield return null; }



				// 体力情報更新
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
				if(!isLatestRequestNetSuccess)
				{
					isNetError = true;
					break;
				}


				// 全員体力〜などの確認
				if(!IsOkSearchContinue())
				{
					yield return Co_AllMemberDown((bool _ret) => { isAllMemberDown = _ret; });

					if(isAllMemberDown == true)
					{
						break;
					}
				}


				// プログレスバー更新
				int preProg = curPtrlProg * 100 / netInfo.retPatrolMaxCnt;
				int nxtProg = ((curPtrlProg + 1) * 100) / netInfo.retPatrolMaxCnt;
				myView.barProgress = preProg;
				myView.eventPoint = eventPoint;
				// Shows the sum of the player's own and the friends' wonder chances.
				myView.wonderChanceCount = netInfo.retWonderChanceMine + netInfo.retWonderChanceFriend;
				myView.Refresh();



				//--------------------------------
				bool isReadyWalk = false;
				// The walk coroutine runs alongside this one. Its callback fires once the walk
				// event is loaded and fading in, and then it keeps cycling sectors until
				// StopCoroutine halts it.
				Coroutine coWalk = StartCoroutine(Co_ExecuteWalkPart(netInfo, (bool _ret) => { isReadyWalk = _ret; }));

				for(; !isReadyWalk; ) { yield return null; }


				// 会話表示に移行
				myView.AppearMain();

				// メイン演出再生終了までウェイト
				while(myView.isPlayTransition) { yield return null; }


				//--------------------------------
				// トーク部分実行&待機
				yield return StartCoroutine(Co_ExecuteTalk());
				// A pending transition ends the talk early; the walk loop is stopped and the main
				// loop exits without sending the execute request.
				if(IsCallNextTransition)
				{
					if(coWalk != null)
					{
						StopCoroutine(coWalk);
					}
					break;
				}
				// Touch apply for index 1 is turned off while the progress animation starts and is
				// turned back on after 0.3 seconds.
				MenuTouchManager.Instance.SetEnableApply(1, false);


				// プログレスバーのアニメーションを実行
				myView.PlayProgress(preProg, nxtProg);
					
				yield return new WaitForSeconds(0.3f);
				MenuTouchManager.Instance.SetEnableApply(1, true);

				// 結果表示に移行
				myView.LeaveMain();


				//--------------------------------
				// 実行
				netExecute = new NetCampusExecute(eventId);
				// The execute request lists every current festival member.
				for(int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
				{
					netExecute.AddCharacter(schoolDB.GetSchoolFesMember(i));
				}
				yield return StartCoroutine(Co_RequestNet(netExecute));
				if(!isLatestRequestNetSuccess)
				{
					isNetError = true;
					break;
				}
				// The server total replaces the displayed points. The local progress advances by
				// one, or resets to 0 when the end flag is 1; the same flag triggers the treasure
				// box in Co_ExecuteDropPart.
				eventPoint = (int)netExecute.retEventPointTotal;
				curPtrlProg++;
				if(netExecute.retEndFlag == 1)
				{
					curPtrlProg = 0;
				}

				// Waits for the LeaveMain animation before tearing down the walk.
				for(; myView.isPlayTransition; ) { yield return null; }

				// Halts the endless sector loop so that Co_ExecuteDropPart can release the walk
				// event and load its own.
				StopCoroutine(coWalk);


				//--------------------------------
				// 結果画面表示(ドロップ部分)実行&待機
				yield return StartCoroutine(Co_ExecuteDropPart(eventId, netExecute, (bool b) => { isNetError = b; }));
				if(isNetError)
				{
					break;
				}


				// 発生イベント有りならそっちに飛ばす
				if(IsValidActiveEvent(netInfo))
				{
					DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveHanami, true, new object[] { netInfo.retActiveEventCharaID });
					yield break;
				}
				//--------------------------------
				UpdatePatrolPlace(false);
			}


			// All members down returns to the previous menu; a requested transition leaves things
			// as they are; a network error only hides the indicator.
			if(isAllMemberDown)
			{
				DyScene.Instance.PrevTransition();
			}
			else if(IsCallNextTransition)
			{
				yield break;
			}
			else
			{
				if(isNetError)
				{
					Singleton<IndicatorController>.Instance.Hide();
				}
				else
				{
					DyScene.Instance.PrevTransition();
				}
			}
		}


		private IEnumerator Co_ExecuteWalkPart(NetEventGetSpringInfo _info, System.Action<bool> _callback = null)
		{
			// The local variable shadows the talkMgr property, so the scene's manager is read once
			// for this coroutine.
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;

			// 歩く番組実行
			GameManager.FadeOut(0.4f);
			// Waits for the 0.4 second fade to complete before releasing the old short event and
			// loading the walk event behind the indicator.
			for(; GameManager.IsFading(); ) { yield return null; }
			Singleton<IndicatorController>.Instance.Show();
			yield return StartCoroutine(Co_ReleaseEvent());
			yield return StartCoroutine(Co_LoadWalkEvent(_info));
			Singleton<IndicatorController>.Instance.Hide();
			GameManager.FadeIn(0.4f);
			// Readiness is signaled before the event starts, which lets Co_Execute begin showing
			// the main view while the walk plays.
			if(_callback != null) { _callback(true); }
			talkMgr.StartShortEvent();
			// This loop has no exit of its own; it ends only when Co_Execute calls StopCoroutine
			// on it.
			for(; ; )
			{
				for(; talkMgr.IsInShortEvent; ) { yield return null; }

				// 再度区間を選んで歩く
				m_currentSector++;
				if(4 <= m_currentSector)
				{
					m_currentSector = 0;
				}
				// 次の区間を指定して歩き番組実行
				SwitchWalkEventSection();
			}
		}

		/// <summary>
		/// 会話実行
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_ExecuteTalk()
		{
			MessageFrame msgFrame = myView.msgFrame;

			// Any missing piece skips the talk entirely. m_doTalking then stays false, taps stay
			// disabled, and Co_Execute goes on at once.
			if(msgFrame == null)
			{
				yield break;
			}
			if(m_talkSetting == null)
			{
				yield break;
			}
			if(m_patrolSetting == null)
			{
				yield break;
			}
			if(!Singleton<MessageManager>.Instance.IsExistBank("big_event_1121"))
			{
				yield break;
			}

			// While this flag is set, OnClick_ScreenTap also advances the message frame.
			m_doTalking = true;

			msgFrame.ClearMessage();


			// 喋る回数を取得
			int numTalk = m_patrolSetting.occurTalkNum;
			// Unity's integer Random.Range excludes its maximum, so an occurTalkNum of 4 gives 1
			// to 3 lines; a count of 1 stays 1.
			if(m_patrolSetting.isRandomOccurTalkNum && (numTalk > 1))
			{
				numTalk = Random.Range(1, numTalk);
			}

			// 画面タップ許可
			myView.SetEnableScreenTap(true);
			// With no lines to show, the player still has to tap once, or a transition has to be
			// requested, before the step goes on.
			if(numTalk <= 0)
			{
				// メッセージが無いのでダミータップ
				myView.SetVisibleTapGuide(true);
				m_tapCount = 0;
				// m_tapCount is reset here and raised only by OnClick_ScreenTap.
				for(; m_tapCount <= 0; )
				{
					if(IsCallNextTransition)
					{
						break;
					}
					yield return null;
				}
				myView.SetVisibleTapGuide(false);
			}
			else
			{
				// メッセージを喋る処理
				MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("big_event_1121");

				// 先に全員のキャラIDを取得し、順番をランダムに入れ替える
				List<int> _memberList = new List<int>();
				for(int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
				{
					_memberList.Add(schoolDB.GetSchoolFesMember(i));
				}
				// Five times a random member is moved to the front; for example [A, B, C] with C
				// picked becomes [C, A, B].
				for(int loop = 0; loop < SELECT_MEMBER_NUM; ++loop)
				{
					int temp = _memberList[Random.Range(0, _memberList.Count)];
					_memberList.Remove(temp);
					_memberList.Insert(0, temp);
				}


				// キャラが喋りかけてくる確率を取得する
				float queryStudentRate = m_patrolSetting.occurStudentTalkRate;
				// Clamped to 0..100 because it is compared against an integer from 0 to 99.
				queryStudentRate = Mathf.Clamp(queryStudentRate, 0.0f, 100.0f);

				// 台詞読み進め
				int queryCharaID = -1;
				int answerCharaID = -1;
				for(int count = 0; count < numTalk; ++count)
				{
					myView.SetVisibleTapGuide(true);
					bool bBreak = false;
					m_tapCount = 0;
					// Each line waits for one tap before it is built and played.
					for(m_tapCount = 0; m_tapCount <= 0; )
					{
						if(IsCallNextTransition)
						{
							bBreak = true;
							break;
						}
						yield return null;
					}
					myView.SetVisibleTapGuide(false);
					if(bBreak)
					{
						break;
					}




					// 喋りかけてくる人を決める
					for(int idx = 0; idx < _memberList.Count; ++idx)
					{
						int curCharaID = _memberList[idx];
						if(queryCharaID != curCharaID && answerCharaID != curCharaID)
						{
							queryCharaID = curCharaID;
							break;
						}
					}

					// 会話種類を仕込む
					TalkSetting.eTalkType eType = TalkSetting.eTalkType.Teacher;

					answerCharaID = -1;
					// A rate of 30 makes a student conversation happen for 30 of the 100 possible
					// values.
					if(Random.Range(0, 100) < queryStudentRate)
					{
						// 話しかける相手を選ぶ
						for(int idx = 0; idx < _memberList.Count; ++idx)
						{
							int curCharaID = _memberList[idx];
							if(queryCharaID != curCharaID)
							{
								answerCharaID = curCharaID;
								break;
							}
						}
						eType = TalkSetting.eTalkType.Student;
					}

					if(queryCharaID != -1)
					{
						// Picks a random line index among the speaker's lines for this talk type
						// and builds the label from type, character and index.
						int talkIndex = Random.Range(0, m_talkSetting.GetTalkCount(eType, (Character.Enum)queryCharaID));

						string strLabel = TalkSetting.GenTextString(eType, (Character.Enum)queryCharaID, talkIndex);
						string strMesg = msgBank.GetMessageByLabel(strLabel, 0);

						msgFrame.AddMessage(strMesg, -1.0f, queryCharaID);
						if(eType == TalkSetting.eTalkType.Student && answerCharaID != -1)
						{//相手側のキャラの返答
							// The reply label is the answerer's header followed by the question
							// label, so each reply pairs with the exact line that was asked.
							strLabel = TalkSetting.GenResTextHeaderString((Character.Enum)answerCharaID);
							strLabel += TalkSetting.GenTextString(eType, (Character.Enum)queryCharaID, talkIndex);
							strMesg = msgBank.GetMessageByLabel(strLabel, 0);

							msgFrame.AddMessage(strMesg, -1.0f, answerCharaID);
						}
						msgFrame.PlayMessage();
					}

					// The next line waits until the frame closes or a transition is requested.
					for(; ; )
					{
						if(msgFrame.IsClosedMessage() || IsCallNextTransition)
						{
							break;
						}
						yield return null;
					}
				}
			}
			// 画面タップ許可を切る
			myView.SetEnableScreenTap(false);
			m_doTalking = false;
		}







		/// <summary>
		/// ドロップ画面表示処理
		/// 変数NetCampusExecuteに入ってるもので
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_ExecuteDropPart(int _eventId, NetCampusExecute _net, System.Action<bool> _callback_net_error)
		{
			bool bNetError = false;


			//--------------------------------
			// 引いた結果に合わせてドロップアイテム再表示用の情報作る
			//--------------------------------
			NetCampusExecute.EventType eNetResultEvent = _net.retResultEvent;
			// The server result is mapped to a menu result type, which selects the sign info and
			// the branch of the result display below.
			Const.eResultType resultStand = Const.ToMenuEnum(eNetResultEvent);

			// 現在の立て看板内容取得
			PatrolSetting.StandInfo info = m_patrolSetting.GetStandInfo(resultStand);

			// 立て看板からUI出現させる先生を選ぶ
			List<Character.Enum> charaList = new List<Character.Enum>();
			charaList.AddRange(info.charaList);

			List<Character.Enum> rmvList = new List<Character.Enum>();
			// Characters on the sign without character data are dropped. When none remain, the
			// coroutine ends without the escort event, drops, points or the callback, so
			// isNetError stays false.
			for(int idx = 0; idx < charaList.Count; ++idx)
			{
				int iCharaId = (int)charaList[idx];
				CharacterData dat = charaDB.GetData_(iCharaId);
				if(dat == null)
				{
					rmvList.Add(charaList[idx]);
				}
			}
			for(int idx = 0; idx < rmvList.Count; ++idx)
			{
				charaList.Remove(rmvList[idx]);
			}
			if(charaList.Count == 0)
			{
				yield break;
			}

			// One remaining character is picked at random to host the escort event.
			int charaIdx = Random.Range(0, charaList.Count);
			int charaID = (int)charaList[charaIdx];


			List<NetCampusExecute.NetCampusGetItemData> getItemList = new List<NetCampusExecute.NetCampusGetItemData>();
			NetGetItemData getEP = new NetGetItemData();
			// Event point items other than the seal item are summed into getEP, which keeps the id
			// of the last such item, and all other items go to getItemList. For example, two point
			// items of 30 and 20 give a quantity of 50.
			for(int i = 0; i < _net.retGetItemList.Count; ++i)
			{
				NetCampusExecute.NetCampusGetItemData item = _net.retGetItemList[i];
				if((DyConst.GetItemType(item.itemID) == DyConst.ItemType.EventPoint)
				   && m_patrolSetting != null
				   && (m_patrolSetting.SealItemID != item.itemID))
				{
					getEP.itemID = item.itemID;
					getEP.quantity += item.quantity;
				}
				else
				{
					getItemList.Add(item);
				}
			}

			//--------------------------------
			// ボーナスイベント実行
			//--------------------------------
			m_doSkip = false;


			// イベントムービー再生開始
			if(m_movieUI != null)
			{
				// The movie entry runs alongside the fade and load rather than being awaited.
				StartCoroutine(m_movieUI.Entry());
			}

			GameManager.FadeOut(0.4f);
			for( ; GameManager.IsFading(); ) { yield return null; }
			Singleton<IndicatorController>.Instance.Show();
			yield return StartCoroutine(Co_ReleaseEvent());
			// The escort event uses the sign's event index and the chosen character.
			yield return StartCoroutine(Co_LoadEscortEvent(resultStand, charaID));
			GameManager.FadeIn(0.4f);
			Singleton<IndicatorController>.Instance.Hide();
			talkMgr.StartShortEvent();

			// Waits until the event ends or the skip button is pressed; a skip then fast-forwards
			// the event and waits for it to wind down.
			for( ; talkMgr.IsInShortEvent && !m_doSkip; ) { yield return null; }
			if(m_doSkip)
			{
				talkMgr.SkipShortEvent();
				for( ; talkMgr.IsInShortEvent; ) { yield return null; }
			}

			// イベントムービー再生終了開始
			if(m_movieUI != null)
			{
				StartCoroutine(m_movieUI.Exit());
			}
			//--------------------------------



			//--------------------------------
			// ドロップ画面リザルト表示
			//--------------------------------
			if(resultStand == Const.eResultType.CandyApples)
			{
				// キャンディーアップル獲得 アイテム演出スキップ
				bool isFinish = false;
				WindowManager.Instance.OpenOver(UIAssetManager.Type.EvBig1121Candy, (WindowBase _window) =>
				{
					CandyWindow ctrlWindow = _window as CandyWindow;
					ctrlWindow.SetGetItemList(getItemList);
					ctrlWindow.SetSoundSetting(m_soundSetting);
					ctrlWindow.onClosed = () =>
					{
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});
				for(; !isFinish; ) { yield return null; }
			}
			else if(resultStand == Const.eResultType.CherryBlossom)
			{
				// 木をタッチ連打
				bool isFinish = false;
				// The tree result hands the summed points to a tap minigame. The drop count is a
				// random integer from RepeatTapDropMin to RepeatTapDropMax inclusive, hence the +1
				// for the exclusive upper bound.
				WindowManager.Instance.OpenOver(UIAssetManager.Type.EvBig1121Tree, (WindowBase _window) =>
				{
					TreeWindow ctrlWindow = _window as TreeWindow;
					ctrlWindow.SetTapAddVal(m_patrolSetting.RepeatTapAddValMin, m_patrolSetting.RepeatTapAddValMax);
					ctrlWindow.SetDropInfo(getEP.quantity,
					Random.Range(m_patrolSetting.RepeatTapDropMin, m_patrolSetting.RepeatTapDropMax + 1), m_patrolSetting.RepeatTapDropRandScale);
					ctrlWindow.SetSoundSetting(m_soundSetting);
					ctrlWindow.onClosed = () =>
					{
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});
				for(; !isFinish; ) { yield return null; }
			}
			else
			{
				// Otherwise each item gets its own window in turn, and the next opens only after
				// the previous one closes.
				for(int i = 0; i < getItemList.Count; ++i)
				{
					NetGetItemData item = getItemList[i];

					if(m_soundSetting != null)
					{
						OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("Se_GetItem");
						if(data != null)
						{
							OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
						}
					}

					EvntBgRsltItemWndw myWindow = null;
					bool isFinishedItem = false;
					WindowManager.Instance.OpenOver(UIAssetManager.Type.EventBigComResultItem, (WindowBase _window) =>
					{
						myWindow = _window as EvntBgRsltItemWndw;
						myWindow.acquiredItemID = item.itemID;
						myWindow.acquiredItemNum = item.quantity;

						myWindow.onClosed = () =>
						{
							isFinishedItem = true;
						};
					});
					for(; !isFinishedItem; )
					{

						// Any finished touch tells the open window to skip its animation.
						if((myWindow != null) && IsTouchEnd())
						{
							myWindow.NotifySkip();
						}
						yield return null;
					}
				}
			}



			// EP獲得表示
			if(0 < getEP.quantity)
			{

				if(m_soundSetting != null)
				{
					OpenEventSoundSetting.Data data = m_soundSetting.GetSoundSetting("Se_GetEP");
					if(data != null)
					{
						OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
					}
				}

				EvntBgRsltPtWndw myWindow = null;
				bool isFinishedEP = false;
				WindowManager.Instance.OpenOver(UIAssetManager.Type.EventBigComResultPoint, (WindowBase _window) =>
				{
					myWindow = _window as EvntBgRsltPtWndw;
					myWindow.acquiredItemID = getEP.itemID;
					myWindow.acquiredEventPoint = getEP.quantity;
					myWindow.onClosed = () =>
					{
						isFinishedEP = true;
					};
				});
				for(; !isFinishedEP; )
				{
					if((myWindow != null) && IsTouchEnd())
					{
						myWindow.NotifySkip();
					}
					yield return null;
				}
			}




			//--------------------------------
			// 巡回後ボイス再生
			//--------------------------------
			talkMgr.SetShortEventSection("AFTER");
			yield return null;
			for(; talkMgr.IsInShortEvent; ) { yield return null; }


			//--------------------------------
			// 宝箱獲得
			//--------------------------------
			if(_net.retEndFlag == 1)
			{
				talkMgr.SetShortEventSection("PRESENTBOX");
				yield return null;
				for(; talkMgr.IsInShortEvent; ) { yield return null; }

				// Touch apply for index 1 is disabled for the duration of the treasure request.
				MenuTouchManager.Instance.SetEnableApply(1, false);

				// 宝箱受け取り
				NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
				yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(_eventId, (NetConst.ReturnCode _returnnCode) => { returnCode = _returnnCode; }));

				// 受け取り後の数値変更を表示に反映するため、
				// ユーザー情報を再取得する
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				// Refreshes the shared menu's user info so it shows the values changed by the
				// treasure.
				comMenu.UpdateUserInfo();

				MenuTouchManager.Instance.SetEnableApply(1, true);

				// 宝箱受け取り失敗時のエラー処理
				if(returnCode != NetConst.ReturnCode.SUCCESS && returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE)
				{
					yield return StartCoroutine(Co_CatchNetExceptionError(returnCode));
					bNetError = true;
				}
			}
			//--------------------------------
			if(_callback_net_error != null)
			{
				_callback_net_error(bNetError);
			}
		}



		/// <summary>
		/// 全員ダウン時の回復確認
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_AllMemberDown(System.Action<bool> callback)
		{
			// Lists all festival members for the recovery window.
			SchoolDatabase sdb = Database.Instance.school;
			List<int> memberList = new List<int>(sdb.SchoolFesMemberCount);
			for(int i = 0; i < sdb.SchoolFesMemberCount; ++i)
			{
				memberList.Add(sdb.GetSchoolFesMember(i));
			}

			// An empty message is passed when the event bank is not loaded.
			string msg = string.Empty;
			if(Singleton<MessageManager>.Instance.IsExistBank("big_event_1121"))
			{
				msg = Singleton<MessageManager>.Instance.GetMessage("big_event_1121", "activity_member_recovery_confirm");
			}

			bool isFinished = false;
			bool doneRecovery = false;

			LandeLor.Game.Dy.EventCommon.ActivityMemberRecoveryWindow.Open(this.gameObject, msg, memberList, (bool _result) =>
			{
				isFinished = true;
				doneRecovery = _result;
			});
			for(; !isFinished; ) { yield return null; }

			// The callback receives true when no recovery was done, which makes Co_Execute stop
			// the loop and return to the previous menu.
			callback(!doneRecovery);
		}





		/// <summary>
		/// ランダムにするか、移動設定するか
		/// </summary>
		/// <param name="_isRandom"></param>
		private void UpdatePatrolPlace(bool _isRandom)
		{
			// Random mode picks any place; sequential mode steps to the next place and wraps the
			// last one back to 0.
			if(_isRandom)
			{
				m_currentPlace = (Const.ePlaceType)Random.Range(0, LanbeTix.Utility.EnumCount<Const.ePlaceType>());
			}
			else
			{
				int i = (int)m_currentPlace;
				++i;
				if(LanbeTix.Utility.EnumCount<Const.ePlaceType>() <= i)
				{
					i = 0;
				}
				m_currentPlace = (Const.ePlaceType)i;
			}

			// Both modes pick a fresh random sector from 0 to 3.
			m_currentSector = Random.Range(0, 4);
		}

		/// <summary>
		/// 巡回を続行してよいか確認
		/// </summary>
		private bool IsOkSearchContinue()
		{
			SchoolDatabase a = Database.Instance.school;
			CharacterDatabase c = Database.Instance.chara;
			for(int i = 0; i < a.SchoolFesMemberCount; ++i)
			{
				CharacterData data = c.GetData_(a.GetSchoolFesMember(i));
				// Any member who is absent, down or exhausted stops the patrol. Members without
				// data are ignored, and an empty member list passes.
				if(data != null && (data.IsAttendance == false || data.condition == DyConst.Condition.Down || data.condition == DyConst.Condition.Exhaustion))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 発生イベントを指定してるか確認
		/// </summary>
		private bool IsValidActiveEvent(NetEventGetSpringInfo _info)
		{
			// A negative character id means no active event is pending.
			if(_info.retActiveEventCharaID < 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 指定区間で歩く番組の区間を設定
		/// </summary>
		private void SwitchWalkEventSection()
		{
			string strSection = "SECTION_";
			// Formats with two digits, so sector 2 becomes SECTION_02.
			strSection += m_currentSector.ToString("D2");

			talkMgr.SetShortEventSection(strSection);
		}





		/// <summary>
		/// 指定区間で歩く番組のデータ先読み、メンバー以外を解放
		/// </summary>
		private IEnumerator Co_LoadWalkEvent(NetEventGetSpringInfo _info)
		{
			//--------------------------------
			// 指定区間で歩く番組で使用するキャラ情報をセットして、指定エリアからデータ番組をロードする

			// 引数情報
			List<int> args = new List<int>(1);
			// 場所情報
			args.Add((int)m_currentPlace);

			// The capacity is only an initial size; every festival member is added regardless of
			// count.
			List<int> charaList = new List<int>(SELECT_MEMBER_NUM);
			for(int loop = 0; loop < schoolDB.SchoolFesMemberCount; ++loop)
			{
				charaList.Add(schoolDB.GetSchoolFesMember(loop));
			}

			// 読み込み前にメンバー以外のメモリ解放
			if(GameManager.isLowMemory)
			{
				// When memory is low, everyone but the members is unloaded before loading.
				DyScene.Instance.PlayerManager.UnloadWithOut(charaList);
			}

			// The walk event receives the members and the current place as its only argument.
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1121Walk, charaList, args);

			// 巡回メニューの再生データをロード
			for(; talkMgr.IsLoadingShortEvent; ) { yield return null; }
		}


		/// <summary>
		/// 立て看板の先生を指定して会話する番組を読み込む
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_LoadEscortEvent(Const.eResultType _stand, int _charaID)
		{
			// 現在の立て看板内容取得
			PatrolSetting.StandInfo info = m_patrolSetting.GetStandInfo(_stand);


			List<int> charaList = new List<int>();
			// The escort event loads for the one chosen character, with the sign's event index as
			// its parameter.
			charaList.Add(_charaID);

			List<int> paramList = new List<int>();
			paramList.Add(info.eventIndex);

			// 立て看板で出現させるトークイベントの先読みを開始
			if(GameManager.isLowMemory)
			{
				// Keeps the chosen character plus all members loaded.
				UnloadWithoutMember(charaList);
			}
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1121Event, charaList, paramList);

			// 再生データをロード
			for(; talkMgr.IsLoadingShortEvent; ) { yield return null; }
		}






		/// <summary>
		/// 渡された先生リストとメンバー以外を解放
		/// </summary>
		/// <param name="charaList"></param>
		private void UnloadWithoutMember(List<int> charaList)
		{
			SchoolDatabase sdb = Database.Instance.school;

			// Combines the given characters with all members into the keep list for UnloadWithOut.
			List<int> memberCharaList = new List<int>(charaList.Count + sdb.SchoolFesMemberCount);
			memberCharaList.AddRange(charaList);
			for(int idx = 0; idx < sdb.SchoolFesMemberCount; ++idx)
			{
				memberCharaList.Add(sdb.GetSchoolFesMember(idx));
			}

			DyScene.Instance.PlayerManager.UnloadWithOut(memberCharaList);
		}
		//--------------------------------

		/// <summary>
		/// 会話の終了待ち
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_ReleaseEvent()
		{
			// Called before every short event load and in ExecuteEnd, so two short events never
			// overlap.
			talkMgr.FinishShortEvent();
			for(; talkMgr.IsInFinishShortEvent; ) { yield return null; }
		}

		/// <summary>
		/// エラー処理
		/// ・活力体力不足
		/// ・イベントキャンペーンの期間外
		/// </summary>
		/// <param name="_returnCode"></param>
		/// <param name="_net"></param>
		/// <returns></returns>
		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net = null)
		{
			// Waits for the network controller to finish before deciding how to handle the code.
			for(; !SingletonBehaviour<NetController>.Instance.isCompleted; ) { yield return null; }
			bool isCatch = false;

			// ここで処理するものを判定
			switch(_returnCode)
			{
			// Only these two campus codes are handled here; every other code goes to the base
			// handler.
			case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
			case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
				isCatch = true;
				break;
			default:
				break;
			}
			if(isCatch)
			{
				//--------------------------------
				// 活力体力不足、期間外メッセージ作成
				string strMessage = string.Empty;
				System.Action actDidFinished = null;

				switch(_returnCode)
				{
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
					strMessage = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
					actDidFinished = () =>
					{
						// 期間外なのでホーム画面に戻します
						MenuTransition(UIAssetManager.Type.Home);
					};
					break;

				case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
					strMessage = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_not_attendance");
					actDidFinished = () =>
					{
						MenuTransition(UIAssetManager.Type.PREV);
					};
					break;


				case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
					strMessage = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_high_fatigue");
					actDidFinished = () =>
					{
						MenuTransition(UIAssetManager.Type.PREV);
					};
					break;

				default:
					break;
				}
				// 活力体力不足、期間外メッセージ表示
				if(!string.IsNullOrEmpty(strMessage))
				{
					// Shows a single close button popup and waits until it is hidden before
					// running the follow-up transition.
					var _window = GameManager.Instance.systemPopup;
					_window.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					_window.SetupButtonText(PopupWindow.ButtonTextType.Close);
					_window.SetupText(string.Empty, strMessage);
					_window.Open();
					for(; _window.visible; )
					{
						yield return null;
					}
				}
				if(actDidFinished != null)
				{
					actDidFinished();
				}
			}
			if(!isCatch)
			{
				// それ以外は共通処理
				yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
			}
		}



		//====================================================================================================
		// オーバーライド - 仮引数のタイプを変更しているもの(Override - those that you are changing types of formal parameters)
		//====================================================================================================

		#region OnClick_Transition

		/// <summary>
		/// トランジション発生時
		/// </summary>
		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
		{
			// Ignored while a short event is loading or once a transition is already pending; the
			// Patrol button goes back to the previous menu.
			if(talkMgr.IsLoadingShortEvent) { return; }

			if(IsCallNextTransition)
			{
				return;
			}

			switch(_cat)
			{
			case BaseMenuBtnParts.CategoryType.Patrol:
				MenuTransition(UIAssetManager.Type.PREV, true);
				break;
			}
		}

		#endregion

		#region リスナー

		/// <summary>
		/// タップ時
		/// </summary>
		public void OnClick_ScreenTap()
		{
			// Every tap counts toward the waits in Co_ExecuteTalk, but the message frame advances
			// only while a talk is running.
			m_tapCount++;

			MessageFrame msgFrame = myView.msgFrame;
			if(m_doTalking && msgFrame != null)
			{
				msgFrame.NextMessage();
			}
		}

		/// <summary>
		/// スキップボタン
		/// </summary>
		public void OnClick_Skip()
		{
			// Read only by the escort event wait in Co_ExecuteDropPart, which resets it before
			// each event.
			m_doSkip = true;
			Debug.LogWarning("fest skip");
		}

		/// <summary>
		/// タッチ終了があったか
		/// </summary>
		public bool IsTouchEnd()
		{
			// True when any current touch has ended in this frame's input data.
			if(0 < InputManager.Instance.TouchCount)
			{
				for(int i = 0; i < InputManager.Instance.TouchCount; ++i)
				{
					TouchInfo touch = InputManager.Instance.GetTouchInfo(i);
					if(touch.isEnded)
					{
						return true;
					}
				}
			}
			return false;
		}

		#endregion

		#endregion
	}
}
