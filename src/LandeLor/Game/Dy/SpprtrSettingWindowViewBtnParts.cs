/*
 * A button part of the support settings popup that, when its animation moves from Off to OffIdle,
 * forwards a decide or cancel press to the root window according to its configured type.
 */
namespace LandeLor.Game.Dy
{
    using Common;
    using UnityEngine;
    using UnityEngine.UI;

    public class SpprtrSettingWindowViewBtnParts : AnimButtonBaseEx
    {
        // パーツの種類
        public enum PartsType
        {
            Illegal = 0,
            Decide = 1,
            Cancel = 2,
        };

        [SerializeField] private PartsType m_partsType;
        [SerializeField] private SpprtrSettingWindowView m_root;

        public PartsType partsType { get { return m_partsType; } }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only the change from Off to OffIdle counts as a press; every other state change gets
            // just the base handling.
            if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
            {
                CallbackDecide();
            }
        }

        // 特定条件で呼び出されるボタン判定コールバック
        private void CallbackDecide()
        {
            // Without a root, or with PartsType.Illegal, the press is ignored.
            if (m_root == null)
            {
                return;
            }

            // パーツの種別
            switch (m_partsType)
            {
                case PartsType.Decide:
                    m_root.OnClick_Decide();
                    break;
                case PartsType.Cancel:
                    m_root.OnClick_Cancel();
                    break;
            }
        }


    }
}
