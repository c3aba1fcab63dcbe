/*
 * Character button part that, when a press completes (Off to OffIdle), calls its parent
 * CmnCharaItem's OnClick_Chara, or does nothing if no parent is set. Selected forces the button's
 * decide-idle state through ForceDecideIdle.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// キャラボタン.
    /// </summary>
    public class CmnCharaBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// 親のキャラアイテム.
        /// </summary>
        [SerializeField]
        private CmnCharaItem m_root;

        /// <summary>
        /// 選択時.
        /// </summary>
        public void Selected()
        {
            ForceDecideIdle();
        }

        /// <summary>
        /// ボタンの状態遷移コールバック.
        /// </summary>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            // Unlike the banner button parts, this part runs the base state handling before it
            // checks for a completed press.
            base.CallbackChangeState(preState, nextState);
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

            m_root.OnClick_Chara();
        }
    }
}
