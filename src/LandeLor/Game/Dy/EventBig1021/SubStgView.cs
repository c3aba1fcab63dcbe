/*
 * Drives the sub-stage screen of a large event. InitializeFromLayout resolves layout nodes, rank
 * UV rectangles and per-button completion markers once. SetStageList stores a copy of the area
 * records, and Co_Restart then writes names, high scores, ranks, completion flags and the point,
 * score and top-percent figures into the view. The appear, leave, show and hide coroutines start
 * animations on the root layout and poll the heading layout until it stops playing, with the
 * transition counter raised around the wait. Co_Restart needs SetStageList to have run first,
 * because it reads m_area_list.
 */
namespace LandeLor.Game.Dy.EventBig1021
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
  /// サブ ステージ
  /// </summary>
  public class SubStgView : BaseStgView
  {
    /// <summary>
    /// Area and reward buttons are matched to areas by list position; InitializeFromLayout writes
    /// each button's position into its AreaIndex.
    /// </summary>
    [SerializeField]   private List<CommonStgBtnParts> m_areaBtns;
    [SerializeField]   private List<CommonStgBtnParts> m_rewardBtns;

    [SerializeField]   private ManualNumberDigit m_numUpScore;
    [SerializeField]   private ManualNumberDigit m_numGetPt;
    [SerializeField]   private ManualNumberDigit m_numTopPer1;
    [SerializeField]   private ManualNumberDigit m_numTopPer2;

    private List<NetBattleGetStage.AreaData> m_area_list;   // エリア情
    private List<ViewBase> m_vbCompletes;
    /// <summary>
    /// Heading layout whose playback every transition coroutine polls to decide when an animation
    /// has finished.
    /// </summary>
    private AbsoluteLayout m_absLytControl;
    private List<ViewBase> m_vbListEnableTopPer;
    private List<ViewBase> m_vbListDisableTopPer;
    private string m_strStageID;

    /// <summary>
    /// Holds one UV rectangle per BattleRankType value, indexed by the rank's integer value; slot 0
    /// is also used for areas not yet cleared.
    /// </summary>
    private Rect[] m_rankUVs;

    private SubStg m_menu;

    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      base.InitializeFromLayout(layout, uvMan);
      m_menu = GetComponent<SubStg>();
      m_animInOutAbs = layout.FindViewByExId("root_1_stg_02_layout_root") as AbsoluteLayout;
      m_animInOutAbs.StartAllAnimDefault();

      m_absLytControl = layout.FindViewByExId("root_1_stg_02_heading") as AbsoluteLayout;

      // Rank textures are looked up by keys built from the index, so index 2 gives
      // "stg_sel_btn_list_rank2". A missing entry leaves a zero-size rectangle, so the rank image
      // shows nothing.
      m_rankUVs = new Rect[Utility.EnumCount<DyConst.BattleRankType>()];
      for (int iRank = 0; iRank < m_rankUVs.Length; ++iRank)
      {
        string ukey = string.Format("stg_sel_btn_list_rank{0}", iRank);
        TexUVData uvData = uvMan.GetUVData(ukey);
        if (uvData != null)
        {
          m_rankUVs[iRank] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
          continue;
        }
        m_rankUVs[iRank] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
      }

      for (int iBtn = 0; iBtn < m_areaBtns.Count; ++iBtn)
      {
        m_areaBtns[iBtn].AreaIndex = iBtn;
      }
      for (int iBtn = 0; iBtn < m_rewardBtns.Count; ++iBtn)
      {
        m_rewardBtns[iBtn].AreaIndex = iBtn;
      }
      
      m_vbCompletes = new List<ViewBase>();
      // Completion markers are collected in the same order as m_areaBtns, so Co_Restart can
      // address both with one index. Layout ids are 1-based, so button 0 reads
      // "root_1_stg_02_list1".
      for (int iBtn = 0; iBtn < m_areaBtns.Count; ++iBtn)
      {
        // コンプウィンドウ取
        string strLyID = string.Format("root_1_stg_02_list{0}", iBtn + 1);
        // ステージ選択ボタン＞コンプウィンドウ
        AbsoluteLayout alCom = layout.FindViewByExId(strLyID) as AbsoluteLayout;
        ViewBase vbCom = alCom.FindViewByExId("sw_stg_02_sel_ic_reword_comp");
        m_vbCompletes.Add(vbCom);
      }

      // The first group shows the top-percent figure and the second holds the placeholder shown
      // instead. Co_Restart enables the two groups opposite each other.
      m_vbListEnableTopPer = new List<ViewBase>();
      m_vbListEnableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_per_base"));
      m_vbListEnableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_num_per_1"));
      m_vbListEnableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_num_per_2"));

      m_vbListDisableTopPer = new List<ViewBase>();
      m_vbListDisableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_score_non"));
      return true;
    }

    public override IEnumerator Co_Restart()
    {
      AddRefreshCount();

      int idx = 0;
      // Each area record drives the button and completion marker at the same index, so the area
      // list must not be longer than either list.
      while (idx < m_area_list.Count)
      {
        NetBattleGetStage.AreaData ad = m_area_list[idx];
        CommonStgBtnParts btn = m_areaBtns[idx];
        // Stage names are requested with a 1-based area number: record 0 asks for area 1.
        btn.m_txtStageName.text = DyUtility.GetBigEventStageName( m_menu.propTransitionParam.SubEventId, idx + 1, 1);
        btn.m_uiScore.SetNumber(ad.highScore, false);

        if (ad.isCleared)
        {
          // クリアしていたらランク表示
          btn.m_imgRank.uvRect = m_rankUVs[(int)ad.rank];
        }
        else
        {
          // クリアしていない
          btn.m_imgRank.uvRect = m_rankUVs[0];
        }

        // コンプ表示更新
        m_vbCompletes[idx].enabled = ad.IsViewComplete();

        ++idx;
      }

      m_numGetPt.SetNumber(m_menu.propTransitionParam.GetPoint, false);
      m_numUpScore.SetNumber(m_menu.propTransitionParam.UpScore, false);

      int iTopPer = m_menu.propTransitionParam.TopPer;
      // The value is split across two two-digit displays: 1234 puts 34 in m_numTopPer1 and 12 in
      // m_numTopPer2. At zero or below the digits keep their old values and only the placeholder
      // group is shown.
      if (iTopPer > 0)
      {
        m_numTopPer1.SetNumber(iTopPer % 100, false);
        m_numTopPer2.SetNumber(iTopPer / 100, false);
      }

      for (int iIdx = 0; iIdx < m_vbListEnableTopPer.Count; ++iIdx)
      {
        ViewBase vb = m_vbListEnableTopPer[iIdx];
        // Null entries are skipped.
        if (vb != null)
        {
          vb.enabled = iTopPer > 0;
        }
      }

      for (int iIdx = 0; iIdx < m_vbListDisableTopPer.Count; ++iIdx)
      {
        ViewBase vb = m_vbListDisableTopPer[iIdx];
        if (vb != null)
        {
          vb.enabled = iTopPer <= 0;
        }
      }

      SubRefreshCount();
      yield break;
    }

    protected override IEnumerator Co_AppearMain()
    {
      AddTransitionCount();

      if( m_animInOutAbs != null )
      { 
        m_animInOutAbs.StartAllAnimIn();
        // Completion is judged by the heading layout's playback, not by m_animInOutAbs itself.
        while (m_absLytControl.IsPlaying())
          yield return null;
      }

      SubTransitionCount();
      yield break;
    }

    protected override IEnumerator Co_LeaveMain()
    {
      AddTransitionCount();

      if (m_animInOutAbs != null)
      {
        m_animInOutAbs.StartAllAnimOut();
        while (m_absLytControl.IsPlaying())
          yield return null;
      }

      SubTransitionCount();
      yield break;
    }

    public override IEnumerator Co_Clear()
    {
      // Only raises and releases the refresh counter; nothing in the view is reset.
      AddRefreshCount();
      SubRefreshCount();
      yield break;
    }

    public void SetStageList(string _strStageId, List<NetBattleGetStage.AreaData> _areaLiat)
    {
      // Keeps its own copy of the id and of the list, so later changes to the caller's list do not
      // alter what Co_Restart draws.
      m_strStageID = string.Copy(_strStageId);
      m_area_list = new List<NetBattleGetStage.AreaData>();
      for (int ari = 0; ari < _areaLiat.Count; ++ari)
      {
        NetBattleGetStage.AreaData ad = _areaLiat[ari];
        m_area_list.Add(ad);
      }
    }

    protected override IEnumerator Co_Show()
    {
      AddTransitionCount();

      // Plays the show label and stops on the show stop label; Co_Hide does the same with its own
      // labels.
      m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
      while (m_absLytControl.IsPlaying())
        yield return null;

      SubTransitionCount();
      yield break;
    }

    protected override IEnumerator Co_Hide()
    {
      AddTransitionCount();

      m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
      while (m_absLytControl.IsPlaying())
        yield return null;

      SubTransitionCount();
      yield break;
    }

  }//class

}//namespace LandeLor.Game.Dy.EventBig1021
