/*
 * Abstract base for event menu views that turns click calls into optional callbacks. Each OnClick_
 * method invokes its matching Action when one is assigned and otherwise does nothing.
 */
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1101 {
    public abstract class BaseMenuView : UIObject {
        /// <summary> カテゴリ遷移 </summary>
        public System.Action<BaseMenuBtnParts.CategoryType> onClickTransition { get; set; }

        /// <summary> カテゴリ説明文ウインドウの表示 </summary>
        public System.Action<BaseMenuBtnParts.CategoryType> onClickDescription { get; set; }

        /// <summary> エリア選択画面への遷移 </summary>
        public System.Action<int> onClickAreaSelect { get; set; }

        /// <summary> 報酬の一覧画面への遷移 </summary>
        public System.Action<int> onClickReward { get; set; }

        public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) {
            if(onClickTransition != null) {
                onClickTransition(_cate);
            }
        }

        public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) {
            if(onClickDescription != null) {
                onClickDescription(_cate);
            }
        }

        /// <summary>
        /// The int is passed through unchanged; despite the parameter name, it is whatever index
        /// the caller supplies.
        /// </summary>
        public void OnClick_AreaSelect(int _areaIdx) {
            if(onClickAreaSelect != null) {
                onClickAreaSelect(_areaIdx);
            }
        }

        /// <summary>
        /// Same pass-through as OnClick_AreaSelect, aimed at the reward callback.
        /// </summary>
        public void OnClick_Reward(int _areaIdx) {
            if(onClickReward != null) {
                onClickReward(_areaIdx);
            }
        }
    }
}
