/*
 * Runs the patrol screen of a seasonal school event: it loads the event's setting assets and
 * message bank, then loops patrol steps until the members cannot continue, a transition is
 * requested or a request fails. Each step fetches notices and member conditions, starts a
 * background coroutine that loads and cycles the walk short event, waits for taps to show member
 * chatter, and sends the execute request. After that request it plays the escort and stand short
 * events and shows the gained items. The loop, the walk coroutine and the tap and skip handlers
 * share the place, sector, tap-count, talking and skip fields.
 */
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1051
{
	/// <summary>
	/// The base menu drives the overridden lifecycle coroutines in turn: setup, start, entry
	/// transition, exit transition and end. All patrol work happens in Co_Execute, which the entry
	/// transition starts without waiting for it.
	/// </summary>
	public class WalkingMenu : BaseMenu
	{
		/// <summary>
		/// Movie control UI found among the child menus in ExecuteStart; it stays null when no such
		/// child exists, and every use checks for that.
		/// </summary>
		private CmnMovie m_movieUI = null;

		/// <summary>
		/// Current patrol place, sector and tap count; ExecuteStart resets all three, and
		/// UpdatePatrolPlace and the walk coroutine change place and sector.
		/// </summary>
		private Const.ePlaceType m_currentPlace = Const.ePlaceType.InnerCourt;
		private int m_currentSector = 0;
		/// <summary>
		/// Counts screen taps; Co_ExecuteTalk sets it to zero and waits until a tap makes it
		/// positive.
		/// </summary>
		private int m_tapCount = 0;

		/// <summary>
		/// True only while Co_ExecuteTalk runs its talk loop; it lets a screen tap also advance the
		/// message frame.
		/// </summary>
		private bool m_doTalking = false;

		// スキップフラグ
		private bool m_doSkip = false;

		/// <summary>
		/// Set from the event setting assets in ExecuteStart; any of them stays null if its asset
		/// is absent or of another type.
		/// </summary>
		private ChristmasPatrolSetting m_patrolSetting = null;
		private ChristmasTalkSetting m_talkSetting = null;
		private OpenEventSoundSetting m_soundSetting = null;

		/// <summary>
		/// Cache for myView, which casts m_menuView on first use and keeps the result.
		/// </summary>
		private WalkingMenuView m_myView = null;

		// =========================================
		// プロパティ
		// =========================================
		private WalkingMenuView myView
		{
			get
			{
				// The cast is retried while the cache is null, so a view that is not a
				// WalkingMenuView yields null on every access.
				if (m_myView == null)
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
				// Returns null when the scene singleton is absent, and most callers use the result
				// without checking it.
				return (DyScene.Instance != null) ? DyScene.Instance.TalkManager : null;
			}
		}

		private SchoolDatabase schoolDB
		{
			get
			{
				return (Database.Instance != null) ? Database.Instance.school : null;
			}
		}

		private CharacterDatabase charaDB
		{
			get
			{
				return (Database.Instance != null) ? Database.Instance.chara : null;
			}
		}

		// =========================================
		// メソッド
		// =========================================
		protected override System.Collections.IEnumerator ExecuteSetup()
		{
			// The base setup must finish first, since the view is only read after it; the tap
			// callback is then bound once for the menu's life.
			yield return StartCoroutine(base.ExecuteSetup());

			this.myView.onClickScreenTap = this.OnClick_ScreenTap;
		}

		protected override System.Collections.IEnumerator ExecuteStart()
		{
			// NOTE: ここでフェードアウト
			GameManager.FadeOut(0.0f);

			// Fields are reset after the base start, so a reopened menu always begins at the inner
			// court, sector zero, with no pending tap or skip.
			yield return StartCoroutine(base.ExecuteStart());

			m_currentPlace = Const.ePlaceType.InnerCourt;
			m_currentSector = 0;
			m_tapCount = 0;
			m_doTalking = false;
			m_doSkip = false;

			// NOTE: Movie動画制御UI
			for (int i = 0; i < this.childMenus.Count; ++i)
			{
				// Only the first child whose transition type is the movie UI is used; the loop
				// stops at it.
				TransitionRoot child = this.childMenus[i];
				if (child.transitionName == Common.UIAssetManager.Type.CmnMovie)
				{
					this.m_movieUI = child.GetComponent<CmnMovie>();
					break;
				}
			}

			if (m_movieUI != null)
			{
				this.m_movieUI.ResetSetting();
				this.m_movieUI.Clear();
				// Manual move plus the skip callback lets the movie's skip button set m_doSkip,
				// which Co_ExecuteDropPart watches during the escort event.
				this.m_movieUI.IsManualMove = true;
				this.m_movieUI.onClickSkip = this.OnClick_Skip;
			}

			if (this.TransitionArgs != null && 0 < this.TransitionArgs.Length)
			{
				// The first transition argument must be a bool; when true the place and sector are
				// chosen at random, otherwise they keep the values reset above.
				bool isBegin = (bool)TransitionArgs[0];
				if (isBegin == true)
				{
					UpdatePatrolPlace(true);
				}
			}

			// 巡回用のスクリプトをロードする
			int joinEventID = schoolDB.joinOpenEventData.EventID;
			// The load callback fills this local, and the loop below polls it each frame; if the
			// callback never fires, the start never finishes.
			Common.OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart(joinEventID, (setttingAssets) =>
				{
					assets = setttingAssets;
				}
			);
			while(assets == null) { yield return null; }
			m_patrolSetting = assets.GetAssetObject("ChristmasPatrolSetting") as ChristmasPatrolSetting;
			m_talkSetting = assets.GetAssetObject("ChristmasTalkSetting") as ChristmasTalkSetting;
			m_soundSetting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			// Extra sound effects are registered only when the sound setting loaded, and
			// ExecuteEnd unregisters them under the same check.
			if(null != m_soundSetting)
			{
				OpenEventSoundSetting.RegisterExtraSe(m_soundSetting);
			}

			// The message bank is requested only if it is not loaded yet; Co_ExecuteTalk and
			// Co_AllMemberDown read it later.
			if (MessageManager.Instance.IsExistBank("big_event_1051") == false)
			{
				MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1051);
				while (MessageLoader.Instance.IsLoading == true)
				{
					yield return null;
				}
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			// BGM is played only when both the sound setting and its BGM entry exist; the entry
			// transition itself finishes at once.
			if(null != m_soundSetting)
			{
				OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
				if (null != bgmSetting)
				{
					DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
				}
			}

			// Not awaited, so the entry transition finishes while the patrol loop keeps running as
			// its own coroutine.
			StartCoroutine(this.Co_Execute());
			yield break;
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			// Taps are disabled first so the talk loop stops reacting during the exit; the leave
			// animation plays only if both the menu and its view are visible.
			this.myView.SetEnableScreenTap(false);
			if (this.IsVisible == true && this.myView.isVisible == true)
			{
				this.myView.LeaveMain();
				while (this.myView.isPlayTransition == true)
				{
					yield return null;
				}
			}
		}

		protected override System.Collections.IEnumerator ExecuteEnd()
		{
			// The active short event is finished before the movie UI is reset and the extra sound
			// effects are unregistered, and the base end runs last.
			yield return StartCoroutine(this.Co_ReleaseEvent());

			if (this.m_movieUI != null)
			{
				this.m_movieUI.ResetSetting();
			}

			if(null != m_soundSetting)
			{
				OpenEventSoundSetting.UnRegisterExtraSe(m_soundSetting);
			}
			yield return StartCoroutine(base.ExecuteEnd());
		}

		private System.Collections.IEnumerator Co_Execute()
		{
			// Main patrol loop. Each step moves through notices, condition check, walk load, talk,
			// progress animation, execute request, info refresh, drop presentation and place
			// advance. Any failed request sets isNetError and leaves the loop.
			int joinEventID = this.schoolDB.joinOpenEventData.EventID;

			bool isNetError = false;
			bool isAllMemberDown = false;

			// NOTE: イベントポイント
			int eventPoint = 0;
			// NOTE: 巡回回数
			int curPtrlProg = 0;

			// netXmasInfo is read for progress and present flags on every step, but it is only
			// fetched once, before the loop.
			NetCampusGetInfo netGetInfo = null;
			NetCampusExecute netExecute = null;
			NetEventGetXmasInfo netXmasInfo = null;

			// NOTE: ここでフェードアウト
			GameManager.FadeOut(0.0f);

			// The indicator stays shown through the initial requests and the first notice request,
			// and the loop hides it afterwards.
			IndicatorController.Instance.Show();

			// NOTE: カレンダー情報取得
			netGetInfo = new NetCampusGetInfo(joinEventID);
			// Each Co_RequestNet is followed by a check of isLatestRequestNetSuccess, which holds
			// the result of the most recent request only.
			yield return StartCoroutine(Co_RequestNet(netGetInfo));
			if (isLatestRequestNetSuccess == false)
			{
				isNetError = true;
			}
			else
			{
				// NOTE: クリスマス関連情報取得
				netXmasInfo = new NetEventGetXmasInfo(joinEventID);
				yield return StartCoroutine(Co_RequestNet(netXmasInfo));
				if (isLatestRequestNetSuccess == false)
				{
					isNetError = true;
				}
			}

			// The member list shown on the view and the starting progress and event points are set
			// only if both initial requests succeed.
			if (isNetError == false)
			{
				// NOTE: イベントの参加メンバー
				List<CharacterData> memberCharaList = new List<CharacterData>();
				for (int i = 0; i < this.schoolDB.SchoolFesMemberCount; ++i)
				{
					int charaID = this.schoolDB.GetSchoolFesMember(i);
					memberCharaList.Add(this.charaDB.GetData_(charaID));
				}
				// NOTE: メンバー表示に反映
				myView.SetMember(memberCharaList);

				// NOTE: イベントの状態
				curPtrlProg = netXmasInfo.retPatrolNowCnt;
				eventPoint = netXmasInfo.retEP;
			}

			// Both flags are tested on entry; inside, every exit is an explicit break after a flag
			// is set or a transition was requested.
			while (isNetError == false && isAllMemberDown == false)
			{
				// NOTE: お知らせ情報の取得と表示
				NetEventGetEvent netGetEv = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
				yield return StartCoroutine(Co_RequestNet(netGetEv));
				if (isLatestRequestNetSuccess == false)
				{
					isNetError = true;
					break;
				}
				// Hidden after the first successful notice request; later steps show it again
				// inside the walk and drop coroutines.
				IndicatorController.Instance.Hide();

				// NOTE: お知らせ情報を表示
				bool doneNotifyInfo = false;
				// TryNotify's completion callback sets the flag; the loop waits for it whether or
				// not a notice was actually shown.
				NotifyInfoWindow.TryNotify(() =>
				{
					doneNotifyInfo = true;
				});
				while (doneNotifyInfo == false)
				{
					yield return null;
				}

				// NOTE: メンバーの状態を更新
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
				// The condition list must be fresh before IsOkSearchContinue reads the character
				// data.
				if (isLatestRequestNetSuccess == false)
				{
					isNetError = true;
					break;
				}

				// NOTE: いずれかが不可状態ならイベント強制終了
				if (IsOkSearchContinue() == false)
				{
					isAllMemberDown = true;
					break;
				}

				// Progress is an integer percentage of the step count; with 2 steps done of 5,
				// preProg is 2*100/5 = 40 and nxtProg is 3*100/5 = 60.
				int preProg = (curPtrlProg + 0) * 100 / netXmasInfo.retPatrolMaxCnt;
				int nxtProg = (curPtrlProg + 1) * 100 / netXmasInfo.retPatrolMaxCnt;
				this.myView.barProgress = preProg;
				this.myView.eventPoint = eventPoint;
				this.myView.Refresh();

				// NOTE: スカウト情報を先行
				bool isReadyWalk = false;
				// The walk coroutine reports ready through its callback and then keeps cycling
				// sections forever, so this handle is kept for StopCoroutine later.
				UnityEngine.Coroutine coWalk = StartCoroutine(Co_ExecuteWalkPart(netXmasInfo, (_ret) => { isReadyWalk = _ret; }));
				while (isReadyWalk == false)
				{
					yield return null;
				}

				// NOTE: 画面に表示
				myView.AppearMain();
				// The main view is shown only after the walk event has loaded and faded in.
				while (myView.isPlayTransition == true) { yield return null; }

				// NOTE: 巡回会話（巡回完了で中断）
				yield return StartCoroutine(Co_ExecuteTalk());
				// When a transition was requested during the talk, the endless walk coroutine is
				// stopped here because the later StopCoroutine is never reached.
				if (IsCallNextTransition == true)
				{
					if (coWalk != null)
					{
						StopCoroutine(coWalk);
					}
					break;
				}

				// NOTE: 進捗アニメ開始
				MenuTouchManager.Instance.SetEnableApply(1, false);
				// Touch input is blocked for the 0.3 second start of the bar animation, so no tap
				// or button lands mid-animation.
				myView.PlayProgress(preProg, nxtProg);
				yield return new UnityEngine.WaitForSeconds(0.3f);
				MenuTouchManager.Instance.SetEnableApply(1, true);
				myView.LeaveMain();

				// NOTE: 探索処理
				netExecute = new NetCampusExecute(joinEventID);
				// Every current member is sent with the execute request, in member order.
				for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
				{
					netExecute.AddCharacter(schoolDB.GetSchoolFesMember(i));
				}
				yield return StartCoroutine(Co_RequestNet(netExecute));
				if (isLatestRequestNetSuccess == false)
				{
					isNetError = true;
					break;
				}

				// NOTE: 探索後の状態
				eventPoint = netExecute.retEventPointTotal;
				// The local counter advances by one per step, and when the end flag is 1 it
				// restarts at zero.
				curPtrlProg += 1;
				if (netExecute.retEndFlag == 1)
				{
					// NOTE: 引きたて役だけになった場合も含めて
					curPtrlProg = 0;
				}

				// Info is fetched again after each execute, and only success is checked here.
				netGetInfo = new NetCampusGetInfo(joinEventID);
				yield return StartCoroutine(Co_RequestNet(netGetInfo));
				if (isLatestRequestNetSuccess == false)
				{
					isNetError = true;
					break;
				}

				// The leave animation begun before the execute request must finish before the drop
				// presentation replaces the scene.
				while (myView.isPlayTransition == true) { yield return null; }

				// NOTE: ゲットアイテム演出
				StopCoroutine(coWalk);
				// The callback writes the drop part's error result into isNetError; if the drop
				// part exits early, the callback is not called and the flag keeps its value.
				yield return StartCoroutine(Co_ExecuteDropPart(joinEventID, netExecute, (b) => { isNetError = b; }));
				if (isNetError == true)
				{
					break;
				}

				// The next step moves to the next place and a random sector.
				UpdatePatrolPlace(false);
			}

			// Exit handling: all-down shows a popup and then returns, a pending transition just
			// ends, a network error only hides the indicator, and any other exit returns to the
			// previous screen.
			if (isAllMemberDown == true)
			{
				// NOTE: ケア部屋行き確定メッセージ表示
				StartCoroutine(Co_AllMemberDown());
			}
			else if (IsCallNextTransition == true)
			{
				yield break;
			}
			else if (isNetError == true)
			{
				IndicatorController.Instance.Hide();
			}
			else
			{
				DyScene.Instance.PrevTransition(true);
			}

			yield break;
		}

		/// <summary>
		/// Fades out, releases the current short event, loads the walk event, fades in and signals
		/// ready. It then loops forever: each time the short event ends, the sector advances and
		/// its section restarts.
		/// </summary>
		private System.Collections.IEnumerator Co_ExecuteWalkPart(NetEventGetXmasInfo _xmasInfo, System.Action<bool> _callback = null)
		{
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;

			// NOTE: ここでフェードアウト
			GameManager.FadeOut(0.4f);
			// Waits for the fade-out to finish, so the release and reload happen behind a black
			// screen.
			while (GameManager.IsFading() == true)
			{
				yield return null;
			}

			IndicatorController.Instance.Show();

			// NOTE: 現在配置中のショートイベントをFinishさせる
			yield return StartCoroutine(Co_ReleaseEvent());

			// NOTE: ショートイベントを新たなパラメータを渡してロードする
			yield return StartCoroutine(Co_LoadWalkEvent(_xmasInfo));

			// NOTE: インジケータを非表示
			IndicatorController.Instance.Hide();

			// NOTE: ここでフェードイン
			GameManager.FadeIn(0.4f);

			// NOTE: 準備OKを返す
			if (_callback != null)
			{
				// Ready is signalled right after the fade-in starts, before the short event
				// begins.
				_callback(true);
			}

			// NOTE: セクション自動遷移
			this.talkMgr.StartShortEvent();
			// There is no exit condition; only StopCoroutine from Co_Execute ends this loop.
			while (true)
			{
				while (this.talkMgr.IsInShortEvent == true)
				{
					yield return null;
				}

				// Sectors cycle 0, 1, 2, 3 and then back to 0, since SECTION_MAX is 4.
				this.m_currentSector += 1;
				if (SECTION_MAX <= this.m_currentSector)
				{
					this.m_currentSector = 0;
				}

				SwitchWalkEventSection();
			}
		}

		/// <summary>
		/// Shows between one and occurTalkNum exchanges. Each waits for a tap, picks a speaker and
		/// maybe a replying student, and then waits until the message frame closes. Missing frame,
		/// settings or message bank skip the whole talk.
		/// </summary>
		private System.Collections.IEnumerator Co_ExecuteTalk()
		{
			if (this.myView.msgFrame == null)
			{
				yield break;
			}

			if (this.m_talkSetting == null)
			{
				yield break;
			}

			if (this.m_patrolSetting == null)
			{
				yield break;
			}

			if (MessageManager.Instance.IsExistBank("big_event_1051") == false)
			{
				yield break;
			}

			// Set only after all guards pass, so a tap advances messages only while this loop
			// runs.
			this.m_doTalking = true;

			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1051");
			this.myView.msgFrame.ClearMessage();

			// With no members, the shuffle below indexes an empty list.
			List<int> memberList = new List<int>();
			for (int i = 0; i < this.schoolDB.SchoolFesMemberCount; ++i)
			{
				memberList.Add(this.schoolDB.GetSchoolFesMember(i));
			}

			// NOTE: シャッフルだけど、全シャッフルしなくても良さそう
			for (int i = 0; i < 5; ++i)
			{
				// Five times, a random member is moved to the front; this mixes the order without
				// a full shuffle.
				int temp = memberList[UnityEngine.Random.Range(0, memberList.Count)];
				memberList.Remove(temp);
				memberList.Insert(0, temp);
			}

			// The setting is a percentage; clamped to 0..100 and compared with an integer draw
			// from 0 to 99, so 30 gives a 30 in 100 chance of a student reply.
			float queryStudentRate = this.m_patrolSetting.occurStudentTalkRate;
			queryStudentRate = UnityEngine.Mathf.Clamp(queryStudentRate, 0.0f, 100.0f);

			int numTalk = this.m_patrolSetting.occurTalkNum;
			if (this.m_patrolSetting.isRandomOccurTalkNum == true && 1 < numTalk)
			{
				// The integer Random.Range excludes its upper bound, so a setting of 4 gives 1, 2
				// or 3 talks and never 4.
				numTalk = UnityEngine.Random.Range(1, numTalk);
			}

			this.myView.SetEnableScreenTap(true);

			int queryCharaID = -1;
			int answerCharaID = -1;
			for (int j = 0; j < numTalk; ++j)
			{
				// The tap count is zeroed, and the loop waits for a tap that arrives after the
				// guide is shown.
				this.myView.SetVisibleTapGuide(true);

				bool bBreak = false;
				this.m_tapCount = 0;
				while (this.m_tapCount <= 0)
				{
					if (IsCallNextTransition == true)
					{
						bBreak = true;
						break;
					}

					yield return null;
				}

				this.myView.SetVisibleTapGuide(false);

				if (bBreak == true)
				{
					break;
				}

				// NOTE: 質問者を先に
				for (int i = 0; i < memberList.Count; ++i)
				{
					// The speaker is the first member in shuffled order who was neither the last
					// speaker nor the last replier; with one member, that member keeps speaking.
					int charaID = memberList[i];
					if (queryCharaID != charaID && answerCharaID != charaID)
					{
						queryCharaID = charaID;
						break;
					}
				}

				// The talk type defaults to the teacher, and the answer is cleared each round so a
				// teacher talk never carries an old replier.
				ChristmasTalkSetting.eTalkType talkType = ChristmasTalkSetting.eTalkType.Teacher;
				answerCharaID = -1;
				// A student reply uses the first member who is not the speaker; if none exists,
				// answerCharaID stays -1 and only the speaker's line is shown.
				if (UnityEngine.Random.Range(0, 100) < queryStudentRate)
				{
					// NOTE: 回答者を後に
					for (int i = 0; i < memberList.Count; ++i)
					{
						int charaID = memberList[i];
						if (queryCharaID != charaID)
						{
							answerCharaID = charaID;
							break;
						}
					}

					talkType = ChristmasTalkSetting.eTalkType.Student;
				}

				// NOTE: 質問者の一言を出す
				if (queryCharaID != -1)
				{
					// The line index is random within the count for the speaker and type, and the
					// same index is reused to build the reply label.
					int talkIndex = UnityEngine.Random.Range(0, this.m_talkSetting.GetTalkCount(talkType, (Character.Enum)queryCharaID));
					string label = ChristmasTalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
					string msg = msgBank.GetMessageByLabel(label, 0);
					this.myView.msgFrame.AddMessage(msg, -1.0f, queryCharaID);

					// NOTE: 回答者がいるなら、回答者の一言も出す
					if (talkType == ChristmasTalkSetting.eTalkType.Student && answerCharaID != -1)
					{
						// The reply label is the replier's header followed by the speaker's own
						// text label, so each speaker line has matching replies per replier.
						label =ChristmasTalkSetting.GenResTextHeaderString((Character.Enum)answerCharaID);
						label += ChristmasTalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
						msg =msgBank.GetMessageByLabel(label, 0);
						this.myView.msgFrame.AddMessage(msg, -1.0f, answerCharaID);
					}

					this.myView.msgFrame.PlayMessage();
				}

				// A requested transition also ends the wait, so leaving the screen does not wait
				// for an open message.
				while (this.myView.msgFrame.IsClosedMessage() == false && IsCallNextTransition == false)
				{
					yield return null;
				}
			}

			// Taps are disabled and the talking flag cleared only on this normal path; the guard
			// exits above return before setting either.
			this.myView.SetEnableScreenTap(false);

			this.m_doTalking = false;

			yield break;
		}

		/// <summary>
		/// Chooses a character for the stand from the execute result, runs the escort event (which
		/// can be skipped) and then the stand event. It shows items through the cake window, the
		/// turkey window or one window per item, then event points, and opens the present box when
		/// the end flag is 1.
		/// </summary>
		private System.Collections.IEnumerator Co_ExecuteDropPart(int _eventId, NetCampusExecute _net, System.Action<bool> _callback_net_error)
		{
			bool bNetError = false;

			// The server result maps to a stand type, and the patrol setting supplies that stand's
			// candidate characters.
			NetCampusExecute.EventType eNetResultEvent = _net.retResultEvent;
			Const.eStandType resultStand = Const.ToMenuEnum(eNetResultEvent);
			ChristmasPatrolSetting.StandInfo info = this.m_patrolSetting.GetStandInfo(resultStand);
			List<Character.Enum> charaList = new List<Character.Enum>();
			charaList.AddRange(info.charaList);

			// NOTE: 本来のキャラがいない場合考慮
			List<Character.Enum> rmvList = new List<Character.Enum>();
			// Candidates without character data are collected first and removed afterwards, so the
			// list is not changed while it is being read.
			for (int i = 0; i < charaList.Count; ++i)
			{
				int iCharaId = (int)charaList[i];
                CharacterData dat = this.charaDB.GetData_(iCharaId);
				if (dat == null)
				{
					rmvList.Add(charaList[i]);
				}
			}

			for (int i = 0; i < rmvList.Count; ++i)
			{
				charaList.Remove(rmvList[i]);
			}

			// NOTE: キャラがいなければチェイン・スタンドは発生しない
			if (charaList.Count == 0)
			{
				// With no candidates nothing is shown, and the callback is not called either.
				yield break;
			}

			// NOTE: 候補の中からランダムに一人選ぶ
			int charaIdx = UnityEngine.Random.Range(0, charaList.Count);
			int charaID = (int)charaList[charaIdx];

			// NOTE: EPはまとめて後で表示し、それ以外のアイテムは個別に表示する
			List<NetGetItemData> getItemList = new List<NetGetItemData>();
			// All event-point entries are merged into one: quantities are summed and the last
			// itemID is kept; for example 10 plus 5 points show once as 15.
			NetGetItemData getEP = new NetGetItemData();
			for (int i = 0; i < _net.retGetItemList.Count; ++i)
			{
				NetGetItemData item = _net.retGetItemList[i];
				if (DyConst.GetItemType(item.itemID) == DyConst.ItemType.EventPoint)
				{
					getEP.itemID = item.itemID;
					getEP.quantity += item.quantity;
				}
				else
				{
					getItemList.Add(item);
				}
			}

			// NOTE: スキップ扱い初期化
			m_doSkip = false;

			// NOTE: 動画
			if (m_movieUI != null)
			{
				// The movie UI entry runs on its own, alongside the fade and load.
				StartCoroutine(m_movieUI.Entry());
			}

			// NOTE: ここでフェードアウト
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading() == true)
			{
				yield return null;
			}

			IndicatorController.Instance.Show();

			// NOTE: 現在配置中のショートイベントをFinishさせる
			yield return StartCoroutine(Co_ReleaseEvent());

			// NOTE: ショートイベントを新たなパラメータを渡してロードする
			yield return StartCoroutine(Co_LoadEscortEvent(resultStand, charaID));

			// NOTE: ここでフェードイン
			GameManager.FadeIn(0.4f);
			IndicatorController.Instance.Hide();

			// NOTE: エスコートイベント
			talkMgr.StartShortEvent();
			// The escort event ends either on its own or when OnClick_Skip sets m_doSkip, which
			// was cleared just before the event.
			while (talkMgr.IsInShortEvent == true && m_doSkip == false)
			{
				yield return null;
			}

			// NOTE: スキップフラグが入った場合、エスコートイベントを強制終了させる
			if (m_doSkip == true)
			{
				// After a skip, the event is told to skip and is waited out, so the next release
				// does not overlap it.
				talkMgr.SkipShortEvent();
				while (talkMgr.IsInShortEvent == true)
				{
					yield return null;
				}
			}

			// NOTE: 動画
			if (m_movieUI != null)
			{
				// The movie UI leaves before the stand event, so skipping applies only to the
				// escort part.
				StartCoroutine(m_movieUI.Exit());
			}

			// NOTE: ここでフェードアウト
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading() == true)
			{
				yield return null;
			}

			IndicatorController.Instance.Show();

			// NOTE: 現在配置中のショートイベントをFinishさせる
			yield return StartCoroutine(Co_ReleaseEvent());

			// NOTE: ショートイベントを新たなパラメータを渡してロードする
			yield return StartCoroutine(Co_LoadStandEvent(resultStand, charaID));

			// NOTE: ここでフェードイン
			GameManager.FadeIn(0.4f);
			IndicatorController.Instance.Hide();

			// NOTE: スタンドイベント
			talkMgr.StartShortEvent();
			while (talkMgr.IsInShortEvent == true)
			{
				yield return null;
			}

			// NOTE: アイテム表示
			if (resultStand == Const.eStandType.Cake)
			{
				// Each window's close callback clears itself and sets the local flag; the
				// coroutine polls that flag to wait for the window.
				bool isFinish = false;

				WindowManager.Instance.OpenOver(Common.UIAssetManager.Type.EvBig1051Cake,
				(_window) =>
				{
					CakeWindow ctrlWindow = _window as CakeWindow;
					ctrlWindow.SetGetItemList(getItemList);
					ctrlWindow.SetSoundSetting(this.m_soundSetting);
					ctrlWindow.onClosed = () =>
					{
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});

				while (isFinish == false)
				{
					yield return null;
				}
			}
			else if (resultStand == Const.eStandType.Turkey)
			{
				bool isFinish = false;

				WindowManager.Instance.OpenOver(Common.UIAssetManager.Type.EvBig1051Turkey,
				(_window) =>
				{
					TurkeyWindow ctrlWindow = _window as TurkeyWindow;
					// The turkey window also gets the tap value range from the patrol setting.
					ctrlWindow.SetTapAddVal(this.m_patrolSetting.TurkeyTapAddValMin, this.m_patrolSetting.TurkeyTapAddValMax);
					ctrlWindow.SetGetItemList(getItemList);
					ctrlWindow.SetSoundSetting(this.m_soundSetting);
					ctrlWindow.onClosed = () =>
					{
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});

				while (isFinish == false)
				{
					yield return null;
				}
			}
			else
			{
				// For other stand types each item gets its own result window, one after another,
				// each with the get-item sound if it is configured.
				for (int i = 0; i < getItemList.Count; ++i)
				{
					NetGetItemData item = getItemList[i];

					// NOTE: SE アイテム受け取りSE
					if(null != m_soundSetting)
					{
						OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_GetItem");
						if(null != settingData)
						{
							OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
						}
					}

					// NOTE: アイテム表示
					bool isFinishedItem = false;
					EvntBgRsltItemWndw.OpenOnWindowManager(item.itemID, item.quantity, () =>
					{
						isFinishedItem = true;
					});

					while (isFinishedItem == false)
					{
						yield return null;
					}
				}
			}

			// NOTE: お世話係ポイント表示
		    if (0 < getEP.quantity)
			{
				// NOTE: SE アイテム受け取りSE
				if(null != m_soundSetting)
				{
					// Points are shown after all items, in one window, with a separate sound
					// entry.
					OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_GetEP");
					if(null != settingData)
					{
						OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
					}
				}

				// NOTE: お世話係ポイントを表示
				bool isFinishedEP = false;
				EvntBgRsltPtWndw.OpenOnWindowManager(getEP.itemID, getEP.quantity, () =>
				{
					isFinishedEP = true;
				});

				while (isFinishedEP == false)
				{
					yield return null;
				}
			}

			// NOTE: プレゼント箱
			if (_net.retEndFlag == 1)
			{
				// The present-box section is set, and one frame is yielded before polling whether
				// the short event is still running.
				talkMgr.SetShortEventSection("PRESENTBOX");
				yield return null;
				while (talkMgr.IsInShortEvent == true)
				{
					yield return null;
				}

				// NOTE: プレゼント箱を開封
				MenuTouchManager.Instance.SetEnableApply(1, false);
				// The treasure callback stores its return code here, and the code stays SUCCESS if
				// the callback is never called.
				NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
				yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(_eventId,(_returnnCode)=>
				{
					returnCode = _returnnCode;	
				}));
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				comMenu.UpdateUserInfo();
				MenuTouchManager.Instance.SetEnableApply(1, true);
				// Both SUCCESS and EVENT_NOT_TREASURE count as normal; any other code goes through
				// the error handler and is reported to the caller as a network error.
				if(returnCode != NetConst.ReturnCode.SUCCESS 
					&& returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE)
				{
					yield return StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
					bNetError = true;
				}
			}

			// The error flag is passed to the caller on every path that gets this far.
			if (_callback_net_error != null)
			{
				_callback_net_error(bNetError);
			}

			yield break;
		}

		//メンバーが不可状態になった時
		private System.Collections.IEnumerator Co_AllMemberDown()
		{
			// Without the message bank no popup is shown, but the screen still returns to the
			// previous one.
			if (MessageManager.Instance.IsExistBank("big_event_1051") == true)
			{
				string str = MessageManager.Instance.GetMessage("big_event_1051", "warning_patrol_member_down");
				PopupWindow sysPop = GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
				sysPop.SetupText(string.Empty, str);
				sysPop.Open();
				while (sysPop.visible == true)
				{
					yield return null;
				}
			}

			DyScene.Instance.PrevTransition(true);

			yield break;
		}

		// =========================================
		// サブルーチン
		// =========================================
		// NOTE: セクションと場所の記憶
		const int SECTION_MAX = 4;

		/// <summary>
		/// Random mode picks any place and sector. Otherwise the place index moves up by one and
		/// wraps to zero once it reaches the enum count minus one, and the sector is random from 0
		/// to 3.
		/// </summary>
		private void UpdatePatrolPlace(bool _isRandom)
		{
			if (_isRandom)
			{
				this.m_currentPlace = (Const.ePlaceType)UnityEngine.Random.Range(0, Utility.EnumCount<Const.ePlaceType>());
			}
			else
			{
				int temp = (int)this.m_currentPlace;
				++temp;
				// With three place values, stepping goes 0 to 1, and from 1 the next value 2 meets
				// 3-1 and wraps to 0.
				if (Utility.EnumCount<Const.ePlaceType>() - 1 <= temp)
				{
					temp = 0;
				}
				this.m_currentPlace = (Const.ePlaceType)temp;
			}

			this.m_currentSector = UnityEngine.Random.Range(0, (int)SECTION_MAX);
		}

		/// <summary>
		/// Returns false as soon as any member with character data is absent or is in the Down or
		/// Exhaustion condition; members without data are skipped.
		/// </summary>
		private bool IsOkSearchContinue()
		{
			SchoolDatabase schoolDB = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			CharacterDatabase myCharaDB = LanbeTix.SingletonBehaviour<Database>.Instance.chara;

			for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
			{
				CharacterData chara = myCharaDB.GetData_(schoolDB.GetSchoolFesMember(i));
				if (chara != null)
				{
					if (chara.IsAttendance == false || chara.condition == DyConst.Condition.Down || chara.condition == DyConst.Condition.Exhaustion)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Builds the section label from the place and a two-digit sector, such as
		/// SECTION_COURTYARD_02 for the inner court at sector 2; other places give SECTION_02.
		/// </summary>
		private void SwitchWalkEventSection()
		{
			string sectionName = "SECTION_";

			switch (this.m_currentPlace)
			{
				case Const.ePlaceType.InnerCourt:
					{
						sectionName += "COURTYARD_";
					}
					break;
				case Const.ePlaceType.DmtCorridor:
					{
						sectionName += "CORRIDOR_";
					}
					break;
				default:
					break;
			}

			sectionName += this.m_currentSector.ToString("D2");

			this.talkMgr.SetShortEventSection(sectionName);

			return;
		}

		/// <summary>
		/// Builds the character list for the walk event in eight slots. Slots 0 to 2 hold members
		/// without a present, slots 3 to 5 hold members who have one, and slots 6 and 7 hold mob
		/// characters, with -1 where a slot is empty.
		/// </summary>
		private System.Collections.IEnumerator Co_LoadWalkEvent(NetEventGetXmasInfo _xmasInfo)
		{
			List<int> args = new List<int>();
			args.Add((int)Const.ConvPlace2DyPlace(this.m_currentPlace));

			// NOTE: 引きたて３人分
			// プレゼント未取得の引きたて役のキャラのみ表示し、それ以外はダミーにする
			List<int> charaList = new List<int>();
			// For members A and B where only A has a present, this pass gives -1, B, -1.
			for (int i = 0; i < 3; ++i)
			{
				bool doneAdd = false;

				if (i < this.schoolDB.SchoolFesMemberCount)
				{
					int charaID = this.schoolDB.GetSchoolFesMember(i);
					CharacterData charaData = this.charaDB.GetData_(charaID);
					bool bPresent = false;
					if (_xmasInfo.retXmasCharaInfoList.ContainsKey(charaID) == true)
					{
						bPresent = (1 == _xmasInfo.retXmasCharaInfoList[charaID].FlagGetPresent);
					}
                    if (bPresent == false)
					{
						doneAdd = true;
						charaList.Add(charaID);
					}
				}
				if (doneAdd == false)
				{
					charaList.Add(-1);
				}
			}

			// NOTE: 先のリストでダミーだった分は、こちらに配置する
			for (int i = 0; i < 3; ++i)
			{
				// A member goes here when the first pass left its slot empty, so the same example
				// gives A, -1, -1.
				bool doneAdd = false;

				if (i < this.schoolDB.SchoolFesMemberCount)
				{
					int charaID = this.schoolDB.GetSchoolFesMember(i);
					if (charaList[i] == -1)
					{
						doneAdd = true;
						charaList.Add(charaID);
					}
				}
				if (doneAdd == false)
				{
					charaList.Add(-1);
				}
			}

			// NOTE: モブ配置分
			List<ChristmasPatrolSetting.StandInfo> standList = new List<ChristmasPatrolSetting.StandInfo>();
			List<Character.Enum> standCharaList = new List<Character.Enum>();
			// Stand entries for the current place fill the mob slots, and at most the first two
			// entries are used.
			this.m_patrolSetting.GetStandListByStandPlace(this.m_currentPlace, standList);
			
			// 配置は左右にあるので、２つ用意しておく
			int[] mobList = new int[2];
			// Both mob slots start at -1 so an unused side passes an empty value.
			for (int i = 0; i < mobList.Length; ++i)
			{
				mobList[i] = -1;
			}
			for (int i = 0; i < mobList.Length; ++i)
			{
				if (i < standList.Count)
				{
					ChristmasPatrolSetting.StandInfo standInfo = standList[i];
					standCharaList.Clear();
					standCharaList.AddRange(standInfo.charaList);

					// NOTE: 引きたて役で被らないように配置の候補から除外。
					for (int j = 0; j < this.schoolDB.SchoolFesMemberCount; ++j)
                    {
                        // Members are removed from the candidates so a member never also appears
                        // as a mob.
                        standCharaList.Remove((Character.Enum)this.schoolDB.GetSchoolFesMember(j));
					}

					// NOTE: ぬける人チェック
					List<Character.Enum> rmvList = new List<Character.Enum>();
					for (int j = 0; j < standCharaList.Count; ++j)
					{
						int iCharaId = (int)standCharaList[j];
						CharacterData dat = charaDB.GetData_(iCharaId);
						if (dat == null)
						{
							rmvList.Add(standCharaList[j]);
						}
					}

					for (int j = 0; j < rmvList.Count; ++j)
					{
						standCharaList.Remove(rmvList[j]);
					}

					if (0 < standCharaList.Count)
					{
						int charaIdx = UnityEngine.Random.Range(0, standCharaList.Count);
						int posIdx = standInfo.charaPosIndex;
						posIdx = UnityEngine.Mathf.Clamp(posIdx, 0, mobList.Length - 1);	// NOTE: 配置位置は左右なので、普通に配列内におさまる。変なことされないように。

						// If two stands clamp to the same side, the later one replaces the earlier
						// pick.
						mobList[posIdx] = (int)standCharaList[charaIdx];
					}
				}
				
			}
			// The two mob slots are appended after the six member slots.
			charaList.AddRange(mobList);

			if (GameManager.isLowMemory)
			{
				// NOTE: 引きたて役・探索場所・モブキャラ位置を指定して残す
				DyScene.Instance.PlayerManager.UnloadWithOut(charaList);
			}

			// The place argument and the eight-slot list are passed to the walk short event, and
			// the coroutine waits until loading ends.
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1051Walk, charaList, args);
			while (this.talkMgr.IsLoadingShortEvent == true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Loads the escort short event for the chosen character, passing the stand's escort event
		/// index and converted place as parameters.
		/// </summary>
		private System.Collections.IEnumerator Co_LoadEscortEvent(Const.eStandType _stand, int _charaID)
		{
			ChristmasPatrolSetting.StandInfo info = this.m_patrolSetting.GetStandInfo(_stand);

			List<int> charaList = new List<int>();
			charaList.Add(_charaID);

			List<int> paramList = new List<int>();
			paramList.Add(info.escortEventIndex);
			paramList.Add((int)Const.ConvPlace2DyPlace(info.escortPlace));

			if (GameManager.isLowMemory)
			{
				// NOTE: 登場キャラと引きたて役だけを残す
				UnloadWithoutMember(charaList);
			}

			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1051Lead, charaList, paramList);
			while (this.talkMgr.IsLoadingShortEvent == true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Unloads characters other than the given ones and the current members.
		/// </summary>
		private void UnloadWithoutMember(List<int> charaList)
		{
			SchoolDatabase schoolDB = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			// Capacity matches the given list plus the member count.
			List<int> keepList = new List<int>(charaList.Count + schoolDB.SchoolFesMemberCount);
			keepList.AddRange(charaList);
			for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
			{
				keepList.Add(schoolDB.GetSchoolFesMember(i));
			}

            DyScene.Instance.PlayerManager.UnloadWithOut(keepList);
		}

		/// <summary>
		/// Loads the stand short event for the chosen character with the stand's event index and
		/// place; it uses the same short event kind as the escort load.
		/// </summary>
		private System.Collections.IEnumerator Co_LoadStandEvent(Const.eStandType _stand, int _charaID)
		{
			ChristmasPatrolSetting.StandInfo info = this.m_patrolSetting.GetStandInfo(_stand);

			List<int> charaList = new List<int>();
			charaList.Add(_charaID);

			List<int> paramList = new List<int>();
			paramList.Add(info.standEventIndex);
			paramList.Add((int)Const.ConvPlace2DyPlace(info.standPlace));

			if (GameManager.isLowMemory)
			{
				// NOTE: 登場キャラと引きたて役だけを残す
				UnloadWithoutMember(charaList);
			}


			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1051Lead, charaList, paramList);
			while (this.talkMgr.IsLoadingShortEvent == true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Finishes the active short event and waits until finishing ends; every reload goes
		/// through this first.
		/// </summary>
		private System.Collections.IEnumerator Co_ReleaseEvent()
		{
			this.talkMgr.FinishShortEvent();
			while (this.talkMgr.IsInFinishShortEvent == true)
			{
				yield return null;
			}

			yield break;
		}

		// =========================================
		// イベントハンドラ
		// =========================================
		protected override System.Collections.IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			// NOTE: コネクション数オーバーエラーを防止
			while (LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.isCompleted == false)
			{
				yield return null;
			}

			// Marks whether this menu handled the code itself; unhandled codes fall through to the
			// base handler.
			bool isCatch = false;
			// Absence and high-fatigue codes show a popup and then go back to the previous menu.
			// Every other code is left to the base handler.
			switch (_returnCode)
			{
				// NOTE: 待機員OUTのとき

				case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
				case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
					{
						isCatch = true;

						// NOTE: ローカライズ処理
						string msg = string.Empty;

						// NOTE: 実施後処理
						System.Action action = null;
						switch (_returnCode)
						{
							// NOTE: 待機状況変更

							case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
								{
									msg = MessageManager.Instance.GetMessage("common", "net_error_campus_not_attendance");
									action = () =>
									{
										MenuTransition(Common.UIAssetManager.Type.PREV, true, null);
									};
								}
								break;

							// NOTE: 疲労度超過

							case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
								{
									msg = MessageManager.Instance.GetMessage("common", "net_error_campus_high_fatigue");
									action = () =>
									{
										MenuTransition(Common.UIAssetManager.Type.PREV, true, null);
									};
								}
								break;

							// NOTE: 期間外なので、一旦ホームに戻る

							case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
							case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
								{
									msg = MessageManager.Instance.GetMessage("common", "net_error_quest_expired");
									action = () =>
									{
										MenuTransition(Common.UIAssetManager.Type.Home, true, null);
									};
								}
								break;
						}

						// NOTE: 状況表示
						if (string.IsNullOrEmpty(msg) == false)
						{
							// The system popup has a single close button, and the action runs only
							// after the popup is no longer visible.
							PopupWindow sysPop = GameManager.Instance.systemPopup;
							sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
							sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
							sysPop.SetupText(string.Empty, msg);
							sysPop.Open();
							while (sysPop.visible == true)
							{
								yield return null;
							}
						}

						if (action != null)
						{
							action();
						}
					}
					break;

				default:
					break;
			}

			if (isCatch == false)
			{
				yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
			}

			yield break;
		}

		/// <summary>
		/// Ignored while a short event is loading or a transition is already pending; the patrol
		/// button returns to the previous menu.
		/// </summary>
		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
		{
			if (this.talkMgr.IsLoadingShortEvent == true)
			{
				return;
			}

			if (IsCallNextTransition == true)
			{
				return;
			}

			switch(_cat)
			{
				case BaseMenuBtnParts.CategoryType.Patrol:
					{
						MenuTransition(Common.UIAssetManager.Type.PREV, true, null);
					}
					break;
			}
		}

		/// <summary>
		/// Each tap counts for the talk wait and also advances the message frame while a talk is
		/// running.
		/// </summary>
		public void OnClick_ScreenTap()
		{
			this.m_tapCount += 1;

			if (this.m_doTalking == true && this.myView.msgFrame != null)
			{
				this.myView.msgFrame.NextMessage();
			}
		}

		/// <summary>
		/// Only sets the flag; Co_ExecuteDropPart reads it during the escort event and clears it
		/// before each escort.
		/// </summary>
		public void OnClick_Skip()
		{
			this.m_doSkip = true;
			UnityEngine.Debug.LogWarning("fest skip");
		}
	}
}
