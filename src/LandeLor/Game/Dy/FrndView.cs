// ========================================================
// フレンド画面.
// ========================================================

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// Drives the friend screen. A tab mode and a search sub-mode decide which user list is shown.
  /// RefreshList stores one page of OtherUserData with its page numbers and rebuilds the scroll's
  /// item map. OnUpdateItem fills a row object from that stored list. Tab, search and row buttons
  /// only report back through the public onClick delegates, so the owner fetches new data and calls
  /// RefreshList again. Co_Restart sets up the scroll and the notice badges that
  /// RefreshApproveCount and RefreshCommentNotice update, and Co_Clear frees them.
  /// </summary>
  public class FrndView : UIObject
  {
    // アイテム種別.
    private enum ListItemType
    {
      User,     // ユーザー情報.
      Page,     // ページ操作.
    }

    // 表示モード.
    public enum Mode
    {
      FriendList,     // フレンド.
      CheerCommnet,   //応援コメント.
      ApplyingList,   // 申請中.
      ApproveList,    // 同意申請.
      SearchFriend,   // 検索.
    }

    // 検索モード.
    public enum SearchMode
    {
      Search,
      Recommend,
      SearchName,
    }

    // アイテムごとのアニメ間隔.
    [RangeAttribute(0, 20)]
    [SerializeField] private float m_transitionItemInterval = 0.05f;

    // 影響がでるパーツアタッチ.
    [SerializeField] private RectTransform[] m_attachNewList = null;
    // 空表示用.
    [SerializeField] private Text m_uiEmptyMessage = null;
    // フレンド数用.
    [SerializeField] private Text m_uiFriendCountMessage = null;
    // 応援コメント表示.
    [SerializeField] private Text m_uiCheerCommentMessage = null;

    /// <summary>
    /// スクロールコンポーネント
    /// </summary>
    [SerializeField] private UnuniformUnlimitedScroll m_scroll = null;

    // ボタンリスト.
    [SerializeField] private List<FrndViewBtnParts> m_btnList = null;
    // 切り替えボタン.
    [SerializeField] private FrndViewBtnParts m_btnSwitchView = null;

    // 申請通知テキスト.
    private CmnNewsNumItem m_approveNumItem;
    // 応援コメント通知テキスト.
    private CmnAttentionItem m_commentAttenstionItem;


    // アニメ操作用.
    AbsoluteLayout m_animListSwitchAbs = null;


    // ユーザー情報リスト.
    private List<OtherUserData> m_userDataList = new List<OtherUserData>();
    // 現在のページ.
    private int m_currentPage = 0;
    // 最大ページ.
    private int m_maxPage = 0;
    // 表示中管理.
    private bool m_isAppeared = false;
    // モード管理.
    Mode m_mode = Mode.FriendList;
    // 検索モード管理.
    private SearchMode m_searchMode = SearchMode.Recommend;

    /// <summary>
    /// Each OnClick_ method forwards to its delegate only when the delegate is non-null, so an
    /// unset one is silently skipped. The (int, string) delegates carry a row's user ID and
    /// nickname.
    /// </summary>
    public Action<Mode> onClickTab { get; set; }
    public Action onClickSearch { get; set; }
    public Action onClickSearchName { get; set; }
    public Action onClickRecommend { get; set; }
    public Action onClickCheerAll { get; set; }
    public Action<int, string> onClickApply { get; set; }
    public Action<int, string> onClickApprove { get; set; }
    public Action<int, string> onClickRefuse { get; set; }
    public Action<int, string> onClickDrop { get; set; }
    public Action<int, string> onClickDelete { get; set; }
    public Action<int, string> onClickCheer { get; set; }
    public Action<int, string> onClickTeam { get; set; }
    public Action onClickPagePrev { get; set; }
    public Action onClickPageNext { get; set; }

    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      // 親処理.
      base.InitializeFromLayout(layout, uvMan);

      // m_animInOutAbs is the base field that Co_Show and Co_Hide animate, and m_animListSwitchAbs
      // holds the per-mode layout variants that SetFocusTab switches between.
      m_animInOutAbs = layout.FindViewByExId("root_1_menu_friend_tab_01") as AbsoluteLayout;
      m_animListSwitchAbs = layout.FindViewByExId("swtbl_menu_friend_list_type_cheer_btn") as AbsoluteLayout;

      // メッセージ空に.
      m_uiEmptyMessage.enabled = false;
      // フレンド人数テキストを非表示に.
      m_uiFriendCountMessage.enabled = false;

      // 応援コメントテキストを非表示に.
      m_uiCheerCommentMessage.enabled = false;

      // Reports success whatever the base call returned.
      return true;
    }

    // リスタート.
    public override IEnumerator Co_Restart()
    {
      // Raises the refresh count for the whole coroutine; the SubRefreshCount call at the end
      // lowers it again, so the two calls stay paired across every yield.
      AddRefreshCount();

      m_uiEmptyMessage.text = string.Empty;
      m_uiEmptyMessage.enabled = false;

      m_uiFriendCountMessage.text = string.Empty;
      m_uiFriendCountMessage.enabled = false;

      // 応援コメントテキスト.
      m_uiCheerCommentMessage.text = MessageManager.Instance.GetMessage("day", "friend_comment_instructions");

      // 応援コメントテキストを表示.
      m_uiCheerCommentMessage.enabled = true;

      // 応援ボタン非表示に.
      for (int a = 0; a < m_btnList.Count; ++a)
      {
        FrndViewBtnParts btn = m_btnList[a];
        // The cheer-all button starts hidden; SetFocusTab keeps it hidden, and Co_RefreshList
        // shows it only once a list has at least one user.
        if (btn.partsType == FrndViewBtnParts.PartsType.CheerAllFriend)
        {
          btn.SetVisible(false);
        }
      }

      // スクロールリストを初期化.
      yield return StartCoroutine(m_scroll.Co_Initialize());
      // 新着マーク.
      yield return StartCoroutine(Co_SetupNewMark());

      SubRefreshCount();
    }

    // クリア.
    public override IEnumerator Co_Clear()
    {
      // Same refresh-count pairing as in Co_Restart.
      AddRefreshCount();

      // スクロールリストをクリア.
      yield return StartCoroutine(m_scroll.Co_Clear());

      // 申請通知テキストの解放.
      if (m_approveNumItem != null)
      {
        // Each badge is freed and its field reset to null, so RefreshApproveCount and
        // RefreshCommentNotice do nothing until Co_Restart loads the badges again.
        yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewsNumItem, m_approveNumItem.gameObject));
        m_approveNumItem = null;
      }

      // 応援コメント通知テキストの解放.
      if (m_commentAttenstionItem != null)
      {
        yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnAttentionItem, m_commentAttenstionItem.gameObject));
        m_commentAttenstionItem = null;
      }

      SubRefreshCount();
    }

    // 新着マークの初期セットアップ.
    private IEnumerator Co_SetupNewMark()
    {
      if (m_attachNewList != null)
      {
        // The length checks guard the indexes: ApproveList is 3, so at least four anchors are
        // needed, and CheerCommnet is 1, so at least two are needed.
        if (3 < m_attachNewList.Length)
        {
          // 申請中NEWプレハブの登録.
          RectTransform attachRT = m_attachNewList[(int)Mode.ApproveList];
          if (attachRT != null)
          {
            // The load callback stores the component, and SetNumber(0) after the yield uses that
            // stored value, so the count badge starts at zero until RefreshApproveCount sets it.
            yield return StartCoroutine(Co_LoadUIObjectPref(
              UIAssetManager.Type.CmnNewsNumItem,
              (GameObject loadObj) =>
              {
                m_approveNumItem = loadObj.GetComponent<CmnNewsNumItem>();
              }
              , true));

            m_approveNumItem.SetNumber(0);

            // Reparents the loaded badge under its anchor and that anchor's layout view.
            AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
            DyUtility.SetParent(attachRT, attachAbs, m_approveNumItem.transform, false);
          }
        }

        if (1 < m_attachNewList.Length)
        {
          // 応援コメント新着プレハブの登録.
          RectTransform attachRT = m_attachNewList[(int)Mode.CheerCommnet];
          if (attachRT != null)
          {
            yield return StartCoroutine(Co_LoadUIObjectPref(
              UIAssetManager.Type.CmnAttentionItem,
              (GameObject loadObj) =>
              {
                m_commentAttenstionItem = loadObj.GetComponent<CmnAttentionItem>();
              }
              , true));

            // The comment notice starts hidden until RefreshCommentNotice(true).
            m_commentAttenstionItem.SetEnable(false);

            AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
            DyUtility.SetParent(attachRT, attachAbs, m_commentAttenstionItem.transform, false);
          }
        }
      }
    }

    // 表示モード.
    public Mode mode { get { return m_mode; } }
    // 検索モード.
    public SearchMode searchMode { get { return m_searchMode; } }
    // 現在のページ.
    public int currentPage { get { return m_currentPage; } }
    // 現在の切り替え表示.
    public ComFriendItem.ViewType currentViewType
    {
      // Falls back to Comment when no switch button is assigned, so rows still get a view type.
      get
      {
        if (m_btnSwitchView != null)
        {
          return m_btnSwitchView.viewType;
        }
        return ComFriendItem.ViewType.Comment;
      }
    }

    // タブのフォーカス変更.
    public void SetFocusTab(Mode _mode)
    {
      // 各タブ.
      for (int a = 0; a < m_btnList.Count; ++a)
      {
        FrndViewBtnParts btn = m_btnList[a];
        // Only Tab buttons are changed. The tab that matches the new mode is forced into its
        // decided look and made untouchable, so it can't be pressed again; every other tab goes
        // back to off and touchable.
        if (btn.partsType == FrndViewBtnParts.PartsType.Tab)
        {
          if (btn.tabType == _mode)
          {
            btn.ForceDecideIdle();
            btn.SetEnableTouch(false);
          }
          else
          {
            btn.ForceOffIdle();
            btn.SetEnableTouch(true);
          }
        }
      }

      // フレンド人数テキストを非表示に.
      m_uiFriendCountMessage.enabled = false;

      // 対応レイアウト.
      switch (_mode)
      {
        // Picks the layout variant by label: FriendList uses "1", the applying and approve lists
        // share "2", SearchFriend uses "3" and CheerCommnet uses "4".
        case Mode.FriendList:
          m_animListSwitchAbs.StartSiblingAnimGoStop("1");
          break;

        case Mode.ApplyingList:
        case Mode.ApproveList:
          m_animListSwitchAbs.StartSiblingAnimGoStop("2");
          break;

        case Mode.SearchFriend:
          m_animListSwitchAbs.StartSiblingAnimGoStop("3");
          break;

        case Mode.CheerCommnet:
          m_animListSwitchAbs.StartSiblingAnimGoStop("4");
          break;

        default:
          break;
      }

      // 全員に応援ボタン店.
      SetEnableCheerAll(false);

      // m_mode is stored last; OnUpdateItem and Co_RefreshList read it, so rows built after this
      // call use the new mode.
      m_mode = _mode;
    }

    // 検索タブのフォーカス変更.
    public void SetFocusSearchMode(SearchMode _searchMode)
    {
      // 各タブ.
      for (int a = 0; a < m_btnList.Count; ++a)
      {
        FrndViewBtnParts btn = m_btnList[a];
        // 通常検索.
        if (btn.partsType == FrndViewBtnParts.PartsType.SearchFriend)
        {
          // The Search and SearchName buttons stay touchable even while selected; only the
          // Recommend button is locked when it is the active search mode.
          if (_searchMode == SearchMode.Search)
          {
            btn.ForceDecideIdle();
            btn.SetEnableTouch(true);
          }
          else
          {
            btn.ForceOffIdle();
            btn.SetEnableTouch(true);
          }
        }
        else
        // おすすめ検索.
        if (btn.partsType == FrndViewBtnParts.PartsType.RecommendFriend)
        {
          if (_searchMode == SearchMode.Recommend)
          {
            btn.ForceDecideIdle();
            btn.SetEnableTouch(false);
          }
          else
          {
            btn.ForceOffIdle();
            btn.SetEnableTouch(true);
          }
        }
        else
        // 名前検索.
        if (btn.partsType == FrndViewBtnParts.PartsType.SearchName)
        {
          if (_searchMode == SearchMode.SearchName)
          {
            btn.ForceDecideIdle();
            btn.SetEnableTouch(true);
          }
          else
          {
            btn.ForceOffIdle();
            btn.SetEnableTouch(true);
          }
        }
      }

      // Co_RefreshList uses the stored search mode to pick the empty-list message.
      m_searchMode = _searchMode;
    }

    // アイテムのアップデート.
    public void OnUpdateItem(int id, int indexOfAll, int index, GameObject go)
    {
      // id is the ListItemType value from the item map. index is the position in m_userDataList
      // for User rows and must be 0 for the Page row.
      ListItemType type = (ListItemType)id;
      switch (type)
      {
        case ListItemType.User:
          {
            // A row whose index falls outside the current list is deactivated instead of filled;
            // for example, index 5 with three users stays hidden.
            go.SetActive(0 <= index && index < m_userDataList.Count);
            if (go.activeSelf)
            {
              var ud = m_userDataList[index];
              FrndListItem item = go.GetComponent<FrndListItem>();

              //モードの追加
              switch (m_mode)
              {
                case Mode.FriendList:
                  item.useType = ComFriendItem.UseType.FriendList;
                  break;
                case Mode.ApplyingList:
                  item.useType = ComFriendItem.UseType.ApplyingList;
                  break;
                case Mode.ApproveList:
                  item.useType = ComFriendItem.UseType.ApproveWaitingList;
                  break;
                case Mode.SearchFriend:
                  item.useType = ComFriendItem.UseType.SearchList;
                  break;
                case Mode.CheerCommnet:
                  item.useType = ComFriendItem.UseType.CheerComment;
                  break;
              }
              item.viewType = currentViewType;

              item.userData = ud;
              item.UpdateDisplay();
              // Passes whether the screen is currently appeared; Co_AppearSub and Co_LeaveSub
              // track that state.
              item.SetAppeared(m_isAppeared);
              // Every update rebinds the row's buttons to this view's forwarding methods, which
              // pass the user ID and nickname on to the owner's delegates.
              item.onClickApply = OnClick_Apply;
              item.onClickApprove = OnClick_Approve;
              item.onClickRefuse = OnClick_Refuse;
              item.onClickDrop = OnClick_Drop;
              item.onClickDelete = OnClick_Delete;
              item.onClickCheer = OnClick_Cheer;
              item.onClickTeam = OnClick_Team;
            }
          }
          break;

        case ListItemType.Page:
          {
            // The page row shows only at index 0 and only when there is at least one user, so an
            // empty cheer comment list gets no pager.
            go.SetActive(index == 0 && 0 < m_userDataList.Count);
            if (go.activeSelf)
            {
              FrndPageListItem item = go.GetComponent<FrndPageListItem>();
              item.currentPage = m_currentPage;
              item.maxPage = m_maxPage;
              item.UpdateDisplay();
              item.SetAppeared(m_isAppeared);
              item.onClickPagePrev = OnClick_PagePrev;
              item.onClickPageNext = OnClick_PageNext;
            }
          }
          break;
      }
    }

    // 結果をもとにリフレッシュ.
    public void RefreshList(int _page, int _maxPage, List<OtherUserData> _dataList)
    {
      // Co_RefreshList finishes without yielding, so the list is rebuilt before StartCoroutine
      // returns.
      StartCoroutine(Co_RefreshList(_page, _maxPage, _dataList));
    }

    // 結果をもとにリフレッシュ.
    public IEnumerator Co_RefreshList(int _page, int _maxPage, List<OtherUserData> _dataList)
    {
      // isRefreshing_ stays true only while the stored data, texts and item map are rebuilt.
      isRefreshing_ = true;

      m_currentPage = _page;
      m_maxPage = _maxPage;
      // The entries are copied into the view's own list, so later changes to the _dataList list
      // itself don't change the shown rows; a null list just leaves the view empty.
      m_userDataList.Clear();
      if (_dataList != null)
      {
        m_userDataList.AddRange(_dataList);
      }

      // メッセージ空表示.
      m_uiEmptyMessage.enabled = m_userDataList.Count <= 0;
      if (m_uiEmptyMessage.enabled)
      {
        // 表示メッセージ.
        String labelMessage = string.Empty;

        // メッセージを空に.
        m_uiEmptyMessage.text = string.Empty;

        // モード状態.
        if (mode == Mode.SearchFriend)
        {
          if (searchMode == SearchMode.Recommend)
          {
            labelMessage = "friend_recommend_lit_empty";
          }
          else
          if (searchMode == SearchMode.Search)
          {
            labelMessage = "friend_search_list_empty";
          }
          else
          if (searchMode == SearchMode.SearchName)
          {
            labelMessage = "friend_search_list_empty";
          }
        }
        else
        if (mode == Mode.FriendList)
        {
          labelMessage = "friend_friend_list_empty";
        }
        else
        if (mode == Mode.ApplyingList)
        {
          labelMessage = "friend_applying_list_empty";
        }
        else
        if (mode == Mode.ApproveList)
        {
          labelMessage = "friend_approving_list_empty";
        }
        else
        if (mode == Mode.CheerCommnet)
        {
          labelMessage = "friend_comment_empty";
        }

        // ラベルが取得されている場合.
        if (0 < labelMessage.Length)
        {
          // 文章を取得.
          m_uiEmptyMessage.text = MessageManager.Instance.GetMessage("day", labelMessage);
        }
      }

      // フレンド人数テキスト.
      m_uiFriendCountMessage.enabled = (mode == Mode.FriendList);
      if (m_uiFriendCountMessage.enabled)
      {
        // ユーザーデータベースを取得.
        UserData udb = SingletonBehaviour<Database>.Instance.user;

        // 文章を取得.
        m_uiFriendCountMessage.text = MessageManager.Instance.GetMessage("common", "num_per_num");
        // 現在人数テキスト.
        m_uiFriendCountMessage.text = string.Format(m_uiFriendCountMessage.text, m_userDataList.Count, udb.GetFriendMaxCount((int)udb.level));
      }

      // 全員に応援ボタン店.
      SetEnableCheerAll(0 < m_userDataList.Count);

      // アイテムマップ作成.
      List<int> itemPlaceList = new List<int>();
      // Adds one User entry per user in list order, so three users give [User, User, User]. In
      // CheerCommnet mode a Page entry is appended, giving four rows. The content size is updated
      // only after the new map is set.
      for (int a = 0; a < m_userDataList.Count; ++a)
      {
        itemPlaceList.Add((int)ListItemType.User);
      }

      //一人一言コメントがある場合ページを追加
      if (mode == Mode.CheerCommnet)
      {
        itemPlaceList.Add((int)ListItemType.Page);
      }
      // アイテムマップの登録.
      m_scroll.SetItemMap(itemPlaceList);
      // コンテンツサイズの更新.
      m_scroll.UpdateContentSize();

      isRefreshing_ = false;

      yield break;
    }

    // 申請回数リフレッシュ.
    public void RefreshApproveCount(int _count)
    {
      // Does nothing before Co_SetupNewMark has loaded the badge or after Co_Clear has freed it.
      if (m_approveNumItem != null)
      {
        m_approveNumItem.SetNumber(_count);
      }
    }

    // 応援コメント存在リフレッシュ.
    public void RefreshCommentNotice(bool _isExist)
    {
      // Does nothing before Co_SetupNewMark has loaded the notice or after Co_Clear has freed it.
      if (m_commentAttenstionItem != null)
      {
        m_commentAttenstionItem.SetEnable(_isExist);
      }
    }

    // 全員に応援ボタンを有効化.
    private void SetEnableCheerAll(bool _isEnable)
    {
      // Shows or hides every CheerAllFriend button in the list; other buttons are left alone.
      for (int a = 0; a < m_btnList.Count; ++a)
      {
        FrndViewBtnParts btn = m_btnList[a];
        if (btn.partsType == FrndViewBtnParts.PartsType.CheerAllFriend)
        {
          btn.SetVisible(_isEnable);
        }
      }
    }

    // 表示.
    protected override IEnumerator Co_AppearSub()
    {
      //明示的にカウント管理.
      AddTransitionCount();
      // リスト表示アニメ開始.
      yield return StartCoroutine(Co_TransitionList(true));

      // The appeared flag changes only after all row animations have finished, so rows updated
      // during the transition still get the earlier state.
      m_isAppeared = true;

      SubTransitionCount();
    }

    // 消去.
    protected override IEnumerator Co_LeaveSub()
    {
      //明示的にカウント管理.
      AddTransitionCount();
      // リスト消去アニメ開始.
      yield return StartCoroutine(Co_TransitionList(false));

      // Cleared only after every row has finished its leave animation.
      m_isAppeared = false;

      SubTransitionCount();
    }

    // 移動.
    protected override IEnumerator Co_Show()
    {
      //明示的にカウント管理.
      AddTransitionCount();

      // Inアニメーション再生
      m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
      // The rows start only after the whole screen's in animation has stopped playing; Co_Hide
      // runs the same steps in reverse, with rows leaving first and the out animation last.
      while (m_animInOutAbs.IsPlaying())
      {
        yield return null;
      }

      // リスト表示アニメ開始.
      yield return StartCoroutine(Co_TransitionList(true));

      SubTransitionCount();
    }

    // 消去.
    protected override IEnumerator Co_Hide()
    {
      //明示的にカウント管理.
      AddTransitionCount();

      // リスト消去アニメ開始.
      yield return StartCoroutine(Co_TransitionList(false));

      // Outアニメーション再生
      m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
      while (m_animInOutAbs.IsPlaying())
      {
        yield return null;
      }

      SubTransitionCount();
    }

    // トランジション中処理.
    private IEnumerator Co_TransitionList(bool _isAppear)
    {
      // アイテムプレハブのメインアイドル待ち.
      for (int i = 0; i < m_scroll.GetItemCount(); ++i)
      {
        GameObject go = m_scroll.GetItem(i);
        if (go != null)
        {
          // アニメーション開始.
          if (go.activeSelf)
          {
            UIObject item = go.GetComponent<UIObject>();
            if (_isAppear)
            {
              item.AppearMain();
            }
            else
            {
              item.LeaveMain();
            }

            // The wait follows each active row, so with ten active rows and the default 0.05 the
            // rows start about 0.05 seconds apart, and the coroutine ends after about 0.5 seconds.
            yield return new WaitForSeconds(m_transitionItemInterval);
          }
        }
      }
    }

    // 切り替え表示状態をリフレッシュ.
    private void RefreshViewType()
    {
      // Walks the items of group 0 and pushes the current view type into each active row,
      // redrawing the rows in place without rebuilding the item map.
      for (int gid = 0, iid = 0; iid < m_scroll.GetItemCount(gid); ++iid)
      {
        GameObject go = m_scroll.GetItem(gid, iid);
        if (go.activeSelf)
        {
          FrndListItem item = go.GetComponent<FrndListItem>();
          item.viewType = currentViewType;
          item.UpdateDisplay();
        }
      }
    }

    public void OnClick_Tab(Mode _mode)
    {
      if (onClickTab != null)
      {
        onClickTab(_mode);
      }
    }
    public void OnClick_Search()
    {
      if (onClickSearch != null)
      {
        onClickSearch();
      }
    }

    public void OnClick_SearchName()
    {
      if (onClickSearchName != null)
      {
        onClickSearchName();
      }
    }

    public void OnClick_Recommend()
    {
      if (onClickRecommend != null)
      {
        onClickRecommend();
      }
    }

    public void OnClick_ViewSwitch()
    {
      // The switch button has already advanced its own viewType before calling this, so
      // currentViewType returns the new value here.
      RefreshViewType();
    }

    public void OnClick_CheerAll()
    {
      if (onClickCheerAll != null)
      {
        onClickCheerAll();
      }
    }

    /// <summary>
    /// Reached from FrndListItem buttons through the delegates bound in OnUpdateItem.
    /// </summary>
    public void OnClick_Apply(int userID, string nickname)
    {
      if (onClickApply != null)
      {
        onClickApply(userID, nickname);
      }
    }

    public void OnClick_Approve(int userID, string nickname)
    {
      if (onClickApprove != null)
      {
        onClickApprove(userID, nickname);
      }
    }

    public void OnClick_Refuse(int userID, string nickname)
    {
      if (onClickRefuse != null)
      {
        onClickRefuse(userID, nickname);
      }
    }

    public void OnClick_Drop(int userID, string nickname)
    {
      if (onClickDrop != null)
      {
        onClickDrop(userID, nickname);
      }
    }

    public void OnClick_Delete(int userID, string nickname)
    {
      if (onClickDelete != null)
      {
        onClickDelete(userID, nickname);
      }
    }

    public void OnClick_Cheer(int userID, string nickname)
    {
      if (onClickCheer != null)
      {
        onClickCheer(userID, nickname);
      }
    }

    public void OnClick_Team(int userID, string nickname)
    {
      if (onClickTeam != null)
      {
        onClickTeam(userID, nickname);
      }
    }

    /// <summary>
    /// Bound to the page row in OnUpdateItem; the current page isn't changed here and only changes
    /// when the owner calls RefreshList.
    /// </summary>
    public void OnClick_PagePrev()
    {
      if (onClickPagePrev != null)
      {
        onClickPagePrev();
      }
    }

    public void OnClick_PageNext()
    {
      if (onClickPageNext != null)
      {
        onClickPageNext();
      }
    }

  }
}
