/*
 * Shows a loading screen with tip images. Each frame it switches between a connecting indicator
 * and a download-progress display, and shows one tip slot. Turning isEnabled on cancels pending
 * texture loads and runs Setup, which either loads one forced tip ID with paging hidden or fills
 * the image slots with randomly drawn tip numbers and enables paging. Display reveals the current
 * slot and the page controls only after that slot's texture has loaded. The Prev and Next button
 * parts move m_currentTipsNo around a ring of cTIPS_NEXT_NUM slots, and turning isEnabled off
 * releases all loaded images.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// 共通:Tips.
  /// </summary>
  public class CmnTips : UIObject
  {
    /// <summary>
    /// 仮Tipsの展開数.
    /// キャラ紹介をはさむこともあるのでとりあえずランダム数より大きい値を設定する.
    /// </summary>
    const int cTIPS_NEXT_NUM = 4;

    // NOTE: 背景表示.
    // テクスチャの読み込みを始めるとロードが入るので,
    // まずは表示させておく.
    [SerializeField]
    List<LoadImageIcon> m_uiTipsImageList;
    [SerializeField]
    RawImageEx m_uiConnectTextImage;
    [SerializeField]
    Text m_uiLoadMessage;
    [SerializeField]
    ManualNumberDigit m_uiLoadProgressPer;
    [SerializeField]
    ManualNumberDigit m_uiLoadProgressNow;
    [SerializeField]
    ManualNumberDigit m_uiLoadProgressTotal;
    [SerializeField]
    PageLight m_uiPageLight;
    [SerializeField]
    RawImageEx m_uiPageBaseImage;
    [SerializeField]
    List<CmnTipsBtnParts> m_btnList;

    AbsoluteLayout m_animSwitchPageAbs;
    AbsoluteLayout m_animLoopAbs;
    AbsoluteLayout m_animSwitchAbs;
    AbsoluteLayout m_animProgressAbs;

    int m_tipsNo;
    /// <summary>
    /// Index into m_uiTipsImageList of the tip on show. The Prev/Next handlers keep it in
    /// 0..cTIPS_NEXT_NUM-1, and Setup and RemoveInner reset it to 0.
    /// </summary>
    int m_currentTipsNo;
    /// <summary>
    /// Tip ID to show instead of random ones, where -1 means none. isEnabled puts it back to -1
    /// after each activation, so it applies to a single showing.
    /// </summary>
    int m_forceTipsID = -1;
    /// <summary>
    /// Setup sets this true on the random path and false for a forced ID. Display turns the page
    /// light, base image, page animation and buttons on only when it is true.
    /// </summary>
    bool m_pageVisible;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public CmnTips() : base()
    {
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected override void Update()
    {
      // Display runs every frame, so the progress numbers and the shown tip follow the update
      // manager and the Prev/Next presses without any other call.
      base.Update();
      Display();
    }

    /// <summary>
    /// レイアウトからの初期化.
    /// レイアウトのポジションなどを反映させる場合に使用する.
    /// </summary>
    /// <param name="layout">レイアウト.</param>
    /// <param name="uvMan">uvマネージャ.</param>
    /// <returns></returns>
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      base.InitializeFromLayout(layout, uvMan);

      m_animLoopAbs = layout.FindViewByExId("root_1_tips_dot_01") as AbsoluteLayout;
      m_animSwitchAbs = layout.FindViewByExId("swtbl_tips_access_load_access") as AbsoluteLayout;
      m_animProgressAbs = layout.FindViewByExId("swfrm_load_bar_anim_load_bar_01") as AbsoluteLayout;
      m_animSwitchPageAbs = layout.FindViewByExId("swtbl_page_01") as AbsoluteLayout;
      // Runs the OnEnable steps again now that the layout nodes have been looked up, so the dot
      // loop can start with m_animLoopAbs set.
      OnEnable();

      return true;
    }

    /// <summary>
    /// 有効状態コールバック.
    /// </summary>
    protected override void OnEnable()
    {
      base.OnEnable();

      // ドットアニメは一瞬で表示させたい方.
      if (m_animLoopAbs != null) { m_animLoopAbs.StartSiblingAnimLoop("lo_"); }

      // ロード中のメッセージを表示させておく.
      if (m_uiLoadMessage != null)
      {
        m_uiLoadMessage.text = string.Empty;
        if (Singleton<MessageManager>.Instance.IsExistBank("day") == true)
        {
          m_uiLoadMessage.text = Singleton<MessageManager>.Instance.GetMessage("day", "FIRST_START_DOWNLOAD_MESSAGE");
        }
      }
    }

    /// <summary>
    /// サイズの計算.
    /// </summary>
    protected override void CalcSize()
    {
    }

    /// <summary>
    /// 強制表示するTipsIDの設定.
    /// ・これを指定しない時.
    /// マスターデータから取得した件数からランダムで表示する
    /// ・これを行った時.
    /// 指定したTipsのページングを表示せずに該当IDのTipsを表示させる.
    /// </summary>
    public void SetForceTipsID(int _tipsID)
    {
      m_forceTipsID = _tipsID;
    }

    /// <summary>
    /// 有効フラグの取得か設定を行います.
    /// </summary>
    public bool isEnabled
    {
      get { return this.gameObject.activeSelf; }
      set
      {
        if (value == false)
        {
          // 手動で非アクティブにされた時点で停止する.
          RemoveInner();
        }
        else
        {
          // Setup runs only on a real change from inactive to active. Assigning true while already
          // active keeps the object on with its current tips.
          if (this.gameObject.activeSelf == false)
          {
            // 新規要求でカットする.
            SingletonBehaviour<Common.TextureLoader>.Instance.Cancel();

            // Tips画像設定失敗時はON化しない.
            value = Setup(m_forceTipsID);

            // ON化後にクリアしておく.
            m_forceTipsID = -1;
          }
        }
        // Setup may have turned value false, for example when the user data reports zero tips; the
        // object then stays inactive.
        this.gameObject.SetActive(value);
      }
    }

    /// <summary>
    /// 適時各設定.
    /// ・ロード情報.
    /// ・Tips画像生成.
    /// ・強制表示指定が無ければページングのセット.
    /// </summary>
    void Display()
    {
      // 0 selects the connecting display and 1 the install progress display. Case 1 applies only
      // while the file update manager is executing with a positive install total, and the value
      // drives the switch animation below.
      int loadPageTypeID = 0;
      if ((GameManager.Instance.fileUpdateManager.IsExecuting == false) ||
          (0 >= GameManager.Instance.fileUpdateManager.InstallTotalCount))
      {
        m_uiConnectTextImage.enabled = LanbeTix.Net.UrlRequestManager.Instance.IsExecuting();
      }
      else
      {
        loadPageTypeID = 1;
        float progress = GameManager.Instance.fileUpdateManager.InstallProgress;
        int total = GameManager.Instance.fileUpdateManager.InstallTotalCount;
        SetLoadProgress(progress, total);
      }
      if (m_animSwitchAbs != null) { m_animSwitchAbs.StartSiblingAnimGoStop(loadPageTypeID, loadPageTypeID); }

      // The method stops here until the current slot's texture has loaded. Slot visibility and
      // page controls stay untouched meanwhile, while the load display above still updates each
      // frame.
      if (m_uiTipsImageList[m_currentTipsNo].isLoading == true)
      {
        return;
      }
      SetTipsImageOneEnabled(m_currentTipsNo);
      if (m_pageVisible == true)
      {
        m_uiPageLight.enabled = true;
        m_uiPageBaseImage.enabled = true;
        m_animSwitchPageAbs.enabled = true;
        m_uiPageLight.SetPage(m_currentTipsNo);
        SetButtonAllVisible(true);
      }
    }

    /// <summary>
    /// ロード進捗と総数の設定.
    /// </summary>
    /// <param name="progressPer">ロード進捗.</param>
    /// <param name="totalNum">総数.</param>
    void SetLoadProgress(float _progressPer, int _totalNum)
    {
      // Turns the 0..1 progress into a whole percentage that drives both the percent digits and
      // the bar animation frame. Example: progress 0.456 with total 50 gives percent 45, current
      // floor(22.8) = 22 and total 50.
      int loadPer = Mathf.FloorToInt(_progressPer * 100.0f);
      if (m_uiLoadProgressPer != null) { m_uiLoadProgressPer.SetNumber(loadPer); }
      if (m_uiLoadProgressNow != null) { m_uiLoadProgressNow.SetNumber(Mathf.FloorToInt(_totalNum * _progressPer)); }
      if (m_uiLoadProgressTotal != null) { m_uiLoadProgressTotal.SetNumber(_totalNum); }
      if (m_animProgressAbs != null) { m_animProgressAbs.StartSiblingAnimGoStop(loadPer, loadPer); }
    }

    /// <summary>
    /// 内部解放処理.
    /// </summary>
    void RemoveInner()
    {
      if (m_uiTipsImageList != null)
      {
        for (int i = 0; i < m_uiTipsImageList.Count; i++)
        {
          m_uiTipsImageList[i].RemoveImage();
        }
      }
      m_currentTipsNo = 0;
    }

    /// <summary>
    /// Tips画像の指定番目を除いて非表示にする.
    /// </summary>
    /// <param name="_no">Tipsリスト番.</param>
    void SetTipsImageOneEnabled(int _no)
    {
      if (m_uiTipsImageList != null)
      {
        for (int i = 0; i < m_uiTipsImageList.Count; i++)
        {
          if (i == _no)
          {
            m_uiTipsImageList[i].isVisible = true;
            continue;
          }
          m_uiTipsImageList[i].isVisible = false;
        }
      }
    }

    /// <summary>
    /// Tips画像の表示保留設定.
    /// shを使った表示切り替えのために使用する.
    /// </summary>
    /// <param name="sw">フラグ.</param>
    void SetTipsImageVisibleWait(bool sw)
    {
      if (m_uiTipsImageList != null)
      {
        for (int i = 0; i < m_uiTipsImageList.Count; i++)
        {
          m_uiTipsImageList[i].isVisibleWait = sw;
        }
      }
    }

    /// <summary>
    /// ボタンの表示・非表示.
    /// </summary>
    void SetButtonAllVisible(bool sw)
    {
      for (int i = 0; i < m_btnList.Count; i++)
      {
        m_btnList[i].SetVisible(sw);
      }
    }

    /// <summary>
    /// ランダムなTips画像を生成する.
    /// </summary>
    void SetTipsImageRandom()
    {
      var userData = SingletonBehaviour<Database>.Instance.user;
      int num = userData.tipsNum;

      var tmp = new List<int>();
      for (int i = 0; i < cTIPS_NEXT_NUM;)
      {
        var r = UnityEngine.Random.Range(0, num) + 1;
        if (0 >= tmp.Count)
        {
          tmp.Add(r);
        }
        else
        {
          bool ng = false;
          for (int j = 0; j < tmp.Count; j++)
          {
            if (r == tmp[j])
            {
              ng = true;
              break;
            }
          }
          // Duplicates are rejected until tmp already holds num entries, and after that any draw
          // is accepted, so tips repeat only when fewer than cTIPS_NEXT_NUM exist. Example with
          // num = 2: after drawing 2, a repeated 2 is rejected and a 1 is accepted. The next two
          // draws are then taken as they come, giving something like 2, 1, 1, 2.
          if ((ng == false) || (tmp.Count >= num))
          {
            tmp.Add(r);
          }
          else
          {
            continue;
          }
        }
        i++;
      }
      // Slot i gets tmp[i] only when the slot list holds exactly cTIPS_NEXT_NUM entries; otherwise
      // no slot receives a texture.
      if (tmp.Count == m_uiTipsImageList.Count)
      {
        for (int i = 0; i < m_uiTipsImageList.Count; i++)
        {
          m_uiTipsImageList[i].SetImage(Common.TextureLoader.TextureType.Tips, tmp[i]);
        }
      }
    }

    /// <summary>
    /// セットアップ.
    /// DBでTipsを持っていない時はfalseを返す.
    /// </summary>
    bool Setup(int _forceId)
    {
      m_currentTipsNo = 0;

      var userData = SingletonBehaviour<Database>.Instance.user;
      int num = userData.tipsNum;
      if (0 >= num)
      {
        return false;
      }

      // Every step below needs these references. When any of them is null nothing is prepared, yet
      // the method still returns true.
      if ((m_uiTipsImageList != null) &&
          (m_animSwitchPageAbs != null) &&
          (null != m_uiPageLight) &&
          (null != m_uiPageBaseImage) &&
          (m_btnList != null))
      {
        // Old textures are released and the page controls hidden before new loads start. Display
        // turns the controls back on once the current slot has loaded.
        RemoveInner();
        SetTipsImageVisibleWait(true);
        m_uiPageLight.enabled = false;
        m_uiPageBaseImage.enabled = false;
        m_animSwitchPageAbs.enabled = false;
        SetButtonAllVisible(false);

        if (_forceId != -1)
        {
          // 指定IDで作る.
          m_uiTipsImageList[m_currentTipsNo].SetImage(Common.TextureLoader.TextureType.Tips, _forceId);
          m_pageVisible = false;
        }
        else
        {
          // ランダムで作る.
          SetTipsImageRandom();
          m_uiPageLight.SetPageMax(m_uiTipsImageList.Count);
          m_uiPageLight.SetPage(m_currentTipsNo);
          m_animSwitchPageAbs.StartSiblingAnimGoStop(4, 4);
          m_pageVisible = true;
        }
      }
      return true;
    }

    /// <summary>
    /// 前へボタン押下時.
    /// </summary>
    public void OnClick_Prev()
    {
      // Wraps around, so from 0 the index goes to cTIPS_NEXT_NUM - 1, which is 3.
      m_currentTipsNo--;
      if (m_currentTipsNo < 0) { m_currentTipsNo = cTIPS_NEXT_NUM - 1; }
    }

    /// <summary>
    /// 次へボタン押下時.
    /// </summary>
    public void OnClick_Next()
    {
      m_currentTipsNo++;
      if (m_currentTipsNo >= cTIPS_NEXT_NUM) { m_currentTipsNo = 0; }
    }
  }
}
