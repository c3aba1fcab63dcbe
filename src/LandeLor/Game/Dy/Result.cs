/*
 * Runs a battle results menu in two phases. After the entry transition it posts the sortie result
 * to the server, then plays the usrView presentation, shows one popup per score reward, and on
 * certain event quests runs a treasure step. When usrView's next button fires, the second phase
 * leaves usrView, may refresh event data, plays the chrView presentation, then offers a friend
 * request, an entry notice and event notices in that order. m_latestNetResult is shared state: it
 * is set by the result request and later read by both views and by OnClick_NextQuest. Touch input
 * is disabled through MenuTouchManager around each waiting step and turned back on afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class Result : MenuBase
	{
		/// <summary>
		/// Both view fields are cached lazily by the usrView and chrView properties below, so code
		/// should read the properties rather than these fields.
		/// </summary>
		private ResUsrView m_usrView;
		private ResChrView m_chrView;
		/// <summary>
		/// Request object from the latest result submission, which also carries the server's ret*
		/// response data; it stays null until Co_NotifyResultServer runs, and later phases
		/// dereference it without a check.
		/// </summary>
		private INetBattleResult m_latestNetResult;
		/// <summary>
		/// Receives the menu to move to; each button handler checks it for null, so while it is
		/// unset the buttons do nothing.
		/// </summary>
		public Action<UIAssetManager.Type> callbackTransition { get; set; }

		/// <summary>
		/// Looks up ResUsrView on the same GameObject on first access and caches it; if the
		/// component is missing, the lookup is repeated on every access.
		/// </summary>
		private ResUsrView usrView
		{
			get
			{
				if (this.m_usrView == null)
				{
					this.m_usrView = base.GetComponent<ResUsrView>();
				}
				return this.m_usrView;
			}
		}

		private ResChrView chrView
		{
			get
			{
				if (this.m_chrView == null)
				{
					this.m_chrView = base.GetComponent<ResChrView>();
				}
				return this.m_chrView;
			}
		}

		/// <summary>
		/// Sets up the two views one after another, waiting for each isReady flag; usrView's next
		/// handler is wired only after usrView is ready.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			this.usrView.Setup(null);
			while (!this.usrView.isReady)
			{
				yield return null;
			}
			this.usrView.onClickNext = new Action(this.OnClick_NextChara);
			this.chrView.Setup(null);
			while (!this.chrView.isReady)
			{
				yield return null;
			}
			yield break;
		}

		protected override IEnumerator ExecuteStart()
		{
			// Character effects, and for a joined guest the supporter's status coefficient and
			// equip effects, are cleared before the views restart, so the result screen shows
			// characters without these effects.
			CharacterDatabase chara = SingletonBehaviour<Database>.Instance.chara;
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			chara.ClearCharacterAllEffect();
			if (school.sortieData.isJoinGuest)
			{
				school.sortieData.supporterData.characterStatus.ClearCharaStatusUpCoef();
				school.sortieData.supporterData.characterStatus.ClearEquipEffect();
			}
			this.usrView.Restart();
			while (this.usrView.doRefreshing)
			{
				yield return null;
			}
			this.chrView.Restart();
			// The chrView button handlers are assigned after Restart, and the base ExecuteStart
			// runs only after both views have finished refreshing.
			this.chrView.onClickNext = new Action(this.OnClick_NextQuest);
			this.chrView.onClickHome = new Action(this.OnClick_ReturnSchool);
			this.chrView.onClickRestart = new Action(this.OnClick_RestartBattle);
			this.chrView.onClickContinueSearch = new Action(this.OnClick_ContinueSearch);
			this.chrView.onClickCompleteSearch = new Action(this.OnClick_CompleteSearch);
			while (this.chrView.doRefreshing)
			{
				yield return null;
			}
			yield return base.StartCoroutine(base.ExecuteStart());
			yield break;
		}

		protected override IEnumerator ExecuteEnd()
		{
			// Clears the views in the same order they were started, waiting for each refresh
			// before calling the base ExecuteEnd.
			this.usrView.Clear();
			while (this.usrView.doRefreshing)
			{
				yield return null;
			}
			this.chrView.Clear();
			while (this.chrView.doRefreshing)
			{
				yield return null;
			}
			yield return base.StartCoroutine(base.ExecuteEnd());
			yield break;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// The result coroutine is started without waiting, so the entry transition returns at
			// once; Co_ExecuteResult itself waits until IsExecTransition clears.
			base.StartCoroutine(this.Co_ExecuteResult());
			yield break;
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			// The leave animations play only while the menu is visible and the last network return
			// code was SUCCESS; the sub part leaves before the main part, and touch stays disabled
			// here.
			if (this.IsVisible)
			{
				if (NetState.returnCode == NetConst.ReturnCode.SUCCESS)
				{
					this.chrView.LeaveSub();
					while (this.chrView.isPlayTransition)
					{
						yield return null;
					}
					this.chrView.LeaveMain();
					while (this.chrView.isPlayTransition)
					{
						yield return null;
					}
				}
			}
			yield break;
		}

		private IEnumerator Co_NotifyResultServer(Action<bool> _callback)
		{
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			SortieResultData result = school.sortieResultData;
			// The request type is chosen from playAreaID: questType 6 gets the event battle
			// result, questType 8 with an explore event ID gets the explore result with the event
			// area index, and anything else gets the plain battle result.
			if (school.sortieData.playAreaID.questType == 6)
			{
				this.m_latestNetResult = new NetBattleEventBattleResult();
			}
			else if (school.sortieData.playAreaID.questType == 8 && BigEventID.IsExploreBattle(school.sortieData.playAreaID.eventID))
			{
				this.m_latestNetResult = new NetExploreBattleResult(school.sortieData.playAreaID.eventID, school.sortieData.eventAreaIndex);
			}
			else
			{
				this.m_latestNetResult = new NetBattleResult();
			}
			this.m_latestNetResult.reqAreaID = school.sortieData.playAreaID.areaID;
			// The result type is always sent as Win.
			this.m_latestNetResult.reqResultType = NetConst.ResultType.Win;
			this.m_latestNetResult.reqScore = result.score;
			this.m_latestNetResult.reqEnemyKilledScoreUpBonus = result.enemyKilledScoreUpBonus;
			this.m_latestNetResult.reqEnemyKilledPureScore = result.enemyKilledPureScore;
			this.m_latestNetResult.reqSupporterResult = result.supporterResult;
			this.m_latestNetResult.reqTime = result.time;
			// Character results and special-use entries are copied one by one by index into the
			// request.
			for (int i = 0; i < result.GetCharacterResultDataNum(); i++)
			{
				this.m_latestNetResult.AddCharacterResultData(result.GetCharacterResultDataByIndex(i));
			}
			for (int i = 0; i < result.GetSpUseListCount(); i++)
			{
				this.m_latestNetResult.AddCharacterSpUseList(result.GetSpUseCharaList(i));
			}
			yield return base.StartCoroutine(this.Co_RequestNet(this.m_latestNetResult));
			// The condition list is fetched only after a successful result post, and the callback
			// reports isLatestRequestNetSuccess after that second request, so a failed condition
			// fetch reports false even when the result post succeeded.
			if (this.isLatestRequestNetSuccess)
			{
				yield return base.StartCoroutine(this.Co_RequestNet(new NetClosetGetCharacterConditionList()));
			}
			if (_callback != null)
			{
				_callback(this.isLatestRequestNetSuccess);
			}
			yield break;
		}

		private IEnumerator Co_ExecuteResult()
		{
			while (this.IsExecTransition)
			{
				yield return null;
			}
			// Touch is disabled for the whole result sequence; if the post fails, every
			// presentation step is skipped and control falls through to re-enabling touch.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			bool isSuccess = false;
			yield return base.StartCoroutine(this.Co_NotifyResultServer(delegate (bool _ret)
			{
				isSuccess = _ret;
			}));
			if (isSuccess)
			{
				while (GameSound.IsPlayingJingle())
				{
					yield return null;
				}
				GameSound.PlayBGM(1003, true);
				// usrView receives the sortie data, the local result and the server response
				// before Rebuild, and its demo starts only once the refresh has finished.
				this.usrView.SetSortieData(school.sortieData);
				this.usrView.SetSortieResultData(school.sortieResultData);
				this.usrView.SetResultData(this.m_latestNetResult);
				this.usrView.Rebuild();
				while (this.usrView.isRegreshing)
				{
					yield return null;
				}
				this.usrView.StartDemo();
				while (this.usrView.isPlayingDemo)
				{
					yield return null;
				}
				// Message sheets are loaded only when their bank is absent and are recorded in
				// loadSheets, so only sheets loaded here are released afterwards; with an empty
				// reward list no popup opens, but the sheets are still loaded and released.
				if (this.m_latestNetResult.retAchieveScoreDataList != null)
				{
					List<MessageLoader.eSheet> loadSheets = new List<MessageLoader.eSheet>();
					if (!Singleton<MessageManager>.Instance.IsExistBank("item"))
					{
						SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.item);
						while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
						{
							yield return null;
						}
						loadSheets.Add(MessageLoader.eSheet.item);
					}
					if (!Singleton<MessageManager>.Instance.IsExistBank("common"))
					{
						SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.common);
						while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
						{
							yield return null;
						}
						loadSheets.Add(MessageLoader.eSheet.common);
					}
					// Rewards are iterated over a copy, so the count is fixed when the loop
					// starts.
					List<INetBattleResult.AcquiredData> scoreRewards = new List<INetBattleResult.AcquiredData>(this.m_latestNetResult.retAchieveScoreDataList);
					int iRwd = 0;
					while (iRwd < scoreRewards.Count)
					{
						INetBattleResult.AcquiredData acqDat = scoreRewards[iRwd];
						PopupWindow sysPop = GameManager.Instance.systemPopup;
						MessageBank bank = Singleton<MessageManager>.Instance.GetBank("common");
						string itemname = DyUtility.GetItemName(acqDat.itemID);
						string message = bank.GetMessageByLabel("result_notify_reward_highscore", 0);
						// The label's first two format slots receive the item name and the awarded
						// count.
						message = string.Format(message, itemname, acqDat.num);
						sysPop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
						sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
						sysPop.SetupItemQuantity(acqDat.itemID, acqDat.num);
						sysPop.SetupText(string.Empty, message);
						// Each reward popup must close before the next one opens, so the rewards
						// are shown strictly one at a time.
						sysPop.Open();
						while (sysPop.visible)
						{
							yield return null;
						}
						iRwd++;
					}
					if (loadSheets.Count > 0)
					{
						for (int i = 0; i < loadSheets.Count; i++)
						{
							SingletonBehaviour<MessageLoader>.Instance.Release(loadSheets[i]);
						}
					}
				}
				// The treasure step runs only when the cleared area has questType 8 and the joined
				// event ID is one of the listed values.
				if (school.sortieData.latestClearAreaID.questType == 8)
				{
					int eventID = school.joinOpenEventData.EventID;
					if (eventID == 1021 || eventID == 1051 || eventID == 1081 || eventID == 1101 || eventID == 1121 || eventID == 1141 || eventID == 1161)
					{
						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
						NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
						yield return base.StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(school.joinOpenEventData.EventID, delegate (NetConst.ReturnCode _returnnCode)
						{
							returnCode = _returnnCode;
						}));
						// The event asset bundle is unloaded and touch re-enabled whatever the
						// treasure outcome; on a non-SUCCESS code the error handler is started
						// without waiting and the coroutine ends, because touch was already
						// re-enabled just above.
						GameManager.Instance.uiAssetManager.UnloadAssetBundle(UIAssetManager.AssetBundle.event_big_common, true);
						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
						if (returnCode != NetConst.ReturnCode.SUCCESS)
						{
							base.StartCoroutine(this.Co_CatchNetExceptionError(returnCode, null));
							yield break;
						}
					}
				}
			}
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			yield break;
		}

		/// <summary>
		/// Second phase, started from usrView's next button. The usrView sub part leaves before the
		/// main part, each waited on through isPlayTransition.
		/// </summary>
		private IEnumerator Co_ExecuteResultSecond()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			this.usrView.LeaveSub();
			while (this.usrView.isPlayTransition)
			{
				yield return null;
			}
			this.usrView.LeaveMain();
			while (this.usrView.isPlayTransition)
			{
				yield return null;
			}
			// For questType 8 the event data and the school event data are re-requested one after
			// the other before chrView is rebuilt; their success is not checked here.
			if (school.sortieData.latestClearAreaID.questType == 8)
			{
				yield return base.StartCoroutine(this.Co_RequestNet(new NetEventGetEvent(NetEventGetEvent.SceneType.BattleResult)));
				yield return base.StartCoroutine(this.Co_RequestNet(new NetSchoolGetEvent(0, 1)));
			}
			this.chrView.SetSortieData(school.sortieData);
			this.chrView.SetResultData(this.m_latestNetResult);
			this.chrView.Rebuild();
			while (this.chrView.isRegreshing)
			{
				yield return null;
			}
			this.chrView.StartDemo();
			while (this.chrView.isPlayingDemo)
			{
				yield return null;
			}
			// Touch comes back after the chrView demo; each following popup coroutine disables and
			// restores touch by itself.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			// The friend prompt appears only for a supporter that exists and is not yet confirmed,
			// then the entry notice appears if the server flagged one.
			if (school.sortieData.supporterData != null && !school.sortieData.supporterData.isComfirmed)
			{
				yield return base.StartCoroutine(this.Co_ConfirmRequestFriend(school.sortieData.supporterData, school.sortieData.joinEventID));
			}
			if (this.m_latestNetResult.retIsEntryStudent)
			{
				yield return base.StartCoroutine(this.Co_NotifyEntryCharacter());
			}
			if (school.sortieData.latestClearAreaID.questType == 8)
			{
				bool doneNotifyActiveEvent = false;
				// Each TryNotify reports completion through its callback, which sets the flag the
				// following loop waits on, so the two notices run in sequence.
				NotifyActiveEventItemWindow.TryNotify(delegate
				{
					doneNotifyActiveEvent = true;
				});
				while (!doneNotifyActiveEvent)
				{
					yield return null;
				}
				bool doneNotifyInfo = false;
				NotifyInfoWindow.TryNotify(delegate
				{
					doneNotifyInfo = true;
				});
				while (!doneNotifyInfo)
				{
					yield return null;
				}
			}
			yield break;
		}

		private IEnumerator Co_RequestFriend(OtherUserData _partnerData)
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			// Sends a friend application for the partner's user ID; the confirmation popup is
			// shown only if that request succeeds.
			NetFriendApplyFriend net = new NetFriendApplyFriend();
			net.reqUserID = _partnerData.userID;
			yield return base.StartCoroutine(this.Co_RequestNet(net));
			if (this.isLatestRequestNetSuccess)
			{
				bool isShowing = true;
				string title = Singleton<MessageManager>.Instance.GetMessage("common", "request_friend_title");
				title = string.Format(title, _partnerData.nickname);
				string message = Singleton<MessageManager>.Instance.GetMessage("common", "request_friend_confirm");
				message = string.Format(message, _partnerData.nickname);
				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.OK);
				popup.SetupText(title, message);
				// The close handler unhooks itself so that the shared system popup does not call
				// it again on later use, then ends the wait.
				popup.onClosed = delegate
				{
					popup.onClosed = null;
					isShowing = false;
				};
				popup.Open();
				while (isShowing)
				{
					yield return null;
				}
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
			yield break;
		}

		private IEnumerator Co_ConfirmRequestFriend(OtherUserData _partnerData, int _eventID)
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			bool doRequest = false;
			string title = Singleton<MessageManager>.Instance.GetMessage("common", "request_friend_title");
			title = string.Format(title, _partnerData.nickname);
			string message = Singleton<MessageManager>.Instance.GetMessage("common", "request_friend_message");
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			// The buttons are set as No then Yes, so index 1 is Yes; doRequest becomes true only
			// for that index, and closing without a click leaves it false.
			sysPop.SetupWindowStyle(PopupWindow.WindowType.FriendRequest, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(title, message);
			sysPop.SetupUserData(_partnerData, _eventID);
			sysPop.onClick = delegate (int _index)
			{
				sysPop.onClick = null;
				doRequest = (_index == 1);
			};
			sysPop.Open();
			while (sysPop.visible)
			{
				yield return null;
			}
			// Touch is re-enabled before the friend request, and Co_RequestFriend disables it
			// again for its own duration.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			if (doRequest)
			{
				yield return base.StartCoroutine(this.Co_RequestFriend(_partnerData));
			}
			yield break;
		}

		private IEnumerator Co_NotifyEntryCharacter()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			string title = string.Empty;
			// The entry notice has an empty title, and touch stays disabled until the popup
			// closes.
			string message = Singleton<MessageManager>.Instance.GetMessage("common", "result_notify_entry_message");
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(title, message);
			sysPop.Open();
			while (sysPop.visible)
			{
				yield return null;
			}
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			yield break;
		}

		private void OnClick_NextChara()
		{
			// usrView's next handler; it starts the second phase without waiting for it to finish.
			base.StartCoroutine(this.Co_ExecuteResultSecond());
		}

		private void OnClick_Reward(int itemID, int itemCunt)
		{
			return;
		}

		private void OnClick_ReturnSchool()
		{
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			// Clears the return-menu state held in the school database before going Home.
			school.ClearReturnMenuFromShooter();
			if (this.callbackTransition != null)
			{
				this.callbackTransition(UIAssetManager.Type.Home);
			}
		}

		private void OnClick_RestartBattle()
		{
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			// Only areaID is copied from the last cleared area, so the formation screen replays
			// that area with the current questType and eventID of playAreaID.
			school.sortieData.playAreaID.areaID = school.sortieData.latestClearAreaID.areaID;
			if (this.callbackTransition != null)
			{
				this.callbackTransition(UIAssetManager.Type.Formation);
			}
		}

		private void OnClick_NextQuest()
		{
			SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
			// The next area's begin and end event IDs come from the server response, so this
			// requires m_latestNetResult to hold a response.
			school.sortieData.nextBeginEventID = this.m_latestNetResult.retNextAreaBeginEventID;
			school.sortieData.nextEndEventID = this.m_latestNetResult.retNextAreaEndEventID;
			if (this.callbackTransition != null)
			{
				this.callbackTransition(UIAssetManager.Type.Formation);
			}
		}

		/// <summary>
		/// Goes Home without changing any stored state, like OnClick_CompleteSearch below.
		/// </summary>
		private void OnClick_ContinueSearch()
		{
			if (this.callbackTransition != null)
			{
				this.callbackTransition(UIAssetManager.Type.Home);
			}
		}

		private void OnClick_CompleteSearch()
		{
			if (this.callbackTransition != null)
			{
				this.callbackTransition(UIAssetManager.Type.Home);
			}
		}

		/// <summary>
		/// Passes the chosen menu straight to DyScene's MenuTransition with the fixed arguments
		/// true and null.
		/// </summary>
		private void Callback_TransitionMenu(UIAssetManager.Type menu)
		{
			DyScene.Instance.MenuTransition(menu, true, null);
		}

		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			// The base error handling runs first; the switch below only adds a message popup for
			// the codes it lists, and any other code gets nothing more here.
			yield return base.StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("common");
			string message = string.Empty;
			bool isErrorMessage = false;
			Action callbackClosed = null;
			switch (_returnCode)
			{
				case NetConst.ReturnCode.PLAYER_NOT_FOUND:
				{
					message = "プレイヤーが見つかりません";
					isErrorMessage = true;
					break;
				}
				// This group attaches a callback that clears the return-menu state and goes Home
				// once the popup closes; EVENT_OVER_GET_ITEM and EVENT_NOT_ACTIVE_EVENT match no
				// inner case, so no popup is shown for them and the callback does not run.
				case NetConst.ReturnCode.EVENT_NOT_TREASURE:
				case NetConst.ReturnCode.EVENT_OVER_GET_ITEM:
				case NetConst.ReturnCode.EVENT_NOT_ACTIVE_EVENT:
				case NetConst.ReturnCode.EVENT_OUT_PERIOD:
				case NetConst.ReturnCode.BATTLE_BATTLE_NOT_START:
				case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
				case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
				{
					switch (_returnCode)
					{
						case NetConst.ReturnCode.EVENT_NOT_TREASURE:
							message = msgBank.GetMessageByLabel("net_error_not_treasure", 0);
							isErrorMessage = true;
							break;
						case NetConst.ReturnCode.EVENT_OUT_PERIOD:
							message = msgBank.GetMessageByLabel("net_error_event_expired", 0);
							isErrorMessage = true;
							break;
						case NetConst.ReturnCode.BATTLE_BATTLE_NOT_START:
							message = msgBank.GetMessageByLabel("net_error_battle_not_start", 0);
							isErrorMessage = true;
							break;
						case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
						case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
							message = msgBank.GetMessageByLabel("net_error_quest_expired", 0);
							isErrorMessage = true;
							break;
					}
					callbackClosed = delegate
					{
						SchoolDatabase school = SingletonBehaviour<Database>.Instance.school;
						school.ClearReturnMenuFromShooter();
						if (this.callbackTransition != null)
						{
							this.callbackTransition(UIAssetManager.Type.Home);
						}
					};
					break;
				}
				case NetConst.ReturnCode.FRIEND_TRANSMISSION_NUM_MAX_OVER:
				{
					message = msgBank.GetMessageByLabel("net_error_friend_transmission_num_max_over", 0);
					isErrorMessage = true;
					break;
				}
				case NetConst.ReturnCode.FRIEND_RECEPTION_NUM_MAX_OVER:
				{
					message = msgBank.GetMessageByLabel("net_error_friend_reception_num_max_over", 0);
					isErrorMessage = true;
					break;
				}
				case NetConst.ReturnCode.FRIEND_NUM_MAX_OVER:
				{
					message = msgBank.GetMessageByLabel("net_error_friend_num_max_over", 0);
					isErrorMessage = true;
					break;
				}
				case NetConst.ReturnCode.FRIEND_PARTNER_NUM_MAX_OVER:
				{
					message = msgBank.GetMessageByLabel("net_error_friend_partner_num_max_over", 0);
					isErrorMessage = true;
					break;
				}
			}
			// The popup's close handler unhooks itself, touch is re-enabled once the popup is
			// hidden, and only then does callbackClosed run, so any transition starts after touch
			// is restored.
			if (isErrorMessage)
			{
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, message);
				popup.onClosed = delegate
				{
					popup.onClosed = null;
				};
				popup.Open();
				while (popup.visible)
				{
					yield return null;
				}
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				if (callbackClosed != null)
				{
					callbackClosed();
				}
			}
			yield break;
		}
	}
}
