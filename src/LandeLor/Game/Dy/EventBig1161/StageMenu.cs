/*
 * Runs the event's stage-selection menu. During start it fetches the stage list for a fixed stage
 * ID in another coroutine and flattens each stage's Normal-difficulty areas into extAreaList,
 * while loading parameters in parallel. The entry transition uses the wedding info RootMenu passed
 * in. Clicking an area writes that area into sortieData and moves to Formation.
 * m_net_resut_on_execute_start links these steps: None until the fetch reports, then Success or
 * Fail, and Fail skips base start and entry.
 */
using System.Linq;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1161 {
  public class StageMenu : LandeLor.Game.Dy.EventPic.Base.BaseRootMenu {
    /// <summary>
    /// One flattened row per area; the view's area index is a position in this list.
    /// </summary>
    public class extAreaData {
      public int EventId { get; set; }
      public int Stage { get; set; }
      public LandeLor.Net.NetBattleGetStage.AreaData AreaData { get; set; }
    }

    private System.Collections.Generic.List<extAreaData> m_extAreaList = new System.Collections.Generic.List<extAreaData>();
    public System.Collections.Generic.List<extAreaData> extAreaList { get { return m_extAreaList; } }
    private LandeLor.Net.NetEventGetWeddingInfo m_netInfo;
    private LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult m_net_resut_on_execute_start = LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None;
    private StageMenuView m_myView;

    private StageMenuView myView {
      get {
        if(m_myView == null) {
          m_myView = m_menuView as StageMenuView;
        }
        return m_myView;
      }
    }

    protected override System.Collections.IEnumerator ExecuteStart() {
      var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
      LandeLor.Game.Common.SortieData sortieData = sdb.sortieData;

      setMessageBank("big_event_1161", LandeLor.Game.Common.MessageLoader.eSheet.big_event_1161);

      // 追加エリア情報取得
      m_net_resut_on_execute_start = LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None;
      // The callback is the only writer of the status, and the loop below waits for it to leave
      // None.
      StartCoroutine(co_networking_on_execute_start(null, delegate (LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult e) {
        m_net_resut_on_execute_start = e;
      }));

      // 各種パラメータ取得
      yield return StartCoroutine(co_loadinfo_on_execute_start());

      while(m_net_resut_on_execute_start == LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.None) {
        yield return null;
      }

      // On Fail, base.ExecuteStart is never run.
      if(m_net_resut_on_execute_start == LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail) {
        yield break;
      }

      // Both strings stay empty if the message bank is not loaded.
      myView.strLockEP = string.Empty;
      myView.strLockPreArea = string.Empty;
      if(LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1161")) {
        myView.strLockEP = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1161", "format_ep_unlock");
        myView.strLockPreArea = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1161", "warning_locked_prearea");
      }

      yield return StartCoroutine(base.ExecuteStart());
    }

    protected override System.Collections.IEnumerator ExecuteEntryTransition() {
      if(m_net_resut_on_execute_start == LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail) {
        yield break;
      }
      
      if(TransitionArgs != null) {
        // If TransitionArgs is null, m_netInfo keeps its previous value; the as cast gives null
        // for any other type.
        m_netInfo = TransitionArgs[0] as LandeLor.Net.NetEventGetWeddingInfo;
      }
      myView.SetCustomInfo(m_netInfo);
      myView.Rebuild();
      while(myView.isRefreshing_) {
        yield return null;
      }

      // BGM再生
      var bgm_setting = m_soundSetting.GetSoundSetting("BGM_StageMenu");
      if(bgm_setting != null) {
        DyScene.Instance.PlayBGM(bgm_setting.BgmID);
      }

      yield return StartCoroutine(base.ExecuteEntryTransition());
    }

    protected override System.Collections.IEnumerator ExecuteExitTransition() {
      // The base exit animations run only after a successful start. The fade below runs either
      // way.
      if(m_net_resut_on_execute_start == LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Success) {
        yield return StartCoroutine(base.ExecuteExitTransition());
      }

      // 遷移先がクエストの場合は画面を暗転させて戻る
      LandeLor.Game.Common.UIAssetManager.Type nxtTrans = this.nextTransition;
      if(nxtTrans == LandeLor.Game.Common.UIAssetManager.Type.PREV) {
        nxtTrans = TransitionRoot.GetCrntTransition();
      }
      // The fade runs only when the resolved destination equals m_activeEventTransition, and the
      // method waits until it completes.
      if(m_activeEventTransition == nxtTrans) {
        GameManager.FadeOut(0.4f);
        while (GameManager.IsFading()) {
          yield return null;
        }
      }
    }

    /// <summary>
    /// Ignores _battleStage and always requests the same stage ID. The list and m_net_activeEvInfo
    /// are cleared first, so a failed fetch leaves them empty.
    /// </summary>
    protected override System.Collections.IEnumerator co_networking_on_execute_start(string _battleStage, System.Action<LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult> _callback) {
      // 追加ステージ情報取得
      m_extAreaList.Clear();

      // アクティブイベント情報クリア
      m_net_activeEvInfo = null;

      // ステージ情報取得
      LandeLor.Net.NetBattleGetStage netGetStage = new LandeLor.Net.NetBattleGetStage("B_01_001_N_1161", false);
      {
        yield return StartCoroutine(Co_RequestNet(netGetStage));
        if(!isLatestRequestNetSuccess) {
          _callback(LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Fail);
          yield break;
        }

      }

      // エリア情報を追加リストに並べる
      {
        LandeLor.Net.NetBattleGetStage.StageData stgData = null;
        // Areas are appended stage by stage. For example, stages with 3 and 2 Normal areas give 5
        // entries: indices 0 to 2 from the first stage, 3 and 4 from the second.
        if (netGetStage.retStageList != null && 0 < netGetStage.retStageList.Count) {
          for (int iStg = 0; iStg < netGetStage.retStageList.Count; ++iStg) {
            stgData = netGetStage.retStageList[iStg];
            var areaList = stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList;
            for (int i = 0; i < areaList.Count; ++i) {
              extAreaData ad = new extAreaData();
              ad.AreaData = areaList[i];
              ad.Stage = stgData.index;
              // Every entry gets event ID 1161, not the joined event's ID.
              ad.EventId = 1161;
              m_extAreaList.Add(ad);
            }
          }
        }
      }

      // Success is reported only after the list is fully built.
      _callback(LandeLor.Game.Dy.EventPic.Base.BaseRootMenu.eNetResult.Success);
    }

    #region View通知のオーバーライド
    public override void OnClick_Area(int _areaIndex) {
      // _areaIndex must lie between 0 and extAreaList.Count minus 1.
      extAreaData selectAarea = extAreaList[_areaIndex];
      LandeLor.Net.NetBattleGetStage.AreaData areaData = selectAarea.AreaData;

      // クエスト情報更新
      var sortieData = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.sortieData;
      {
        sortieData.playAreaID.questType = 8;
        sortieData.playAreaID.worldIndex = 1;
        sortieData.playAreaID.eventID = selectAarea.EventId;
        sortieData.playAreaID.areaIndex = areaData.index;
        sortieData.playAreaID.stageIndex = selectAarea.Stage;
        sortieData.playAreaID.difficulty = (int)areaData.difficulty;
        // Score, time, rank and cutscene IDs are copied from the chosen area so the battle starts
        // with that area's records.
        sortieData.areaHighScore = areaData.highScore;
        sortieData.areaBestTime = areaData.bestTime;
        sortieData.areaBestRank = (int)areaData.rank;
        sortieData.beginEventID = areaData.beginCutSceneID;
        sortieData.endEventID = areaData.endCutSceneID;
      }

      // 戻りバトルメニュをセットアップ
      LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.SetReturnMenuFromShooter(this.transitionName);

      // 編成に行く
      DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Formation, true, null);
    }
    #endregion
  }
}
