/*
 * Wraps MmbrCmmntView as a child transition with open and close sequences. The entry transition
 * initializes the view once and forwards its close button to onClickClose. Open turns WindowRoot
 * touch off, refreshes the view with the character, plays the appear animation, turns touch back
 * on and fires onCallbackOpend. Close turns touch off and plays the leave animation, then fires
 * onCallbackClosed and leaves re-enabling touch to that listener.
 */
namespace LandeLor.Game.Dy
{
  using System.Collections;
  using UnityEngine;
  using LandeLor.Game.Common;
  using LanbeTix;
  using LanbeTix.Gfx;

  public class MemberComment : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste
  {
    [SerializeField]
    private MmbrCmmntView m_view;

    public MemberComment()
    {
    }

    public System.Action onClickClose { get; set; }

    public System.Action onCallbackOpend { get; set; }

    public System.Action onCallbackClosed { get; set; }

    /// <summary>
    /// Returns true without reading the layout.
    /// </summary>
    public bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      return (true);
    }

    public void Open(CharacterData characterData)
    {
      StartCoroutine(Co_Open(characterData));
    }

    public void Close()
    {
      StartCoroutine(Co_Close());
    }

    /// <summary>
    /// The close handler is assigned only after initialization has finished.
    /// </summary>
    protected override IEnumerator ExecuteEntryTransition()
    {
      m_view.Initialize();
      while (m_view.isInitializing)
      {
        yield return null;
      }

      m_view.onClickClose = OnClick_Close;
    }

    protected override IEnumerator ExecuteExitTransition()
    {
      yield break;
    }

    private IEnumerator Co_Open(CharacterData charaData)
    {
      // Touch stays off until the refresh and the appear animation are both done.
      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.TouchType.WindowRoot, false);
      m_view.Refresh(charaData);
    
      while (m_view.isRefreshing)
      {
        yield return null;
      }

      // 表示
      m_view.Appear();

      while (m_view.isPlayingAnim)
      {
        yield return null;
      }

      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.TouchType.WindowRoot, true);

      if (onCallbackOpend != null)
      {
        onCallbackOpend();
      }
    }

    private IEnumerator Co_Close()
    {
      // Touch is not turned back on here; MemberConfirm.OnCallback_CommentClosed does that.
      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.TouchType.WindowRoot, false);
      m_view.Leave();

      while (m_view.isPlayingAnim)
      {
        yield return null;
      }

      if (onCallbackClosed != null)
      {
        onCallbackClosed();
      }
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
