/*
 * Runs a looping patrol menu inside the Dy scene. Setup loads event settings and messages, and the
 * entry transition starts Co_Execute. Each pass of Co_Execute fetches event info and member state
 * from the server, plays a cycling walk short event in a background coroutine, and runs tap-driven
 * talk lines over it. It then sends the patrol result and plays the escort and stand events with
 * their reward windows. Place, sector, tap, talk and skip state live in fields shared by these
 * coroutines and the tap and skip handlers. The loop ends on a network error, an unfit member, a
 * requested transition or an active event.
 */
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class WalkingMenu : BaseMenu
	{
		/// <summary>
		/// Member names are matched as strings against talk script parameters in CallbackCustomIf,
		/// so renaming one changes which script branches fire.
		/// </summary>
		private enum WalkType
		{
			normal,
			fondue,
			mojimoji
		}

		private const int WALK_MEMBER_NUM = 3;

		private const int MOB_MEMBER_NUM = 2;

		private const int SELECT_MEMBER_NUM = 5;

		private CmnMovie m_movieUI;

		private Const.ePlaceType m_currentPlace;

		/// <summary>
		/// Walk section index, kept in 0..3 by UpdatePatrolPlace and Co_ExecuteWalkPart, and turned
		/// into a "SECTION_NN" label.
		/// </summary>
		private int m_currentSector;

		/// <summary>
		/// Reset to 0 before each talk line; Co_ExecuteTalk waits until OnClick_ScreenTap raises it
		/// above 0.
		/// </summary>
		private int m_tapCount;

		/// <summary>
		/// True only while Co_ExecuteTalk is running, so screen taps advance the message frame only
		/// then.
		/// </summary>
		private bool m_doTalking;

		/// <summary>
		/// Set by the movie UI skip button and cleared before each escort event; it cuts that event
		/// short.
		/// </summary>
		private bool m_doSkip;

		private PatrolSetting m_patrolSetting;

		private TalkSetting m_talkSetting;

		private OpenEventSoundSetting m_soundSetting;

		private WalkingMenuView m_myView;

		/// <summary>
		/// Runs parallel to the character list passed to the walk short event, so index i gives the
		/// walk type of character i.
		/// </summary>
		private List<WalkingMenu.WalkType> m_walkType;

		/// <summary>
		/// Casts the base view lazily and caches the result; it is null if the view is not a
		/// WalkingMenuView.
		/// </summary>
		private WalkingMenuView myView
		{
			get
			{
				if (this.m_myView == null)
				{
					this.m_myView = (this.m_menuView as WalkingMenuView);
				}
				return this.m_myView;
			}
		}

		/// <summary>
		/// Null when no DyScene instance exists; callers use the result without checking.
		/// </summary>
		private DyTalkManager talkMgr
		{
			get
			{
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
				if (SingletonBehaviour<LandeLor.Game.Common.Database>.Instance != null)
				{
					return SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
				}
				return null;
			}
		}

		private CharacterDatabase charaDB
		{
			get
			{
				if (SingletonBehaviour<LandeLor.Game.Common.Database>.Instance != null)
				{
					return SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
				}
				return null;
			}
		}

		protected override IEnumerator ExecuteSetup()
		{
			// The base setup runs first so the view exists before the tap handler is attached.
			yield return base.StartCoroutine(base.ExecuteSetup());
			this.myView.onClickScreenTap = new Action(this.OnClick_ScreenTap);
			yield break;
		}

		protected override IEnumerator ExecuteStart()
		{
			// Keeps the screen faded out while settings and assets load; Co_ExecuteWalkPart later
			// fades it back in.
			GameManager.FadeOut(0f);
			yield return base.StartCoroutine(base.ExecuteStart());
			// InnerCourt is the default place unless the transition argument asks for a random
			// start.
			this.m_currentPlace = Const.ePlaceType.InnerCourt;
			this.m_currentSector = 0;
			this.m_tapCount = 0;
			this.m_doTalking = false;
			this.m_doSkip = false;
			// Uses the first child menu of CmnMovie type; m_movieUI stays null if none is found,
			// and every use checks for that.
			for (int i = 0; i < this.childMenus.Count; i++)
			{
				TransitionRoot transitionRoot = this.childMenus[i];
				if (transitionRoot.transitionName == UIAssetManager.Type.CmnMovie)
				{
					this.m_movieUI = transitionRoot.GetComponent<CmnMovie>();
					break;
				}
			}
			if (this.m_movieUI != null)
			{
				this.m_movieUI.ResetSetting();
				this.m_movieUI.Clear();
				// Manual move plus the skip callback let Co_ExecuteDropPart drive Entry and Exit
				// itself and cut the escort event short.
				this.m_movieUI.IsManualMove = true;
				this.m_movieUI.onClickSkip = new Action(this.OnClick_Skip);
			}
			bool isBegin = false;
			// The first transition argument, when present, must be a bool; a random place and
			// sector are picked only when it is true.
			if (this.TransitionArgs != null && 0 < this.TransitionArgs.Length)
			{
				isBegin = (bool)this.TransitionArgs[0];
			}
			if (isBegin)
			{
				this.UpdatePatrolPlace(true);
			}
			OpenEventSettingAssetManager.openEventSettingAssets settingAssets = null;
			// The load reports through a callback, so the coroutine polls the captured variable
			// until it is set.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(this.schoolDB.joinOpenEventData.EventID, delegate(OpenEventSettingAssetManager.openEventSettingAssets s)
			{
				settingAssets = s;
			});
			while (settingAssets == null)
			{
				yield return null;
			}
			this.m_patrolSetting = (settingAssets.GetAssetObject("PatrolSetting") as PatrolSetting);
			this.m_talkSetting = (settingAssets.GetAssetObject("TalkSetting") as TalkSetting);
			this.m_soundSetting = (settingAssets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting);
			// This registration is undone in ExecuteEnd, so both must use the same settings
			// object.
			if (null != this.m_soundSetting)
			{
				OpenEventSoundSetting.RegisterExtraSe(this.m_soundSetting);
			}
			// The message sheet is requested only when its bank is missing; Co_ExecuteTalk and
			// Co_AllMemberDown depend on it.
			if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1081"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1081);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}
			yield break;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			if (null != this.m_soundSetting)
			{
				// BGM plays only when both the sound settings and the "BGM_WalkingMenu" entry
				// exist.
				OpenEventSoundSetting.Data soundSetting = this.m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
				if (soundSetting != null)
				{
					DyScene.Instance.PlayBGM(soundSetting.BgmID, false);
				}
			}
			// Co_Execute is started without waiting, so the transition finishes while the patrol
			// loop keeps running.
			base.StartCoroutine(this.Co_Execute());
			yield break;
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// Taps are disabled first so a tap during the leave animation cannot raise m_tapCount
			// or advance messages.
			this.myView.SetEnableScreenTap(false);
			if (this.IsVisible && this.myView.isVisible)
			{
				this.myView.LeaveMain();
				while (this.myView.isPlayTransition)
				{
					yield return null;
				}
			}
			yield break;
		}

		protected override IEnumerator ExecuteEnd()
		{
			// The running short event is finished before the menu ends, then the movie UI and
			// extra sound effects are reset.
			yield return base.StartCoroutine(this.Co_ReleaseEvent());
			if (this.m_movieUI != null)
			{
				this.m_movieUI.ResetSetting();
			}
			if (null != this.m_soundSetting)
			{
				OpenEventSoundSetting.UnRegisterExtraSe(this.m_soundSetting);
			}
			yield return base.StartCoroutine(base.ExecuteEnd());
			yield break;
		}

		private IEnumerator Co_Execute()
		{
			int eventId = this.schoolDB.joinOpenEventData.EventID;
			bool isNetError = false;
			bool isAllMemberDown = false;
			int eventPoint = 0;
			int curPtrlProg = 0;
			NetCampusExecute netExecute = null;
			NetEventGetValentineInfo netInfo = null;
			GameManager.FadeOut(0f);
			if (!isNetError)
			{
				// Members with no character data are added as null entries; the view receives one
				// entry per festival member.
				List<CharacterData> memberCharaList = new List<CharacterData>();
				for (int i = 0; i < this.schoolDB.SchoolFesMemberCount; i++)
				{
					int charaID = this.schoolDB.GetSchoolFesMember(i);
					memberCharaList.Add(this.charaDB.GetData_(charaID));
				}
				this.myView.SetMember(memberCharaList);
			}
			// Each pass is one patrol step. Requests run in a fixed order (info, event, condition
			// list, lunch), and any failure sets isNetError and ends the loop at its next check.
			while (!isNetError && !isAllMemberDown)
			{
				netInfo = new NetEventGetValentineInfo(eventId);
				yield return base.StartCoroutine(this.Co_RequestNet(netInfo));
				if (!base.isLatestRequestNetSuccess)
				{
					isNetError = true;
				}
				else
				{
					curPtrlProg = netInfo.retPatrolNowCnt;
					eventPoint = netInfo.retEP;
					// A count already at or past the maximum wraps to 0 for the progress bar.
					if (curPtrlProg >= netInfo.retPatrolMaxCnt)
					{
						curPtrlProg = 0;
					}
					NetEventGetEvent netGetEv = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
					yield return base.StartCoroutine(this.Co_RequestNet(netGetEv));
					if (!base.isLatestRequestNetSuccess)
					{
						isNetError = true;
					}
					else
					{
						// NotifyInfoWindow signals completion through a callback, so the loop
						// polls the flag until any notice is dismissed.
						bool doneNotifyInfo = false;
						NotifyInfoWindow.TryNotify(delegate
						{
							doneNotifyInfo = true;
						});
						while (!doneNotifyInfo)
						{
							yield return null;
						}
						yield return base.StartCoroutine(this.Co_RequestNet(new NetClosetGetCharacterConditionList()));
						if (!base.isLatestRequestNetSuccess)
						{
							isNetError = true;
						}
						else if (!this.IsOkSearchContinue())
						{
							isAllMemberDown = true;
						}
						else
						{
							NetSchoolGetLunch netLunch = new NetSchoolGetLunch();
							yield return base.StartCoroutine(this.Co_RequestNet(netLunch));
							if (!base.isLatestRequestNetSuccess)
							{
								isNetError = true;
							}
							else
							{
								// Integer percent before and after this step, e.g. count 2 of max
								// 10 gives 20 and 30.
								int preProg = curPtrlProg * 100 / netInfo.retPatrolMaxCnt;
								int nxtProg = (curPtrlProg + 1) * 100 / netInfo.retPatrolMaxCnt;
								this.myView.barProgress = preProg;
								this.myView.eventPoint = eventPoint;
								this.myView.Refresh();
								bool isReadyWalk = false;
								// The walk coroutine loops forever. Its callback fires once
								// loading and fade-in are done, and the coroutine is stopped later
								// by hand.
								Coroutine coWalk = base.StartCoroutine(this.Co_ExecuteWalkPart(netInfo, delegate(bool _ret)
								{
									isReadyWalk = _ret;
								}));
								while (!isReadyWalk)
								{
									yield return null;
								}
								this.myView.AppearMain();
								while (this.myView.isPlayTransition)
								{
									yield return null;
								}
								yield return base.StartCoroutine(this.Co_ExecuteTalk());
								// A transition requested during the talk stops the walk and leaves
								// the loop without sending the patrol result.
								if (base.IsCallNextTransition)
								{
									if (coWalk != null)
									{
										base.StopCoroutine(coWalk);
									}
									break;
								}
								// Touch input is blocked while the bar animates from preProg to
								// nxtProg for 0.3 seconds.
								SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
								this.myView.PlayProgress(preProg, nxtProg);
								yield return new WaitForSeconds(0.3f);
								SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
								this.myView.LeaveMain();
								// Every current festival member is sent with the patrol request.
								netExecute = new NetCampusExecute(eventId);
								for (int j = 0; j < this.schoolDB.SchoolFesMemberCount; j++)
								{
									netExecute.AddCharacter(this.schoolDB.GetSchoolFesMember(j));
								}
								yield return base.StartCoroutine(this.Co_RequestNet(netExecute));
								if (!base.isLatestRequestNetSuccess)
								{
									isNetError = true;
								}
								else
								{
									eventPoint = netExecute.retEventPointTotal;
									curPtrlProg++;
									// An end flag of 1 wraps the local progress count back to 0.
									if (netExecute.retEndFlag == 1)
									{
										curPtrlProg = 0;
									}
									while (this.myView.isPlayTransition)
									{
										yield return null;
									}
									// The walk stays visible until the view's leave animation
									// ends; it is stopped only then and replaced by the drop
									// events.
									base.StopCoroutine(coWalk);
									yield return base.StartCoroutine(this.Co_ExecuteDropPart(eventId, netExecute, delegate(bool b)
									{
										isNetError = b;
									}));
									if (!isNetError)
									{
										// netInfo is the info fetched at the start of this pass.
										// When it names a valid member, the menu moves to the
										// active event, passing that character ID.
										if (this.IsValidActiveEvent(netInfo))
										{
											DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveValentine, true, new object[]
											{
												netInfo.retActiveEventCharaID
											});
											yield break;
										}
										// Without an active event, the next pass starts at the
										// next place and a random sector.
										this.UpdatePatrolPlace(false);
									}
								}
							}
						}
					}
				}
			}
			// After the loop, member exhaustion shows a popup and goes back, a network error only
			// hides the indicator, and a normal exit goes back unless a transition is already in
			// progress.
			if (isAllMemberDown)
			{
				base.StartCoroutine(this.Co_AllMemberDown());
			}
			else if (!base.IsCallNextTransition)
			{
				if (isNetError)
				{
					Singleton<IndicatorController>.Instance.Hide();
				}
				else
				{
					DyScene.Instance.PrevTransition(true, null);
				}
			}
			yield break;
		}

		/// <summary>
		/// Fades out, swaps the short event for the walk event, and fades in. It then reports ready
		/// and cycles sections 0..3 each time a section's short event ends. It never ends by
		/// itself, so the caller must stop it.
		/// </summary>
		private IEnumerator Co_ExecuteWalkPart(NetEventGetValentineInfo _info, Action<bool> _callback = null)
		{
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show();
			yield return base.StartCoroutine(this.Co_ReleaseEvent());
			yield return base.StartCoroutine(this.Co_LoadWalkEvent(_info));
			Singleton<IndicatorController>.Instance.Hide();
			GameManager.FadeIn(0.4f);
			if (_callback != null)
			{
				_callback(true);
			}
			talkMgr.StartShortEvent();
			while (true)
			{
				while (talkMgr.IsInShortEvent)
				{
					yield return null;
				}
				// For example, sector 3 wraps to 0, and the next section is "SECTION_00".
				this.m_currentSector++;
				if (4 <= this.m_currentSector)
				{
					this.m_currentSector = 0;
				}
				this.SwitchWalkEventSection();
			}
		}

		/// <summary>
		/// Plays a number of talk lines. Each waits for one screen tap, then shows a query line
		/// from a member and, by chance, a reply from another member. It returns early, without
		/// enabling taps, if the frame, settings or message bank are missing.
		/// </summary>
		private IEnumerator Co_ExecuteTalk()
		{
			MessageFrame msgFrame = this.myView.msgFrame;
			if (msgFrame == null)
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
			if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1081"))
			{
				yield break;
			}
			this.m_doTalking = true;
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("big_event_1081");
			msgFrame.ClearMessage();
			List<int> memberList = new List<int>();
            int j;
            for (j = 0; j < this.schoolDB.SchoolFesMemberCount; j++)
			{
				memberList.Add(this.schoolDB.GetSchoolFesMember(j));
			}
			// Five times, a random member is moved to the front, which shuffles the speaking order
			// a little.
			for (j = 0; j < 5; j++)
			{
				int temp = memberList[UnityEngine.Random.Range(0, memberList.Count)];
				memberList.Remove(temp);
				memberList.Insert(0, temp);
			}
			float queryStudentRate = this.m_patrolSetting.occurStudentTalkRate;
			queryStudentRate = Mathf.Clamp(queryStudentRate, 0f, 100f);
			int numTalk = this.m_patrolSetting.occurTalkNum;
			// Unity's integer Range excludes the maximum, so a setting of 4 gives 1 to 3 talks.
			if (this.m_patrolSetting.isRandomOccurTalkNum && 1 < numTalk)
			{
				numTalk = UnityEngine.Random.Range(1, numTalk);
			}
			this.myView.SetEnableScreenTap(true);
			int queryCharaID = -1;
			int answerCharaID = -1;
			for (int count = 0; count < numTalk; count++)
			{
				this.myView.SetVisibleTapGuide(true);
				bool bBreak = false;
				this.m_tapCount = 0;
				// A transition request while waiting for the tap ends the talk loop at once.
				while (this.m_tapCount <= 0)
				{
					if (base.IsCallNextTransition)
					{
						bBreak = true;
						break;
					}
					yield return null;
				}
				this.myView.SetVisibleTapGuide(false);
				if (bBreak)
				{
					break;
				}
				// Picks the first member who was neither the last query nor the last reply
				// speaker, so speakers rotate between talks.
				for (j = 0; j < memberList.Count; j++)
				{
					int charaID = memberList[j];
					if (queryCharaID != charaID && answerCharaID != charaID)
					{
						queryCharaID = charaID;
						break;
					}
				}
				TalkSetting.eTalkType talkType = TalkSetting.eTalkType.Teacher;
				answerCharaID = -1;
				// The rate is a percent: with 30, Range(0,100) falls below it about 30 times in
				// 100, and a student reply is chosen.
				if (UnityEngine.Random.Range(0, 100) < queryStudentRate)
				{
					for (j = 0; j < memberList.Count; j++)
					{
						int charaID = memberList[j];
						if (queryCharaID != charaID)
						{
							answerCharaID = charaID;
							break;
						}
					}
					talkType = TalkSetting.eTalkType.Student;
				}
				if (queryCharaID != -1)
				{
					// The index is drawn from the talk count for this type and speaker, and the
					// same index builds the reply label.
					int talkIndex = UnityEngine.Random.Range(0, this.m_talkSetting.GetTalkCount(talkType, (Character.Enum)queryCharaID));
					string label = TalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
					string msg = msgBank.GetMessageByLabel(label, 0);
					msgFrame.AddMessage(msg, -1f, queryCharaID);
					if (talkType == TalkSetting.eTalkType.Student && answerCharaID != -1)
					{
						// The reply label is the replier's header followed by the query's label,
						// so each reply matches its question.
						label = TalkSetting.GenResTextHeaderString((Character.Enum)answerCharaID);
						label += TalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
						msg = msgBank.GetMessageByLabel(label, 0);
						msgFrame.AddMessage(msg, -1f, answerCharaID);
					}
					msgFrame.PlayMessage();
				}
				// Closing the message or a transition request moves on to the next talk.
				while (!msgFrame.IsClosedMessage() && !base.IsCallNextTransition)
				{
					yield return null;
				}
			}
			this.myView.SetEnableScreenTap(false);
			this.m_doTalking = false;
			yield break;
		}

		/// <summary>
		/// Plays the result of one patrol step. It picks a valid character for the result stand,
		/// plays the escort and stand short events, and shows the stand's own window or item
		/// windows plus an event point window. At patrol end it also runs the treasure step. It
		/// reports an error flag through the callback.
		/// </summary>
		private IEnumerator Co_ExecuteDropPart(int _eventId, NetCampusExecute _net, Action<bool> _callback_net_error)
		{
			bool bNetError = false;
			NetCampusExecute.EventType eNetResultEvent = _net.retResultEvent;
			Const.eStandType resultStand = Const.ToMenuEnum(eNetResultEvent);
			PatrolSetting.StandInfo info = this.m_patrolSetting.GetStandInfo(resultStand);
			List<Character.Enum> charaList = new List<Character.Enum>();
			charaList.AddRange(info.charaList);
			List<Character.Enum> rmvList = new List<Character.Enum>();
			int k;
			// Stand characters with no character data are removed, so only known characters can be
			// picked.
			for (k = 0; k < charaList.Count; k++)
			{
				int iCharaId = (int)charaList[k];
				CharacterData dat = this.charaDB.GetData_(iCharaId);
				if (dat == null)
				{
					rmvList.Add(charaList[k]);
				}
			}
			for (k = 0; k < rmvList.Count; k++)
			{
				charaList.Remove(rmvList[k]);
			}
			// With no usable character the method ends without invoking the callback, and the
			// caller keeps its current error flag.
			if (charaList.Count == 0)
			{
				yield break;
			}
			int charaIdx = UnityEngine.Random.Range(0, charaList.Count);
			int charaID = (int)charaList[charaIdx];
			List<NetCampusExecute.NetCampusGetItemData> getItemList = new List<NetCampusExecute.NetCampusGetItemData>();
			NetGetItemData getEP = new NetGetItemData();
			// Event point entries are summed into one item (e.g. 10 and 5 give 15), and the last
			// entry's item ID is kept; every other item goes to getItemList.
			for (k = 0; k < _net.retGetItemList.Count; k++)
			{
				NetCampusExecute.NetCampusGetItemData item = _net.retGetItemList[k];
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
			// The skip flag is cleared before the movie UI appears, so a skip from an earlier step
			// has no effect here.
			this.m_doSkip = false;
			if (this.m_movieUI != null)
			{
				base.StartCoroutine(this.m_movieUI.Entry());
			}
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show();
			yield return base.StartCoroutine(this.Co_ReleaseEvent());
			yield return base.StartCoroutine(this.Co_LoadEscortEvent(resultStand, charaID));
			GameManager.FadeIn(0.4f);
			Singleton<IndicatorController>.Instance.Hide();
			this.talkMgr.StartShortEvent();
			// Exits when the escort event ends or the skip button is pressed; a skip then asks the
			// talk manager to skip and waits for the event to end.
			while (this.talkMgr.IsInShortEvent && !this.m_doSkip)
			{
				yield return null;
			}
			if (this.m_doSkip)
			{
				this.talkMgr.SkipShortEvent();
				while (this.talkMgr.IsInShortEvent)
				{
					yield return null;
				}
			}
			if (this.m_movieUI != null)
			{
				base.StartCoroutine(this.m_movieUI.Exit());
			}
			GameManager.FadeOut(0.4f);
			while (GameManager.IsFading())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Show();
			yield return base.StartCoroutine(this.Co_ReleaseEvent());
			yield return base.StartCoroutine(this.Co_LoadStandEvent(resultStand, charaID));
			GameManager.FadeIn(0.4f);
			Singleton<IndicatorController>.Instance.Hide();
			this.talkMgr.StartShortEvent();
			while (this.talkMgr.IsInShortEvent)
			{
				yield return null;
			}
			// ChocoFondue and Cook stands show their own window and wait for it to close; other
			// stands show one result window per item.
			if (resultStand == Const.eStandType.ChocoFondue)
			{
				bool isFinish = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1081Choco, delegate(WindowBase _window)
				{
					ChocoWindow ctrlWindow = _window as ChocoWindow;
					ctrlWindow.SetGetItemList(getItemList);
					ctrlWindow.SetSoundSetting(this.m_soundSetting);
					ctrlWindow.onClosed = delegate
					{
						ctrlWindow.onClosed = null;
						isFinish = true;
					};
				});
				while (!isFinish)
				{
					yield return null;
				}
			}
			else if (resultStand == Const.eStandType.Cook)
			{
				bool isFinish = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1081Cook, delegate(WindowBase _window)
				{
					CookWindow ctrlWindow = _window as CookWindow;
					ctrlWindow.SetTapAddVal(this.m_patrolSetting.RepeatTapAddValMin, this.m_patrolSetting.RepeatTapAddValMax);
					// The Cook drop count uses max + 1 because Unity's integer Range excludes its
					// upper bound, so CookDropMax itself can be drawn.
					ctrlWindow.SetDropInfo(getEP.quantity, UnityEngine.Random.Range(this.m_patrolSetting.CookDropMin, this.m_patrolSetting.CookDropMax + 1), this.m_patrolSetting.CookRandScale);
					ctrlWindow.SetSoundSetting(this.m_soundSetting);
					ctrlWindow.onClosed = delegate
					{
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
				for (k = 0; k < getItemList.Count; k++)
				{
					NetGetItemData item = getItemList[k];
					if (this.m_soundSetting != null)
					{
						OpenEventSoundSetting.Data settingData = this.m_soundSetting.GetSoundSetting("Se_GetItem");
						if (settingData != null)
						{
							OpenEventSoundSetting.PlaySimple(this.m_soundSetting, settingData);
						}
					}
					EvntBgRsltItemWndw myWindow = null;
					bool isFinishedItem = false;
					SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EventBigComResultItem, delegate(WindowBase _window)
					{
						myWindow = (_window as EvntBgRsltItemWndw);
						myWindow.acquiredItemID = item.itemID;
						myWindow.acquiredItemNum = item.quantity;
						myWindow.onClosed = delegate
						{
							isFinishedItem = true;
						};
					});
					// Any touch that ends while the item window is open tells the window to skip
					// its animation.
					while (!isFinishedItem)
					{
						if (null != myWindow && this.IsTouchEnd())
						{
							myWindow.NotifySkip();
						}
						yield return null;
					}
				}
			}
			// The event point window appears only when the summed quantity is positive.
			if (0 < getEP.quantity)
			{
				if (this.m_soundSetting != null)
				{
					OpenEventSoundSetting.Data settingData = this.m_soundSetting.GetSoundSetting("Se_GetEP");
					if (settingData != null)
					{
						OpenEventSoundSetting.PlaySimple(this.m_soundSetting, settingData);
					}
				}
				EvntBgRsltPtWndw myWindow = null;
				bool isFinishedEP = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EventBigComResultPoint, delegate(WindowBase _window)
				{
					myWindow = (_window as EvntBgRsltPtWndw);
					myWindow.acquiredItemID = getEP.itemID;
					myWindow.acquiredEventPoint = getEP.quantity;
					myWindow.onClosed = delegate
					{
						isFinishedEP = true;
					};
				});
				while (!isFinishedEP)
				{
					if (null != myWindow && this.IsTouchEnd())
					{
						myWindow.NotifySkip();
					}
					yield return null;
				}
			}
			// An end flag of 1 plays the "PRESENTBOX" section, then tries the treasure request
			// with touch input blocked.
			if (_net.retEndFlag == 1)
			{
				this.talkMgr.SetShortEventSection("PRESENTBOX");
				yield return null;
				while (this.talkMgr.IsInShortEvent)
				{
					yield return null;
				}
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
				yield return base.StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(_eventId, delegate(NetConst.ReturnCode _returnnCode)
				{
					returnCode = _returnnCode;
				}));
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				comMenu.UpdateUserInfo();
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				// EVENT_NOT_TREASURE counts as success; any other failure goes through the error
				// handler and is reported as a network error.
				if (returnCode != NetConst.ReturnCode.SUCCESS && returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE)
				{
					yield return base.StartCoroutine(this.Co_CatchNetExceptionError(returnCode, null));
					bNetError = true;
				}
			}
			if (_callback_net_error != null)
			{
				_callback_net_error(bNetError);
			}
			yield break;
		}

		/// <summary>
		/// Shows the member-down warning only if the message bank is loaded, waits for it to close,
		/// then always goes back.
		/// </summary>
		private IEnumerator Co_AllMemberDown()
		{
			if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1081"))
			{
				string msg = Singleton<MessageManager>.Instance.GetMessage("big_event_1081", "warning_patrol_member_down");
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
			DyScene.Instance.PrevTransition(true, null);
			yield break;
		}

		/// <summary>
		/// With _isRandom, any place may be chosen. Otherwise the next place is taken, and the
		/// index returns to 0 once it reaches EnumCount minus one. In both cases the sector is a
		/// random value from 0 to 3.
		/// </summary>
		private void UpdatePatrolPlace(bool _isRandom)
		{
			if (_isRandom)
			{
				this.m_currentPlace = (Const.ePlaceType)UnityEngine.Random.Range(0, Utility.EnumCount<Const.ePlaceType>());
			}
			else
			{
				int num = (int)this.m_currentPlace;
				num++;
				if (Utility.EnumCount<Const.ePlaceType>() - 1 <= num)
				{
					num = 0;
				}
				this.m_currentPlace = (Const.ePlaceType)num;
			}
			this.m_currentSector = UnityEngine.Random.Range(0, 4);
		}

		/// <summary>
		/// Returns false if any member with data is absent or down or exhausted; members without
		/// data are skipped, and an empty party returns true.
		/// </summary>
		private bool IsOkSearchContinue()
		{
			SchoolDatabase schoolDB = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			CharacterDatabase charaDB = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
			{
				int charaID = schoolDB.GetSchoolFesMember(i);
				CharacterData data = charaDB.GetData_(charaID);
				if (data != null)
				{
					if (!data.IsAttendance)
					{
						return false;
					}
					if (data.condition == DyConst.Condition.Down || data.condition == DyConst.Condition.Exhaustion)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A negative ID means no active event, and an ID that is not a current festival member is
		/// also rejected.
		/// </summary>
		private bool IsValidActiveEvent(NetEventGetValentineInfo _info)
		{
			if (_info.retActiveEventCharaID < 0)
			{
				return false;
			}
			SchoolDatabase schoolDB = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			return schoolDB.IsExistSchoolFesMember(_info.retActiveEventCharaID);
		}

		private void SwitchWalkEventSection()
		{
			string name = "SECTION_";
			// "D2" pads to two digits, so sector 2 gives "SECTION_02".
			name += this.m_currentSector.ToString("D2");
			this.talkMgr.SetShortEventSection(name);
		}

		/// <summary>
		/// Orders characters with the active-event character first (mojimoji), then members whose
		/// lunch is choco fondue (fondue), then the rest (normal). It fills m_walkType in the same
		/// order, and the place index is the one script argument.
		/// </summary>
		private IEnumerator Co_LoadWalkEvent(NetEventGetValentineInfo _info)
		{
			List<int> args = new List<int>();
			args.Add((int)this.m_currentPlace);
			List<int> memberList = new List<int>(5);
			for (int i = 0; i < this.schoolDB.SchoolFesMemberCount; i++)
			{
				memberList.Add(this.schoolDB.GetSchoolFesMember(i));
			}
			this.m_walkType = new List<WalkingMenu.WalkType>(5);
			List<int> charaList = new List<int>(5);
			if (this.IsValidActiveEvent(_info))
			{
				charaList.Add(_info.retActiveEventCharaID);
				this.m_walkType.Add(WalkingMenu.WalkType.mojimoji);
				memberList.Remove(_info.retActiveEventCharaID);
			}
			int j = 0;
			// j only advances when nothing is removed, because a removal shifts the next member
			// into slot j.
			while (j < memberList.Count)
			{
				int charaID = memberList[j];
				CharacterData charaData = this.charaDB.GetData_(charaID);
				bool bGetChoco = LunchID.IsChocoFondue(charaData.lunchID);
				if (bGetChoco)
				{
					charaList.Add(charaID);
					this.m_walkType.Add(WalkingMenu.WalkType.fondue);
					memberList.Remove(charaID);
				}
				else
				{
					j++;
				}
			}
			foreach (int charaID2 in memberList)
			{
				charaList.Add(charaID2);
				this.m_walkType.Add(WalkingMenu.WalkType.normal);
			}
			// On low memory, every player outside this walk list is unloaded before the walk event
			// loads.
			if (GameManager.isLowMemory)
			{
				DyScene.Instance.PlayerManager.UnloadWithOut(charaList);
			}
			this.talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1081Walk, charaList, args);
			while (this.talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
			// The callback is set after each load, so the walk script's custom conditions read
			// this walk's m_walkType.
			this.talkMgr.Scheduler.CustomIfCallback = new Func<string[], bool>(this.CallbackCustomIf);
			yield break;
		}

		/// <summary>
		/// param[0] is a walk type name and param[1] an index, parsed as a float and truncated. For
		/// example, ("fondue", "1") is true when the second walk character got fondue.
		/// </summary>
		private bool CallbackCustomIf(string[] param)
		{
			int id = (int)float.Parse(param[1]);
			bool result = this.m_walkType[id].ToString().Equals(param[0]);
			return result;
		}

		/// <summary>
		/// Loads the escort event for the chosen character, using the stand's escort index as its
		/// one parameter.
		/// </summary>
		private IEnumerator Co_LoadEscortEvent(Const.eStandType _stand, int _charaID)
		{
			PatrolSetting.StandInfo info = this.m_patrolSetting.GetStandInfo(_stand);
			List<int> charaList = new List<int>();
			charaList.Add(_charaID);
			List<int> paramList = new List<int>();
			paramList.Add(info.escortEventIndex);
			if (GameManager.isLowMemory)
			{
				this.UnloadWithoutMember(charaList);
			}
			this.talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1081Lead, charaList, paramList);
			while (this.talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Keeps the given characters and every festival member loaded, and unloads all other
		/// players.
		/// </summary>
		private void UnloadWithoutMember(List<int> charaList)
		{
			SchoolDatabase schoolDB = SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
			List<int> withoutCharaList = new List<int>(charaList.Count + schoolDB.SchoolFesMemberCount);
			withoutCharaList.AddRange(charaList);
			for (int i = 0; i < schoolDB.SchoolFesMemberCount; i++)
			{
				withoutCharaList.Add(schoolDB.GetSchoolFesMember(i));
			}
			DyScene.Instance.PlayerManager.UnloadWithOut(withoutCharaList);
		}

		/// <summary>
		/// Same as the escort load but with the stand event type and the stand's own event index.
		/// </summary>
		private IEnumerator Co_LoadStandEvent(Const.eStandType _stand, int _charaID)
		{
			PatrolSetting.StandInfo info = this.m_patrolSetting.GetStandInfo(_stand);
			List<int> charaList = new List<int>();
			charaList.Add(_charaID);
			List<int> paramList = new List<int>();
			paramList.Add(info.standEventIndex);
			if (GameManager.isLowMemory)
			{
				this.UnloadWithoutMember(charaList);
			}
			this.talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1081Result, charaList, paramList);
			while (this.talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Every load here is preceded by this call, which waits until the current short event has
		/// fully finished.
		/// </summary>
		private IEnumerator Co_ReleaseEvent()
		{
			this.talkMgr.FinishShortEvent();
			while (this.talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Waits for the network controller to finish. It handles the not-attendance and
		/// high-fatigue codes with a popup and then goes back; every other code goes to the base
		/// handler.
		/// </summary>
		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			while (!SingletonBehaviour<NetController>.Instance.isCompleted)
			{
				yield return null;
			}
			bool isCatch = false;
			NetConst.ReturnCode returnCode = _returnCode;
			if (returnCode == NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE || returnCode == NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE)
			{
				isCatch = true;
				string msg = string.Empty;
				Action action = null;
				NetConst.ReturnCode returnCode2 = _returnCode;
				if (returnCode2 != NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE)
				{
					if (returnCode2 != NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE)
					{
						if (returnCode2 != NetConst.ReturnCode.EXPLORE_OUT_PERIOD)
						{
							if (returnCode2 == NetConst.ReturnCode.BATTLE_OUT_PERIOD)
							{
								msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
								action = delegate
								{
									this.MenuTransition(UIAssetManager.Type.Home, true, null);
								};
							}
						}
						else
						{
							msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
							action = delegate
							{
								this.MenuTransition(UIAssetManager.Type.Home, true, null);
							};
						}
					}
					else
					{
						msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_high_fatigue");
						action = delegate
						{
							this.MenuTransition(UIAssetManager.Type.PREV, true, null);
						};
					}
				}
				else
				{
					msg = Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_not_attendance");
					action = delegate
					{
						this.MenuTransition(UIAssetManager.Type.PREV, true, null);
					};
				}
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
			if (!isCatch)
			{
				yield return base.StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
			}
			yield break;
		}

		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
		{
			// Ignored while a short event loads or a transition is already requested; only the
			// Patrol button is acted on.
			if (this.talkMgr.IsLoadingShortEvent)
			{
				return;
			}
			if (base.IsCallNextTransition)
			{
				return;
			}
			if (_cat == BaseMenuBtnParts.CategoryType.Patrol)
			{
				this.MenuTransition(UIAssetManager.Type.PREV, true, null);
			}
		}

		/// <summary>
		/// Counts every tap, but advances the message frame only while a talk is running.
		/// </summary>
		public void OnClick_ScreenTap()
		{
			this.m_tapCount++;
			MessageFrame msgFrame = this.myView.msgFrame;
			if (this.m_doTalking && msgFrame != null)
			{
				msgFrame.NextMessage();
			}
		}

		public void OnClick_Skip()
		{
			this.m_doSkip = true;
			UnityEngine.Debug.LogWarning("fest skip");
		}

		/// <summary>
		/// True when any current touch has ended; used to skip result window animations.
		/// </summary>
		public bool IsTouchEnd()
		{
			if (0 < InputManager.Instance.TouchCount)
			{
				for (int i = 0; i < InputManager.Instance.TouchCount; i++)
				{
					TouchInfo info = InputManager.Instance.GetTouchInfo(i);
					if (info.isEnded)
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
