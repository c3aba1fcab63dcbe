/*
 * A button part that reports a press to the nearest parent BaseMenu or, if there is none, the
 * nearest parent BaseWindow. The press counts when the button's animation state goes from Off to
 * OffIdle. PartsType picks which OnClick_ handler is called. CategoryType and BtnIndex supply that
 * handler's arguments.
 */
using LandeLor.Game.Dy.EventPic.Base;

namespace LandeLor.Game.Dy.EventBig1161 {
  public class BaseMenuBtnParts : AnimButtonBaseEx {
    /// <summary>
    /// Chooses the handler in CallbackDecide; Illegal matches no case, so a press on an Illegal
    /// part calls nothing.
    /// </summary>
    public enum PartsType {
      Illegal,
      Transition,
      Description,
      AreaSelect,
      Reward,
      Execute
    }

    /// <summary>
    /// Passed to the Transition, Description and Execute handlers; the receiving menu decides what
    /// each category does, and categories it has no case for are ignored.
    /// </summary>
    public enum CategoryType {
      Illegal,
      Patrol,      // 出動
      StageNml,    // ノーマルステージ
      Boss,        // ボス

      Customize,   // 着せ替え
      Customize2,  // パワーアップ
      Exchange,    // 交換所
      Shop,        // ショップ

      Detail,

      History,

      MiniGameMulti,  // ミニゲーム
      MiniGameRepeat, // ミニゲーム、周回版
      CloseWindow,
      WonderChance
    }

    [UnityEngine.SerializeField]
    private PartsType m_partsType = PartsType.Illegal;
    [UnityEngine.SerializeField]
    private CategoryType m_CategoryType = CategoryType.Illegal;

    public PartsType Parts {
      get { return m_partsType; }
    }
    public CategoryType Category {
      get { return m_CategoryType; }
    }
    /// <summary>
    /// Not serialized, so it is set from code; only the AreaSelect, Reward and Execute handlers
    /// receive it.
    /// </summary>
    public int BtnIndex {get; set;}

    #region オーバーライド
    protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState) {
      base.CallbackChangeState(preState, nextState);
      // Only this one state change counts as a decision, so other state changes pass through the
      // base handling without sending a click.
      if(preState == State.Off && nextState == State.OffIdle) {
        CallbackDecide();
      }
    }

    protected virtual void CallbackDecide() {
      // A parent menu takes priority; the window is only searched for when no menu is found, so at
      // most one of the two receives the click.
      BaseMenu myMenu = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseMenu>(this.transform);
      BaseWindow myWindow = null;
      if(myMenu == null) {
        myWindow = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseWindow>(this.transform);
      }
      // A button with neither parent does nothing when pressed.
      if(null == myMenu && null == myWindow) {
        return;
      }

      if(null != myMenu) {
        switch (m_partsType) {
          case PartsType.Transition: {
              myMenu.OnClick_Transition(m_CategoryType);
              break;
            }

          case PartsType.Description: {
              myMenu.OnClick_Description(m_CategoryType);
              break;
            }

          case PartsType.AreaSelect: {
              myMenu.OnClick_AreaSelect(BtnIndex);
              break;
            }

          case PartsType.Reward: {
              myMenu.OnClick_Reward(BtnIndex);
              break;
            }

          case PartsType.Execute: {
              myMenu.OnClick_Execute(m_CategoryType, BtnIndex);
              break;
            }
        }
      }
      else {
        switch (m_partsType) {
          case PartsType.Transition: {
              myWindow.OnClick_Transition(m_CategoryType);
              break;
            }

          case PartsType.Description: {
              myWindow.OnClick_Description(m_CategoryType);
              break;
            }

          case PartsType.AreaSelect: {
              myWindow.OnClick_AreaSelect(BtnIndex);
              break;
            }

          case PartsType.Reward: {
              myWindow.OnClick_Reward(BtnIndex);
              break;
            }

          case PartsType.Execute: {
              myWindow.OnClick_Execute(m_CategoryType, BtnIndex);
              break;
            }
        }
      }
    }
    #endregion
  }
}
