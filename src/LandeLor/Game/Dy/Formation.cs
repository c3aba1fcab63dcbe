/*
 * Runs the pre-quest formation screen. It loads characters and teams into frmView, sends team
 * edits back to the server, and can route through a partner panel (prtnerView) and a supporter
 * settings child window before requesting battle start. Control flows from OnClick_DecideFormation
 * to Co_DecideFormation, then to the partner panel or OnClick_DecidePartner, then
 * Co_DecidePartner, then the cure prompt or Co_GoToShooter, then Co_RequestBattleStart. On success
 * it ends at Callback_StartShooter, whose exit lets ExecuteEnd start the shooter. State is shared
 * through instance flags and through the Database singleton's SortieData, which Co_GoToShooter
 * fills and Co_RequestBattleStart reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Formation.
	/// </summary>
	public class Formation : FormationBase
	{
		/// <summary>
		/// 遷移引数 (TransitionArgs) の並び
		/// </summary>
		public enum Args
		{
			/// <summary>
			/// ExecuteStart reads this as TransitionArgs[0] and casts it to bool, so the first
			/// argument given to this screen must be a boxed bool or the cast throws.
			/// </summary>
			IS_BATTLE = 0,				// バトルから戻った編集か (bool)
			BATTLE_PLAYER_MANAGER,		// バトルで使ったプレイヤーマネージャ (DyPlayerManager)
			MAX,
		}

		//====================================================
		// 変数(nonSerialized)
		//====================================================
		FrmPrtnrSelView m_prtnerView;
		/// <summary>
		/// True on the formation panel and false after Co_TransitionFormationToPartner;
		/// ExecuteExitTransition uses it to pick which panel to animate out.
		/// </summary>
		bool isFormation;
		/// <summary>
		/// Set only by Callback_StartShooter; ExecuteEnd reads it to apply any reserved return menu
		/// and call GotoShooter.
		/// </summary>
		bool isCallShooter;
		/// <summary>
		/// Set by Co_GoToShooter before sortie data is written; if it is still false at ExecuteEnd,
		/// all character effects are cleared.
		/// </summary>
		bool m_isGoShooter;
		/// <summary>
		/// One-shot copy of sortieData.exceptSkipSupporter taken in ExecuteStart; when true,
		/// Co_DecideFormation skips the partner request and panel.
		/// </summary>
		bool isSkipSupporter;
		/// <summary>
		/// True when entered with TransitionArgs[0] set. It skips the initial character and team
		/// fetch from home, and it makes Co_RequestNotifyChange resend every team even if
		/// unchanged. It is cleared once all sends succeed.
		/// </summary>
		bool m_isReturnEdit;

		/// <summary>
		/// Partner candidates from the last successful NetFriendGetBattlePartnerList, with
		/// netArousalCoef and event equip effects already applied; handed to prtnerView on each
		/// rebuild.
		/// </summary>
		List<OtherUserData> m_partnerDataList = new List<OtherUserData>();
		/// <summary>
		/// User ID of the partner chosen in the supporter window, -1 when none; passed to
		/// prtnerView.GetPartnerData when sortie data is written.
		/// </summary>
		int m_supportUserID = -1;
		/// <summary>
		/// Team slot taken by the supporter, -1 when none; Co_DecidePartner skips that slot in its
		/// condition check, and it becomes sortieData.supporterPositionIndex.
		/// </summary>
		int m_supporterPosition = -1;
		/// <summary>
		/// Copied into each partner's netArousalCoef; reset to 10000 on entry and replaced by the
		/// briefing response only when that request succeeds.
		/// </summary>
		int m_fullThorottleValue = 10000;

		//====================================================
		// property
		//====================================================

		public FrmPrtnrSelView prtnerView {
			get {
				// Looked up lazily on the same GameObject and cached; if no such component is
				// attached it stays null and the lookup repeats on each access.
				if (m_prtnerView == null) {
					m_prtnerView = this.gameObject.GetComponent<FrmPrtnrSelView>();
				}
				return m_prtnerView;
			}
		}
		/// <summary>
		/// Set to null in ExecuteSetup and to Callback_Transition in ExecuteStart;
		/// OnClick_ReturnSchool checks it for null before invoking.
		/// </summary>
		public System.Action<UIAssetManager.Type> callbackTransition { get; set; }
		/// <summary>
		/// Assigned Callback_StartShooter in ExecuteStart and invoked by Co_GoToShooter after a
		/// successful battle start.
		/// </summary>
		public System.Action callbackStartShooter { get; set; }


		/// <summary>
		/// Only for a quest formation (not the menu formation) of Character quest type is the ID
		/// taken from the last two decimal digits of the event ID. For example, eventID 1234 gives
		/// 1234 % 100 = 34; every other case returns -1.
		/// </summary>
		public override int forceSortieCharaID {
			get {
				if (!isMenuFormation) {
					SortieData sortieData = LanbeTix.SingletonBehaviour<Database>.Instance.school.sortieData;
					if (sortieData.playAreaID.questType == (int)DyConst.QuestType.Character) {
						return sortieData.playAreaID.eventID % 100;
					}
				}
				return -1;
			}
		}

		public bool isCharacterQuest {
			// Co_RequestNotifyChange sends no team edits when this is true.
			get { return forceSortieCharaID != -1; }
		}
		//====================================================
		// クラス(Public)
		//====================================================
		public static IEnumerator Co_RequestBattleStart()
		{
			// Same request with no completion callback.
			return Co_RequestBattleStart(null);
		}

		/// <summary>
		/// Builds the battle-start request from SortieData, sends it and waits for NetController.
		/// On success it stores the scheduled drop groups and reapplies equip effects. On failure
		/// it shows a popup for known codes and clears the reserved return menu. _callback gets the
		/// success flag last, after any popup has closed.
		/// </summary>
		public static IEnumerator Co_RequestBattleStart(System.Action<bool> _callback)
		{
			SortieData sortieData = LanbeTix.SingletonBehaviour<Database>.Instance.school.sortieData;

			// リーダー優先リクエストのデータの構築
			List<int> reqPositionList = new List<int>();
			// Puts the leader first: for five slots with leaderPositionIndex 2 the list goes
			// [0,1,2,3,4] to [0,1,3,4] to [2,0,1,3,4]. leaderPositionIndex must be a valid index
			// or RemoveAt throws.
			for (int i = 0; i < sortieData.sortieCharaList.Count; i++) {
				reqPositionList.Add(i);
			}
			reqPositionList.RemoveAt(sortieData.leaderPositionIndex);
			reqPositionList.Insert(0, sortieData.leaderPositionIndex);

			NetBase netBase = null;
			bool bExploreBattle = false;
			// Only PickUpEvent quests whose event ID BigEventID reports as an explore battle use
			// NetExploreBattleStart; all others use NetBattleStart.
			if (sortieData.playAreaID.questType == (int)DyConst.QuestType.PickUpEvent) {
				if (BigEventID.IsExploreBattle(sortieData.playAreaID.eventID)) {
					bExploreBattle = true;
				}
			}

			if (!bExploreBattle) {
				// リクエスト開始
				var net = new NetBattleStart();
				net.reqAreaID = sortieData.playAreaID.areaID;
				// Sends the supporter's user ID only when a guest joins; 0 means no guest and also
				// turns off the supporter-slot skip below.
				net.reqGuestUserID = sortieData.isJoinGuest ? sortieData.supporterData.userID : 0;
				for (int ii = 0; ii < reqPositionList.Count; ii++) {
					int positionIdx = reqPositionList[ii];
					int charaID = sortieData.sortieCharaList[positionIdx];
					// Negative IDs mark empty slots and are not sent.
					if (0 <= charaID) {
						// サポートキャラの確認
						if (sortieData.supporterPositionIndex == positionIdx && 0 < net.reqGuestUserID) {
							continue;
						}

						net.AddCharacter(charaID);
					}
				}

				netBase = net;
			} else {
				// リクエスト開始
				var net = new NetExploreBattleStart(sortieData.playAreaID.eventID, sortieData.eventAreaIndex);
				net.reqAreaID = sortieData.playAreaID.areaID;
				net.reqGuestUserID = sortieData.isJoinGuest ? sortieData.supporterData.userID : 0;
				for (int ii = 0; ii < reqPositionList.Count; ii++) {
					int positionIdx = reqPositionList[ii];
					int charaID = sortieData.sortieCharaList[positionIdx];
					if (0 <= charaID) {
						// サポートキャラの確認
						if (sortieData.supporterPositionIndex == positionIdx && 0 < net.reqGuestUserID) {
							continue;
						}

						net.AddCharacter(charaID);
					}
				}

				netBase = net;
			}

			LanbeTix.SingletonBehaviour<NetController>.Instance.Request(netBase);

			// Polls once per frame until NetController reports completion; the result is then read
			// from the static NetState.
			while (!LanbeTix.SingletonBehaviour<NetController>.Instance.isCompleted) {
				yield return null;
			}

			long retCode = (long)NetState.returnCode;
			List<NetBattleDropItemGroup> retDropItemGroupLis = null;
			// A return code of 0 is success; any other value takes the failure branch.
			bool isSuccess = retCode == 0;
			if (isSuccess) {
				if (netBase is NetBattleStart) {
					retDropItemGroupLis = (netBase as NetBattleStart).retDropItemGroupList;
				} else {
					retDropItemGroupLis = (netBase as NetExploreBattleStart).retDropItemGroupList;
				}
				// Cleared before adding so that groups from an earlier call do not accumulate.
				sortieData.scheduledDropItemGroup.Clear();
				sortieData.scheduledDropItemGroup.AddRange(retDropItemGroupLis);

				// ステータスボーナス再適用
				CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
				// Reapplies equip effects to every owned character using the sortie's joinEventID
				// and the server time, and to the guest's status when a guest joins.
				for (int ii = 0; ii < cdb.GetDataNum_(); ii++) {
					CharacterData charaData = cdb.GetDataByIndex_(ii);
					charaData.status.ApplyEquipEffect(sortieData.joinEventID, NetState.serverTime);
				}
				if (sortieData.isJoinGuest && (sortieData.supporterData != null)) {
					sortieData.supporterData.characterStatus.ApplyEquipEffect(sortieData.joinEventID, NetState.serverTime);
				}
			} else {
				bool isErrorPopup = false;
				PopupWindow sysPop = GameManager.Instance.systemPopup;
				string strMessage = string.Empty;
				// Only the listed codes show a popup, each with its own message key, and -11405
				// and -12902 share one; any other code shows nothing here.
				switch (retCode) {
				// クエストの開始時に体力・スタートパック解放レベルをチェック
				case -11404:
					isErrorPopup = true;
					strMessage = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_start_ng");
					break;
				// バトル開始時に体力検証
				case -11408:
					isErrorPopup = true;
					strMessage = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_battle_condition_down");
					break;
				// 復刻イベントボスクエスト終了チェック
				case -11405:
				case -12902:
					isErrorPopup = true;
					strMessage = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
					break;
				default:
					break;
				}

				if (isErrorPopup) {
					sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
					sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
					sysPop.SetupText(string.Empty, strMessage);
					sysPop.Open();

					// Waits for the player to close the popup, so the callback fires only after
					// the message is dismissed.
					while (sysPop.visible) {
						yield return null;
					}
				}

				SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
				// Every failure clears the reserved return menu, whether or not a popup was shown.
				sdb.ClearReturnMenuFromShooter();
			}

			if (_callback != null) { _callback(isSuccess); }
		}

		//====================================================
		// protected
		//====================================================

		protected override IEnumerator ExecuteSetup()
		{
			// Base setup runs first; the partner view is then set up, and its callbacks are bound
			// only after it reports ready.
			yield return StartCoroutine(base.ExecuteSetup());

			if (prtnerView != null) {
				prtnerView.Setup();

				while (!prtnerView.isReady) {
					yield return null;
				}

				prtnerView.onClickDecide = OnClick_DecidePartner;
				prtnerView.onClickPartner = OnClick_Partner;
				prtnerView.onClickReload = OnClick_ReloadPartner;
			}

			callbackTransition = null;
		}

		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

			// Stays false when no transition arguments are given.
			m_isReturnEdit = false;
			if (TransitionArgs != null && 0 < TransitionArgs.Length) {
				m_isReturnEdit = (bool)TransitionArgs[0];
			}

			// Resets per-entry state: the screen starts on the formation panel with no shooter
			// pending and no supporter chosen.
			isFormation = true;
			isCallShooter = false;
			m_isGoShooter = false;
			callbackStartShooter = Callback_StartShooter;
			callbackTransition = Callback_Transition;

			m_supporterPosition = -1;
			m_supportUserID = -1;

			// Only when this instance is the Formation transition does the partner view restart,
			// and this waits until it finishes refreshing.
			if (transitionName == UIAssetManager.Type.Formation)
			{
				// チーム編成View再開
				prtnerView.Restart(); while (prtnerView.doRefreshing) { yield return null; }
			}
			
			// サポート解除チェック
			isSkipSupporter = LanbeTix.SingletonBehaviour<Database>.Instance.school.sortieData.exceptSkipSupporter;
			// Consumed once: clearing the flag means the next entry skips the supporter only if
			// something sets it again.
			LanbeTix.SingletonBehaviour<Database>.Instance.school.sortieData.exceptSkipSupporter = false;
			
			// メニュー制御
			if (isHome && !isMenuFormation && DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
				SortieData sortieData = sdb.sortieData;
				if (sortieData.playAreaID.questType == (int)DyConst.QuestType.PickUpEvent &&
					sortieData.playAreaID.eventID == 1001) {
					bool isEnable = sortieData.exceptTransition != UIAssetManager.Type.UNDEFINED;
					DyScene.Instance.CommonMenu4Menu.isEnableBackButton = isEnable;
					DyScene.Instance.CommonMenu4Menu.isEnablePopButton = isEnable;
				}
			}
		}

		protected override IEnumerator ExecuteEnd()
		{
			// Clears the partner view before the base end runs, pairing with the Restart in
			// ExecuteStart.
			if (transitionName == UIAssetManager.Type.Formation)
			{
				prtnerView.Clear(); while (prtnerView.doRefreshing) { yield return null; }
			}

			yield return StartCoroutine(base.ExecuteEnd());

			// メニュー制御
			if (isCallShooter) {
				if (this.isHome) {
					SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
					if (sdb.reserveReturnMenu != UIAssetManager.Type.UNDEFINED) {
						sdb.ApplyReserveReturnMenuFromShooter();
					}
				}
				DyScene.Instance.GotoShooter(); // シューター開始
			}
			// When no battle is starting, character effects applied during formation are cleared.
			if (!m_isGoShooter) {
				CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
				cdb.ClearCharacterAllEffect();
			}
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// The indicator shown here stays up until both views are built and before the panels
			// animate in.
			GameManager.FadeIn(0.4f); // フェードイン
			LanbeTix.Singleton<IndicatorController>.Instance.Show();

			// メニュー制御
			if (DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				// The common menu's back returns from formation until
				// Co_TransitionFormationToPartner rebinds it to OnClick_BackPartner.
				comMenu.onClickBack = OnClick_BackFormation;
				comMenu.slideMgr.Appear();
			}

			// 通信（編成・チーム情報取得）
			if (isHome && !m_isReturnEdit) {
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterList()));
				yield return StartCoroutine(Co_RequestNet(new NetFormationGetTeamList()));	// チーム編成
			}

			// スロットル値を全回復状態にしておく
			CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;

			// 付与される覚醒効果値を最大に
			m_fullThorottleValue = 10000;
			for (int ii = 0; ii < cdb.GetDataNum_(); ii++) {
				CharacterData charaData = cdb.GetDataByIndex_(ii);
				charaData.status.ClearCharaStatusUpCoef();
			}

			bool bTutor = TutorialManager.IsValid;
			// クエスト編成時はスロットル値を指定
			if (!isMenuFormation && !bTutor && sdb.sortieData.playAreaID.isValidAreaID) {
				NetBattleBriefing net = new NetBattleBriefing(
					sdb.sortieData.playAreaID.areaID,
					sdb.sortieData.isFullThrottle);
				yield return StartCoroutine(Co_RequestNet(net));
				if (isLatestRequestNetSuccess) {
					m_fullThorottleValue = net.retFullThrottleValue;
				}
			} else {
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
			}
			
			// クエスト編成時はエクスキューション値の情報も取得
			if (!isMenuFormation && sdb.sortieData.playAreaID.isValidAreaID && 0 < sdb.joinOpenEventData.EventID) {
				int eventID = sdb.joinOpenEventData.EventID;
				string areaID = sdb.sortieData.playAreaID.areaID;
				yield return StartCoroutine(Co_RequestNet(new NetClosetGetEquipEffectList(eventID, areaID)));

				// エクスキューション値を適用し再計算
				for (int ii = 0; ii < cdb.GetDataNum_(); ii++) {
					CharacterData charaData = cdb.GetDataByIndex_(ii);
					charaData.status.ApplyEquipEffect(sdb.joinOpenEventData.EventID, NetState.serverTime);
				}
			}

			// チーム編成のページを初期設定
			CreateCharaData();
			CreateTeamData();

			SortieData sortieData = sdb.sortieData;
			frmView.SetAreaInfo((DyConst.QuestType)sdb.sortieData.playAreaID.questType,
				sdb.sortieData.playAreaID.worldIndex, sdb.sortieData.playAreaID.stageIndex, sdb.sortieData.playAreaID.areaIndex, sdb.sortieData.playAreaID.eventID);
			var filterKey = sdb.charaFilterKey;
			var sortKey = sdb.charaSortKey;
			var sortOrder = sdb.charaSortOrder;
			frmView.SetFilterSortKey(filterKey, sortKey, sortOrder);
			frmView.SetCharacterList(m_charaDataList, m_appliedCharaDataList);
			frmView.SetTeamList(m_teamData);
			frmView.SetFlagSearchFormation(sortieData.exceptTransition != UIAssetManager.Type.UNDEFINED);

			// The character list must finish rebuilding before the team is rebuilt at the saved
			// sdb.teamIndex; each step waits on isRefreshing.
			frmView.RebuildCharacter();
			while (frmView.isRefreshing) { yield return null; }

			frmView.RebuildTeam(sdb.teamIndex);
			while (frmView.isRefreshing) { yield return null; }

			frmView.RefreshTeam(frmView.currentTeamData, true);
			frmView.SetEnableBack(false);				// 戻るボタン
			frmView.SetEnableHome(isHome == false);		// ホームボタン
			frmView.onClickBack = null;
			LanbeTix.Singleton<IndicatorController>.Instance.Hide();
			LanbeTix.Singleton<IndicatorController>.Instance.HideTips();
			
			// チーム編成設定表示
			frmView.AppearMain(); while (frmView.isPlayTransition) { yield return null; }
			// 選択情報表示
			frmView.AppearSub(); while (frmView.isPlayTransition) { yield return null; }

			// 制限チームの場合強制選択
			frmView.SetTeamReleaseForceDecide(frmView.currentTeamData);
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// Team edits are sent before any panel leaves, so leaving by back or home also sends
			// changes.
			yield return StartCoroutine(Co_RequestNotifyChange());		// チーム編成情報の変更通知

			// メニュー制御
			if (DyScene.Instance != null) {
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				if (comMenu != null) {
					comMenu.onClickBack = null;
					comMenu.slideMgr.Leave();
				}
			}

			// Which panel animates out depends on isFormation; nothing animates when the screen is
			// not visible.
			if (isFormation) {
				if (IsVisible) {
					// 選択情報を非表示
					frmView.LeaveSub(); while (frmView.isPlayTransition) { yield return null; }
					// チーム編成設定を非表示
					frmView.LeaveMain(); while (frmView.isPlayTransition) { yield return null; }
				}
			} else {
				if (IsVisible) {
					// パートナー選択用チーム表示
					prtnerView.Leave(); while (prtnerView.isPlayTransition) { yield return null; }
				}
			}

			// バトル出発ボタンを降り終わるの待つ
			if (DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				// Waits for the common menu to finish sliding out before the transition ends.
				while (DyScene.Instance.CommonMenu4Menu.slideMgr.isShow) { yield return null; }
			}
		}

		//====================================================
		// private
		//====================================================
		/// <summary>
		/// チーム情報の変更をサーバーへ通知.
		/// </summary>
		/// <returns>The request notify change.</returns>
		private IEnumerator Co_RequestNotifyChange()
		{
			// Character quests send no team changes but still save the team index below. Each team
			// is compared with its saved copy, and unchanged ones are skipped unless
			// m_isReturnEdit forces a resend. A successful send copies the new team into the saved
			// one.
			if (!isCharacterQuest) {
				// チーム編成内容が変更されているか.
				foreach (KeyValuePair<int, TeamData> kvp in m_prevTeamDataList)
				{
					TeamData prevTeam = kvp.Value;
					TeamData nextTeam = m_nextTeamDataList[kvp.Key];

					if (prevTeam.Equals(nextTeam) && !m_isReturnEdit) { continue; }

					// リクエスト開始
					var net = new NetFormationRegistTeam();
					net.reqTeamNo = nextTeam.no;
					net.reqLeaderPosition = nextTeam.leaderPosition;
					for (int i = 0; i < nextTeam.GetPositionNum(); i++)
					{
						net.SetCharacter(i, nextTeam.GetCharacterID(i), nextTeam.GetMotionID(i));
					}
					net.SetTeamData(nextTeam.teamName, nextTeam.releaseFlag, nextTeam.backgroundID);

					yield return StartCoroutine(Co_RequestNet(net));

					// On failure the coroutine ends at once, leaving m_isReturnEdit set and the
					// team index unsaved; teams already sent stay updated.
					if (isLatestRequestNetSuccess == true)
						nextTeam.CopyTo(prevTeam);
					else
						//エラーチェック、エラー時はループ抜けて戻る
						yield break;
				}

				// Retry無しリクエスト完了
				m_isReturnEdit = false;
			}

			// 次回起動時のチームINDEX
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			// Stores the current team index and saves it, so the next entry rebuilds at that team.
			sdb.teamIndex = frmView.currentTeamIdx;
			sdb.SaveOperationInfo();
		}

		private IEnumerator Co_RebuildPartner()
		{
			// Hands the current partner list to the view and waits for its rebuild.
			prtnerView.SetPartnerDataList(m_partnerDataList);
			prtnerView.Rebuild(); while (prtnerView.isRefreshing) { yield return null; }
		}

		protected override IEnumerator Co_ApplyCharaFilterSort(
			DataConst.FilterKey _filterKey,
			DataConst.SortKey _sortKey,
			DataConst.SortOrder _sortOrder
			)
		{
			// Filters from m_charaDataList into m_appliedCharaDataList, then sorts that list;
			// touch stays locked until the character rebuild finishes.
			yield return StartCoroutine(base.Co_ApplyCharaFilterSort(_filterKey, _sortKey, _sortOrder));

			// ページをロック
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);

			DataUtility.FilterDataList(_filterKey, m_charaDataList, m_appliedCharaDataList);
			DataUtility.SortDataList(_sortKey, _sortOrder, m_appliedCharaDataList);

			frmView.SetFilterSortKey(_filterKey, _sortKey, _sortOrder);
			frmView.SetCharacterList(m_charaDataList, m_appliedCharaDataList);
			frmView.RebuildCharacter();
			while (frmView.isRefreshing) {
				yield return null;
			}

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, true);
		}

		/// <summary>
		/// Locks input, closes any open character detail and sends team edits. It then chooses
		/// between the partner panel and going straight to the decide-partner step.
		/// </summary>
		private IEnumerator Co_DecideFormation()
		{
			// ページをロック
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);
			
			// 出撃メンバー選出後、必ずキャラクターの詳細ポップアップ、パッシブスキル詳細ポップアップ、解除条件ポップアップを閉じる
			// （表示中にサーバーエラー発生で処理中断した場合に、TransitionSchoolの「帰還」チェックがスルーされて、PrevMenuエラーとなるのを回避）
			frmView.SelectCharaDetail(null);
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);

			// 有無を問わず、サポートパートナーは必ずリクエスト、レスポンスを実施
			// （クエスト開始後、メンバー未変更による駆け付け採用にはリクエスト、レスポンスが必須のため）
			yield return StartCoroutine(Co_RequestNotifyChange());

			// 以下のいずれかの場合は、サポートパートナー選出画面を表示しない
			if (!TutorialManager.IsValid && !isSkipSupporter) {
				SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;

				NetFriendGetBattlePartnerList net = new NetFriendGetBattlePartnerList();
				yield return StartCoroutine(Co_RequestNet(net));
				if (isLatestRequestNetSuccess) {
					m_partnerDataList.Clear();
					m_partnerDataList.AddRange(net.retPartnerList);
					// エクスキューション値を適用し再計算
					for (int ii = 0; ii < m_partnerDataList.Count; ii++) {
						CharacterStatusData status = m_partnerDataList[ii].characterStatus;
						// Each partner gets the current throttle value and, when an event is
						// joined, its equip effects, matching how owned characters were set up.
						status.netArousalCoef = m_fullThorottleValue;
						if (0 < sdb.joinOpenEventData.EventID) {
							status.ApplyEquipEffect(sdb.joinOpenEventData.EventID, NetState.serverTime);
						}
					}

					// フレンド登録 or サポートキャラ許可設定 される場合は、サポートパートナー選出画面へ遷移する
					if (0 < m_partnerDataList.Count) {
						// サポートパートナー選出画面へ遷移
						StartCoroutine(Co_TransitionFormationToPartner());
					} else {
						// 遷移スキップ、クエスト開始画面表示チェックへ
						OnClick_DecidePartner();
					}
				}
			} else {
				// 遷移スキップ、クエスト開始画面表示チェックへ
				OnClick_DecidePartner();
			}
		}

		/// <summary>
		/// Refreshes conditions and redraws the formation view. It then checks each filled slot
		/// except the supporter's, going to the cure prompt or to Co_GoToShooter.
		/// </summary>
		private IEnumerator Co_DecidePartner()
		{
			// ページをロック
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);
			
			// 設定されたサポートキャラによってステータスに覚醒効果が発動されるため
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));

			frmView.RefreshCharaUI();
			frmView.RefreshTeamUI();
			frmView.RefreshCurrentTeamParam();
			frmView.RefreshEffectInfo();

			bool isExistDown = false;
			var teamData = frmView.currentTeamData;
			if (teamData != null) {
				for (int ii = 0; ii < teamData.GetPositionNum(); ii++) {
					int charaID = teamData.GetCharacterID(ii);
					if (charaID != -1) {
						if (m_supporterPosition == ii) {
							// サポートキャラの場合は無視
							continue;
						}
						CharacterData charaData = GetCharacterData(charaID);
						// One member with isApraxiaCondition set or IsAttendance false is enough
						// to stop the scan and go to OnClick_CureTeam instead of starting.
						if (charaData.isApraxiaCondition || !charaData.IsAttendance) {
							isExistDown = true;
							break;
						}
					}
				}
			}

			if (isExistDown) {
				// ポップアップコールバック中なので、コルーチンスタートさせる
				OnClick_CureTeam();
			} else {
				// 不要時は開始画面へ遷移する
				StartCoroutine(Co_GoToShooter());
			}
		}

		/// <summary>
		/// Marks a battle as under way, closes the supporter window if open and writes the current
		/// team into SortieData. It then jumps to a reserved menu, runs a special event, or
		/// requests battle start.
		/// </summary>
		private IEnumerator Co_GoToShooter()
		{
			m_isGoShooter = true;

			TransitionRoot partnerPop = GetChild(UIAssetManager.Type.SupporterSettingWindow);
			if (partnerPop != null)
			{
				// 表示中の場合は終了させる
				TransitionRoot.PrevTransition();
				while (partnerPop != null && partnerPop.IsExecTransition) { yield return null; }
			}

			// ページをロック
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);

			CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Database>.Instance.chara;
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;
			TeamData teamData = frmView.currentTeamData;

			// 出撃データ更新
			sortieData.sortieCharaList.Clear();
			sortieData.leaderPositionIndex = teamData.leaderPosition;
			for (int ii = 0; ii < teamData.GetPositionNum(); ii++) {
				int characterID = teamData.GetCharacterID(ii);
				sortieData.sortieCharaList.Add(characterID);
			}
			sortieData.supporterPositionIndex = m_supporterPosition;
			sortieData.supporterData = prtnerView.GetPartnerData(m_supportUserID);
			sortieData.joinEventID = sdb.joinOpenEventData.EventID;

			// 例外対応：予約されたメニューがある場合はコールバックを実施していかない。
			if(sortieData.exceptTransition != UIAssetManager.Type.UNDEFINED)
			{
				GameManager.FadeOut(0.4f);
				DyScene.Instance.MenuTransition(sortieData.exceptTransition, false, null);
				sortieData.exceptTransition = UIAssetManager.Type.UNDEFINED;
				yield break;
			}
			
			bool isOK = true;
			// Enemy power-up values are reset and, for AP battles, loaded from the event boss
			// info; a failed request stops the flow here.
			sortieData.ClearEnemyPowerUp();
			if (sortieData.isAPBattle) {
				NetEventGetSpaBossInfo netEveInfo = new NetEventGetSpaBossInfo(sortieData.joinEventID);
				yield return StartCoroutine(Co_RequestNet(netEveInfo));
				isOK = isLatestRequestNetSuccess;
				if (isLatestRequestNetSuccess) { 
					sortieData.enemyHPUpValue = netEveInfo.retData.retZakoPowerRate_HP;
					sortieData.enemyAtkUpValue = netEveInfo.retData.retZakoPowerRate_Attack;
					sortieData.bossHPUpValue = netEveInfo.retData.retBossPowerRate_HP;
					sortieData.bossAtkUpValue = netEveInfo.retData.retBossPowerRate_Attack;
				}
			}

			if (isOK) {
				// バトル開始前スペシャルインベント処理チェック
				int beginEventID = sortieData.beginEventID;
				// A positive beginEventID runs the special event transition with the area ID
				// instead of a battle-start request, and is reset to -1 so it runs once.
				bool doBeginEvent = 0 < beginEventID;
				if (doBeginEvent) {
					// スペシャルイベントバージョンのクエスト開始指定
					if (DyScene.Instance.MenuBG.isShow) {
						DyScene.Instance.MenuBG.isShow = false;
					}

					GameManager.FadeOut( 0f );

					DyScene.Instance.MenuTransitionSpecialEvent(sortieData.beginEventID, sortieData.playAreaID.areaID);
					sortieData.beginEventID = -1;	// 1度利用したら破棄
				} else {
					// The lambda copies the result out; success calls callbackStartShooter, and
					// failure sends the player home through callbackTransition.
					bool isSuccess = true;
					yield return StartCoroutine(Co_RequestBattleStart(
						(bool ret) => {
							isSuccess = ret;
						}
					));

					if (isSuccess) {
						callbackStartShooter();
					} else {
						// エラーメッセージ表示し学校へ戻す
						callbackTransition(UIAssetManager.Type.Home);
					}
				}
			}
		}

		private IEnumerator Co_TransitionFormationToPartner()
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);

			yield return StartCoroutine(Co_RebuildPartner());

			frmView.SetEnableBack(isHome == false);		// 戻るボタン
			frmView.SetEnableHome(isHome == false);		// ホームボタン
			frmView.onClickBack = OnClick_BackPartner;

			// パートナーパネルを表示させる
			prtnerView.AppearFromFormation(); while (prtnerView.isPlayTransition) { yield return null; }

			// メニュー制御
			if (DyScene.Instance != null) {
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				if (comMenu != null) {
					comMenu.onClickBack = OnClick_BackPartner;
				}
			}

			isFormation = false;

			// 調整フェーズ
			if (isHome && !isMenuFormation && DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
				SortieData sortieData = sdb.sortieData;
				// On the partner panel, back is enabled for any PickUpEvent quest from home,
				// unlike the event-ID rule used on the formation panel.
				if (sortieData.playAreaID.questType == (int)DyConst.QuestType.PickUpEvent) {
					DyScene.Instance.CommonMenu4Menu.isEnableBackButton = true;
				}
			}

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, true);
		}

		/// <summary>
		/// Returns to the formation panel. It reapplies the view's current filter and sort, and
		/// rebuilds characters and the team at the current index before the partner panel leaves.
		/// </summary>
		private IEnumerator Co_TransitionPartnerToFormation()
		{
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);

			// メニュー制御
			if (isHome && !isMenuFormation && DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
				SortieData sortieData = sdb.sortieData;
				if (sortieData.playAreaID.questType == (int)DyConst.QuestType.PickUpEvent &&
					sortieData.playAreaID.eventID == 1001) {
					bool isEnable = sortieData.exceptTransition != UIAssetManager.Type.UNDEFINED;
					DyScene.Instance.CommonMenu4Menu.isEnableBackButton = isEnable;
				}
			}

			// キャラ一覧にフィルタと検索を再適用させる
			frmView.SetFilterSortKey(frmView.currentFilterKey, frmView.currentSortKey, frmView.currentSortOrder);
			frmView.SetCharacterList(m_charaDataList, m_appliedCharaDataList);
			frmView.SetTeamList(m_teamData);
			// キャラクター、チーム情報リビルド
			frmView.RebuildCharacter(); while (frmView.isRefreshing) { yield return null; }
			frmView.RebuildTeam(frmView.currentTeamIdx); while (frmView.isRefreshing) { yield return null; }
			// UI更新
			frmView.RefreshTeam(frmView.currentTeamData, false);
			frmView.SetEnableBack(false);				// 戻るボタン
			frmView.SetEnableHome(isHome == false);		// ホームボタン
			frmView.onClickBack = null;

			prtnerView.LeaveToFormation(); while (prtnerView.isPlayTransition) { yield return null; }

			// Restores isFormation, then rebinds the menu back to OnClick_BackFormation.
			isFormation = true;

			// メニュー制御
			if (DyScene.Instance != null) {
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				if (comMenu != null) {
					comMenu.onClickBack = OnClick_BackFormation;
				}
			}

			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, true);
		}

		private IEnumerator Co_PartnerReload()
		{
			// Refreshes partner candidates the same way as Co_DecideFormation and rebuilds the
			// panel; input is unlocked only after a successful fetch.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);

			NetFriendGetBattlePartnerList net = new NetFriendGetBattlePartnerList();
			yield return StartCoroutine(Co_RequestNet(net));
			if (isLatestRequestNetSuccess) {
				SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;

				m_partnerDataList.Clear();
				m_partnerDataList.AddRange(net.retPartnerList);
				// エクスキューション値を適用し再計算
				for (int ii = 0; ii < m_partnerDataList.Count; ii++) {
					CharacterStatusData status = m_partnerDataList[ii].characterStatus;
					status.netArousalCoef = m_fullThorottleValue;
					if (0 < sdb.joinOpenEventData.EventID) {
						status.ApplyEquipEffect(sdb.joinOpenEventData.EventID, NetState.serverTime);
					}
				}

				yield return StartCoroutine(Co_RebuildPartner());

				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, true);
			}
		}

		private IEnumerator Co_OnClickPartner(int _userID)
		{
			// While the player manager is loading, input is locked and the indicator shown until
			// loading ends.
			if (playerManager != null && playerManager.IsLoading) {
				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, false);
				LanbeTix.Singleton<IndicatorController>.Instance.Show();

				// パートナー読み込みが終わるまで待つ
				while (playerManager.IsLoading) { yield return null; }
				LanbeTix.Singleton<IndicatorController>.Instance.Hide();

				LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.EnableApply.Common, true);
			}

			// Remembers the chosen user; the slot is set later by the window's decide callback.
			m_supportUserID = _userID;

			// The window reads its settings from static configStatus, so it is cleared and
			// refilled before each open.
			SupporterSettingWindow.configStatus.Clear();
			SupporterSettingWindow.configStatus.dyPlayerMgr = playerManager;
			SupporterSettingWindow.configStatus.teamData = frmView.currentTeamData;
			SupporterSettingWindow.configStatus.charaDataList = m_charaDataList;
			SupporterSettingWindow.configStatus.supporterData = prtnerView.GetPartnerData(_userID);
			SupporterSettingWindow.configStatus.onClickDecide = OnClick_DecideSupporterSettingWindow;
			SupporterSettingWindow.configStatus.onClickCancel = OnClick_CancelSupporterSettingWindow;
			TransitionRoot.ChangeChildOverTransition(UIAssetManager.Type.SupporterSettingWindow, null, true);
		}

		/// <summary>
		/// Linear search of the switcher's child menus by transition name; returns null if none
		/// matches.
		/// </summary>
		private TransitionRoot GetChild(UIAssetManager.Type _transName)
		{
			for (int i = 0; i < switcher.childMenus.Count; i++) {
				var child = switcher.childMenus[i];
				if (child.transitionName == _transName) { return child; }
			}
			return null;
		}
		//====================================================
		// システムコールバック
		//====================================================
		/// <summary>
		/// クエスト開始ボタン指示.
		/// </summary>
		public override void OnClick_DecideFormation()
		{
			StartCoroutine(Co_DecideFormation());
		}
		/// <summary>
		/// 編成決定ボタン指示.
		/// </summary>
		public void OnClick_DecidePartner()
		{
			StartCoroutine(Co_DecidePartner());
		}
		/// <summary>
		/// パートナーリロードボタン.
		/// </summary>
		public void OnClick_ReloadPartner()
		{
			StartCoroutine(Co_PartnerReload());
		}

		/// <summary>
		/// パートナーへ選択.
		/// </summary>
		/// <param name="_userID">User ID.</param>
		public void OnClick_Partner(int _userID)
		{
			StartCoroutine(Co_OnClickPartner(_userID));
		}

		private void OnClick_DecideSupporterSettingWindow(SupporterSettingWindow _window)
		{
			// Stores the slot picked in the window and reruns the decide-partner step with it.
			m_supporterPosition = _window.supporterPosition;
			StartCoroutine(Co_DecidePartner());
		}
		
		private void OnClick_CancelSupporterSettingWindow(SupporterSettingWindow _window)
		{
			// Cancelling drops both the chosen user and slot, then closes the window only if it is
			// still a child.
			m_supportUserID = -1;
			m_supporterPosition = -1;
			TransitionRoot winPartner = GetChild(UIAssetManager.Type.SupporterSettingWindow);
			if (winPartner != null)
			{
				TransitionRoot.PrevTransition();
			}
		}

		private void Callback_StartShooter()
		{
			// Sets the flag before exiting so ExecuteEnd sees it and starts the shooter; the
			// switcher exits when present, otherwise this screen does.
			isCallShooter = true;
			if (switcher != null)
			{
				switcher.ExitTransition();
			}
			else
			{
				ExitTransition();
			}
		}

		private void Callback_Transition(UIAssetManager.Type _transition)
		{
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Home, true, null);
		}

		public void OnClick_BackFormation()
		{
			// Unbinds the common menu's back before stepping back through the scene; without a
			// scene instance the parent transition is used instead.
			if (DyScene.Instance != null)
			{
				if (DyScene.Instance.CommonMenu4Menu != null)
				{
					DyScene.Instance.CommonMenu4Menu.onClickBack = null;
				}
				DyScene.Instance.PrevTransition();
			}
			else
			{
				TransitionRoot.PrevTransitionParent();
			}
		}

		public void OnClick_BackPartner()
		{
			// Unbinds the menu back, then returns to the formation panel, where
			// Co_TransitionPartnerToFormation binds OnClick_BackFormation again.
			if (DyScene.Instance != null && DyScene.Instance.CommonMenu4Menu != null) {
				DyScene.Instance.CommonMenu4Menu.onClickBack = null;
			}

			StartCoroutine(Co_TransitionPartnerToFormation());
		}

		public override void OnClick_ReturnSchool()
		{
			// Clears the reserved return menu before going home; nothing further happens if
			// callbackTransition is not yet bound.
			SchoolDatabase sdb = LanbeTix.SingletonBehaviour<Database>.Instance.school;
			sdb.ClearReturnMenuFromShooter();

			// FormationBaseで登録されたコールバック関数を実行
			if (callbackTransition != null)
			{
				callbackTransition(UIAssetManager.Type.Home);
			}
		}
	}
}
