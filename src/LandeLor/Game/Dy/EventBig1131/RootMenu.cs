// @file RootMenu.cs
// @brief 1131 ルートメニューシーン
//

using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Common;

// 1131 ルートメニューシーン
namespace LandeLor.Game.Dy.EventBig1131
{
	///////////////////////////////////////////////////////////////////
	// ルートメニュークラス.
	/// @note
	///		- RootMenu.
	///		.
	public class RootMenu : LandeLor.Game.Dy.EventPic.Base.BaseRootMenu
	{
		// 処理開始時に行うリクエスト結果
		private eNetResult m_net_resut_on_execute_start = eNetResult.None;

		// 上陸物語対象一覧リクエストデータ
		private LandeLor.Net.NetEventGetEventData m_netGetEventData;

		// 自身のView参照
		private RootMenuView m_myView;

		public RootMenu()
		{
		}

		// 自身のView参照取得
		private RootMenuView myView
		{
			get
			{
				// Caches the cast of the base class's m_menuView on first access. If m_menuView is
				// not a RootMenuView, the cast gives null, so the check and cast run again on
				// every later access.
				if( m_myView == null )
				{
					m_myView = m_menuView as RootMenuView;							// メンバ変数経由.
				}
				return m_myView;
			}
		}

		/////////////////////////////////////////////////////////
		// 処理開始	.

		// 処理開始.
		protected override IEnumerator ExecuteStart()
		{
			LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

			// 画面IDを仮に上陸物語-バトルにしておく
			{
				// The play area is set to the big event quest for this eventID, world 1, stage 1,
				// before any request starts. The stageID passed to the network coroutine just
				// below is read from this same playAreaID.
				LandeLor.Game.Common.SortieData sortieData = sdb.sortieData;
				sortieData.playAreaID.questType = (int)DyConst.eQuestType.EventBigQuest;
				sortieData.playAreaID.eventID = this.eventID;	// 1131
				sortieData.playAreaID.worldIndex = 1;
				sortieData.playAreaID.stageIndex = 1;
			}

			// 両方のリクエストを発行する
			this.m_net_resut_on_execute_start = eNetResult.None;
			// Started without waiting, so the requests run while the info loading below runs. The
			// callback stores the result; since the field was reset to None just above, the wait
			// loop can tell when the requests have finished.
			StartCoroutine( this.co_networking_on_execute_start(sdb.sortieData.playAreaID.stageID, (eNetResult e) => { this.m_net_resut_on_execute_start = e; }) );

			// 情報を更新
			yield return StartCoroutine(this.co_loadinfo_on_execute_start());

			// 通信の終了＆結果を待つ
			while( this.m_net_resut_on_execute_start == eNetResult.None ){ yield return null; }
			// On Fail the base ExecuteStart is skipped. ExecuteEntryTransition also stops on Fail,
			// and ExecuteExitTransition runs the base only on Success.
			if( this.m_net_resut_on_execute_start == eNetResult.Fail ) { yield break; }

			// スーパーの処理を呼ぶ
			yield return StartCoroutine(base.ExecuteStart());
		}

		/////////////////////////////////////////////////////////
		// エントリートランジション	.

		// エントリートランジション.
		protected override IEnumerator ExecuteEntryTransition()
		{
			// リクエスト結果がおかしい場合はここから先の処理を行わない.
			if( this.m_net_resut_on_execute_start == eNetResult.Fail ) { yield break; }

			// 残りタスクが動的に変化するので、loadinfoの後でVIewメンバに設定してやる.
			this.myView.ActiveEventCondValue = m_net_activeEvInfo.retActiveEventRemVal;

			// m_netGetEventData is assigned only when every request succeeded, so this read
			// depends on the Fail check at the top.
			this.myView.eventPointHave = this.m_netGetEventData.retEventPointHave;

			//rootメニュー開いたときの "{0} message"
			this.myView.StrFmtActiveEventCond = string.Empty;
			// If the bank is missing, the format string stays empty.
			var msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(MessageBankName);
			if(msgBank != null)
			{
				this.myView.StrFmtActiveEventCond = msgBank.GetMessageByLabel("info_active_event_value");
			}

			// RootMenuView.Co_Rebuild raises isRefreshing_ and lowers it when done, so polling
			// here waits for the rebuilt view before the BGM and the base transition.
			this.myView.Rebuild();
			while(this.myView.isRefreshing_){ yield return null; }

			// DECIDEEEとかのBgm
			var bgmSetting = this.m_soundSetting.GetSoundSetting("BGM_RootMenu");
			// The BGM plays only when a "BGM_RootMenu" setting exists; otherwise the transition
			// continues silently.
			if(bgmSetting != null)
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		/////////////////////////////////////////////////////////
		// エグジットトランジション	.

		// エグジットトランジション.
		protected override IEnumerator ExecuteExitTransition()
		{
			// スーパー側の処理	.
			if( m_net_resut_on_execute_start == eNetResult.Success ) {
				// The base exit runs only after a successful start; the fade check below runs in
				// every case.
				yield return StartCoroutine(base.ExecuteExitTransition());
			}

			// PREVならスタックに積んでいる値を反映する.
			const UIAssetManager.Type PREV = UIAssetManager.Type.PREV;
			UIAssetManager.Type nxtTrans = this.nextTransition;

			// A PREV destination is replaced by the transition currently held by TransitionRoot,
			// so going back into the active event screen also gets the fade.
			if (nxtTrans == PREV) {
				nxtTrans = TransitionRoot.GetCrntTransition ();
			}

			// 1141にいくときだけ暗転させる
			if (m_activeEventTransition == nxtTrans) {
				// Fades out over 0.4 and waits for the fade to end, only when the resolved
				// destination is m_activeEventTransition.
				GameManager.FadeOut (0.4f);
				while (GameManager.IsFading ()) {
					yield return null;
				}
			}
		}

		/////////////////////////////////////////////////////////
		// 通信	.

		protected override IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<eNetResult> _callback)
		{
			// Both references are cleared first and set only at the very end, so any failed
			// request leaves them null.
			m_net_activeEvInfo = null;
			m_netGetEventData = null;

			//　リクエスト.
			// ミッションリクエスト.
			LandeLor.Net.NetEventGetEvent netEvent = new LandeLor.Net.NetEventGetEvent(LandeLor.Net.NetEventGetEvent.SceneType.None);
			// The requests run one after another. The first failure reports Fail through the
			// callback, and no later request is sent.
			yield return StartCoroutine(Co_RequestNet(netEvent));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			// アクティブイベント情報の更新
			LandeLor.Net.NetEventGetActiveEventInfo netInfo = new LandeLor.Net.NetEventGetActiveEventInfo(eventID);
			yield return StartCoroutine(Co_RequestNet(netInfo));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			// イベント上陸についてのデータ.
			LandeLor.Net.NetEventGetEventData netGetEventData = new LandeLor.Net.NetEventGetEventData(eventID);
			yield return StartCoroutine(Co_RequestNet(netGetEventData));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			// バトルステージ取得.
			LandeLor.Net.NetBattleGetStage netGetStage = new LandeLor.Net.NetBattleGetStage(_battleStage, false);
			yield return StartCoroutine(Co_RequestNet(netGetStage));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			// エリアデータを作る
			m_areaDataList.Clear();
			// Only the Normal difficulty areas of each returned stage are appended, so all stages
			// end up in one flat list. An empty or null stage list leaves m_areaDataList empty.
			if( (netGetStage.retStageList != null) && (netGetStage.retStageList.Count > 0) )
			{
				for( int i = 0; i < netGetStage.retStageList.Count; i++ )
				{
					LandeLor.Net.NetBattleGetStage.StageData stgData = netGetStage.retStageList[i];
					m_areaDataList.AddRange(stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList);	// AreaDataは階層なしにしておとく
				}
			}

			// イベントポイント取得用に通令でアイテム一覧を取得しておく.
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetUserGetItemList()));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetCharacterConditionList()));
			if( !isLatestRequestNetSuccess )
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			// Set only after all six requests succeeded; Success is reported last, after the
			// references are in place.
			m_net_activeEvInfo = netInfo;						// 成功したら参照を設定する.
			m_netGetEventData = netGetEventData;				// 成功したら参照を設定する.
			_callback(eNetResult.Success);
		}

		/// アクティブイベントへ遷移する.
		private IEnumerator Co_TryGoToActiveEvent( int _chara_id )
		{
			// Transitions only when m_picSetting is set and the id is not negative. Otherwise the
			// coroutine ends without a transition.
			if( (null != m_picSetting) && ( _chara_id >= 0 ) )
			{
				// 編成遷移フラグを立てておく.
				//================================================
				DyScene.Instance.IsNeedGenerateGroup = true;
				// The chosen character id is passed to the destination menu as the single element
				// of the argument array.
				DyScene.Instance.MenuTransition(m_activeEventTransition, true, new object[]{ _chara_id } );	// 引数でキャラIDを渡す
			}
			yield break;
		}

		/////////////////////////////////////////////////////////
		// ビューからのコールバック	.

		// アイテムを使うボタンのクリック
		public override void OnClick_UseEventItem()
		{
			// ボタンのタッチを制限.
			LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			//--- 選択可能キャラのメンバリストを作る.
			var charaItemInfoList = new List<LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo>();
			// Becomes true as soon as any character is selectable. Every character is listed,
			// selectable or not.
			bool flag_valid_item = false;
			var charaDb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
			for(int i = 0; i < charaDb.GetDataNum_(); i++ )
			{
				var chara = charaDb.GetDataByIndex_( i );
				var charaInfo = new LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.CharaItemInfo();
				charaInfo.chara_id =  chara.id;
				// A character is selectable when it is attending and does not have the arousal
				// flag.
				charaInfo.is_enable = chara.IsAttendance && !chara.status.flagArousal;
				flag_valid_item |= charaInfo.is_enable;
				charaInfo.name_task1 = null;
				charaInfo.name_task2 = null;
				charaItemInfoList.Add(charaInfo);
			}

			// With no selectable character, a popup opens and the window is not shown.
			if(!flag_valid_item)
			{
				this.OpenSystemPopup("active_not_start");
				return;
			}

			var settingData = new LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.ViewSetting();
			LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow.OpenOnWindowManager(settingData, charaItemInfoList,
				(LandeLor.Game.Dy.EventCommon.EvCmnCharaSelectWindow w) =>
				{
					// A negative SelectCharaId means the selection was cancelled. Only then is the
					// touch lock released; a valid choice goes on to the transition instead.
					if(w.SelectCharaId >=0)
					{
						base.StartCoroutine(Co_TryGoToActiveEvent (w.SelectCharaId)  );
					}
					else
					{
						//選択できなかった（キャンセル）ならタッチロック解除
						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
					}
				});
		}	// OnClick_UseEventItem().
	}	// class RootMenu.
}	// namespace LandeLor.Game.Dy.EventBig1131
