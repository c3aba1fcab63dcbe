/*
 * A scroll list of one character's attendance comments. Initialize runs the scroll's setup once.
 * Refresh stores the character and sizes the content to fit every comment. The scroll then fills
 * each visible row through OnUpdateItem, and Appear and Leave play the background's in and out
 * animations.
 */
namespace LandeLor.Game.Dy
{
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using LandeLor.Game.Common;
  using LandeLor.Net;
  using LanbeTix;
  using LanbeTix.Gfx;

  public class MmbrCmmntView : TransmitRoot
  {
    [SerializeField]
    private UnlimitedScroll m_scroll;

    private CharacterData m_charaData;
    private AbsoluteLayout m_animAbsView;
    private bool m_isRefreshing;

    public MmbrCmmntView()
    {
    }

    public bool isRefreshing
    {
      get { return (m_isRefreshing); }
    }

    public System.Action onClickClose { get; set; }

    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      base.InitializeFromLayout(layout, uvMan);

      // The background layout found here drives both Appear and Leave.
      m_animAbsView = layout.FindViewByExId("root_1_comment_bg") as AbsoluteLayout;
      m_animAbsView.StartSiblingAnimGoStop("go_in", "go_in");
      return (true);
    }

    /// <summary>
    /// Ignored while initialization is running or after it has completed, so the scroll is set up
    /// only once.
    /// </summary>
    public void Initialize()
    {
      if (isInitializing == true)
      {
        return;
      }

      if (isInitialized == true)
      {
        return;
      }

      StartCoroutine(Co_Initialize());
    }

    public IEnumerator Co_Initialize()
    {
      isInitializing = true;

      yield return StartCoroutine(m_scroll.Co_Initialize());

      isInitializing = false;
      isInitialized = true;
    }

    public void Refresh(CharacterData _charaData)
    {
      StartCoroutine(Co_Refresh(_charaData));
    }

    public IEnumerator Co_Refresh(CharacterData _charaData)
    {
      m_isRefreshing = true;

      m_charaData = _charaData;

      // Waits one frame before reading the item size.
      yield return (null); // アイテムが作成されるのを待つ

      Vector2 size = m_scroll.GetItemSize();
      // Content height is item height times comment count; for example, 80 high with 5 comments
      // gives 400. The width is unchanged.
      size.y *= m_charaData.attendCommentList.Count;
      m_scroll.UpdateContentSize(size);

      m_isRefreshing = false;
    }

    public void Appear()
    {
      m_animAbsView.StartSiblingAnimGoStop("go_in", "st_in");
      StartWatchAnimFinish(m_animAbsView);
    }

    public void Leave()
    {
      m_animAbsView.StartSiblingAnimGoStop("go_out", "st_out");
      StartWatchAnimFinish(m_animAbsView);
    }

    public void OnUpdateItem(int id, int dataIndex, GameObject go)
    {
      // A row is hidden when no character is set or its index falls outside the comment list, so
      // only valid rows get data.
      go.SetActive(m_charaData != null && 0 <= dataIndex && dataIndex < m_charaData.attendCommentList.Count);
      if (go.activeSelf == false)
      {
        return;
      }

      NetAttendanceCommentData commentData = m_charaData.attendCommentList[dataIndex];
      MmbrCmmntCommentItem item = go.GetComponent<MmbrCmmntCommentItem>();
      item.commentData = commentData;

      item.UpdateDisp();
    }

    public void OnClick_Close()
    {
      if (onClickClose != null)
      {
        onClickClose();
      }
    }
  }
}
