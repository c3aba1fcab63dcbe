/*
 * A button part of the recovery confirmation view that, when its animation state goes from Off to
 * OffIdle, reports a yes or no choice to its parent view. The parent then invokes its own
 * callback, which the window wires to its handler that runs the caller's action and closes.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
  /// <summary>
  /// リカバリー確認ウィンドゥ　ボタンのパーツ
  /// </summary>
  public class RecoveryConfirmWindowViewBtnParts : AnimButtonBaseEx {

    /// <summary>
    /// パーツタイプ
    /// </summary>
    public enum PartsType {
      Illegal,
      Yes,    //!< はい
      No,     //!< いいえ
    };

    //! @name インスペクタインポート

    //! パーツタイプ
    [SerializeField]
    private PartsType m_partsType = PartsType.Illegal;
    /// <summary>
    /// Defaults to Illegal, which matches no case in CallbackDecide, so the part does nothing until
    /// Yes or No is set in the inspector.
    /// </summary>
    public PartsType partsType { get { return m_partsType; } }

    //! 親ビュー
    [SerializeField]
    private RecoveryConfirmWindowView m_root = null;

    #region AnimButtonBaseEx_ World
    /// <summary>
    /// アニメーション状態の変更時通知
    /// </summary>
    /// <param name="preState"></param>
    /// <param name="nextState"></param>
    protected override void CallbackChangeState(
        State preState
      , State nextState
    ) {
      base.CallbackChangeState(preState, nextState);

      // Only the Off to OffIdle change counts as a decision, so other state changes do not trigger
      // a choice.
      if (State.Off == preState && State.OffIdle == nextState) {
        CallbackDecide();
      }
    }
    #endregion AnimButtonBaseEx_ World

    /// <summary>
    /// 決定時のコールバック
    /// </summary>
    private void CallbackDecide()
    {
      // If no parent view is assigned, a press is ignored.
      if (null == m_root) {
        return;
      }

      switch (m_partsType) {
      case PartsType.Yes:
        m_root.OnClick_Yes();
        break;

      case PartsType.No:
        m_root.OnClick_No();
        break;
      }
    }
  }
}
