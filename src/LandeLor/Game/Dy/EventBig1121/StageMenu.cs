/*
 * Area-selection menu for this event. ExecuteStart starts the stage request and the info load at
 * the same time, then waits for the request's result. On failure it returns before the base start,
 * and the entry transition is skipped too. The request flattens the normal-difficulty areas of
 * every returned stage into one list; an area button's index points into that list. The entry
 * transition passes Alice info from the transition arguments to the view, rebuilds it and starts
 * the BGM. Choosing an area fills the sortie data and moves to Formation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventPic.Base;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1121 {

	/// <summary>
	/// エリア選択メニューのロジック
	/// </summary>
	public class StageMenu : BaseRootMenu
	{
		/// <summary>
		/// エリア情報の拡張クラス
		/// </summary>
		public class extAreaData
		{
			/// <summary>イベントID</summary>
			public int EventId { get; set; }
			/// <summary>真のステージID</summary>
			public int Stage { get; set; }
			/// <summary>エリアデータ</summary>
			public NetBattleGetStage.AreaData AreaData { get; set; }
		}

		// エリアリスト
		List<extAreaData> m_extAreaList = new List<extAreaData>();
		/// <summary>エリアリスト</summary>
		public List<EventBig1121.StageMenu.extAreaData> extAreaList { get { return m_extAreaList; } }

		/// <summary>
		/// None means the request is still running; ExecuteStart waits on it, and both transitions
		/// branch on it.
		/// </summary>
		eNetResult m_net_resut_on_execute_start = eNetResult.None;
		NetEventGetAliceInfo m_netAliceInfo = null;

		private StageMenuView m_myView;
		//-------------------------------------------------------------------
		private StageMenuView myView
		{
			get
			{
				if (null == m_myView)
				{
					// Cached on first use; stays null if the menu view is not a StageMenuView.
					m_myView = m_menuView as StageMenuView;
				}
				return m_myView;
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 開始時処理実行
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			var sdb = Database.Instance.school;
			var sortieData = sdb.sortieData;
			// エリアのメッセージバンクをセット(public_area)
			// ※AreaListPartsの1時的な対応>本来はエリア情報テーブルからメッセージシートを割り出す
			setMessageBank("big_event_1121",MessageLoader.eSheet.big_event_1121);

			// Reset before the request starts so the wait loop below does not pick up a previous
			// run's result.
			m_net_resut_on_execute_start = eNetResult.None;

			// イベント情報取得
			StartCoroutine
			(
				co_networking_on_execute_start
				(
					null,
					(_e) =>
					{
						// co_networking_on_execute_start calls this callback on both its success
						// and failure paths, which ends the wait loop.
						m_net_resut_on_execute_start = _e;
					}
				)
			);

			// イベント情報のロード
			yield return StartCoroutine(co_loadinfo_on_execute_start());

			// 通信待ち
			while (m_net_resut_on_execute_start == eNetResult.None)
			{
				// Polls once per frame until the callback reports a result.
				yield return null;
			}

			// 通信エラーの場合の
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				// スルー
				yield break;
			}

			// ロック状況に応じた文字列をセット
			myView.strLockEP = string.Empty;
			myView.strLockPreArea = string.Empty;
			// The lock strings stay empty when the message bank is not loaded.
			if(Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1121") == true)
			{
				myView.strLockEP = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", "format_ep_unlock");
				myView.strLockPreArea = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", "warning_locked_prearea");
			}

			// Base start runs only after a successful request and after the strings are set.
			yield return StartCoroutine(base.ExecuteStart());
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 開始遷移時処理実行
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// イベント情報取得に失敗した場合は、
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				// 開始遷移処理はしない
				yield break;
			}

			//各ビューへ情報をセット(view主導でなく,メニュー主導にしてみた)
			if (TransitionArgs != null)
			{
				// Only the first argument is used; a non-matching type gives null, and null
				// arguments keep the previous value.
				m_netAliceInfo = TransitionArgs[0] as NetEventGetAliceInfo;
			}

			// アリスの情報をセット
			myView.SetAliceInfo(m_netAliceInfo);

			// 再構築
			myView.Rebuild();

			// 構築されるまで待機
			while (myView.isRefreshing_)
			{
				// The view's Rebuild is asynchronous, so the BGM and base transition wait until
				// the view has finished building.
				yield return null;
			}

			//BGM変更
			var bgmSetData = m_soundSetting.GetSoundSetting("BGM_StageMenu");

			if (bgmSetData != null)
			{
				// BGM changes only when the sound setting has a "BGM_StageMenu" entry.
				DyScene.Instance.PlayBGM(bgmSetData.BgmID, false);
			}

			// 遷移
			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 終了遷移時処理実行
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			// イベント情報取得に成功した場合のみ、
			if (m_net_resut_on_execute_start == eNetResult.Success)
			{
				// 遷移
				yield return StartCoroutine(base.ExecuteExitTransition());
			}

			// 次に訪れる場所が、イレギュラーであれば...
			UIAssetManager.Type nxtTrans = nextTransition;
			// PREV is resolved to the concrete current transition so the comparison below works
			// against a real menu type.
			if (UIAssetManager.Type.PREV == nxtTrans)
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}

			//　同一の遷移先である場合はフェードアウト
			if (m_activeEventTransition == nxtTrans)
			{
				// Fades out for 0.4 seconds only when the destination is the same event
				// transition, then waits until the fade ends.
				GameManager.FadeOut(0.4f);
				while (GameManager.IsFading() == true) { yield return null; }
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 開始時処理でのネットワーク処理（必要に応じてオーバーライド）
		/// </summary>
		/// <param name="_battleStage"></param>
		/// <param name="_callback">結果受け取り用コールバック</param>
		/// <returns></returns>
		protected override IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<eNetResult> _callback)
		{
			// エリアリスト初期化
			m_extAreaList.Clear();

			// Cleared together with the area list, before the request starts.
			m_net_activeEvInfo = null;

			// ステージ情報の取得
			NetBattleGetStage netGetStage = new NetBattleGetStage("B_01_001_N_1121", false);
			// Requests the stage data for one fixed stage key.
			yield return StartCoroutine(Co_RequestNet(netGetStage));
			if (!isLatestRequestNetSuccess)
			{
				// The area list stays empty on failure.
				_callback(eNetResult.Fail);
				yield break;
			}

			//エリア情報のセット
			NetBattleGetStage.StageData stgData = null;
			// A null or empty stage list still reports success, just with no areas.
			if ((netGetStage.retStageList != null) &&
				(netGetStage.retStageList.Count > 0))
			{
				for (int iStg = 0; iStg < netGetStage.retStageList.Count; iStg++)
				{
					// Example: two stages with 3 and 4 normal areas give 7 entries, with indexes
					// 0–2 belonging to the first stage.
					stgData = netGetStage.retStageList[iStg];

					// 公開シートのエリアを取得し
					var areaData_list = stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList;

					// バトルシートのエリアの数だけ繰り返す
					for (int i = 0; i < areaData_list.Count; ++i)
					{
						// エリア情報の作成
						extAreaData ad = new extAreaData();

						// エリアをセット
						ad.AreaData = areaData_list[i];

						// ステージ番号をセット
						// ※バトルシートの方
						ad.Stage = stgData.index;
						// Every entry is tagged with this event's fixed ID.
						ad.EventId = 1121;

						// エリアリストに追加
						m_extAreaList.Add(ad);
					}
				}
			}

			_callback(eNetResult.Success);
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// エリア選択－スタート
		/// </summary>
		/// <param name="_areaIndex"></param>
		public override void OnClick_Area(int _areaIndex)
		{
			// エリア情報の取得
			var extAreaData = extAreaList[_areaIndex];
			// _areaIndex is used directly as a list index and is not range-checked.
			var areaData = extAreaData.AreaData;

			var sortieData = Database.Instance.school.sortieData;
			// Fixed quest type and world index values for this event's sorties.
			sortieData.playAreaID.questType = 8;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.eventID = extAreaData.EventId;
			// Area index and difficulty come from the server area data; the stage index comes from
			// the list entry.
			sortieData.playAreaID.areaIndex = areaData.index;
			sortieData.playAreaID.stageIndex = extAreaData.Stage;
			sortieData.playAreaID.difficulty = (int)areaData.difficulty;
			sortieData.areaHighScore = areaData.highScore;
			sortieData.areaBestTime = areaData.bestTime;
			sortieData.areaBestRank = (int)areaData.rank;
			sortieData.beginEventID = areaData.beginCutSceneID;
			sortieData.endEventID = areaData.endCutSceneID;

			// 戦闘選択へ遷移
			Database.Instance.school.SetReturnMenuFromShooter(transitionName, null);
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true, null);
		}


	}
}
