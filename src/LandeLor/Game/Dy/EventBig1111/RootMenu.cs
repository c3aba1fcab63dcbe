/*
 * Root menu of this event. ExecuteStart sets the sortie play area, runs the network request chain
 * alongside local loading, and stops if the chain fails. The chain's result, kept in
 * m_net_resut_on_execute_start, then gates ExecuteEntryTransition and ExecuteExitTransition. The
 * entry fills the view from the fetched data, waits for its refresh and starts the BGM. The exit
 * fades out when the next transition leads to the active event.
 */
using LandeLor.Game.Common;
using LandeLor.Net;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1111 {

// メニュー
public class RootMenu : BaseRootMenu {
	//============================================================
	private BaseRootMenu.eNetResult	m_net_resut_on_execute_start;

	/// <summary>
	/// Set only after every request in the chain succeeds; otherwise it stays null.
	/// </summary>
	private NetEventGetEventData		m_netGetEventData;

	//================================================================
	private RootMenuView	m_myView = null;

	/// <summary>
	/// Casts m_menuView lazily. If the cast fails, it returns null and tries again on the next
	/// access.
	/// </summary>
	private RootMenuView myView { 
		get {
			if (null == m_myView) {
				m_myView = m_menuView as RootMenuView;
			}

			return m_myView;
		}
	}

	//================================================================
	//	実行開始
	protected override IEnumerator ExecuteStart() {
		SchoolDatabase	sdb			= SingletonBehaviour<Database>.Instance.school;

		SortieData		sortieData	= sdb.sortieData;

		// The play area is set with fixed values before stageID is read for the stage request.
		sortieData.playAreaID.questType		= 8;
		sortieData.playAreaID.eventID		= eventID;
		sortieData.playAreaID.worldIndex	= 1;
		sortieData.playAreaID.stageIndex	= 1;

		//----------------------------------------------------------------
		//	データロード
		//----------------------------------------------------------------
		m_net_resut_on_execute_start	= BaseRootMenu.eNetResult.None;

		// The request chain starts without waiting, so it runs while co_loadinfo_on_execute_start
		// is awaited.
		StartCoroutine(co_networking_on_execute_start(sortieData.playAreaID.stageID,
													  delegate(BaseRootMenu.eNetResult _result) {
													  	m_net_resut_on_execute_start	= _result;
													  }));
		

		yield return StartCoroutine(co_loadinfo_on_execute_start());

		//----------------------------------------------------------------
		//	ネットエラー・メンテナンス状態を調べる
		//----------------------------------------------------------------
		while (BaseRootMenu.eNetResult.None == m_net_resut_on_execute_start) {
			// Both the local load and the network chain must be done before continuing.
			yield return null;
		}

		// On failure, the base ExecuteStart is skipped.
		if (m_net_resut_on_execute_start == BaseRootMenu.eNetResult.Fail) {
			yield break;
		}

		//----------------------------------------------------------------
		//	実行開始基底処理
		//----------------------------------------------------------------
		yield return StartCoroutine(base.ExecuteStart());
	}

	/// <summary>
	/// 入場遷移演出を実行
	/// </summary>
	/// <returns>The execute transition.</returns>
	protected override IEnumerator ExecuteEntryTransition() {
		//----------------------------------------------------------------
		//	ネットエラー・メンテナンス状態を調べる
		//----------------------------------------------------------------
		if (m_net_resut_on_execute_start == BaseRootMenu.eNetResult.Fail) {
			// The result is checked again because this phase runs even after a failed start.
			yield break;
		}

		//----------------------------------------------------------------
		//	メニュービューの状態を構築する
		//----------------------------------------------------------------
		myView.ActiveEventCondValue		= m_net_activeEvInfo.retActiveEventRemVal;
		// Depends on the data set by a successful chain. The condition format falls back to empty
		// when the message bank is missing.
		myView.eventPointHave			= m_netGetEventData.retEventPointHave;
		myView.StrFmtActiveEventCond	= string.Empty;

		MessageBank	msgBank	= MessageManager.Instance.GetBank(base.MessageBankName);
		if (null != msgBank) {
			myView.StrFmtActiveEventCond	= msgBank.GetMessageByLabel("info_active_event_value", 0);
		}
		
		myView.Rebuild();

		// Waits until the view's refresh ends before the BGM and the entry animation.
		while (myView.isRefreshing_) {
			yield return null;
		}

		//
		OpenEventSoundSetting.Data	bgmSetting	= m_soundSetting.GetSoundSetting("BGM_RootMenu");
		
		if (null != bgmSetting) {
			DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
		}

		//----------------------------------------------------------------
		//	入場遷移演出を再生
		//----------------------------------------------------------------
		yield return StartCoroutine(base.ExecuteEntryTransition());
	}

	/// <summary>
	/// 退場遷移演出を実行
	/// </summary>
	/// <returns>The exit transition.</returns>
	protected override IEnumerator ExecuteExitTransition() {
		//----------------------------------------------------------------
		//	ネットワーク成功なら退場遷移処理を実行
		//----------------------------------------------------------------
		if (m_net_resut_on_execute_start == BaseRootMenu.eNetResult.Success) {
			// The base exit runs only on success, but the fade below is checked in every case.
			yield return StartCoroutine(base.ExecuteExitTransition());
		}

		//
		UIAssetManager.Type nxtTrans	= nextTransition;

		if (nxtTrans == UIAssetManager.Type.PREV) {
			// PREV is resolved to the current transition before it is compared.
			nxtTrans = TransitionRoot.GetCrntTransition();
		}

		if (m_activeEventTransition == nxtTrans) {
			// Fades out and waits for the fade to finish only when leaving for the active event.
			GameManager.FadeOut(0.4f);

			while (GameManager.IsFading()) {
				yield return null;
			}
		}
	}

	//================================================================
	/// <summary>
	/// ネットで情報ロードを行う処理
	/// </summary>
	/// <returns>ネット接続成否</returns>
	/// <param name="_callback">コールバック</param>
	protected override IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<BaseRootMenu.eNetResult> _callback) {
		//
		m_net_activeEvInfo	= null;
		// Cleared first, so a failed chain leaves both fields null.
		m_netGetEventData	= null;

		// GetEvent
		NetEventGetEvent	netEvent	= new NetEventGetEvent(NetEventGetEvent.SceneType.None);

		// Requests run one at a time: event, active info, event data, stage, item list, character
		// condition. The first failure reports Fail and ends the chain.
		yield return StartCoroutine(Co_RequestNet(netEvent));

		if (!isLatestRequestNetSuccess) {
			//	エラー処理
			_callback(BaseRootMenu.eNetResult.Fail);

			yield break;
		}

		// GetActiveEventInfo
		NetEventGetActiveEventInfo	netInfo	= new NetEventGetActiveEventInfo(eventID);

		yield return StartCoroutine(Co_RequestNet(netInfo));

		if (!isLatestRequestNetSuccess) {
			//	エラー処理
			_callback(BaseRootMenu.eNetResult.Fail);

			yield break;
		}

		// GetEventData
		NetEventGetEventData	netGetEventData	= new NetEventGetEventData(eventID);

		yield return StartCoroutine(Co_RequestNet(netGetEventData));

		if (!isLatestRequestNetSuccess) {
			//	エラー処理
			_callback(BaseRootMenu.eNetResult.Fail);

			yield break;
		}

		//
		NetBattleGetStage	netGetStage	= new NetBattleGetStage(_battleStage, false);

		yield return StartCoroutine(Co_RequestNet(netGetStage));

		if (!isLatestRequestNetSuccess) {
			//	エラー処理
			_callback(BaseRootMenu.eNetResult.Fail);

			yield break;
		}

		//
		m_areaDataList.Clear();

		// Gathers the Normal-difficulty areas of every returned stage, in stage order, into
		// m_areaDataList.
		if (null != netGetStage.retStageList && 0 < netGetStage.retStageList.Count) {
			for (int i = 0; i < netGetStage.retStageList.Count; i++) {
				NetBattleGetStage.StageData	stgData	= netGetStage.retStageList[i];

				m_areaDataList.AddRange(stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList);
			}
		}

		// ItemList
		yield return StartCoroutine(Co_RequestNet(new NetUserGetItemList()));

		if (!isLatestRequestNetSuccess) {
			//	エラー処理
			_callback(BaseRootMenu.eNetResult.Fail);

			yield break;
		}

		// CharacterCondition
		yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));

		if (!isLatestRequestNetSuccess) {
			//	エラー処理
			_callback(BaseRootMenu.eNetResult.Fail);

			yield break;
		}

		//
		m_net_activeEvInfo	= netInfo;
		m_netGetEventData	= netGetEventData;

		// 成功
		_callback(BaseRootMenu.eNetResult.Success);
	}

	//
	private IEnumerator Co_TryGoToActiveEvent(int _chara_id) {
		// Moves to the active event only when a pic setting exists and the character id is not
		// negative.
		if (null != m_picSetting && -1 < _chara_id) {
			DyScene.Instance.IsNeedGenerateGroup = true;

			// アクセプトのキャラ指定
			DyScene.Instance.MenuTransition(m_activeEventTransition, true, _chara_id);
		}

		yield break;
	}

	//
	public override void OnClick_UseEventItem() {
		int	activeCharaID	= m_net_activeEvInfo.retActiveEventCharacterID;

		// A negative character id means the active event has not started, so an info popup is
		// shown. Otherwise the move waits for the player to confirm.
		if (0 > activeCharaID) {
			OpenSystemPopup("active_not_start");
		} else {
			OpenSystemConfirmPopup("active_start",
								   (bool _ret) => {
									   if (_ret) {
										   StartCoroutine( Co_TryGoToActiveEvent(activeCharaID) );
									   }
								   });
		}
	}
}

}
