/*
 * Controls the event's main stage menu. Before the base start it fetches the stage's area list and
 * keeps a copy, then it loads the message bank and event sound assets. The entry transition
 * rebuilds the view from that list and plays the stage BGM. Choosing an area fills the shared
 * sortie data and moves to formation. When the stage request fails, the start stops before the
 * base start and both transitions skip their base steps.
 */
namespace LandeLor.Game.Dy.EventBig1041
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using LandeLor.Game.Common;
  using LandeLor.Game.Menu;
  using LandeLor.Net;
  using LanbeTix;
  using LanbeTix.Gfx;

  /// <summary>
  /// メインステージメニュー制御
  /// </summary>
  public class MainStg : BaseMenu
  {
    OpenEventSoundSetting m_sound_settings = null;

    //---------------------------------.
    private enum eNetResult
    {
      None = 0,
      Working,     // 送受信中
      Success,     // 送信完了
      Fail,        // 送信失敗
    }
    eNetResult m_e_netresult_on_menu_start = eNetResult.None;

    /// <summary>
    /// Null until the stage request succeeds. The index passed to OnClick_AreaSelect is a position
    /// in this list.
    /// </summary>
    List<NetBattleGetStage.AreaData> m_list_areadata = null;
    public List<NetBattleGetStage.AreaData> ListArea
    {
      get
      {
        return m_list_areadata;
      }
    }

    MainStgView m_myView = null;
    MainStgView myView
    {
      get
      {
        if (null == m_myView)
        {
          m_myView = m_menuView as MainStgView;
        }
        return m_myView;
      }
    }


    protected override IEnumerator ExecuteSetup()
    {
      yield return StartCoroutine(base.ExecuteSetup());

      myView.onClickAreaSelect = new Action<int>(OnClick_AreaSelect);
    }
    

    protected override IEnumerator ExecuteStart()
    {
      SchoolDatabase sdb = Database.Instance.school;

      //------------.
      // ステージデータ取得.
      string strStageId = "B_01_001_N_1041";

      // Get Stage data
      m_list_areadata = null;
      NetBattleGetStage netBtlGetStage = new NetBattleGetStage(strStageId, false);
      yield return StartCoroutine(Co_RequestNet(netBtlGetStage));

      if (!isLatestRequestNetSuccess)
      {
        yield break;
      }

      // Uses only the first returned stage and its Normal difficulty entry. The list is copied, so
      // later changes to the response's list do not reach this menu.
      List<NetBattleGetStage.AreaData> ariaList = netBtlGetStage.retStageList[ 0 ].diffStageDic[DyConst.DifficultyType.Normal].areaList;
      m_list_areadata = new List<NetBattleGetStage.AreaData>( ariaList );
      //------------.

      yield return StartCoroutine(base.ExecuteStart());

      JoinOpenEventData joinEvData = sdb.joinOpenEventData;

      //--------------------------------.
      // 小イベントで使うメッセージバンクをロード
      if (!MessageManager.Instance.IsExistBank("big_event_1041"))
      {
        MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1041);
        while (MessageLoader.Instance.IsLoading) { yield return null; }
      }
      //--------------------------------.

      //--------------------------------.
      // Openイベントにセットされているアセットのロード
      OpenEventSettingAssetManager.openEventSettingAssets assets = null;
      OpenEventSettingAssetManager.Instance.LoadStart( joinEvData.EventID, ( OpenEventSettingAssetManager.openEventSettingAssets s ) => { assets = s; } );
      while (null == assets) { yield return null; }
      m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
      //--------------------------------.
    }//ExecuteStart

    protected override IEnumerator ExecuteEntryTransition()
    {
      SchoolDatabase sdb = Database.Instance.school;

      SortieData sortieData = sdb.sortieData;

      // Skips the rebuild, BGM and base entry when the latest request failed.
      if (!isLatestRequestNetSuccess)
      {
        yield break;
      }

      // Rebuild fills the view from the area list, and the loop waits until the view finishes
      // refreshing.
      myView.Rebuild(m_list_areadata);
      while (myView.isRefreshing_)
      {
        yield return null;
      }

      // BGM is optional: if the sound asset or its entry is missing, nothing is played.
      if (null != m_sound_settings)
      {
        OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_MainStg");

        if (bgmSetting != null)
        {
          DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
        }
      }

      yield return StartCoroutine(base.ExecuteEntryTransition());
    }

    protected override IEnumerator ExecuteExitTransition()
    {
      if (isLatestRequestNetSuccess)
      {
        yield return StartCoroutine(base.ExecuteExitTransition());
      }
    }


    public void OnClick_AreaSelect(int _areaIndex)
    {
      NetBattleGetStage.AreaData ad = m_list_areadata[_areaIndex];
      // Marks the record as Normal so the difficulty written below matches the list it came from.
      ad.difficulty = DyConst.DifficultyType.Normal;

      SortieData sortieData = Database.Instance.school.sortieData;
      sortieData.playAreaID.questType = 8;
      sortieData.playAreaID.eventID = Database.Instance.school.joinOpenEventData.EventID;

      sortieData.playAreaID.worldIndex = 1;
      sortieData.playAreaID.stageIndex = 1;
      // Areas are 1-based in the play id, so index 0 becomes area 1.
      sortieData.playAreaID.areaIndex = _areaIndex + 1;
      sortieData.playAreaID.difficulty = (int)ad.difficulty;
      // The best score, time and rank travel with the sortie, along with the cut scenes to play
      // before and after.
      sortieData.areaHighScore = ad.highScore;
      sortieData.areaBestTime = ad.bestTime;
      sortieData.areaBestRank = (int)ad.rank;
      sortieData.beginEventID = ad.beginCutSceneID;
      sortieData.endEventID = ad.endCutSceneID;

      // After the battle the game returns to the event's root menu.
      Database.Instance.school.SetReturnMenuFromShooter(UIAssetManager.Type.EvBig1041RootMenu);

      DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true);
    }

  }//class MainStg

}//namespace LandeLor.Game.Dy.EventBig1041
