/*
 * Top menu of the event. Start launches a coroutine that runs three requests in order while the
 * base start runs and the event's text bank and setting assets load. Entry waits for that
 * coroutine, fills the view with sub-ranking and ranking results, refreshes it, plays the BGM and
 * runs the base entry. It then starts a follow-up coroutine for the treasure check, an event
 * refresh and notices. Execute buttons route to the stage menus, enhancement screens or a detail
 * screen, and description buttons open popups whose text comes from the event's message bank.
 */
using System.Collections;
using UnityEngine.Events;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1021
{
	public class RootMenu : QuestMenuBase
	{
		/// <summary>
		/// States of co_networking_on_menu_startup: Working while its requests run, then Success or
		/// Fail.
		/// </summary>
		private enum eNetResult {
			None = 0,
			Working,
			Success,
			Fail
		}

		// ----------------------------------------------------
		// member fields.

		private OpenEventSoundSetting m_sound_settings = null;
		private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

		/// <summary>
		/// Set only after all three startup requests succeed; until then they are null.
		/// </summary>
		private NetEventGetHalloweenInfo m_netHW = null;
		private NetEventGetRanking       m_netRank = null;
		private NetEventGetSubRanking    m_netSubRank = null;

		private RootMenuView m_myView = null;

		// ----------------------------------------------------
		// public methods.

		public RootMenu()
		{
		}

		// ----------------------------------------------------
		// accessor methods.

		private RootMenuView myView{
			get{
				if( m_myView == null ) m_myView = m_menuView as RootMenuView;
				return m_myView;
			}
		}
		// ----------------------------------------------------
		// override methods.

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
			
			// イベント登録.
			myView.onClickExecute = OnClick_Execute;
			myView.onClickDesc = OnClick_Desc;
			myView.onNotifyTimeExpired = NotifyTimeExpired;
		}

		protected override IEnumerator ExecuteStart()
		{
			// 前提条件及び初期化
			StartCoroutine(co_networking_on_menu_startup());
			// The startup requests are not awaited here; they run alongside the base start and the
			// loading below, and ExecuteEntryTransition waits on their state.
			yield return StartCoroutine(base.ExecuteStart());

			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			// テキストバンクのダウンロード.
			if( !MessageManager.Instance.IsExistBank("big_event_1021") ) {
				MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1021);
				while( MessageLoader.Instance.IsLoading ) { yield return null; }
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;

			// オブジェクトバンクのダウンロード
			OpenEventSettingAssetManager.Instance.LoadStart(joinEvData.EventID , (OpenEventSettingAssetManager.openEventSettingAssets s)=>{
				assets = s;
			});

			// Polls once per frame until the LoadStart callback has handed over the assets.
			while (assets == null) {
				yield return null;
			}

			// サウンド設定データ.
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			SchoolDatabase sdb = Database.Instance.school;
			SortieData sortieData = sdb.sortieData;
			// If the requests failed, none of the steps below run: the view gets no data, no BGM
			// plays and the base entry is not run.
			while( m_e_netresult_on_menu_start == eNetResult.Working ) {
				yield return null;
			}

			if( m_e_netresult_on_menu_start == eNetResult.Success ) {

				// 情報設定.
				int openNo = (m_netSubRank.retData.retSubEventID % 10);
				myView.SetInfomation(
					openNo - 1,
					m_netRank.retRank,
					m_netRank.retTotalPoint,
					m_netSubRank.retData.retEndTime,
					m_netSubRank.retData.retTopPercent,
					m_netSubRank.retData.retScore,
					m_netSubRank.retData.retUndecidedEP,
					m_netHW.retFlagValidBonusArea > 0
				);
				myView.Refresh();
				while( myView.isRefreshing_ ) { yield return null; }

				// BGM.
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");
				if( null != bgmSetting ) { DyScene.Instance.PlayBGM(bgmSetting.BgmID); }

				// 入場トラジションへ移動.
				yield return StartCoroutine(base.ExecuteEntryTransition());

				// ここで痛恨取得
				StartCoroutine(co_check_event());
			}
		}

		private IEnumerator co_check_event()
		{
			SchoolDatabase sdb = Database.Instance.school;
			// 痛恨の取得通信
			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.ApplyType.Menu, false);
			NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
			// returnCode stays SUCCESS unless the callback reports another code.
			yield return StartCoroutine( EvBigTreasureWindow.Co_TryTreasure(sdb.joinOpenEventData.EventID, ( returnnCode )=> returnCode = returnnCode) );
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.UpdateUserInfo();
			MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.ApplyType.Menu, true);
			// EVENT_NOT_TREASURE counts as a normal outcome; any other failure goes to the error
			// handler and stops the follow-up steps.
			if( returnCode != NetConst.ReturnCode.SUCCESS &&
				returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE ) {
				StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
				yield break;
			}

			// イベント情報を取得(通知情報を更新するため)
			NetEventGetEvent netGetEv = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
			yield return StartCoroutine(Co_RequestNet(netGetEv));
			if (!isLatestRequestNetSuccess) {
				yield break;
			}

			// 通知情報
			bool doneNotifyInfo = false;
			// Waits until the notice window reports it is done.
			NotifyInfoWindow.TryNotify(()=>doneNotifyInfo = true);
			while (!doneNotifyInfo) {
				yield return null;
			}
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// isLatestRequestNetSuccess reflects whichever request ran last, which may be the
			// event request in co_check_event.
			if( isLatestRequestNetSuccess ) {
				yield return StartCoroutine(base.ExecuteExitTransition());
			}
			switch( this.nextTransition ) {
				case UIAssetManager.Type.EvBig1021MainStg:
				case UIAssetManager.Type.EvBig1021SpStg:
				case UIAssetManager.Type.EvBig1021SubStg:
					break;
			}
		}

		// ----------------------------------------------------
		// event methods.

		// -------------- 
		// ゲーム開始時にすることを纏めて通信要求を出す.
		private IEnumerator co_networking_on_menu_startup()
		{
			// The fields are cleared first and filled only at the end, so a failure part way
			// leaves them all null; each failed request marks Fail and stops the rest.
			m_netHW      = null;
			m_netRank    = null;
			m_netSubRank = null;

			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;
			m_e_netresult_on_menu_start = eNetResult.Working;
			int evId = joinEvData.EventID;

			// ハロウィンイベントの足りない情報の補間.
			NetEventGetHalloweenInfo netHW = new NetEventGetHalloweenInfo(evId);
			yield return StartCoroutine(Co_RequestNet(netHW));
			if( !isLatestRequestNetSuccess ) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// ランキング情報を取得(報酬受け取り状況が分かる) 
			NetEventGetRanking netRank = new NetEventGetRanking(evId, string.Empty);
			yield return StartCoroutine(Co_RequestNet(netRank));
			if( !isLatestRequestNetSuccess ) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// サブランキング情報を取得.
			NetEventGetSubRanking netSubRank = new NetEventGetSubRanking(evId);
			yield return StartCoroutine(Co_RequestNet(netSubRank));
			if( !isLatestRequestNetSuccess ) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// 要求は全て成功.
			m_netHW      = netHW;
			m_netRank    = netRank;
			m_netSubRank = netSubRank;
			m_e_netresult_on_menu_start = eNetResult.Success;
		}

		// RootMenu開始時に飛びだすかもしれない、時間切れ用
		private IEnumerator co_time_expired()
		{
			// Shows the event-updated popup, then goes to Home once it is closed.
			bool bPopUpEnd = false;
			open_evnet_system_popup(
				"Warning_EventUpdated",
				()=>{ bPopUpEnd = true; });
			while( !bPopUpEnd ) { yield return null; }

			// 時間切れなのでホームへ帰る
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Home);
		}


		// 実行ボタン押下.
		public void OnClick_Execute(RootMenuViewBtnParts.CategoryType _cat)
		{
			switch( _cat ) {
				case RootMenuViewBtnParts.CategoryType.MainStage:
					DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1021MainStg);
					break;
				case RootMenuViewBtnParts.CategoryType.SpStage:
					DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1021SpStg);
					break;
				case RootMenuViewBtnParts.CategoryType.SubStage:
					// Arguments map to SubEventId, TopPer, UpScore and GetPoint in that order;
					// SubStg reads this object as its first transition argument.
					SubStg.TransitonParam param = new SubStg.TransitonParam(
						m_netSubRank.retData.retSubEventID,
						m_netSubRank.retData.retTopPercent,
						m_netSubRank.retData.retScore,
						m_netSubRank.retData.retUndecidedEP
					);
					DyScene.Instance.MenuTransition(UIAssetManager.Type.EvBig1021SubStg, false, new object[] { param });
					break;
				case RootMenuViewBtnParts.CategoryType.Weapon:
					DyScene.Instance.MenuTransition(UIAssetManager.Type.Enhance, false,
						new object[] {
							EnhSelView.UseType.Weapon,
							Database.Instance.school.joinOpenEventData.EventID
						}
					);
					break;
				case RootMenuViewBtnParts.CategoryType.Costume:
					DyScene.Instance.MenuTransition(UIAssetManager.Type.Enhance, false,
						new object[] {
							EnhSelView.UseType.Costume,
							Database.Instance.school.joinOpenEventData.EventID
						}
					);
					break;
				case RootMenuViewBtnParts.CategoryType.Detail:
					DyScene.Instance.MenuTransition(UIAssetManager.Type.EventBigDetail, true, new object[] { 1021, 0L,0L});
					break;
			}
		}

		// イベント共通ポップアップ
		private void open_evnet_system_popup(string _text_id, System.Action _callback = null)
		{
			// If the bank or label is missing, the popup is not opened and the callback never
			// runs.
			string msgTxt = null;
			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1021");
			if( null != msgBank && null != _text_id ) {
				msgTxt = msgBank.GetMessageByLabel(_text_id);
			}
			if( null == msgTxt ) { return; }

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(
				PopupWindow.WindowType.Body,
				PopupWindow.ButtonType.Single
			);
			sysPop.SetupButtonText(
				PopupWindow.ButtonTextType.Close
			);
			sysPop.SetupText(
				string.Empty,
				msgTxt
			);
			// The handler clears itself first, so the shared system popup does not call it again
			// when reused.
			sysPop.onClosed = ()=>{
				sysPop.onClosed = null;
				if( null != _callback ) {
					_callback();
				}
			};
			sysPop.Open();
		}
		// イベント共通　YES NOポップアップ.
		private void open_event_confirm_popup(string _text_id, System.Action<bool>_callback)
		{
			string msgTxt = null;
			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1021");
			if( null != msgBank && null != _text_id ) {
				msgTxt = msgBank.GetMessageByLabel(_text_id);
			}
			if( null == msgTxt ) { return; }

			// Closing without a button press reports false.
			bool isYes = false;

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(
				PopupWindow.WindowType.Body,
				PopupWindow.ButtonType.Double
			);
			sysPop.SetupButtonText(
				PopupWindow.ButtonTextType.No,
				PopupWindow.ButtonTextType.Yes
			);
			sysPop.SetupText(
				string.Empty,
				msgTxt
			);
			// Buttons are set up as No then Yes, so index 1 is Yes.
			sysPop.onClick = (int _idx)=>{
				sysPop.onClick = null;
				isYes = ( _idx == 1 );
			};

			sysPop.onClosed = ()=>{
				sysPop.onClosed = null;
				if( null != _callback ) {
					_callback(isYes);
				}
			};
			sysPop.Open();
		}

		// 説明ボタン押下.
		public void OnClick_Desc(RootMenuViewBtnParts.CategoryType _cat)
		{
			// Only these three categories open a popup; any other category does nothing.
			switch( _cat ) {
				case RootMenuViewBtnParts.CategoryType.MainStage:
					open_evnet_system_popup(
						"Detail_Main",
						null
					);
					break;
				case RootMenuViewBtnParts.CategoryType.SubStage:
					open_evnet_system_popup(
						"Detail_Sub",
						null
					);
					break;
				case RootMenuViewBtnParts.CategoryType.Weapon:
					open_evnet_system_popup(
						"Detail_Custom",
						null
					);
					break;
			}
		}

		// 時間切れを通知
		private void NotifyTimeExpired()
		{
			if( !this.IsExecTransition && null != m_netHW ) {
			}
		}
	}

}
