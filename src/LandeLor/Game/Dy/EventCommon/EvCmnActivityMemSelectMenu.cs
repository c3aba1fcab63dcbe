/*
 * Drives the event member-selection screen. The player picks characters for an activity,
 * auto-fills or clears the selection, cures characters singly, in groups of up to five or all at
 * once, and then goes on to the next menu. ExecuteStart loads the event's setting assets, then
 * requests character conditions, equipped effects and event-specific member info in that order. It
 * stops before the base start if any step fails, and the entry and exit transitions then skip
 * their work. The selection lives in the view, and the menu reads the count back after each change
 * to enable or disable the search button. On proceeding, the selection is saved to the school
 * database, and the entry transition preselects from it next time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Net;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
	//============================================================================
	// メンバー選択メニュー
	//============================================================================
	public class EvCmnActivityMemSelectMenu : QuestMenuBase
	{
		//--------------------------------------------------------------
		// 系統固定数
		private const int CURE_MEMBER_MAX = 5;

		//--------------------------------------------------------------
		private EvCmnActivityMemSelectMenuSettings m_menu_setting = null;
		/// <summary>
		/// Stays null until ExecuteStart finds the event's settings asset; the warning popups read
		/// their message bank from it and Co_GoActivityProcessing reads the next menu name.
		/// </summary>
		public EvCmnActivityMemSelectMenuSettings MenuSetting { get { return m_menu_setting; } }

		/// <summary>
		/// Filled from the same event assets; ExecuteEntryTransition looks up the menu BGM in it.
		/// </summary>
		private OpenEventSoundSetting m_sound_setting = null;
		public OpenEventSoundSetting SoundSetting { get { return m_sound_setting; } }

		//--------------------------------------------------------------
		private EvCmnActivityMemSelectMenuView m_myView;
		/// <summary>
		/// Casts the base menu view on first use and caches it; if the view is not an
		/// EvCmnActivityMemSelectMenuView it stays null and the cast is tried again on the next
		/// access.
		/// </summary>
		private EvCmnActivityMemSelectMenuView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = m_menuView as EvCmnActivityMemSelectMenuView;
				}
				return m_myView;
			}
		}

		//--------------------------------------------------------------
		private int m_member_max = 3;
		/// <summary>
		/// Number of members required before searching may start; it defaults to 3 and ExecuteStart
		/// overwrites it from the event settings. Go-search is enabled only when the selection
		/// count reaches it.
		/// </summary>
		public int MemberMax
		{
			get { return m_member_max; }
			set { m_member_max = value; }
		}
		/// <summary>
		/// Area name for the equipped-effect request; when it stays empty, ExecuteStart skips that
		/// request.
		/// </summary>
		protected string m_request_area_name = string.Empty;

		//--------------------------------------------------------------
		// Begin Coroutine Methods
		//--------------------------------------------------------------
		protected override IEnumerator ExecuteStart()
		{
			// The steps run in a fixed order, and each failed request ends the coroutine before
			// base.ExecuteStart, leaving isLatestRequestNetSuccess false so both transitions skip
			// their work.
			SchoolDatabase sdb = Database.Instance.school;

			// 各イベント専用Assetの取得
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			bool bLoadEnd = false;
			// Assets load only for a positive event id; the callback sets bLoadEnd and the loop
			// yields one frame at a time until it does. Without an event, assets stays null and
			// the default member count and empty area name remain.
			if (sdb.joinOpenEventData.EventID > 0)
			{
				LanbeTix.SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(
					sdb.joinOpenEventData.EventID, (OpenEventSettingAssetManager.openEventSettingAssets s) =>
					{
						assets = s;
						bLoadEnd = true;
					});
				while (!bLoadEnd)
				{
					yield return null;
				}
			}

			// 各欄専用の設定データを変数に格納
			if (assets != null)
			{
				// 一致メンバー選択メニュー設定
				m_menu_setting = assets.GetAssetObject("EvCmnActivityMemSelectMenuSettings") as EvCmnActivityMemSelectMenuSettings;
				m_member_max = m_menu_setting.MemberMax;
				m_request_area_name = string.Copy(m_menu_setting.RequestAreaName);

				// メニューBGM設定
				m_sound_setting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			}

			//------------------------------------------------------
			// 女の子の状態を取得(下部メニューに必要)
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
			if (!isLatestRequestNetSuccess)
			{
				yield break;
			}

			//------------------------------------------------------
			// 編成中の服を取得
			if (m_request_area_name != null && m_request_area_name.Length > 0)
			{
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetEquipEffectList(sdb.joinOpenEventData.EventID, m_request_area_name)));
				if (!isLatestRequestNetSuccess)
				{
					yield break;
				}
			}

			//------------------------------------------------------
			// 各イベント固有の事前情報を取得
			if (sdb.joinOpenEventData.EventID > 0)
			{
				bool flagSuccess = false;
				// Success comes back through the callback because the default branch of
				// co_openevent_initialize sends no request, so isLatestRequestNetSuccess alone
				// would not describe it.
				yield return StartCoroutine(co_openevent_initialize(sdb.joinOpenEventData.EventID, (bool b) => { flagSuccess = b; }));
				if (!flagSuccess)
				{
					yield break;
				}
			}

			yield return StartCoroutine(base.ExecuteStart());
		}

		//--------------------------------------------------------------
		protected override IEnumerator ExecuteEnd()
		{
			yield return StartCoroutine(base.ExecuteEnd());
		}

		//--------------------------------------------------------------
		protected override IEnumerator ExecuteEntryTransition()
		{
			// Skipped entirely when the last request in ExecuteStart failed, so no BGM plays and
			// no view appears.
			if (isLatestRequestNetSuccess)
			{
				SchoolDatabase sdb = Database.Instance.school;
				SortieData sortie = sdb.sortieData;

				// メニューのBGMを再生する
				OpenEventSoundSetting.Data soundData = m_sound_setting.GetSoundSetting("BGM_EvCmnActivityMemSelectMenu");
				if (soundData != null)
				{
					DyScene.Instance.PlayBGM(soundData.BgmID, false);
				}

				CharacterDatabase cdatabase = Database.Instance.chara;
				var charaList = new List<CharacterData>();
				var selectCharaList = new List<int>();

				// Preselection starts from the members saved by the last Co_GoActivityProcessing,
				// and any who are now absent, Down or Exhausted are dropped while the full
				// character list is built. Example: saved 4, 7, 9 with 7 Down gives 4, 9.
				for (int index = 0; index < sdb.SchoolFesMemberCount; ++index)
				{
					selectCharaList.Add(sdb.GetSchoolFesMember(index));
				}
				for (int index = 0; index < cdatabase.GetDataNum_(); ++index)
				{
					var charaData = cdatabase.GetDataByIndex_(index);
					charaList.Add(charaData);
					if ((!charaData.IsAttendance) ||
						charaData.condition == DyConst.Condition.Down ||
						charaData.condition == DyConst.Condition.Exhaustion)
					{
						selectCharaList.Remove(charaData.id);
					}
				}

				// The data goes to the view and the rebuild is awaited before the selection count
				// is read for the go-search state.
				myView.SetCharacterData(charaList);
				myView.SetSelectMember(selectCharaList);
				myView.Rebuild();

				while (myView.isRefreshing_)
				{
					yield return null;
				}

				myView.SetValidGoSearch(MemberMax <= myView.selectMemberCount);

				// Footer表示
				var commonMenu = DyScene.Instance.CommonMenu4Menu;
				// The shared footer menu is shown only if it is not already visible.
				if (!commonMenu.slideMgr.isShow)
				{
					commonMenu.slideMgr.Appear(null);
				}

				// The main and sub panels appear one after the other, each waiting for its
				// transition to finish.
				myView.AppearMain();
				while (myView.isPlayTransition)
				{
					yield return null;
				}

				myView.AppearSub();
				while (myView.isPlayTransition)
				{
					yield return null;
				}
			}
		}

		//--------------------------------------------------------------
		protected override IEnumerator ExecuteExitTransition()
		{
			// Mirrors the entry transition: after a failed last request nothing was shown, so the
			// base exit is skipped.
			if (isLatestRequestNetSuccess)
			{
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
		}

		//--------------------------------------------------------------
		protected override IEnumerator Co_SuccessCure(int _characterID)
		{
			// After a single cure only the view is refreshed; the mode and the go-search state
			// stay as they were.
			myView.Refresh();
			yield break;
		}

		//--------------------------------------------------------------
		protected override IEnumerator Co_SuccessCure(int[] _characterIDs)
		{
			// After a batch cure the view returns to active mode and go-search is re-evaluated,
			// undoing what OnClick_ExecCureMulti set on entering cure mode.
			myView.Refresh();
			myView.SwitchMode(EvCmnActivityMemSelectMenuView.Mode.Active);
			myView.SetValidGoSearch(MemberMax <= myView.selectMemberCount);
			yield break;
		}

		//--------------------------------------------------------------
		// End Coroutine Methods
		//--------------------------------------------------------------
		// Begin CallBack Methods
		//--------------------------------------------------------------
		public void OnClick_Execute(EvCmnActivityMemSelectMenuBtnParts.CategoryType _cate, int _index)
		{
			// Dispatches a button press by category; _index is passed only to handlers that act on
			// a character. Categories without a case, such as Patrol or Illegal, are ignored.
			switch(_cate)
			{
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelChara:
					OnClick_Chara(_index);
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelAuto:
					OnClick_Auto();
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelAllCancel:
					OnClick_AllCancel();
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelCureSingle:
					OnClick_Cure(_index);
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemSelCureMulti:
					OnClick_CureMulti(_index);
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.GoSearch:
					OnClick_GoSearch();
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.ModeCureMulti:
					OnClick_ExecCureMulti();
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.ModeCancelCureMulti:
					OnClick_CancelCureMulti();
					break;
				case EvCmnActivityMemSelectMenuBtnParts.CategoryType.MemCureAltogether:
					OnClick_CureAltogether();
					break;
			}
		}

		public void OnClick_Transition(EvCmnActivityMemSelectMenuBtnParts.CategoryType _cate)
		{
		}

		public void OnClick_Chara(int _charaID)
		{
			// Toggles a character. A selected one is removed; an unselected one is added only
			// while the selection is below MemberMax. With MemberMax 3 and three chosen, a fourth
			// press shows a warning instead.
			if (myView.IsExistSelectMember(_charaID))
			{
				myView.UnselectMember(_charaID);
			}
			else 
			if (MemberMax <= myView.selectMemberCount)
			{
				// 数が溢れてる
				// (1) メッセージ入りのポップが出る
				// (2) 選択可能人数以上は選択不能に口。
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, false);
				LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_setting.MessageBank);
				string msgMain = msgBank.GetMessageByLabel("warning_patrol_member_over");
				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, msgMain);
				// System input stays blocked while the warning is up. The handler clears itself
				// from the shared system popup so it does not run when that popup is opened
				// elsewhere, then re-enables input.
				popup.onClosed = () =>
				{
					popup.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, true);
				};
				popup.Open();
			}
			else
			{
				myView.SelectMember(_charaID);
			}
			// Go-search becomes available only when the selection is full.
			myView.SetValidGoSearch(MemberMax <= myView.selectMemberCount);
		}

		//--------------------------------------------------------------
		public void OnClick_Auto()
		{
			// Slots still open; for example, MemberMax 3 with 1 selected gives 2. When the
			// selection is already full nothing is picked and the code goes straight to the
			// go-search check.
			int needMemberCount = MemberMax - myView.selectMemberCount;
			if (0 < needMemberCount)
			{
				var selCharaList = new List<CharacterData>();
				for (int index = 0; index < myView.charaDataList.Count; ++index)
				{
					CharacterData charaData = myView.charaDataList[index];
					if (myView.selectMemberList.Contains(charaData.id))
					{
						continue;
					}
					// Candidates are unselected characters who are present and neither Down nor
					// Exhausted, the same rule ExecuteEntryTransition uses.
					if ((!charaData.IsAttendance) ||
						charaData.condition == DyConst.Condition.Down ||
						charaData.condition == DyConst.Condition.Exhaustion)
					{
						continue;
					}
					selCharaList.Add(charaData);
				}

				// リストにランダム性を持たせる
				if (0 < selCharaList.Count)
				{
					// Ten random moves to the front vary which equally ranked characters end up
					// first after the sort.
					for (int loop = 0; loop < 10; ++loop)
					{
						int rnd = UnityEngine.Random.Range(0, selCharaList.Count);
						var tmp = selCharaList[rnd];
						selCharaList.Remove(tmp);
						selCharaList.Insert(0, tmp);
					}

					// ソート
					selCharaList.Sort((CharacterData _x, CharacterData _y) =>
					{
						// Ascending sort value puts Career attendees ahead of all others, and
						// within each group the better condition comes first.
						int sort_x = GetSortValue(_x);
						int sort_y = GetSortValue(_y);
						return sort_x - sort_y;
					});
				}

				// 必要人数だけ選択状態にする
				for (int loop = 0; loop < needMemberCount; ++loop)
				{
					// Takes from the front until the slots are filled or the candidates run out,
					// so fewer than needed may be selected; the go-search check then shows the
					// auto-shortage message.
					if (selCharaList.Count <= 0)
					{
						break;
					}
					var tmp = selCharaList[0];
					myView.SelectMember(tmp.id);
					selCharaList.Remove(tmp);
				}
				myView.SetValidGoSearch(MemberMax <= myView.selectMemberCount);
			}

			// 自動選択後、ポップが表示されるかどうかの判定
			OnClick_GoSearch(true);
		}

		//--------------------------------------------------------------
		public void OnClick_CureAltogether()
		{
			StartCoroutine(Co_CureAltogether());
		}

		//--------------------------------------------------------------
		private int GetSortValue(CharacterData _charaData)
		{
			// Ranks condition from 0 (HighTension) to 4 (Down) and adds 100 for any attendance
			// other than Career. Example: Tiredness without Career gives 102, while Normal with
			// Career gives 1. A condition with no case keeps 0.
			int sortValue = 0;
			switch (_charaData.condition)
			{
				case DyConst.Condition.HighTension:
					sortValue = 0;
					break;
				case DyConst.Condition.Normal:
					sortValue = 1;
					break;
				case DyConst.Condition.Tiredness:
					sortValue = 2;
					break;
				case DyConst.Condition.Exhaustion:
					sortValue = 3;
					break;
				case DyConst.Condition.Down:
					sortValue = 4;
					break;
			}

			if (_charaData.attendance != DyConst.AttendanceType.Career)
			{
				sortValue += 100;
			}
			return sortValue;
		}

		//--------------------------------------------------------------
		public void OnClick_AllCancel()
		{
			for (int loop = 0; loop < myView.selectMemberCount; ++loop)
			{
				myView.UnselectMember(myView.GetSelectMember(loop));
			}
			myView.SetValidGoSearch(MemberMax <= myView.selectMemberCount);
		}

		//--------------------------------------------------------------
		public void OnClick_CureMulti(int _charaID)
		{
			// Toggles a character in the cure list, capped at CURE_MEMBER_MAX. Picking the fifth
			// starts the batch cure at once through OnClick_ExecCureMulti.
			if (myView.cureMemberList.Contains(_charaID))
			{
				myView.UnselectCureMember(_charaID);
			}
			else 
			if (CURE_MEMBER_MAX <= myView.cureMemberList.Count)
			{
				// 数が溢れてる
				// (1) メッセージ入りのポップが出る
				// (2) 選択可能人数以上は選択不能に口。
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, false);
				LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_setting.MessageBank);
				string msgMain = msgBank.GetMessageByLabel("warning_cure_member_excessive");
				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, msgMain);
				popup.onClosed = () =>
				{
					popup.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, true);
				};
				popup.Open();
			}
			else
			{
				myView.SelectCureMember(_charaID);
				if (CURE_MEMBER_MAX <= myView.cureMemberList.Count)
				{
					OnClick_ExecCureMulti();
				}
			}
			// The batch-cure button is enabled whenever at least one character is picked.
			myView.SetValidCureMulti(0 < myView.cureMemberList.Count);
		}

		//--------------------------------------------------------------
		public void OnClick_Back()
		{
			DyScene.Instance.PrevTransition();
		}

		//--------------------------------------------------------------
		public void OnClick_GoSearch(bool _isAuto = false)
		{
			// A selection short of MemberMax shows a warning, with its own message when reached
			// from auto-select. A full selection starts Co_GoActivityProcessing.
			if (myView.selectMemberCount < MemberMax)
			{
				// メンバーが足りないのでポップが出る
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, false);
				LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(m_menu_setting.MessageBank);
				string msgMain = _isAuto ?
					msgBank.GetMessageByLabel("warning_patrol_member_shortage_auto") :
					msgBank.GetMessageByLabel("warning_patrol_member_shortage");
				PopupWindow popup = GameManager.Instance.systemPopup;
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, msgMain);
				popup.onClosed = () =>
				{
					popup.onClosed = null;
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, true);
				};
				popup.Open();
			}
			else
			{
				StartCoroutine(Co_GoActivityProcessing());
			}
		}

		//--------------------------------------------------------------
		public void OnClick_ExecCureMulti()
		{
			// Two-step button: outside cure mode it switches to cure mode and disables go-search;
			// in cure mode it cures the picked characters, and does nothing if none are picked.
			if (myView.currentMode == EvCmnActivityMemSelectMenuView.Mode.Cure)
			{
				if (0 < myView.cureMemberList.Count)
				{
					OnClick_Cure(myView.cureMemberList.ToArray());
				}
			}
			else
			{
				myView.SwitchMode(EvCmnActivityMemSelectMenuView.Mode.Cure);
				myView.SetValidGoSearch(false);
			}
		}

		//--------------------------------------------------------------
		public void OnClick_CancelCureMulti()
		{
			// Returns to active mode and restores go-search from the selection count.
			myView.SwitchMode(EvCmnActivityMemSelectMenuView.Mode.Active);
			myView.SetValidGoSearch(MemberMax <= myView.selectMemberCount);
		}

		//--------------------------------------------------------------
		private void GetCannotActivityMember(List<int> _memList)
		{
			// Clears the caller's list first, then adds the id of each character whose canActivity
			// is false.
			_memList.Clear();
			CharacterDatabase cdatabase = Database.Instance.chara;
			for (int index = 0; index < cdatabase.GetDataNum_(); ++index)
			{
				var charaData = cdatabase.GetDataByIndex_(index);
				if (!charaData.canActivity)
				{
					_memList.Add(charaData.id);
				}
			}
		}

		//--------------------------------------------------------------
		private IEnumerator Co_CureAltogether()
		{
			// Input is blocked only while the condition list is refreshed, and is re-enabled
			// whatever the result.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, false);
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, true);

			var memList = new List<int>();
			GetCannotActivityMember(memList);

			// Cures happen only in whole groups of CURE_MEMBER_MAX, so with fewer than five such
			// characters the view is just refreshed.
			if (memList.Count < CURE_MEMBER_MAX)
			{
				myView.Refresh();
				yield break;
			}

			// MemberIDでソート
			memList.Sort((int _x, int _y) =>
			{
				return _x - _y;
			});

			// 一括回復数で割り切れない分は対象外
			{
				// Rounds down to a multiple of five and drops the rest: 12 ids give 10, keeping
				// the ten lowest ids.
				int cureMemCount = memList.Count / CURE_MEMBER_MAX;
				cureMemCount *= CURE_MEMBER_MAX;
				memList.RemoveRange(cureMemCount, memList.Count - cureMemCount);
			}

			// The recovery popup is added as a component, polled each frame until it hides, and
			// then destroyed; the view refreshes only if the popup sets doRefresh.
			var recover_popup = gameObject.AddComponent<RecoverPopupWindow>();
			recover_popup.mRecoverType = RecoverPopupWindow.RecoverType.RecoverAltogether;
			recover_popup.mContentsType = NetClosetUseConditionRecoveryItem.ContentsType.Event;
			recover_popup.mCharactorIDList = new List<int>(memList);
			recover_popup.Open();
			while (recover_popup.mVisible)
			{
				yield return null;
			}

			if (recover_popup.doRefresh)
			{
				myView.Refresh();
			}
			Destroy(recover_popup);
		}

		//--------------------------------------------------------------
		protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
		{
			yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
		}

		//--------------------------------------------------------------
		protected virtual IEnumerator Co_GoActivityProcessing()
		{
			//--------------------------------------------------------------
			SchoolDatabase sdb = Database.Instance.school;

			//--------------------------------------------------------------
			// メッセージバンクの取得
			string strMessageBank = (null != m_menu_setting ? m_menu_setting.MessageBank : null );
			// A missing settings asset or an empty bank name leaves msgBank null, which skips the
			// event notice below.
			MessageBank msgBank = null;
			if (strMessageBank != null && strMessageBank.Length > 0)
			{
				msgBank = Singleton<MessageManager>.Instance.GetBank(strMessageBank);
			}

			//--------------------------------------------------------------
			// イベント毎の追加処理
			switch (sdb.joinOpenEventData.EventID)
			{
				// For these events, the first selected character whose member info has a
				// ConditionAttach set triggers an information popup naming that character, and
				// processing waits until the popup closes.
				case 1081:  ///// 2017 バレンタインイベント /////
				case 1101:  ///// 2017 開運イベント       /////
				case 1121:  ///// 2017 春祭りイベント*     /////
				case 1141:  ///// 2017 夏イベント          /////
				case 1161:  ///// 2017 ウェディングイベント /////
					if (msgBank != null)
					{
						int activeEventChara = -1;
						int iCountI = 0;
						while( iCountI < myView.selectMemberCount )
						{
							int cid = myView.GetSelectMember(iCountI);
							// co_openevent_initialize fills MemSpInfos for every character during
							// ExecuteStart; in most event cases only the character matching the
							// event's active id gets a ConditionAttach.
							if (EvCmnActivityMemSelectExt.MemSpInfos[cid].ConditionAttach != UIAssetManager.Type.UNDEFINED)
							{
								activeEventChara = cid;
								break;
							}
							++iCountI;
						}

						if (0 <= activeEventChara)
						{
							bool bEndPopup = false;
							SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, false);
							string msgFmt = msgBank.GetMessageByLabel("info_maybe_active_event");
							string msgMain = string.Format(msgFmt, Database.Instance.chara.GetFirstName(activeEventChara));
							PopupWindow popup = GameManager.Instance.systemPopup;
							popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
							popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
							popup.SetupText(string.Empty, msgMain);
							popup.onClosed = () =>
							{
								bEndPopup = true;
								popup.onClosed = null;
								SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(InputManager.INDEX.SYSTEM, true);
							};
							popup.Open();
							do {
								yield return null;
							} while (!bEndPopup);
						}
					}
					break;
			}

			//--------------------------------------------------------------
			// 選択のユニットを取得する
			sdb.ClearSchoolFes();
			// The new selection replaces the previous one in the school database, and
			// ExecuteEntryTransition preselects from it next time.
			for (int loop = 0; loop < myView.selectMemberCount; ++loop)
			{
				sdb.AddSchoolFesMember(myView.GetSelectMember(loop));
			}

			//--------------------------------------------------------------
			UIAssetManager.Type next = EvCmnUtil.ToUIAssetType(m_menu_setting.NextTransitionName);
			// The next menu is named in the event settings and converted to a UI asset type before
			// the transition.
			DyScene.Instance.MenuTransition(next, true);
		}

		//--------------------------------------------------------------
		private IEnumerator co_openevent_initialize(int _eventId, System.Action<bool> _end_call)
		{
			// メンバーリスト削除
			EvCmnActivityMemSelectExt.TeamEffects.Clear();
			// Both shared collections are emptied first so the Add calls below do not meet keys
			// left from an earlier open.
			EvCmnActivityMemSelectExt.MemSpInfos.Clear();

			CharacterDatabase cdb = Database.Instance.chara;

			// Stays true unless an event request fails; on failure the case breaks before filling
			// anything, leaving both collections empty.
			bool flag_success = true;

			// Each listed event fetches its info, records a team effect from the sum of its Mine
			// and Friend values, and builds one MemSpInfo per character. Other event ids get a
			// cleared entry for every character without any request.
			switch (_eventId)
			{
				case 1081:  ///// 2017 バレンタインイベント /////
					NetEventGetValentineInfo net_valentine = new NetEventGetValentineInfo(_eventId);
					yield return StartCoroutine(Co_RequestNet(net_valentine));
					if (!isLatestRequestNetSuccess)
					{
						flag_success = false;
						break;
					}

					// [チーム効果/稼働した数値効果値]必要枠配置箱数
					EvCmnActivityMemSelectExt.TeamEffects.Add(EvCmnActivityMemSelectExt.eTeamEffect.FixedRareBoxNum, new EvCmnActivityMemSelectExt.ValueFixedRareBoxNum(net_valentine.retFriendChocoMine + net_valentine.retFriendChocoFriend));

					// チョコチケット獲得をGetChocoCharaIDListから取得
					int[] chocolist = net_valentine.retGetChocoCharaIDList;

					//--------------------------------------------------
					// メンバー情報管理に値を設定
					for (int index = 0; index < cdb.GetDataNum_(); ++index)
					{
						EvCmnActivityMemSelectExt.MemSpInfo info = new EvCmnActivityMemSelectExt.MemSpInfo();
						var charaData = cdb.GetDataByIndex_(index);
						var cid = charaData.id;

						// 初期化
						info.Clear();

						// 2017 チョコタスク
						info.TaskTexName1 = "member_list_task1_off";
						// The task icon uses its on texture only for characters in the returned
						// list.
						if (chocolist.Contains(cid))
						{
							info.TaskTexName1 = "member_list_task1_on";
						}

						// [チーム効果トリガー]活動メンバー中に不審者が含まれているとき、活動メッセージバンク使用設定
						if (cid == net_valentine.retActiveEventCharaID)
						{
							// Only the character matching retActiveEventCharaID gets the icon that
							// Co_GoActivityProcessing checks before proceeding.
							info.ConditionAttach = UIAssetManager.Type.EvBig1081IconActEvChara;
						}

						EvCmnActivityMemSelectExt.MemSpInfos.Add(cid, info);
					}

					break;
				case 1101:  ///// 2017 開運イベント       /////
					NetEventGetAliceInfo net_alice = new NetEventGetAliceInfo(_eventId);
					yield return StartCoroutine(Co_RequestNet(net_alice));
					if (!isLatestRequestNetSuccess)
					{
						flag_success = false;
						break;
					}

					// [チーム効果/稼働した数値効果値]不思議チャンス増加数
					EvCmnActivityMemSelectExt.TeamEffects.Add(EvCmnActivityMemSelectExt.eTeamEffect.WonderChanceNum, new EvCmnActivityMemSelectExt.ValueWonderChanceNum(net_alice.retWonderChanceMine + net_alice.retWonderChanceFriend));

					// カード獲得をGetCardCharaIDListから取得
					int[] winlist = net_alice.retWinCardsCharaIDList;

					//--------------------------------------------------
					// メンバー情報管理に値を設定
					for (int index = 0; index < cdb.GetDataNum_(); ++index)
					{
						EvCmnActivityMemSelectExt.MemSpInfo info = new EvCmnActivityMemSelectExt.MemSpInfo();
						var charaData = cdb.GetDataByIndex_(index);
						var cid = charaData.id;
						
						// 初期化
						info.Clear();
						
						// 2017 カードタスク
						info.TaskTexName1 = "member_list_task1_off";
						if (winlist.Contains(cid))
						{
							info.TaskTexName1 = "member_list_task1_on";
						}
						
						// [チーム効果トリガー]活動メンバー中に不審者が含まれているとき、活動メッセージバンク使用設定
						if (cid == net_alice.retActiveEventCharaID)
						{
							info.ConditionAttach = UIAssetManager.Type.EvBig1101IconActEvChara;
						}
						
						EvCmnActivityMemSelectExt.MemSpInfos.Add(cid, info);
					}
					break;
				case 1121:  ///// 2017 春祭りイベント*     /////
					// [メンバー情報管理]とりあえず作る
					NetEventGetSpringInfo net_spring = new NetEventGetSpringInfo(_eventId);
					yield return StartCoroutine(Co_RequestNet(net_spring));
					if (!isLatestRequestNetSuccess)
					{
						flag_success = false;
						break;
					}

					// Unlike the other event cases, this one adds nothing per character beyond
					// Clear(): no task texture and no ConditionAttach.
					EvCmnActivityMemSelectExt.TeamEffects.Add(EvCmnActivityMemSelectExt.eTeamEffect.WonderChanceNum, new EvCmnActivityMemSelectExt.ValueWonderChanceNum(net_spring.retWonderChanceMine + net_spring.retWonderChanceFriend));

					//--------------------------------------------------
					// メンバー情報管理に値を設定
					for (int index = 0; index < cdb.GetDataNum_(); ++index)
					{
						EvCmnActivityMemSelectExt.MemSpInfo info = new EvCmnActivityMemSelectExt.MemSpInfo();
						var charaData = cdb.GetDataByIndex_(index);
						var cid = charaData.id;

						// 初期化
						info.Clear();
						
						EvCmnActivityMemSelectExt.MemSpInfos.Add(cid, info);
					}
					break;
				case 1141:  ///// 2017 夏イベント          /////
					NetEventGetRPGInfo net_info = new NetEventGetRPGInfo(_eventId);
					yield return StartCoroutine(Co_RequestNet(net_info));
					if (!isLatestRequestNetSuccess)
					{
						flag_success = false;
						break;
					}

					// [チーム効果/稼働した数値効果値]不思議チャンス増加数
					EvCmnActivityMemSelectExt.TeamEffects.Add(EvCmnActivityMemSelectExt.eTeamEffect.WonderChanceNum, new EvCmnActivityMemSelectExt.ValueWonderChanceNum(net_info.retWonderChanceMine + net_info.retWonderChanceFriend));

					// 即クエストをクリアしているか
					int[] compList = net_info.retCompleteCharaIDList;

					//--------------------------------------------------
					// メンバー情報管理に値を設定
					for (int index = 0; index < cdb.GetDataNum_(); ++index)
					{
						EvCmnActivityMemSelectExt.MemSpInfo info = new EvCmnActivityMemSelectExt.MemSpInfo();
						var charaData = cdb.GetDataByIndex_(index);
						var cid = charaData.id;

						// 初期化
						info.Clear();

						// 2017 即クエストタスク
						info.TaskTexName1 = "member_list_task1_off";
						if (compList.Contains(cid))
						{
							info.TaskTexName1 = "member_list_task1_on";
						}

						// [チーム効果トリガー]活動メンバー中に不審者が含まれているとき、活動メッセージバンク使用設定
						if (cid == net_info.retActiveEventCharaID)
						{
							info.ConditionAttach = UIAssetManager.Type.EvBig1141IconActEvChara;
						}

						EvCmnActivityMemSelectExt.MemSpInfos.Add(cid, info);
					}

					break;
				case 1161:  ///// 2017 ウェディングイベント / /////
					NetEventGetWeddingInfo net_wedding_info = new NetEventGetWeddingInfo(_eventId);
					yield return StartCoroutine(Co_RequestNet(net_wedding_info));
					if (!isLatestRequestNetSuccess)
					{
						flag_success = false;
						break;
					}

					// [チーム効果/稼働した数値効果値]不思議チャンス増加数
					EvCmnActivityMemSelectExt.TeamEffects.Add(EvCmnActivityMemSelectExt.eTeamEffect.WonderChanceNum, new EvCmnActivityMemSelectExt.ValueWonderChanceNum(net_wedding_info.retWonderChanceMine + net_wedding_info.retWonderChanceFriend));

					// 即クエストをクリアしているか
					int[] compList1161 = net_wedding_info.retCompleteCharaIDList;

					//--------------------------------------------------
					// メンバー情報管理に値を設定
					for (int index = 0; index < cdb.GetDataNum_(); ++index)
					{
						EvCmnActivityMemSelectExt.MemSpInfo info = new EvCmnActivityMemSelectExt.MemSpInfo();
						var charaData = cdb.GetDataByIndex_(index);
						var cid = charaData.id;

						// 初期化
						info.Clear();

						// 2017 即クエストタスク
						info.TaskTexName1 = "member_list_task1_off";
						if (compList1161.Contains(cid))
						{
							info.TaskTexName1 = "member_list_task1_on";
						}

						// [チーム効果トリガー]活動メンバー中に不審者が含まれているとき、活動メッセージバンク使用設定
						if (cid == net_wedding_info.retActiveEventCharaID)
						{
							info.ConditionAttach = UIAssetManager.Type.EvBig1161IconActEvChara;
						}

						EvCmnActivityMemSelectExt.MemSpInfos.Add(cid, info);
					}
					break;

				default:
					// [メンバー情報管理]とりあえず作る
					for (int index = 0; index < cdb.GetDataNum_(); ++index)
					{
						EvCmnActivityMemSelectExt.MemSpInfo info = new EvCmnActivityMemSelectExt.MemSpInfo();
						var charaData = cdb.GetDataByIndex_(index);
						var cid = charaData.id;

						info.Clear();
						EvCmnActivityMemSelectExt.MemSpInfos.Add(cid, info);
					}
					break;
			}

			// A null callback is allowed; the result is reported only through it.
			if (_end_call != null) _end_call(flag_success);
		}
	}
}
