/*
 * A base view that forwards button clicks to four optional callbacks set by its owner. When a
 * callback is unset, the matching click is ignored.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1161 {
  public abstract class BaseMenuView : UIObject {
    #region Proparies
    /// <summary>
    /// Assigned by the owning menu; each may stay null, which the OnClick_ methods check before
    /// invoking.
    /// </summary>
    public System.Action<BaseMenuBtnParts.CategoryType> onClickTransition {get; set;}
    public System.Action<BaseMenuBtnParts.CategoryType> onClickDescription {get; set;}
    public System.Action<int> onClickAreaSelect { get; set; }
    public System.Action<int> onClickReward { get; set; }
    #endregion

    #region Public method
    /// <summary>
    /// 押されたボタンカテゴリを通知
    /// </summary>
    /// <param name="_cate"></param>
    public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) {
      // The null check makes a click harmless before the owner has wired up the callback.
      if(null != onClickTransition) {
        onClickTransition(_cate);
      }
    }

    /// <summary>
    /// 押されたボタンカテゴリの説明を通知
    /// </summary>
    /// <param name="_cate"></param>
    public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) {
      if(null != onClickDescription) {
        onClickDescription(_cate);
      }
    }

    /// <summary>
    /// 押されたエリアIdxを通知
    /// </summary>
    /// <param name="_areaIdx"></param>
    public void OnClick_AreaSelect(int _areaIdx) {
      if(null != onClickAreaSelect) {
        onClickAreaSelect(_areaIdx);
      }
    }

    /// <summary>
    /// 押された報酬Idxを通知
    /// </summary>
    /// <param name="_areaIdx"></param>
    public void OnClick_Reward(int _areaIdx) {
      if(null != onClickReward) {
        onClickReward(_areaIdx);
      }
    }
    #endregion
  }
}
