/*
 * Drives the event root menu through its lifecycle. The start routine launches a network coroutine
 * in parallel with the base start, loads the event message bank if needed, and loads the event's
 * setting assets. The entry transition waits for that network result before filling the view, and
 * when the RPG info reports a first boss encounter it plays an encounter sequence before the
 * common menu slides in and BGM starts. After entry, a follow-up coroutine runs the treasure flow,
 * refetches RPG info if treasure was handled, then shows notices and marks the menu ready so
 * execute buttons respond. Button handlers route to other menus through MenuTransition, passing
 * the fetched RPG info or boss data as transition arguments, and the exit transition releases the
 * sound and menu settings loaded at start.
 */
using UnityEngine;
using System.Collections;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// 夏祭り: ルートメニュー
	/// </summary>
	public class RootMenu : BaseMenu
	{
		// -----------------------------------------
		// Protected varis

		/// <summary>
		/// 無いはずだが念のため
		/// </summary>
		private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

		/// <summary>
		/// メニューパーツ設定
		/// </summary>
		private MenuSetting m_menuSetting = null;

		/// <summary>
		/// サウンド設定.
		/// </summary>
		private OpenEventSoundSetting m_sound_settings = null;

		/// <summary>
		/// カスタマイズ情報
		/// </summary>
		private NetEventGetRPGInfo m_netInfo = null;


		/// <summary>
		/// ランキング情報
		/// </summary>
		private NetEventGetRanking m_netRank = null;

		/// <summary>
		/// 準備完了??
		/// </summary>
		private bool m_isReady = false;

		/// <summary>
		/// 自分のView(将来しけそう)
		/// </summary>
		private RootMenuView m_myView = null;
		// -------------------------------------------------
		/// <summary>
		/// 
		/// </summary>
		public RootMenu()
		{
			return;
		}
		// -------------------------------------------------
		/// <summary>
		/// 自分のビューぶっこ
		/// </summary>
		private RootMenuView myView
		{
			// Lazily casts the base menu view on first access and caches it; the result is null if
			// the view is absent or of another type.
			get
			{
				if(null == m_myView)
				{
					m_myView = m_menuView as RootMenuView;
				}
				return m_myView;
			}
		}

		// Protected Functions
		// ------------------------------------------------------------
		// セットアップルーチン

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine( base.ExecuteSetup() );
		}
		// ------------------------------------------------------------
		// 開始時ルーチン

		protected override IEnumerator ExecuteStart()
		{
			// 通信
			StartCoroutine(co_networking_on_menu_startup());

			// The network coroutine was started just before this and runs alongside the base
			// start; a Unity coroutine runs up to its first yield inside StartCoroutine, so the
			// result flag is already Working here.
			yield return StartCoroutine( base.ExecuteStart() );

			var sdb = Database.Instance.school;
			var joinEvData = sdb.joinOpenEventData;

			// Loads the event message sheet only when its bank is not already present, and holds
			// the start routine until loading ends.
			if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1141") == false)
			{
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1141);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) { yield return null; }
			}

			// サウンド設定.
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The load callback assigns assets and the loop below polls it each frame, so this
			// routine does not continue until the callback has run.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(joinEvData.EventID,
				(s) => { assets = s; });
			while (assets == null) { yield return null; }
			m_menuSetting = assets.GetAssetObject("MenuSetting") as MenuSetting;
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			// The extra sound effects registered here are unregistered in the exit transition,
			// pairing the two calls across the menu's lifetime.
			OpenEventSoundSetting.RegisterExtraSe(m_sound_settings);
		}
		// ------------------------------------------------------------
		// 入場スタッフ

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Cleared so execute buttons are ignored until Co_StartExecute finishes the treasure
			// and refetch steps.
			m_isReady = false;

			// 準備できるまで…
			while (m_e_netresult_on_menu_start == eNetResult.Working)
			{
				yield return null;
			}

			// The fade in happens whatever the network result; on Fail the rest of entry is
			// skipped and the view is left unfilled.
			GameManager.FadeIn(0.4f);

			if (m_e_netresult_on_menu_start == eNetResult.Success)
			{
				myView.menuSetting = m_menuSetting;

				myView.SetRankingInfo(m_netRank);
				myView.SetCustomInfo(m_netInfo);
				myView.Refresh();
				while (myView.isRefreshing_) { yield return null; }

				// 表示始める前に再生するか判定.
				bool bPlayEncount = false;
				bool bEncountRareBoss = false;
				// An encounter plays only when a boss area is named and the first-boss flag is not
				// None; for example Rare gives bPlayEncount true and bEncountRareBoss true, while
				// any other non-None flag gives an encounter with bEncountRareBoss false.
				if (m_netInfo.retBossArea.Length > 0 && m_netInfo.retFlagBossFirst != NetEventGetRPGInfo.BossFirstType.None)
				{
					bPlayEncount = true;
					bEncountRareBoss = (NetEventGetRPGInfo.BossFirstType.Rare == m_netInfo.retFlagBossFirst);
				}

				// 先に遷移音を鳴らしておく.
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");
				// Without an encounter, the common menu slides in and BGM starts before the main
				// appear; with one, both wait until the encounter animation ends.
				if (bPlayEncount == false)
				{
					// 通常スルーパターンならいつも通り.
					if (comMenu != null)
					{
						comMenu.slideMgr.Appear(null);
					}
					if (bgmSetting != null)
					{
						DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
					}
				}

				if (null != m_menuView)
				{
					this.m_menuView.AppearMain();
					// Polls each frame until the view's appear transition finishes, so the
					// encounter does not overlap it.
					for (; this.m_menuView.isPlayTransition; )
					{
						yield return null;
					}
				}

				// ボスとのエンカウント演出.
				if (bPlayEncount == true)
				{
					bool bEndPlay = false;
					m_myView.PlayEncountBoss(bEncountRareBoss, () => { bEndPlay = true; });

					// The sound plays alongside the encounter animation; the loop below waits only
					// on the PlayEncountBoss callback.
					OpenEventSoundSetting.Data seSetting = m_sound_settings.GetSoundSetting("Se_EncountRare");
					OpenEventSoundSetting.PlaySimple(m_sound_settings, seSetting);

					while (bEndPlay == false)
					{
						yield return null;
					}

					if (comMenu != null)
					{
						comMenu.slideMgr.Appear(null);
					}
					if (bgmSetting != null)
					{
						DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
					}
				}

				// Started without waiting, so entry returns while treasure handling, the refetch
				// and notices continue.
				StartCoroutine(Co_StartExecute());
			}
		}

		/// <summary>
		/// ルートメニューの退出スタッフ
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator ExecuteExitTransition()
		{
			// The common menu's back handler is cleared below so the back button cannot fire while
			// this menu leaves.
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;

			// (ボタンを触らせないように)
			comMenu.onClickBack = null;

			var nxtTrans = nextTransition;
			// PREV is resolved to the concrete transition so the switch below can match the real
			// destination.
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}

			// 正常に読み込んでいたらアウトトランジッシュンがある。
			if (m_e_netresult_on_menu_start == eNetResult.Success)
			{
				// コモンメニューから出ていくパターンか.
				bool bLeaveCommenu = false;
				// Only the battle, quest select and event detail destinations take the common menu
				// out, and battle also fades out; any other destination keeps the common menu on
				// screen.
				switch (nxtTrans)
				{
					// 直接バトルに飛ぶ場合はフェードアウトしとく.
					case UIAssetManager.Type.EvCmnApBattleMenu:
					GameManager.FadeOut(0.4f);
					bLeaveCommenu = true;
					break;

					case UIAssetManager.Type.QuestSelect:
					case UIAssetManager.Type.EventBigDetail:
					bLeaveCommenu = true;
					break;
				}

				if (bLeaveCommenu == true)
				{
					DyScene.Instance.CommonMenu4Menu.slideMgr.Leave(null);
				}

				// Sub parts leave first, then the main part, each awaited before the next starts.
				if (IsVisible == true && this.m_menuView != null)
				{
					// 退出トランジッシュン打ちましょうか
					this.m_menuView.LeaveSub();
					for (; this.m_menuView.isPlayTransition; )
					{
						yield return null;
					}

					this.m_menuView.LeaveMain();
					for (; this.m_menuView.isPlayTransition; )
					{
						yield return null;
					}
				}

				// Waits for the common menu slide-out started above, which ran at the same time as
				// the view's leave animations.
				if (bLeaveCommenu == true)
				{
					for (; DyScene.Instance.CommonMenu4Menu.slideMgr.isShow; )
					{
						yield return null;
					}
				}
			}

			// サウンド設定破棄.
			if (null != m_sound_settings)
			{
				// Runs whatever the network result, as long as the settings were loaded, releasing
				// what ExecuteStart registered.
				OpenEventSoundSetting.UnRegisterExtraSe(m_sound_settings);
				m_sound_settings = null;
			}

			// Drops the references to the menu setting asset on both the view and this menu.
			myView.menuSetting = null;
			m_menuSetting = null;
		}

		/// <summary>
		/// 通信
		/// </summary>
		/// <returns></returns>
		private IEnumerator co_networking_on_menu_startup()
		{
			// Cleared first so a failed run leaves no data from an earlier start.
			m_netInfo = null;
			m_netRank = null;
				
			// 情報ぶっこ
			var sdb = Database.Instance.school;

			// Working is set before the first yield, so callers see it as soon as this coroutine
			// has been started.
			var joinEvData = sdb.joinOpenEventData;
			// 完了状態とか初期化
			m_e_netresult_on_menu_start = eNetResult.Working;

			// 通信(イベントトップのやっとく)
			int evId = joinEvData.EventID;
			// Four requests run in sequence (event home, RPG info, ranking, character condition
			// list); the first failure sets Fail and stops, leaving m_netInfo and m_netRank null.
			NetEventGetEvent netEvent = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
			yield return StartCoroutine(Co_RequestNet(netEvent));
			if (!this.isLatestRequestNetSuccess)
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// カスタマイズ情報の取得
			NetEventGetRPGInfo netCustomInfo = new NetEventGetRPGInfo(evId, true, false);
			yield return StartCoroutine(Co_RequestNet(netCustomInfo));
			if (!this.isLatestRequestNetSuccess)
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// ランキング情報の取得
			NetEventGetRanking netRank = new NetEventGetRanking(evId, string.Empty);
			yield return StartCoroutine(Co_RequestNet(netRank));
			if (!this.isLatestRequestNetSuccess)
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// conditionList 取得
			yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
			if (!isLatestRequestNetSuccess)
			{
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// Results are published only after every request has succeeded, and only then does the
			// flag become Success.
			m_netInfo = netCustomInfo;
			m_netRank = netRank;

			// 完了情報ぶっこ
			m_e_netresult_on_menu_start = eNetResult.Success;
			yield break;
		}

		/// <summary>
		/// 開始処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator Co_StartExecute()
		{
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			var sdb = Database.Instance.school;

			// Touch input is disabled while the treasure windows run and re-enabled once they
			// finish.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
			
			// 払ぇた財宝の順に表示していく.
			NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
			// The callback records the return code; if it is never called, SUCCESS is kept.
			yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(
				sdb.joinOpenEventData.EventID ,
				(_returnnCode) => { returnCode = _returnnCode; })
			);
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			// 所持金額とか表示
			comMenu.UpdateUserInfo();

			// 処理が出来てなければ、通信エラー。
			if (returnCode != NetConst.ReturnCode.SUCCESS
				&& returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE)
			{
				// Any code other than SUCCESS or EVENT_NOT_TREASURE is handled as a network error,
				// and m_isReady then stays false.
				StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
				yield break;
			}
			// On SUCCESS treasure was handled, so RPG info is fetched again and the view redrawn;
			// EVENT_NOT_TREASURE skips this, and a failed refetch keeps the earlier info.
			if (returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE)
			{
				// 配置メンバーが変わっているかもしれないので情報を取り直し再描画.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
				var joinEvData = sdb.joinOpenEventData;
				NetEventGetRPGInfo netCustomInfo = new NetEventGetRPGInfo(joinEvData.EventID);
				yield return StartCoroutine(Co_RequestNet(netCustomInfo));
				if (this.isLatestRequestNetSuccess)
				{
					m_netInfo = netCustomInfo;

					myView.SetCustomInfo(m_netInfo);
					myView.Refresh();
					while (myView.isRefreshing_) { yield return null; }
				}
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
			}
			// お知らせ演出(財宝演出の後にやります)
			StartCoroutine(co_worker_try_notify());
			// Set right after the notice coroutine is launched, without waiting for it; that
			// coroutine disables touch input on its own.
			m_isReady = true;
		}
		// ------------------------------------------------------------
		/// <summary>
		/// お知らせが出る演出.
		/// </summary>
		/// <returns></returns>
		private IEnumerator co_worker_try_notify()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			var doneNotifyInfo = false;
			// Touch stays disabled until the notice window reports completion through this
			// callback.
			NotifyInfoWindow.TryNotify(() => { doneNotifyInfo = true; });

			// 完了を待つ
			while (doneNotifyInfo == false)
			{
				yield return null;
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// なんちゃらかんちゃら開くでやんすね
		/// </summary>
		/// <returns></returns>
		private IEnumerator co_worker_open_friend_history()
		{
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// 情報ぶっこ
			var sdb = Database.Instance.school;
			var joinEvData = sdb.joinOpenEventData;
			int evId = joinEvData.EventID;

			// 通信でウィンドウに渡す情報をたくさん集める
			NetFriendGetEffectFriendHist netFriend = new NetFriendGetEffectFriendHist(evId);
			// If this request fails, no window opens, touch is re-enabled and endTransition stays
			// UNDEFINED, so no transition follows.
			yield return StartCoroutine(Co_RequestNet(netFriend));
			
			UIAssetManager.Type endTransition = UIAssetManager.Type.UNDEFINED;

			if (this.isLatestRequestNetSuccess)
			{
				// まとめたデータをぶっこみながらウィンドウ表示
				bool flagEndWindow = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(
					UIAssetManager.Type.EvBig1141FriendHistoryWindow,
					(_window) =>
					{
						var ctrlWindow = _window as FriendHistoryWindow;
						// ウィンドウにぶっこ
						ctrlWindow.HistoryMemList = netFriend.retHistoryList;
						// The close handler records the window's chosen destination, signals the
						// wait loop, then detaches the list and itself from the window.
						ctrlWindow.onClosed = () =>
						{
							endTransition = ctrlWindow.EndTransition;
							flagEndWindow = true;	// ウィンドウ終了！
							// 邪魔になるので参照を外す。
							ctrlWindow.HistoryMemList = null;
							ctrlWindow.onClosed = null;
						};
					}
				);

				// ウィンドウ終了なるまで待機。
				do
				{
					// ウィンドウ開く人が次のフレーム以降で処理開始する可能性がある。
					yield return null;
				} while (flagEndWindow == false);
			}

			// Reached after the window has closed or the request failed; a destination chosen in
			// the window triggers a menu transition from here.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

			// 終了ステートを引数に次のシーンへ移行しておく
			if (endTransition != UIAssetManager.Type.UNDEFINED)
			{
				this.MenuTransition(
					endTransition,
					false, null
				);
			}
		}
		// ------------------------------------------------------------
		// こっからオーバーライド

		/// <summary>
		/// トランジッシュンボタン押下
		/// </summary>
		/// <param name="_cat"></param>
		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
		{
			// Ignores clicks while a transition out of this menu is already pending.
			if (IsCallNextTransition)
			{	// ルートメニューから各メニューへのトランジッシュン中です。
				return;
			}

			var sdb = Database.Instance.school;
			int evId = sdb.joinOpenEventData.EventID;

			var btnCat = _cat;
			switch (btnCat)
			{
				case BaseMenuBtnParts.CategoryType.Patrol:
				// 配備機能
				MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu, false, null);
				break;

				// Passes the RPG info from startup or the later refetch; StageMenu reads it back
				// as its first transition argument.
				case BaseMenuBtnParts.CategoryType.StageNml:
				MenuTransition(
					UIAssetManager.Type.EvBig1141StageMenu,
					false, new object[]{m_netInfo}
				);
				break;

				case BaseMenuBtnParts.CategoryType.Boss:
				{
					// Records this menu as the return target before going straight to battle with
					// the boss index and area as arguments.
					sdb.SetReturnMenuFromShooter(this.transitionName);
					string bossArea = string.Copy(m_netInfo.retBossArea);	// 念のためディープコピー.
					int bossIndex = m_netInfo.retFlagExistBoss;
					MenuTransition(
						UIAssetManager.Type.EvCmnApBattleMenu,
						false, new object[]{bossIndex, bossArea}
					);
				}
				break;

				case BaseMenuBtnParts.CategoryType.Customize:
				MenuTransition(
					UIAssetManager.Type.Enhance,
					false, new object[] {
						EnhSelView.UseType.Costume,
						Database.Instance.school.joinOpenEventData.EventID }
				);
				break;

				case BaseMenuBtnParts.CategoryType.Customize2:
				MenuTransition(
					UIAssetManager.Type.Enhance,
					false, new object[] {
						EnhSelView.UseType.Weapon,
						Database.Instance.school.joinOpenEventData.EventID }
				);
				break;

				case BaseMenuBtnParts.CategoryType.Shop:
				MenuTransition(
					UIAssetManager.Type.Shop,
					true, null
				);
				break;

				case BaseMenuBtnParts.CategoryType.Exchange:
				MenuTransition(
					UIAssetManager.Type.ShopPtRoot,
					true, new object[] {
						ExchangeShopType.Event,
						evId,
						0	// こいつは,カテゴリータイプ
					}
				);
				break;

				case BaseMenuBtnParts.CategoryType.Detail:
				MenuTransition(
					UIAssetManager.Type.EventBigDetail,
					true, new object[] { evId, 0L, 0L, }
				);
				break;
			}
		}
		/// <summary>
		/// 実行ボタン押下
		/// </summary>
		/// <param name="_cate"></param>
		/// <param name="_index"></param>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			if (IsCallNextTransition)
			{
				return;
			}

			// Execute buttons also wait for m_isReady, which Co_StartExecute sets after treasure
			// handling; transition and description buttons check only the pending-transition flag.
			if(!m_isReady)
			{
				return;
			}

			var btnCat = _cate;
			// 履歴
			switch (btnCat)
			{
			case BaseMenuBtnParts.CategoryType.History:
				StartCoroutine(co_worker_open_friend_history());
				break;
			}
		}

		public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cat)
		{
			if (IsCallNextTransition)
			{
				return;
			}

			// Only the patrol, normal stage and boss categories open a description popup; any
			// other category does nothing.
			switch (_cat)
			{
				// 巡回の説明
			case BaseMenuBtnParts.CategoryType.Patrol:
				open_evnet_system_popup("Detail_Patrol");
				break;
				// ノーマルモードの説明
			case BaseMenuBtnParts.CategoryType.StageNml:
				open_evnet_system_popup("Detail_Normal");
				break;

				// ボスの説明
			case BaseMenuBtnParts.CategoryType.Boss:
				open_evnet_system_popup("Detail_Boss");
				break;
			}
		}
		// ---------------------------------
		// ○○内でのみ扱うサブ型

		private enum eNetResult
		{
			None = 0,
			Working,		// 処理中
			Success,		// 完了！
			Fail,			// 失敗…
		}
	}
}
