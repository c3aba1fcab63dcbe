/*
 * When a press completes (Off to OffIdle), calls the parent CmnBannerListItem's OnClick_Banner,
 * which invokes that item's onClickBanner. CmnBannerItem sets that to its own OnClick_Banner,
 * which runs the banner at the carousel's current index. Without a parent, a press does nothing.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// バナー内のボタン.
    /// </summary>
    public class CmnBannerListItemBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// 親のバナーリストアイテム.
        /// </summary>
        [SerializeField]
        private CmnBannerListItem m_root;

        /// <summary>
        /// ボタンの状態遷移コールバック.
        /// </summary>
        /// <param name="preState">前の状態.</param>
        /// <param name="nextState">次状態.</param>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// ボタン確定時のコールバック.
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            m_root.OnClick_Banner();
        }
    }
}
