using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// ボタンパーツ補助クラス.
  /// </summary>
  public class CmnTipsBtnParts : AnimButtonBaseEx
  {
    /// <summary>
    /// ボタン種類.
    /// </summary>
    public enum PartsType
    {
      Illegal = 0,
      Prev,       //<! ボタン種類:前へ.
      Next,       //<! ボタン種類:次へ.
    }

    /// <summary>
    /// ボタン種類.
    /// </summary>
    [SerializeField]
    PartsType m_partsType;

    /// <summary>
    /// 呼び出し元.
    /// 親のどのスクリプトで作ったか.
    /// </summary>
    [SerializeField]
    CmnTips m_root;

    /// <summary>
    /// ボタン状態の変更に呼ばれるコールバック.
    /// </summary>
    /// <param name="preState">事前のボタン状態.</param>
    /// <param name="nextState">事後のボタン状態.</param>
    protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
    {
      base.CallbackChangeState(preState, nextState);
      // Decide runs only on the Off to OffIdle transition, so any other state change never reaches
      // the parent's click handlers.
      if((preState == AnimButtonBaseEx.State.Off) && (nextState == AnimButtonBaseEx.State.OffIdle))
      {
        CallbackDecide();
      }
    }
    /// <summary>
    /// 決定時の処理.
    /// </summary>
    void CallbackDecide()
    {
      // With no root assigned in the inspector, the press is ignored.
      if (m_root == null) { return; }

      // Illegal or any unlisted type falls through the switch and does nothing.
      switch(m_partsType)
      {
        case PartsType.Prev:        m_root.OnClick_Prev();        break;
        case PartsType.Next:        m_root.OnClick_Next();        break;
      }
    }

    /// <summary>
    /// ボタン種類の取得 Get.
    /// </summary>
    public PartsType partsType
    {
      get { return m_partsType; }
    }
  }
}
