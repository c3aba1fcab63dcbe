/*
 * A window for viewing members. Before entry it finds the MemberComment child, wires that child's
 * callbacks and routes the view's buttons to handlers here. On entry it plays the main appearance,
 * requests character conditions from the server and, on success, rebuilds the view with every
 * database character and the returned id list, then plays the sub appearance. The talk manager is
 * paused from ExecuteStart until ExecuteEnd.
 */
namespace LandeLor.Game.Dy
{
  #region using

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using LanbeTix;
  using LandeLor.Game.Common;
  using LanbeTix.Gfx;
  using LandeLor.Net;

  #endregion // using
  public class MemberConfirm : WindowMenuBase
  {
    public MemberConfirm()
    {
    }

    protected override IEnumerator ExecutePreTransition()
    {
      // The loading indicator stays visible until the end of ExecuteEntryTransition.
      Singleton<IndicatorController>.Instance.Show();

      // Child取得
      for (int childCnt = 0; childCnt < childMenus.Count; ++childCnt)
      {
        // The first child whose transitionName is MemberComment is used. If there is none,
        // m_comment stays null and the comment handlers do nothing.
        if (childMenus[childCnt].transitionName == UIAssetManager.Type.MemberComment)
        {
          m_comment = childMenus[childCnt].GetComponent<MemberComment>();
          break;
        }
      }

      if (m_comment != null)
      {
        m_comment.onClickClose = OnClick_CommentClose;
        m_comment.onCallbackOpend = OnCallback_CommentOpened;
        m_comment.onCallbackClosed = OnCallback_CommentClosed;
      }

      myView.Setup(null);
      // Button handlers are assigned only once the view reports ready.
      while (myView.isReady == false)
      {
        yield return null;
      }

      // 元気にするボタン
      myView.onClickCure = OnClick_Cure;

      // みんなのこころはロード
      myView.onClickHistory = OnClick_History;

      // 好感度はロード
      myView.onClickFriendshipLv = OnClick_FriendshipLv;

      // 閉じる
      myView.onClickClose = OnClick_Close;

      // ヘルプ
      myView.onClickHelp = OnClick_Help;

      // チーム編成
      myView.onClickTeamCure = OnClick_TeamCure;
    }

    private MmbrCnfrmView m_myView;
    private MemberComment m_comment;


    /// <summary>
    /// Fetched from m_menuView on first use. Because of the as cast, the property stays null if the
    /// menu view is of a different type.
    /// </summary>
    private MmbrCnfrmView myView
    {
      get
      {
        if (m_myView == null)
        {
          m_myView = m_menuView as MmbrCnfrmView;
        }
        return (m_myView);
      }
    }



    /// <summary>
    /// 遷移開始時に呼ばれるやつ
    /// </summary>
    protected override IEnumerator ExecuteEntryTransition()
    {
      Singleton<IndicatorController>.Instance.Show();

      myView.AppearMain();
      while (myView.isPlayTransition == true)
      {
        yield return null;
      }

      NetClosetGetCharacterConditionList netClosetGetCharacterConditionList = new NetClosetGetCharacterConditionList();
      yield return (StartCoroutine(Co_RequestNet(netClosetGetCharacterConditionList)));
      // On failure the view is neither rebuilt nor shown in its sub state, but the indicator is
      // still hidden.
      if (isLatestRequestNetSuccess == true)
      {
        // 所持している全キャラの情報取得
        CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;

        // The list holds every entry in the character database, in index order.
        List<CharacterData> charaDataList = new List<CharacterData>(cdb.GetDataNum_());

        for (int index = 0; index < cdb.GetDataNum_(); ++index)
        {
          charaDataList.Add(cdb.GetDataByIndex_(index));
        }

        myView.Rebuild(charaDataList, netClosetGetCharacterConditionList.retNotEntryCharaIDList);
        while (myView.isRebuild == true)
        {
          yield return null;
        }

        myView.AppearSub();
        while (myView.isPlayTransition == true)
        {
          yield return null;
        }
      }

      Singleton<IndicatorController>.Instance.Hide();
    }

    protected override IEnumerator ExecuteStart()
    {
      DyScene.Instance.TalkManager.IsPause = true;

      yield break;
    }

    protected override IEnumerator ExecuteEnd()
    {
      DyScene.Instance.TalkManager.IsPause = false;

      yield break;
    }



    /// <summary>
    /// Both overloads, for one character or several, only refresh the view after a cure succeeds.
    /// </summary>
    protected override IEnumerator Co_SuccessCure(int _characterID)
    {
      myView.Refresh();
      yield break;
    }

    protected override IEnumerator Co_SuccessCure(int[] _characterIDs)
    {
      myView.Refresh();
      yield break;
    }

    public void OnClick_Cure(CharacterData _charaData)
    {
      // Forwards the character id to the int overload of OnClick_Cure.
      OnClick_Cure(_charaData.id);
    }

    public void OnClick_History(CharacterData _charaData)
    {
      if (m_comment != null)
      {
        m_comment.Open(_charaData);
      }
    }

    public void OnClick_FriendshipLv(CharacterData _charaData)
    {
      // Opens FriendshipWindow over the current window and, in the load callback, sets its base
      // character to the clicked one.
      SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.FriendshipWindow, 
        (window) => {
          var friendshipWindow = window as FriendshipWindow;
          friendshipWindow.SetBaseCharaID(_charaData.id);
        });
    }

    public void OnClick_Close()
    {
      DyScene.Instance.PrevTransition(true);
    }

    public void OnClick_Help()
    {
    }

    public void OnClick_TeamCure()
    {
      DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation2, true);
    }

    public void OnClick_CommentClose()
    {
      if (m_comment != null)
      {
        m_comment.Close();
      }
    }

    public void OnCallback_CommentOpened()
    {
    }

    public void OnCallback_CommentClosed()
    {
      // Restores WindowRoot touch, which MemberComment.Co_Close turned off.
      MenuTouchManager.Instance.SetEnableApply(MenuTouchManager.TouchType.WindowRoot, true);
    }
  }

}
