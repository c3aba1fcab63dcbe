/*
 * Runs the PVP locker room through the dynamic menu lifecycle. Setup routes the view's button
 * events to the handlers here. Start fetches event data, loads the pvp message bank and the
 * open-event assets, picks and preloads the talk script, and builds the character status data. The
 * entry transition uses the sound settings and talk script prepared in start, then runs the
 * treasure and info windows in the background. The AP recover flow asks the server for an opponent
 * count, confirms with the user when there are none, opens the recover popup and refreshes the
 * view after a successful recovery.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LandeLor.Net;
using System;
using LanbeTix;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// ロッカールーム
	/// </summary>
	public class LockerRoom : BaseMenu
	{
		#region フィールド＆プロパティー
		/// <summary>
		/// Assigned in ExecuteStart from the open-event assets. ExecuteEntryTransition reads it, so
		/// start must finish before entry.
		/// </summary>
		private OpenEventSoundSetting	m_sound_settings;
		private eNetResult m_e_netresult_on_menu_start;
		private NetPvpAnteRoom mAnteRoomData { get; set; }
		private LockerRoomView m_myView;
		/// <summary>
		/// Casts the base menu view on first use and caches it. It stays null if the view is not a
		/// LockerRoomView.
		/// </summary>
		private LockerRoomView myView{
			get{
				if (m_myView == null) {
					m_myView = m_menuView as LockerRoomView;
				}
				return m_myView;
			}
		}
		/// <summary>
		/// Created in ExecuteStart. Co_RequestGetOpponentNum reads each member's status total from
		/// it.
		/// </summary>
		private PvpCharacterStatusMaking m_statusMaking;
		#endregion

		#region ネット出来事完了の通知
		private enum eNetResult
		{
			None = 0,
			Working,
			Success,
			Fail,
		}

		#endregion

		#region ダイナミックメニューのライフサイクル

		/// <summary>
		/// 準備
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			yield return base.StartCoroutine(base.ExecuteSetup());

			// Each view event is routed to one of the handlers below.
			myView.onClick_SystemPopup = OnClickSystemPopup;
			myView.onClick_EntrySelect = OnClickEntry;
			myView.onClick_ApRecover = OnClickApRecover;
			myView.onClick_DetailView = OnClickDetail;
			myView.onClick_GotoExchange = OnClickGotoExchange;
			myView.onClick_Camera = OnClickCameraView;
			myView.onNotifyApRecovered = OnNotifyApRecovered;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			yield return base.StartCoroutine(base.ExecuteStart());

			var pdb = Database.Instance.pvp;

			yield return base.StartCoroutine( Co_RequestNet( new NetEventGetEvent( NetEventGetEvent.SceneType.PvP)));


			// PVPメッセージロード
			if (!Singleton<MessageManager>.Instance.IsExistBank("pvp"))
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.pvp);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
				{
					yield return null;
				}
			}

			// オープンイベント共通アセット取得
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart( pdb.joinedEventID, (OpenEventSettingAssetManager.openEventSettingAssets s) =>
				{
					assets = s;
				});
			// Yields one frame at a time until the load callback has delivered the asset set.
			while( assets == null )
			{
				yield return null;
			}
			
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

			// トーク再生管理モジュールセットアップ
			yield return base.StartCoroutine(Co_TalkEventLoad());

			// パラメータ生成
			m_statusMaking = new PvpCharacterStatusMaking ();
			m_statusMaking.Create (false);

		}

		/// <summary>
		/// 入場トランジション
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// BGMをかける
			var bgmSetting = m_sound_settings.GetSoundSetting("BGM_LockerRoom");
			if (bgmSetting != null)
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}

			
			// スクリプト開始
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			// The talk manager is unpaused before the normal talk starts.
			DyScene.Instance.TalkManager.IsPause = false;
			talkMgr.ExecuteNormalTalk();
		
			GameManager.FadeIn(0.4f);

			//データをもとにリフレッシュする
			myView.Refresh ();

			yield return base.StartCoroutine( base.ExecuteEntryTransition() );

			//ダイナミックメニュー側で情報ウィンドウを開くのでインジケータをここで操作する。
			Singleton<IndicatorController>.Instance.HideTips();
			
			// Started without being awaited, so the entry transition returns while the treasure
			// and notification windows run.
			base.StartCoroutine(Co_StartExecute());

		}

		/// <summary>
		/// 終了トランジション
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			yield return base.StartCoroutine(base.ExecuteExitTransition());

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			// The talk script is finished only after the base exit transition has completed.
			yield return talkMgr.FinishScript();
		}

		/// <summary>
		/// スクリプト開始前実行メソッド
		/// </summary>
		IEnumerator Co_StartExecute()
		{
			var pdb = Database.Instance.pvp;

			// Touch application is switched off while the treasure check runs and restored
			// afterwards.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;

			yield return base.StartCoroutine( TreasureWindow.Co_TryTreasure( TreasureWindow.ExecuteMode.Pvp, pdb.joinedEventID, (NetConst.ReturnCode _returnnCode) => { returnCode = _returnnCode; } ) );

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

			// Starts only after the treasure window is done, so the two windows never overlap.
			StartCoroutine( Co_NotifyEventInfo() );
		}

		IEnumerator Co_NotifyEventInfo()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			bool doneNotifyInfo = false;
			NotifyInfoWindow.TryNotify(() => { doneNotifyInfo = true; });
			while (!doneNotifyInfo) yield return null;

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		private IEnumerator Co_TalkEventLoad()
		{
			Singleton<IndicatorController>.Instance.Show();
			var sdb = Database.Instance.school;
			var pdb = Database.Instance.pvp;
		
			// ロードするスクリプトを選択する
			var group = new DyGroupSetting.GroupState();
			// Sized to the larger of the two arrays because this list is reused for both the
			// normal talk and the tap-event candidates.
			var edList = new List<SchoolEventData>(Mathf.Max(sdb.normalTalkPvpData.Length, sdb.commuMultiPvpData.Length));

			// When fallCharaID is set, the group is that single character, and the talk is picked
			// at random among the active-event entries.
			if (0 <= pdb.fallCharaID)
			{
				// リーダー限定トークで落下キャラがリーダーになった場合
				group.Member.Add(pdb.fallCharaID);
				group.Panel = DyGroupSetting.GroupState.PanelType.ActiveEvent;
				
				for (int i = 0; i < sdb.normalTalkPvpData.Length; ++i)
				{
					SchoolEventData ed = sdb.normalTalkPvpData[i];
					if (ed.IsActiveEventType())
					{
						edList.Add(ed);
					}
				}
				
				var evData = edList[UnityEngine.Random.Range(0, edList.Count)];
				group.SetEventID(evData.ID);
				group.Place = evData.place;
			}
			else
			{
				CharacterDatabase cdb = Database.Instance.chara;
				CharacterData cd = null;
				
				// The leader is added first if attending. The member loop then skips absent
				// characters and the leader, so no ID appears twice.
				cd = cdb.GetData_(pdb.lockerRoomStatus.leaderCharaID);
				if (cd.IsAttendance)
				{
					group.Member.Add(pdb.lockerRoomStatus.leaderCharaID);
				}
				
				for (int i = 0; i < pdb.lockerRoomStatus.memberList.Count; ++i)
				{
					int chara = pdb.lockerRoomStatus.memberList[i];
					cd = cdb.GetData_(chara);
					if (!cd.IsAttendance)
					{
						continue;
					}
					if (chara == pdb.lockerRoomStatus.leaderCharaID)
					{
						// 重複チェック
						continue;
					}
					group.Member.Add(chara);
				}
				
				// latestBattleResult 1 selects the win talks, 2 the lose talks, and any other
				// value the normal talks.
				SchoolEventData.eEventType eType = SchoolEventData.eEventType.PvPNormal;
				if (pdb.userStatus.latestBattleResult == 1)
				{
					eType = SchoolEventData.eEventType.PvPWin;
				}
				else if (pdb.userStatus.latestBattleResult == 2)
				{
					eType = SchoolEventData.eEventType.PvPLose;
				}
				
				int prio = -1;
				// The scan stops at the first entry whose priority is below the last match. For
				// example, if entries with priorities 5, 5 and 3 all match, only the two 5s become
				// candidates. Entries that fail to match before the first hit do not stop the
				// scan, since prio starts at -1.
				for (int i = 0; i < sdb.normalTalkPvpData.Length; ++i)
				{
					SchoolEventData edNT = sdb.normalTalkPvpData[i];
					if (prio > edNT.priority)
					{
						break;
					}
					// eventType is treated as a bit mask. An entry stays only if it shares a bit
					// with eType.
					if (0 == (edNT.termsTrigger.eventType & eType))
					{
						continue;
					}
					if (!edNT.IsMatchGroup(cdb, group, true))
					{
						continue;
					}
					edList.Add(edNT);
					prio = edNT.priority;
				}
				
				var evData = edList[UnityEngine.Random.Range(0, edList.Count)];
				group.SetEventID(evData.ID);
				group.Place = evData.place;

				// Unless the chosen talk disables tap events, each member may get a tap event,
				// drawn from the matching commuMultiPvpData entries.
				if (!evData.isDisableTapEvent)
				{
					// リーダー選択イベント抽選
					edList.Clear();
					for (int i = 0; i < sdb.commuMultiPvpData.Length; ++i)
					{
						SchoolEventData edCM = sdb.commuMultiPvpData[i];
						if (0 == (edCM.termsTrigger.eventType & eType))
						{
							continue;
						}
						if (!edCM.IsMatchGroup(cdb, group, false))
						{
							continue;
						}
						edList.Add(edCM);
					}
					if (0 < edList.Count)
					{
						// Parallel to Member. A slot stays 0 when no entry names that member.
						group.EventSubID = new int[group.Member.Count];
						List<SchoolEventData> hitCM = new List<SchoolEventData>(edList.Count);
						for (int me = 0; me < group.Member.Count; ++me)
						{
							hitCM.Clear();
							prio = -1;
							// Member IDs go through CharacterLoader.GetOriginalCharaId before
							// being compared with mainCharacterList.
							var chara = (Character.Enum)CharacterLoader.GetOriginalCharaId(group.Member[me]);
							
							for (int hl = 0; hl < edList.Count; ++hl)
							{
								SchoolEventData ed = edList[hl];
								// Uses the same priority cutoff as above, reset for each member,
								// so a member's draw is limited to its highest-priority hits.
								if (prio > ed.priority)
								{
									break;
								}
								if (ed.mainCharacterList.Contains(chara))
								{
									hitCM.Add(ed);
									prio = ed.priority;
								}
							}
							if (0 < hitCM.Count)
							{
								var selectEd = hitCM[UnityEngine.Random.Range(0, hitCM.Count)];
								group.EventSubID[me] = selectEd.ID;
							}
						}
					}
				}
			}
			
			// スクリプト先読み開始
			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.StartPvpTalk(group, false);
			// Yields until the talk manager has finished loading the selected script. The
			// indicator shown at the start stays up until then.
			while (talkMgr.IsLoadingScript())
			{
				yield return null;
			}
			Singleton<IndicatorController>.Instance.Hide();
		}


		#endregion

		#region コルーチンメソッド

		/// <summary>
		/// 委譲 Apを回復した
		/// </summary>
		private IEnumerator Co_ApRecovered()
		{
			var pdb = Database.Instance.pvp;

			// 情報更新
			var netAnteRoom = new NetPvpAnteRoom(pdb.joinedEventID);
			// Reloads the ante room data. On failure the view is left unrefreshed.
			yield return base.StartCoroutine( Co_RequestNet( netAnteRoom ) );

			if( !isLatestRequestNetSuccess )
			{
				yield break;
			}

			//データをもとにリフレッシュする
			myView.Refresh ();

			// The coroutine ends only once the view has finished refreshing.
			while (myView.isRefreshing_) {
				yield return null;
			}
		}

		private IEnumerator Co_RequestGetOpponentNum( Action<int> _callback )
		{
			var pdb = Database.Instance.pvp;
			PvpPlayData playData = pdb.playData;

			var netGetOpponentNum = new NetPvpGetOpponentNum(pdb.joinedEventID);
			// Each player member is sent with its character ID and its total status without
			// skills, taken from m_statusMaking.
			for (int i = 0; i < playData.playerMemberList.Count; ++i)
			{
				CharacterData charaData = playData.playerMemberList[i];

				PvpCharacterData data = m_statusMaking.GetCharacterData (charaData.id);
				netGetOpponentNum.AddCharacter (data.characterId ,data.totalStatusNoSkill );
			}

			yield return base.StartCoroutine( Co_RequestNet( netGetOpponentNum ) );

			if( !isLatestRequestNetSuccess )
			{
				// A failed request reports 0, which Co_ConfirmRecover handles the same as having
				// no opponents.
				if (null != _callback) _callback (0);
				yield break;
			}

			_callback (netGetOpponentNum.retRivalNum);
		}

		#endregion

		#region コールバックメソッド

		//スタミナ回復したことを View に通知する
		public void OnNotifyApRecovered()
		{
			StartCoroutine (Co_ApRecovered ());
		}

		/// <summary>
		/// 委譲 システムポップアップ表示です。
		/// </summary>
		public void OnClickSystemPopup(string _string_id)
		{
			open_evnet_system_popup(_string_id, null);
		}

		/// <summary>
		/// 委譲 リーダー編成ページ
		/// </summary>
		public void OnClickDetail()
		{
			var pdb = Database.Instance.pvp;

			// Opens the detail menu with the joined event ID and two zero longs as arguments.
			DyScene.Instance.MenuTransition(
				UIAssetManager.Type.PvpDetail,
				true,
				new object[] {
					pdb.joinedEventID
					,0L
					,0L
				});
		}

		/// <summary>
		/// 委譲 卵交換所へ
		/// </summary>
		public void OnClickGotoExchange()
		{
			DyScene.Instance.MenuTransition(
				UIAssetManager.Type.ShopPtRoot
				,true
				,null);
		}

		/// <summary>
		/// 委譲 カメラビュー切り替え
		/// </summary>
		public void OnClickCameraView()
		{
		}

		/// <summary>
		/// バトル確認ウィンドウ
		/// </summary>
		private IEnumerator Co_BattleConfirmPopup(int _cost, int _ap, Action<bool> _callback)
		{
			string message_text_id = null;
			string msg = null;
			bool isYes = false;

			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("pvp");
			message_text_id = "boss_battle_confirm";
			// If the bank is missing, the coroutine ends without invoking the callback, so the
			// caller keeps its default.
			if (null == msgBank) yield break;

			msg = msgBank.GetMessageByLabel(message_text_id, 0);
			// The cost is formatted into the message, so "{0}" in the text becomes, for example,
			// 30.
			msg = string.Format(msg, _cost);

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty, msg);
			// Each handler clears itself so it acts once. The answer is Yes only for button index
			// 1, the second button, which is labelled Yes. The callback fires on close.
			sysPop.onClick = (int _idx) =>
			{
				sysPop.onClick = null;
				isYes = (1 == _idx);
			};
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				if (null != _callback) _callback(isYes);
			};

			sysPop.Open();
			while (sysPop.visible) yield return null;
		}

		/// <summary>
		/// 対戦相手存在しない回復確認ウィンドウ
		/// </summary>
		private IEnumerator Co_NotRivalRecoverConfirmPopup(Action<bool> _callback)
		{
			string title_text_id = null;
			string message_text_id = null;

			title_text_id = "pvp_not_exist_rival";
			message_text_id = "pvp_not_exist_rival_recover_kakunin";

			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("pvp");
			// Same flow as the battle popup, with a title. No callback fires if the bank is
			// absent.
			if (null == msgBank) yield break;

			string msg = msgBank.GetMessageByLabel(message_text_id, 0);
			string titleMsg = msgBank.GetMessageByLabel(title_text_id, 0);
			bool isYes = false;

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(titleMsg, msg);
			sysPop.onClick = (int _idx) =>
			{
				sysPop.onClick = null;
				isYes = (1 == _idx);
			};
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				if (null != _callback) _callback(isYes);
			};

			sysPop.Open();
			while (sysPop.visible) yield return null;
		}

		/// <summary>
		/// バトル開始チェック処理
		/// </summary>
		private IEnumerator Co_ClickBattle(int _cost, int _ap)
		{
			int index = 0;
			// Always forwards index 0, straight to the formation transition.
			OnClick_Area (index);
			yield break;
		}

		/// <summary>
		/// 委譲 エントリー選択操作
		/// </summary>
		public void OnClickEntry(int _cost, int _ap)
		{
			StartCoroutine(Co_ClickBattle(_cost, _ap));
		}

		/// <summary>
		/// Apの回復処理
		/// </summary>
		private IEnumerator Co_ClickApRecover()
		{
			var pdb = SingletonBehaviour<Database>.Instance.pvp;

			// A new popup component is added to this object on each request. The loop polls its
			// visibility until it closes.
			RecoverPopupWindow recover_popup = this.gameObject.AddComponent<RecoverPopupWindow>();
			recover_popup.mRecoverType = RecoverPopupWindow.RecoverType.RecoverAp4Pvp;
			recover_popup.EventId = pdb.joinedEventID;
			recover_popup.Open();
			while (recover_popup.mVisible)
			{
				yield return null;
			}

			if(recover_popup.isSuccess)
			{
				// After a successful recovery, the server data is reloaded and the view refreshed.
				yield return base.StartCoroutine(Co_ApRecovered());
			}
			else if(recover_popup.mFailedType == RecoverPopupWindow.FailedType.EventEnd){
				
			}
		}

		private IEnumerator Co_ConfirmRecover()
		{
			// Defaults to recovering. Only an opponent count of zero or less asks the user first.
			bool isRecover = true;
			int oppenentNum = 0;

			yield return base.StartCoroutine (Co_RequestGetOpponentNum ((int ret)=>{
				oppenentNum = ret;
			} ));

			if (0 >= oppenentNum) 
			{
				// 対戦相手0の場合確認ポップアップ出す
				yield return base.StartCoroutine(Co_NotRivalRecoverConfirmPopup((bool ret)=>{
					isRecover = ret;
				} ));
			}

			if (isRecover) {
				// Apの回復
				yield return base.StartCoroutine (Co_ClickApRecover ());
			}
		}

		/// <summary>
		/// 委譲 Ap回復
		/// </summary>
		public void OnClickApRecover()
		{
			StartCoroutine(Co_ConfirmRecover());
		}

		/// <summary>
		/// 委譲 ボタンエリア
		/// </summary>
		public void OnClick_Area(int _index)
		{
			var pdb = Database.Instance.pvp;
			// Play data is cleared before entering formation. This menu's transitionName is
			// recorded via SetReturnMenuFromShooter.
			pdb.playData.Clear();

			var sdb = SingletonBehaviour<Database>.Instance.school;
			sdb.SetReturnMenuFromShooter(this.transitionName, null);

			DyScene.Instance.MenuTransition(
				UIAssetManager.Type.Formation,
				true,
				new object[] { FormationSwitcher.FormationMode.PvP }
			);
		}

		#endregion
	}

} // namespace LandeLor.Game.Dy.Pvp
