/*
 * Button part of a treasure-box item that forwards a select notification to its owning item once
 * the button state moves from Off to OffIdle; the base class handles the state change first, and
 * nothing is sent when no root is assigned.
 */
namespace LandeLor.Game.Dy
{
    /// <summary>
	/// ボタンパーツ.
	/// </summary>
    public class CmnTrsrBoxItemBtnParts : AnimButtonBaseEx
    {
        [UnityEngine.SerializeField]
        private CmnTrsrBoxItem m_root = null;

        /// <summary>
        /// 通常ステート変更通知.
        /// </summary>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            // The base state handling runs before the notification, so the owning item sees the
            // button already in its new state.
            base.CallbackChangeState(preState, nextState);

            // 選択アニメーションが終了や割り込まれたら通知.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                this.CallbackDecide();
            }
        }

        /// <summary>
        /// 演出完了.
        /// </summary>
        private void CallbackDecide()
        {
            // The root is an optional serialized reference; with none assigned the decision is
            // silently dropped.
            if (this.m_root == null)
            {
                return;
            }

            // アイテム選択を通知.
            this.m_root.OnClick_Select();
        }
    }
}
