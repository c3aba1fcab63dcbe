/*
 * Runs the school festival patrol screen. After setup and a server fetch of event info and
 * ranking, Co_Execute repeats a cycle: check the party's condition, show the walk scene, let the
 * player tap through random member conversations, send the patrol to the server, play the escort
 * and stand scenes for the returned result, and show the items won. Each scene is a DyTalkManager
 * short event, and every load is preceded by Co_ReleaseEvent, so only one short event is held at a
 * time. The view's button callbacks write m_tapCount and m_doSkip, which the coroutines poll;
 * m_doTalking lets taps advance messages. A failed request ends the loop, and the network error
 * handler shows its own popups for four return codes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.EventBig1011
{
	// 学祭イベント散策画面図クラス.
	public class Walking : QuestMenuBase
	{
		/// <summary>
		/// Movie pane found among the child menus in ExecuteStart; it is null when none exists, and
		/// every use below is guarded.
		/// </summary>
		private CmnMovie	m_movieUI		= null;
		/// <summary>
		/// Place of the walk; UpdatePatrolPlace sets it randomly or steps it, and it picks the walk
		/// background argument and the section name.
		/// </summary>
		private Const.PlaceType	m_currentPlace	= Const.PlaceType.InnerCourt;
		/// <summary>
		/// Section index 0..3 of the walk short event; Co_ExecuteWalkPart advances it and
		/// UpdatePatrolPlace randomises it.
		/// </summary>
		private int			m_currentSector	= 0;
		/// <summary>
		/// Incremented on every tap; Co_ExecuteTalk sets it to zero and waits for it to become
		/// positive before each conversation.
		/// </summary>
		private int			m_tapCount		= 0;
		private int			m_eventID		= 0;
		/// <summary>
		/// True only while Co_ExecuteTalk runs its conversations, so screen taps also advance the
		/// message frame.
		/// </summary>
		private bool		m_doTalking		= false;
		/// <summary>
		/// Set by the movie pane's skip button; Co_ExecuteDropPart clears it before the escort
		/// scene and polls it while that scene plays.
		/// </summary>
		private bool		m_doSkip		= false;
		
		/// <summary>
		/// Three settings taken from the event asset bundle loaded in ExecuteStart; the patrol and
		/// talk settings are read by the talk, walk-load and drop coroutines.
		/// </summary>
		private SchoolFestPatrolSetting m_patrolSetting	= null;
		private SchoolFestTalkSetting	m_talkSetting	= null;
		private OpenEventSoundSetting	m_soundSetting	= null;
		private WalkingView				m_myView		= null;
		//============================================================
		// property
		//============================================================
		private WalkingView myView
		{
			// Casts the base menu view once and caches it; if the cast fails the cache stays null
			// and the cast is retried on the next read.
			get
			{
				if (m_myView == null)
				{
					m_myView = base.m_menuView as WalkingView;
				}
				return m_myView;
			}
		}
		private DyTalkManager talkMgr
		{
			get
			{
				// Returns null when the scene singleton is missing; callers below use the result
				// without a check.
				if (DyScene.Instance != null)
				{
					return DyScene.Instance.TalkManager;
				}
				return null;
			}
		}
		private SchoolDatabase schoolDB
		{
			get
			{
				if (Database.Instance != null)
				{
					return Database.Instance.school;
				}
				return null;
			}
		}
		private CharacterDatabase charaDB
		{
			get
			{
				if (Database.Instance != null)
				{
					return Database.Instance.chara;
				}
				return null;
			}
		}

		//============================================================
		// function
		//============================================================
		// --------------------------------------------------
		// エントリーー処理(強制処理なので指定不可)
		// --------------------------------------------------
		protected override IEnumerator ExecuteSetup()
		{
			// Base setup runs first, and the callbacks are wired to the view only after it.
			yield return StartCoroutine(base.ExecuteSetup());
			// コールバック設定.
			myView.onClickBack		= OnClick_Back;
			myView.onClickShooting	= OnClick_Shooting;
			myView.onClickScreenTap	= OnClick_ScreenTap;
		}

		protected override IEnumerator ExecuteStart()
		{
			// A zero-length fade hides the screen at once, before the base start and the asset
			// loading below.
			GameManager.FadeOut(0.0f);
			yield return StartCoroutine(base.ExecuteStart());
			// 変数初期化.
			m_currentPlace	= Const.PlaceType.InnerCourt;
			m_currentSector	= 0;
			m_tapCount		= 0;
			m_eventID		= 0;
			m_doTalking		= false;
			m_doSkip		= false;

			// CMN映像ペインUI取得.
			for (int i = 0; i < childMenus.Count; i++)
			{
				TransitionRoot child = childMenus[i];
				// Only the first child menu of the CmnMovie type is taken.
				if (child.transitionName != UIAssetManager.Type.CmnMovie)
				{
					continue;
				}
				m_movieUI = child.GetComponent<CmnMovie>();
				break;
			}
			if (m_movieUI != null)
			{
				// UV操作設定をリセット.
				m_movieUI.ResetSetting();
				m_movieUI.Clear();
				// 手動移動設定.
				m_movieUI.IsManualMove = true;
				// 映像のスキップボタンコールバック設定.
				m_movieUI.onClickSkip = OnClick_Skip;
			}

			// 引数取得.
			bool isBegin = false;
			// The argument is optional; when it is absent, isBegin stays false and the walk begins
			// at the InnerCourt set just above.
			if ((TransitionArgs != null) && (0 < TransitionArgs.Length))
			{
				isBegin = (bool)TransitionArgs[0];
			}
			// 最初の引数が true ならランダムに配置する.
			if (isBegin)
			{
				// デモ用カメラの配置場所も変えるために、
				// 先にランダムな座標にしておく.
				UpdatePatrolPlace(true);
			}

			// メニュー共通の背景は非表示.
			DyScene.Instance.MenuBG.isShow = false;

			// パトロール散策で使うイベントの取得.
			SortieData sortieData = schoolDB.sortieData;
			// This ID is used by every event request in Co_Execute and by the asset load below.
			m_eventID = sortieData.playAreaID.eventID;

			// イベントで利用するアセットを非同期で並列に読み込む(json).
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart(m_eventID, delegate(OpenEventSettingAssetManager.openEventSettingAssets s) {
				assets = s;
			});
			// Polled once per frame until the load callback delivers the asset set; start does not
			// finish before then.
			while (assets == null)
			{
				yield return null;
			}
			// イベントで利用するアセットを一つのアセットに紐づけているので、
			// 操作する設定クラスに割り当てる.
			m_patrolSetting = assets.GetAssetObject("SchoolFestPatrolSetting") as SchoolFestPatrolSetting;
			m_talkSetting	= assets.GetAssetObject("SchoolFestTalkSetting") as SchoolFestTalkSetting;
			m_soundSetting	= assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

			// メッセージ読み込み.
			if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1011"))
			{
				// The message sheet is requested only when its bank is not yet present, and start
				// waits until loading ends.
				MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1011);
				while (MessageLoader.Instance.IsLoading)
				{
					yield return null;
				}
			}
		}

		// --------------------------------------------------
		// イグジット処理
		// --------------------------------------------------
		protected override IEnumerator ExecuteEnd()
		{
			// 劇用のリソースをリリース.
			yield return StartCoroutine(Co_ReleaseEvent());
			// メニュー共通の背景を表示に戻す.
			DyScene.Instance.MenuBG.isShow = true;
			// CMN映像ペインUI設定をリセット.
			if (m_movieUI != null)
			{
				m_movieUI.ResetSetting();
			}

			yield return StartCoroutine(base.ExecuteEnd());
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Started without waiting, so the entry transition completes at once while the patrol
			// loop runs on its own until it exits or OnClick_Back stops it.
			StartCoroutine(Co_Execute());
			yield break;
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// Taps are disabled before the exit animation starts.
			myView.SetEnableScreenTap(false);
			// UIアニメーションで退場する.
			if (IsVisible && myView.isVisible)
			{
				// The sub and main leave animations run one after the other, each awaited through
				// isPlayTransition; both are skipped when the menu or view is already hidden.
				myView.LeaveSub();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
				myView.LeaveMain();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		//============================================================
		// コルーチン
		//============================================================
		private IEnumerator Co_Execute()
		{
			// The two flags are the only ways out of the patrol loop below, and they choose what
			// happens after it.
			bool isNetError = false;
			bool isAllMemberDown = false;

			int eventPoint = 0;
			NetEventGetRanking netGetRank = null;

			GameManager.FadeOut(0);
			Singleton<IndicatorController>.Instance.Show();
			// 参加イベント情報を更新する, 他にも欲しい情報があれば便乗する形で.
			NetCampusGetInfo netGetInfo = new NetCampusGetInfo(m_eventID);
			// Co_RequestNet's outcome is read from isLatestRequestNetSuccess; the ranking request
			// is sent only after the info request succeeds.
			yield return StartCoroutine(Co_RequestNet(netGetInfo));
			if (!isLatestRequestNetSuccess)
			{
				isNetError = true;
			}
			else
			{
				// イベントポイントはランキング情報から取る.
				netGetRank = new NetEventGetRanking(m_eventID, string.Empty);
				yield return StartCoroutine(Co_RequestNet(netGetRank));
				if (!isLatestRequestNetSuccess)
				{
					isNetError = true;
				}
			}

			if (!isNetError)
			{
				List<CharacterData> memberCharaList = new List<CharacterData>();
				// Member data is passed to the view in festival member order.
				for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
				{
					int charaID = schoolDB.GetSchoolFesMember(i);
					memberCharaList.Add(charaDB.GetData_(charaID));
				}
				myView.SetMember(memberCharaList);

				// Starting point total; each cycle replaces it with the total from the execute
				// response.
				eventPoint = netGetRank.retTotalPoint;
			}

			// 散策ループ.
			while (!isNetError && !isAllMemberDown)
			{
				// UI描画系.
				{
					// クローゼットキャラ情報を要求する.
					yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
					if (!isLatestRequestNetSuccess)
					{
						isNetError = true;
						break;
					}
					// 散策を続行できなかったら戻る.
					if (!IsOkSearchContinue())
					{
						isAllMemberDown = true;

						break;
					}

					// 学食情報を更新する.
					NetSchoolGetLunch netLunch = new NetSchoolGetLunch();
					yield return StartCoroutine(Co_RequestNet(netLunch));
					if (!isLatestRequestNetSuccess)
					{
						isNetError = true;
						break;
					}
				}
				// Card and bonus values come from the latest info request: on the first cycle the
				// one before the loop, later the one at the end of the previous cycle.
				myView.eventPoint	= eventPoint;
				myView.haveCard		= netGetInfo.retHaveCard;
				myView.bonusTimeEndDate = netGetInfo.retBonusTimeEndDate;
				myView.Refresh();

				// 散策パート.
				bool isReadyWalk = false;
				// The walk coroutine never ends on its own, so its handle is kept and stopped
				// after the server updates; the callback fires once the walk scene is loaded and
				// fading in, while its short event keeps running behind the conversations.
				Coroutine coWalk = StartCoroutine(Co_ExecuteWalkPart(delegate(bool _ret) { isReadyWalk = _ret; }));
				while (!isReadyWalk)
				{
					yield return null;
				}

				// 描画予約.
				myView.AppearMain();
				while (myView.isPlayTransition)
				{
					yield return null;
				}

				// 会話を実行する.
				yield return StartCoroutine(Co_ExecuteTalk());

				// The leave animation is not awaited here; it runs while the requests below are
				// sent, and its completion is awaited before the walk is stopped.
				myView.LeaveMain();

				// 護衛を実行する.
				NetCampusExecute netExecute = new NetCampusExecute(m_eventID);
				for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
				{
					netExecute.AddCharacter(schoolDB.GetSchoolFesMember(i));
				}
				yield return StartCoroutine(Co_RequestNet(netExecute));
				if (!isLatestRequestNetSuccess)
				{
					isNetError = true;

					break;
				}
				eventPoint = netExecute.retEventPointTotal;

				// 更新系通信はここでやる.
				yield return StartCoroutine(Co_RequestNet(new NetEventGetEvent()));
				if (!isLatestRequestNetSuccess)
				{
					isNetError = true;

					break;
				}
				netGetInfo = new NetCampusGetInfo(m_eventID);
				yield return StartCoroutine(Co_RequestNet(netGetInfo));
				if (!isLatestRequestNetSuccess)
				{
					isNetError = true;

					break;
				}

				// 登場・退場トランジションが完了するまで待つ.
				while (myView.isPlayTransition)
				{
					yield return null;
				}

				// ここで散策を止める.
				StopCoroutine(coWalk);

				// 拾得パート.
				yield return StartCoroutine(Co_ExecuteDropPart(netExecute));

				// クエストイベント通知.
				bool doneNotifyActiveEvent = false;
				// The loop does not go on until the notification callback fires.
				NotifyActiveEventItemWindow.TryNotify(() => { doneNotifyActiveEvent = true; });
				while (!doneNotifyActiveEvent)
				{
					yield return null;
				}

				// 情報を更新して、次の段階へ.
				UpdatePatrolPlace(false);
			}

			// Co_AllMemberDown is started separately; it shows its popup and then returns to the
			// previous screen.
			if (isAllMemberDown)
			{
				StartCoroutine(Co_AllMemberDown());
			}
			else if (isNetError)
			{
				// 通信エラーの後、戻るの処理は済んでいる.
			}
			else
			{
				// 画面遷移が続けられなくなる前に戻る.
				DyScene.Instance.PrevTransition(true);
			}
		}

		private IEnumerator Co_ExecuteWalkPart(System.Action<bool> _callback = null)
		{
			// The screen fades to black before the old scene is released, so the swap of short
			// events is hidden.
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show();

			// まず昔の劇イベントをリリースする.
			yield return StartCoroutine(Co_ReleaseEvent());
			// 散策用の劇イベントを読み込んでいく.
			yield return StartCoroutine(Co_LoadWalkEvent());

			Singleton<IndicatorController>.Instance.Hide();
			GameManager.FadeIn(0.4f);

			// 準備完了を親コルーチンに伝えるためのコールバック.
			if (_callback != null)
			{
				// The caller's wait ends here, before the short event starts.
				_callback(true);
			}

			// Each time the current section ends, the sector steps 0→1→2→3→0 and the next section
			// is set; e.g. Corridor with sector 3 finished gives sector 0 and
			// "SECTION_CORRIDOR_00". The loop has no exit and ends only when Co_Execute stops it.
			talkMgr.StartShortEvent();
			while (0 < 1)
			{
				while (talkMgr.IsInShortEvent)
				{
					yield return null;
				}
				m_currentSector++;
				if (4 <= m_currentSector)
				{
					m_currentSector = 0;
				}
				SwitchWalkEventSection();
			}
		}

		private IEnumerator Co_ExecuteTalk()
		{
			// A missing frame, setting or message bank skips the whole talk part, and the cycle
			// goes on to the server request.
			MessageFrame msgFrame = myView.msgFrame;
			if (msgFrame == null)
			{
				yield break;
			}
			if (m_talkSetting == null)
			{
				yield break;
			}
			if (m_patrolSetting == null)
			{
				yield break;
			}
			if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1011"))
			{
				yield break;
			}

			// 会話中なので画面をタップすると会話を進めるように.
			m_doTalking = true;

			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("big_event_1011");
			msgFrame.ClearMessage();

			List<int> memberList = new List<int>();
			for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
			{
				memberList.Add(schoolDB.GetSchoolFesMember(i));
			}

			// メンバーの順番をランダムに入れ替える.
			for (int i = 0; i < 5/* max */; i++)
			{
				// Five times, a random member is moved to the front; e.g. [A,B,C] with picks C
				// then A gives [C,A,B], then [A,C,B], so the speaker order differs each cycle.
				int temp = memberList[Random.Range(0, memberList.Count)];
				memberList.Remove(temp);
				memberList.Insert(0, temp);
			}

			// 生徒同士. 送り手として話しかける.
			float queryStudentRate = m_patrolSetting.occurStudentTalkRate;
			// The rate is a percentage; with 30, the integers 0..29 of Random.Range(0, 100) pass
			// the check below, so about 30% of the talks are between students.
			queryStudentRate = Mathf.Clamp(queryStudentRate, 0, 100);

			// 会話回数.
			int numTalk = m_patrolSetting.occurTalkNum;
			// Integer Random.Range excludes its upper bound, so with occurTalkNum 4 the count is
			// 1, 2 or 3; a count of 1 or less is used as is.
			if ((m_patrolSetting.isRandomOccurTalkNum) && (1 < numTalk))
			{
				numTalk = Random.Range(1, numTalk);
			}

			myView.SetEnableScreenTap(true);
			// 会話.
			int queryCharaID	= -1;
			int answerCharaID	= -1;
			for (int count = 0; count < numTalk; count++)
			{
				myView.SetVisibleTapGuide(true);
				m_tapCount = 0;
				// Each conversation starts only after a tap made while the tap guide is shown.
				while (m_tapCount <= 0)
				{
					yield return null;
				}
				myView.SetVisibleTapGuide(false);

				// 送り手のアルゴリズム:配列3人をループ&空席対策.
				for (int i = 0; i < memberList.Count; i++)
				{
					// The speaker is the first shuffled member who was neither the last speaker
					// nor the last listener. With [A,B,C]: talk 1 picks A, whose listener is B;
					// talk 2 skips A and B and picks C, whose listener is A; talk 3 skips C and A
					// and picks B.
					int charaID = memberList[i];
					if ((queryCharaID != charaID) && (answerCharaID != charaID))
					{
						queryCharaID = charaID;
						break;
					}
				}
				// 会話タイプを決める、デフォルト先生.
				SchoolFestTalkSetting.eTalkType talkType = SchoolFestTalkSetting.eTalkType.Teacher;
				// 先生の場合は、受け手を初期化しておく.
				answerCharaID = -1;
				// 生徒が会話開始か.
				if (Random.Range(0, 100) < queryStudentRate)
				{
					// 受け手のアルゴリズム:配列3人をループ&空席対策.
					for (int i = 0; i < memberList.Count; i++)
					{
						// The listener is the first shuffled member other than the speaker; with a
						// single member it stays -1 and only the speaker's line is shown.
						int charaID = memberList[i];
						if (queryCharaID != charaID)
						{
							answerCharaID = charaID;
							break;
						}
					}
					talkType = SchoolFestTalkSetting.eTalkType.Student;
				}

				// 送り手がいるかチェック(ないと思うが).
				if (queryCharaID != -1)
				{
					// 所持している個数内からランダム.
					int talkIndex = Random.Range(0, m_talkSetting.GetTalkCount(talkType, (Character.Enum)queryCharaID));

					// 送り手.
					string label = SchoolFestTalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
					// The label is built from talk type, speaker and a random index within that
					// speaker's talk count; the reply label below prefixes the listener's header
					// to the same label, so the reply belongs to the line just spoken.
					string msg = msgBank.GetMessageByLabel(label);
					msgFrame.AddMessage(msg, -1f, queryCharaID);

					// 生徒：生徒の場合は受け手を出す.
					if (talkType == SchoolFestTalkSetting.eTalkType.Student)
					{
						// 受け手がいるかチェック.
						if (answerCharaID != -1)
						{
							// 送り手から見て受け手.
							label = SchoolFestTalkSetting.GenResTextHeaderString((Character.Enum)answerCharaID);
							label += SchoolFestTalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
							msg = msgBank.GetMessageByLabel(label);
							msgFrame.AddMessage(msg, -1f, answerCharaID);
						}
					}
					// Plays the one or two lines queued above.
					msgFrame.PlayMessage();
				}
				// 会話メッセージが閉じるまで待つ.
				while (!msgFrame.IsClosedMessage())
				{
					yield return null;
				}
			}
			// Taps are disabled once the last conversation has closed.
			myView.SetEnableScreenTap(false);

			// 会話終了.
			m_doTalking = false;
		}

		private IEnumerator Co_ExecuteDropPart(NetCampusExecute _net)
		{
			// 情報を更新する.
			Const.StandType resultStand = Const.ConvNetStandToStand(_net.retResultEvent);
			// Settings for the stand the server returned as the patrol result.
			SchoolFestPatrolSetting.StandInfo info = m_patrolSetting.GetStandInfo(resultStand);
			// キャラリストを生成後バリデーションをしたいので、引数に使えない.
			List<Character.Enum> charaList = new List<Character.Enum>();
			// The list is copied so removals below do not change the setting's own list.
			charaList.AddRange(info.charaList);//CopyTo()がエラーを出すので.
			List<Character.Enum> rmvList = new List<Character.Enum>();
			// Unknown characters are collected first and removed afterwards, so the list is not
			// changed while it is being iterated.
			for (int i = 0; i < charaList.Count; i++)
			{
				int iCharaId = (int)charaList[i];
				CharacterData dat = charaDB.GetData_(iCharaId);
				if (dat == null)
				{
					// 不明なキャラの場合はリストに含めない.
					rmvList.Add(charaList[i]);
				}
			}
			for (int i = 0; i < rmvList.Count; i++)
			{
				charaList.Remove(rmvList[i]);
			}
			// 要素ゼロだとこの先でエラーとなるため.
			if (charaList.Count == 0)
			{
				// With no valid character the whole drop part ends here, including the item and
				// point windows.
				yield break;
			}

			// 引率するキャラを決める.
			int charaIdx = Random.Range(0, charaList.Count);
			int charaID = (int)charaList[charaIdx];

			// リザルトの情報を振り分ける.
			// アイテム関係.
			List<NetGetItemData> getItemList = new List<NetGetItemData>();
			NetGetItemData getEP = new NetGetItemData();
			// Event point entries are merged into one; e.g. entries of 10 and 5 points give one
			// window of 15, with the item ID of the last such entry. Other items stay separate in
			// their order.
			for (int i = 0; i < _net.retGetItemList.Count; i++)
			{
				NetGetItemData item = _net.retGetItemList[i];
				// 関数に切り出したかったが、参照渡し関係で分岐になってしまう.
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

			// 劇の入りからスキップ位置を見れるように.
			m_doSkip = false;
			// 映像ペインのイン開始.
			if (m_movieUI != null)
			{
				// The pane's entry runs alongside the fade below and is not awaited.
				StartCoroutine(m_movieUI.Entry());
			}

			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show();

			// まず昔の劇イベントをリリースする.
			yield return StartCoroutine(Co_ReleaseEvent());
			// 引率の劇イベントを読み込む.
			yield return StartCoroutine(Co_LoadEscortEvent(resultStand, charaID));

			GameManager.FadeIn(0.4f);
			Singleton<IndicatorController>.Instance.Hide();

			// 引率の劇.
			talkMgr.StartShortEvent();
			// The wait ends when the escort scene finishes or the skip button is pressed; on skip,
			// SkipShortEvent is called and the scene is still awaited to its end.
			while (talkMgr.IsInShortEvent && !m_doSkip)
			{
				yield return null;
			}
			if (m_doSkip)
			{
				talkMgr.SkipShortEvent();
				while (talkMgr.IsInShortEvent)
				{
					yield return null;
				}
			}

			// 映像ペインのアウト開始.
			if (m_movieUI != null)
			{
				// The pane's exit runs alongside the fade and is not awaited.
				StartCoroutine(m_movieUI.Exit());
			}

			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show();
			// まず昔の劇イベントをリリースする.
			yield return StartCoroutine(Co_ReleaseEvent());
			// The stand scene uses the same character that led the escort.
			yield return StartCoroutine(Co_LoadStandEvent(resultStand, charaID));

			GameManager.FadeIn(0.4f);
			Singleton<IndicatorController>.Instance.Hide();

			// 止まった場所で1人が受け取る.
			talkMgr.StartShortEvent();
			while (talkMgr.IsInShortEvent)
			{
				yield return null;
			}

			// 拾得した情報を窓で表示する.
			if (resultStand == Const.StandType.Takoyaki)
			{
				bool isFinish = false;
				// The takoyaki stand shows all its items in one window, and the part waits until
				// that window closes.
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1011TakoyakiWindow, (_window) =>
				{
					TakoyakiWindow ctrlWindow = _window as TakoyakiWindow;
					ctrlWindow.SetGetItemList(getItemList);
					ctrlWindow.SetSoundSetting(m_soundSetting);
					ctrlWindow.onClosed = () =>
					{
						// The handler removes itself before signalling the wait.
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});
				while (!isFinish)
				{
					yield return null;
				}
			}
			else
			{
				// Other stands show one window per item, each with the item sound, and each window
				// is awaited before the next opens.
				for (int i = 0; i < getItemList.Count; i++)
				{
					NetGetItemData item = getItemList[i];
					if (m_soundSetting != null)
					{
						OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Get_Item");
						if (settingData != null)
						{
							OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
						}
					}

					bool isFinishedItem = false;
					EvntBgRsltItemWndw.OpenOnWindowManager(item.itemID, item.quantity, () =>
					{
						isFinishedItem = true;
					});
					while (!isFinishedItem)
					{
						yield return null;
					}
				}
			}
			// The point window comes after the item windows and only when the merged total is
			// positive.
			if (0 < getEP.quantity)
			{
				if (m_soundSetting != null)
				{
					OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Get_EP");
					if (settingData != null)
					{
						OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
					}
				}

				bool isFinishedEP = false;
				EvntBgRsltPtWndw.OpenOnWindowManager(getEP.itemID, getEP.quantity, () =>
				{
					isFinishedEP = true;
				});
				while (!isFinishedEP)
				{
					yield return null;
				}
			}
		}


		// 1人も散策を続行できない場合に、専用のメッセージを表示する.
		private IEnumerator Co_AllMemberDown()
		{
			// Without the message bank no popup is shown, but the screen still goes back.
			if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1011"))
			{
				// メッセージを流す.
				string msg = Singleton<MessageManager>.Instance.GetMessage("big_event_1011", "warning_patrol_member_down");
				PopupWindow sysPop = GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
				sysPop.SetupText(string.Empty, msg);
				sysPop.Open();
				while (sysPop.visible)
				{
					yield return null;
				}
			}

			// 前の画面に戻る.
			DyScene.Instance.PrevTransition(true);
		}

		// 次の箇所を更新&位置をランダム.
		private void UpdatePatrolPlace(bool _isRandom)
		{
			if (_isRandom)
			{
				// The random case may pick any place value, 0 up to the enum count minus one.
				m_currentPlace = (Const.PlaceType)Random.Range(0, LanbeTix.Utility.EnumCount<Const.PlaceType>());
			}
			else
			{
				// Stepping wraps at the count minus one: with three place values, 0 goes to 1 and
				// 1 goes to 0, so stepping cycles through the first count-1 values.
				int saveValue = (int)m_currentPlace;
				saveValue++;
				if (LanbeTix.Utility.EnumCount<Const.PlaceType>() - 1 <= saveValue)
				{
					saveValue = 0;
				}
				m_currentPlace = (Const.PlaceType)saveValue;
			}
			// Each new place starts at a random section 0..3.
			m_currentSector = Random.Range(0, 4);
		}

		// 散策を続けられるかチェックする.
		private bool IsOkSearchContinue()
		{
			// The databases are read directly here, not through the null-checking properties
			// above.
			SchoolDatabase schoolDB = Database.Instance.school;
			CharacterDatabase charaDB = Database.Instance.chara;

			for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
			{
				CharacterData charaData = charaDB.GetData_(schoolDB.GetSchoolFesMember(i));
				// Members without data are skipped, and with no members at all the patrol may
				// continue.
				if (charaData == null)
				{
					continue;
				}
				// A single member who is absent, Down or Exhausted stops the whole patrol.
				if ((!charaData.IsAttendance)
					|| (charaData.condition == DyConst.Condition.Down)
					|| (charaData.condition == DyConst.Condition.Exhaustion))
				{
					return false;
				}
			}
			return true;
		}

		// 劇のセクション切り替え.
		private void SwitchWalkEventSection()
		{
			// E.g. InnerCourt with sector 2 gives "SECTION_COURTYARD_02"; a place with no case
			// adds no place name.
			string sectionHeader = "SECTION_";
			switch (m_currentPlace)
			{
			case Const.PlaceType.InnerCourt:	sectionHeader += "COURTYARD_";	break;
			case Const.PlaceType.Corridor:		sectionHeader += "CORRIDOR_";	break;
			}
			sectionHeader += m_currentSector.ToString("D2");
			talkMgr.SetShortEventSection(sectionHeader);
		}

		private IEnumerator Co_LoadWalkEvent()
		{
			// 引数でシーン移動.
			List<int> args = new List<int>();
			// The only scene argument is the walk place converted to the scene's place type.
			args.Add((int)Const.ConvPlace2DyPlace(m_currentPlace));

			// キャラと引数をロード.
			List<int> charaList = new List<int>();
			// 3体ずつの枠を用意して、キャラがいない枠には -1 を入れる.
			const int champNum = 3;//配列数定義.
			// The first three slots hold members without the chocolate banana lunch, and -1 for an
			// empty or banana slot.
			for (int i = 0; i < champNum; i++)
			{
				bool doneAdd = false;
				if (i < schoolDB.SchoolFesMemberCount)
				{
					int charaID = schoolDB.GetSchoolFesMember(i);
					CharacterData charaData = charaDB.GetData_(charaID);
					if (!LunchID.IsChocoBanana(charaData.lunchID))
					{
						// 友情バナナじゃないキャラをリストに.
						doneAdd = true;
						charaList.Add(charaID);
					}
				}
				if (!doneAdd)
				{
					charaList.Add(-1);
				}
			}
			// The next three slots hold the members left out above; e.g. members [A,B] with B on
			// the banana lunch give [A,-1,-1] then [-1,B,-1].
			for (int i = 0; i < champNum; i++)
			{
				bool doneAdd = false;
				if (i < schoolDB.SchoolFesMemberCount)
				{
					int charaID = schoolDB.GetSchoolFesMember(i);
					if (charaList[i] == -1)
					{
						// 友情バナナを装備しているキャラをリストに.
						doneAdd = true;
						charaList.Add(charaID);
					}
				}
				if (!doneAdd)
				{
					charaList.Add(-1);
				}
			}

			List<SchoolFestPatrolSetting.StandInfo> standList = new List<SchoolFestPatrolSetting.StandInfo>();
			List<Character.Enum> standCharaList = new List<Character.Enum>();
			// 出し物散策で出る場所の出し物情報を取得.
			m_patrolSetting.GetStandListByStandPlace(m_currentPlace, standList);
			// パトロール設定で配置を確定させたモブのキャラID.
			int[] mobList = new int[2/* max */];
			// Two mob slots, both -1 until a stand fills them.
			for (int i = 0; i < mobList.Length; i++)
			{
				mobList[i] = -1;// 初期化.
			}
			for (int i = 0; i < 2; i++)
			{
				// 2ヵ所あるとしても、1ヵ所しか無い場合もある.
				if (i < standList.Count)
				{
					// 今は順番にセットする.
					SchoolFestPatrolSetting.StandInfo standInfo = standList[i];
					// モブにキャラを選ぶリストを作る.
					standCharaList.Clear();
					// Candidates are copied from the stand's list so it stays unchanged.
					standCharaList.AddRange(standInfo.charaList);
					// 引率する友達がいたら排除.
					for (int k = 0; k < schoolDB.SchoolFesMemberCount; k++)
					{
						// Festival members are removed so a member is never cast as a mob.
						standCharaList.Remove((Character.Enum)schoolDB.GetSchoolFesMember(k));
					}
					// 不明なキャラを排除.
					List<Character.Enum> rmvList = new List<Character.Enum>();
					for (int k = 0; k < standCharaList.Count; k++)
					{
						int iCharaId = (int)standCharaList[k];
						CharacterData dat = charaDB.GetData_(iCharaId);
						if (dat == null)
						{
							// 不明なキャラの場合はリストに含めない.
							rmvList.Add(standCharaList[k]);
						}
					}
					for (int k = 0; k < rmvList.Count; k++)
					{
						standCharaList.Remove(rmvList[k]);
					}

					if (0 < standCharaList.Count)
					{
						int charaIdx = Random.Range(0, standCharaList.Count);
						int posIdx = standInfo.charaPosIndex;
						// The position is clamped to 0..1; when two stands share a position, the
						// later stand's mob overwrites the earlier.
						posIdx = Mathf.Clamp(posIdx, 0, mobList.Length - 1);
						mobList[posIdx] = (int)standCharaList[charaIdx];
					}
				}
			}
			// The final list has eight entries: three members, three banana members and two mobs,
			// with -1 for empty slots.
			charaList.AddRange(mobList);
			// On low memory, loaded characters not in this list are unloaded before the scene
			// loads.
			if (GameManager.isLowMemory)
			{
				// ローメモリ時は不要なキャラをアンロードする.
				DyScene.Instance.PlayerManager.UnloadWithOut(charaList);
			}
			// 劇を読み込む.
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1011Walk, charaList, args);
			// The load is awaited so the caller can fade in only once the scene is ready.
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
		}

		private IEnumerator Co_LoadEscortEvent(Const.StandType _stand, int _charaID)
		{
			// The escort scene's sheet index and place come from the result stand's settings.
			SchoolFestPatrolSetting.StandInfo info = m_patrolSetting.GetStandInfo(_stand);

			// 引数を用意する.
			List<int> charaList = new List<int>();
			charaList.Add(_charaID);

			// 引数を用意する.
			List<int> paramList = new List<int>();
			// The order matters: sheet index first, place second.
			paramList.Add(info.escortEventIndex);// 劇イベントのシート番号.
			paramList.Add((int)Const.ConvPlace2DyPlace(info.escortPlace));//区間による背景.

			if (GameManager.isLowMemory)
			{
				// ローメモリ時は不要なキャラをアンロードする.
				UnloadWithoutMember(charaList);
			}

			// 劇を読み込む.
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1011Lead, charaList, paramList);
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
		}

		private void UnloadWithoutMember(List<int> charaList)
		{
			SchoolDatabase schoolDB = Database.Instance.school;

			// The kept list holds the given characters plus every festival member.
			List<int> _list = new List<int>(charaList.Count + schoolDB.SchoolFesMemberCount);
			_list.AddRange(charaList);
			for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
			{
				_list.Add(schoolDB.GetSchoolFesMember(i));
			}
			DyScene.Instance.PlayerManager.UnloadWithOut(_list);
		}

		private IEnumerator Co_LoadStandEvent(Const.StandType _stand, int _charaID)
		{
			SchoolFestPatrolSetting.StandInfo info = m_patrolSetting.GetStandInfo(_stand);

			// 引数を用意する.
			List<int> charaList = new List<int>();
			charaList.Add(_charaID);

			// 引数を用意する.
			List<int> paramList = new List<int>();
			// Same layout as the escort load, but with the stand scene's index and place.
			paramList.Add(info.standEventIndex);// 劇イベントのシート番号.
			paramList.Add((int)Const.ConvPlace2DyPlace(info.standPlace));//区間による背景.

			if (GameManager.isLowMemory)
			{
				// ローメモリ時は不要なキャラをアンロードする.
				UnloadWithoutMember(charaList);
			}

			// 劇を読み込む.
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1011Lead, charaList, paramList);
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
		}

		// 劇用のリソースをリリース.
		private IEnumerator Co_ReleaseEvent()
		{
			// Waits until the short event has finished shutting down, so a new load never overlaps
			// it.
			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}
		}

		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			// 通信の完了待ち.
			while (!NetController.Instance.isCompleted)
			{
				yield return null;
			}

			// 独自ポップアップを出す通信エラーはここで処理する.
			bool isCatch = false;
			switch (_returnCode)
			{
			// These four codes get their own popup and follow-up action; every other code goes to
			// the base handler.
			case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
			case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
			case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
			case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
				isCatch = true;
				{
					string msg = string.Empty;
					System.Action action = null;
					switch (_returnCode)
					{
					case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
						{
							msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_not_attendance");
							action = () =>
							{
								DyScene.Instance.PrevTransition(true);
							};
						}
						break;
					case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
						{
							msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_high_fatigue");
							action = () =>
							{
								DyScene.Instance.PrevTransition(true);
							};
						}
						break;
					case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
					case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
						{
							msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
							action = () =>
							{
								DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true);
							};
						}
						break;
					}
					// The popup is awaited before its action runs: the attendance and fatigue
					// codes go back, the expiry codes go home.
					if (!string.IsNullOrEmpty(msg))
					{
						PopupWindow sysPop = GameManager.Instance.systemPopup;
						sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
						sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
						sysPop.SetupText(string.Empty, msg);
						sysPop.Open();
						while (sysPop.visible)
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
			}
			if (!isCatch)
			{
				// Codes not listed above are handled by the base class.
				yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
			}
		}

		//============================================================
		// コールバック
		//============================================================
		public void OnClick_Back()
		{
			// Stopping all coroutines also ends the endless walk coroutine and any pending waits
			// before leaving.
			StopAllCoroutines();

			// 画面遷移が続けられなくなる前に戻る.
			DyScene.Instance.PrevTransition(true);
		}

		public void OnClick_Shooting()
		{
			// Goes straight to the home menu without stopping the coroutines.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true);
		}

		public void OnClick_ScreenTap()
		{
			// Counted even outside conversations; Co_ExecuteTalk clears the count before each tap
			// guide.
			m_tapCount++;
			MessageFrame msgFrame = myView.msgFrame;
			if (m_doTalking && (msgFrame != null))
			{
				msgFrame.NextMessage();
			}
		}

		public void OnClick_Skip()
		{
			// Only read by the escort scene wait in Co_ExecuteDropPart.
			m_doSkip = true;
			Debug.LogWarning("fest skip");
		}
	}
}
