/*
 * Shows the normal stage list for the event. Start registers the event message bank, fetches stage
 * data alongside a loading step, and waits for the result before filling the lock strings from the
 * message bank. The stage fetch flattens every normal-difficulty area of every returned stage into
 * one list, tagging each area with its stage index and a fixed event id. Entry reads the RPG info
 * passed by the root menu, rebuilds the view and starts BGM. Tapping an area copies its ids,
 * records and cut scene ids into the sortie data, then moves to formation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// 夏祭りノーマルステージメニュー
	/// </summary>
	public class StageMenu : BaseRootMenu
	{
		// ---------------------------
		/// <summary>
		/// 非同期処理管理用
		/// </summary>
		private BaseRootMenu.eNetResult m_net_resut_on_execute_start = BaseRootMenu.eNetResult.None;

		/// <summary>
		/// カスタマイズ情報
		/// </summary>
		private NetEventGetRPGInfo m_netInfo = null;

		/// <summary>
		/// sage
		/// </summary>
		private StageMenuView m_myView = null;

		/// <summary>
		/// エリア加工リスト。
		/// </summary>
		private List<extAreaData> m_extAreaList = new List<extAreaData>();

		// ---------------------------
		/// <summary>
		/// 
		/// </summary>
		public StageMenu()
		{
			return;
		}

		/// <summary>
		/// 加工済みデータを渡す
		/// </summary>
		public List<extAreaData> extAreaList
		{
			// Callers index this with the view's area index; it is cleared and refilled on each
			// stage fetch.
			get { return m_extAreaList; }
		}

		/// <summary>
		/// SageView
		/// </summary>
		private StageMenuView myView
		{
			// Lazily casts the base menu view on first access and caches it.
			get
			{
				if(null == m_myView)
				{
					m_myView = m_menuView as StageMenuView;
				}
				return m_myView;
			}
		}
		// ------------------------------------------------------------
		// 開始時ルーチン
		/// <summary>
		/// 継承元は消す allOver
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator ExecuteStart()
		{
			var sdb = Database.Instance.school;
			var sortieData = sdb.sortieData;

			// イベント専用テーブルの利用申請。
			setMessageBank("big_event_1141", MessageLoader.eSheet.big_event_1141);

			// データ送受
			m_net_resut_on_execute_start = BaseRootMenu.eNetResult.None;
			// The callback writes the result, and the wait loop below treats None as still
			// pending.
			StartCoroutine(co_networking_on_execute_start(null,
				(BaseRootMenu.eNetResult e) => { m_net_resut_on_execute_start = e; }
			));

			// ※さっさとパーティーエフェクトは読み込んでしまおう.
			yield return StartCoroutine(co_loadinfo_on_execute_start() );

			// 通信待ち。
			while(m_net_resut_on_execute_start == eNetResult.None)
			{
				yield return null;
			}
			// On Fail, the lock strings and the base start are both skipped, and entry also
			// returns early.
			if(m_net_resut_on_execute_start == eNetResult.Fail)
			{
				yield break;
			}

			// 開始ボタンの表示文字とか……。
			myView.strLockEP = string.Empty;
			myView.strLockPreArea = string.Empty;
			// Without the message bank, the EP and previous-area lock strings stay empty.
			if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1141"))
			{
				myView.strLockEP = Singleton<MessageManager>.Instance.GetMessage("big_event_1141", "format_ep_unlock");

				// 第二館的なイメージが欲しかった文字なので、使わないかもしれない文字.
				myView.strLockPreArea = Singleton<MessageManager>.Instance.GetMessage("big_event_1141", "warning_locked_prearea");

				myView.strLockFloor = Singleton<MessageManager>.Instance.GetMessage("big_event_1141", "warning_locked_floor");
			}

			yield return StartCoroutine( base.ExecuteStart() );
		}

		// ------------------------------------------------------------
		// 入場スタッフ
		protected override IEnumerator ExecuteEntryTransition()
		{
			if (m_net_resut_on_execute_start == eNetResult.Fail)
			{
				yield break;
			}

			// 転移先から持たされる情報.
			if (TransitionArgs != null)
			{
				// The first transition argument is expected to be the RPG info passed by the root
				// menu; without an argument array, m_netInfo keeps its earlier value.
				m_netInfo = TransitionArgs[0] as NetEventGetRPGInfo;
			}

			// ルートメニューと同じ感じで表示情報の更新。
			myView.SetCustomInfo(m_netInfo);
			myView.Rebuild();
			while(myView.isRefreshing_){ yield return null; }

			// BGM再生.
			OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_StageMenu");
			// BGM plays only when the sound setting defines the stage menu key.
			if (bgmSetting != null)
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}

			yield return StartCoroutine(base.ExecuteEntryTransition() );
		}

		// ------------------------------------------------------------
		// 退場スタッフ
		protected override IEnumerator ExecuteExitTransition()
		{
			// 正常に読み込んでいたら出て行きますか。
			if (m_net_resut_on_execute_start == eNetResult.Success)
			{
				// The base exit runs only after a successful start.
				yield return StartCoroutine(base.ExecuteExitTransition() );
			}

			// 先にフェードアウトしとく.
			var nxtTrans = nextTransition;
			if (nxtTrans == UIAssetManager.Type.PREV)
			{
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			// Fades out, and waits for the fade, only when leaving for the event's active
			// transition target.
			if(m_activeEventTransition == nxtTrans)
			{
				GameManager.FadeOut(0.4f);
				while(GameManager.IsFading())
				{
					yield return null;
				}
			}
		}

		// ------------------------------------------------------------
		// 開始時の通信試行
		/// <summary>
		/// co_networking_on_menu_start の乱暴版
		/// _battleStageの指定無しはクソ当然いいえだ
		/// </summary>
		/// <returns></returns>
		protected override IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<BaseRootMenu.eNetResult> _callback)
		{
			// Cleared up front so a failed fetch leaves the list empty.
			m_extAreaList.Clear();
			m_net_activeEvInfo = null;	// ※第二館のステージ情報は夏祭りイベントの情報ではありません。

			// 第二～五館ステージを一つのFestivalのアレ(?)
			NetBattleGetStage netGetStage = new NetBattleGetStage("B_01_001_N_1141", false);
			yield return StartCoroutine(Co_RequestNet(netGetStage));
			if (!this.isLatestRequestNetSuccess)
			{
				_callback(eNetResult.Fail);
				yield break;
			}

			NetBattleGetStage.StageData stgData = null;
			// Each returned stage adds its normal-difficulty areas in order; for two stages of
			// three areas each, the list holds six entries, with indices 0–2 from the first stage
			// and 3–5 from the second.
			if (netGetStage.retStageList != null && netGetStage.retStageList.Count > 0)
			{
				for (int iStg = 0; iStg < netGetStage.retStageList.Count; ++iStg)
				{
					stgData = netGetStage.retStageList[iStg];
					List<NetBattleGetStage.AreaData> areaList = stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList;
					for (int i = 0; i < areaList.Count; ++i)
					{
						extAreaData ad = new extAreaData();
						ad.AreaData = areaList[i];
						ad.Stage = stgData.index;	// チャプターは今めっちゃ楽ちんだね
						ad.EventId = 1141;	// IDは今…めっちゃ楽ちんだね
						m_extAreaList.Add (ad);
					}
				}
			}
			// Success is reported even when no stages came back, which leaves the area list empty.
			_callback(eNetResult.Success);
		}

		// ------------------------------------------------------------
		/// タップした時の飛び先ちょーせー(ムダなステップがありまくる派)
		/// <param name="_areaIndex">EventJoyView の _setData.indexの値のエリア</param>
		public override void OnClick_Area(int _areaIndex)
		{
			// The index is used directly on extAreaList, so it must fall within the list built by
			// the last fetch.
			var supAreaData = extAreaList[_areaIndex];

			var mostIndexUse = supAreaData.AreaData;

			// キューエストにThis is questエリアデータ
			var sortieData = Database.Instance.school.sortieData;
			// The play area is identified by the entry's event id, stage index, area index and
			// difficulty, with the world index set to 1.
			sortieData.playAreaID.questType = (int)DyConst.QuestType.Event;
			sortieData.playAreaID.worldIndex = 1;	// おっけーかな
			sortieData.playAreaID.eventID = supAreaData.EventId;
			sortieData.playAreaID.areaIndex = mostIndexUse.index;
			sortieData.playAreaID.stageIndex = supAreaData.Stage;
			sortieData.playAreaID.difficulty = (int)mostIndexUse.difficulty;

			// ここ正解データ
			sortieData.areaHighScore = mostIndexUse.highScore;
			sortieData.areaBestTime = mostIndexUse.bestTime;
			sortieData.areaBestRank = (int)mostIndexUse.rank;

			// エリアの登場/退場演出の通し番号だよ。
			sortieData.beginEventID = mostIndexUse.beginCutSceneID;	// .areaBeginCutScene
			sortieData.endEventID = mostIndexUse.endCutSceneID;		// .areaClearCutScene

			// 遷移元をセット.
			Database.Instance.school.SetReturnMenuFromShooter(this.transitionName);

			// The return menu was recorded just above, so the flow that follows formation can come
			// back to this menu.
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true, null);
		}

		/// <summary>
		/// エリアリスト一つずつの情報。
		/// </summary>
		public class extAreaData
		{
			/// <summary>
			/// Each instance holds one flattened area, together with the event id and stage index
			/// that OnClick_Area copies into the sortie.
			/// </summary>
			public extAreaData()
			{
				return;
			}

			/// <summary>
			/// 実質固定値だが...
			/// </summary>
			public int EventId { get; set; }

			/// <summary>
			/// 本来ならBattleGetStageから取得するだろうが、今は面倒だから直書きさせてくれ。😢
			/// </summary>
			public int Stage { get; set; }

			/// <summary>
			/// エリアデータそのもの
			/// </summary>
			public NetBattleGetStage.AreaData AreaData { get; set; }
		}
	}
}
