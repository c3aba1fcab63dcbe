/*
 * A button part that forwards a press to its FormationInfo page, choosing the handler by its
 * serialized PartsType. A press is recognised when the base class changes state from Off to
 * OffIdle. CameraMode and Decide call the matching FormationInfo handler, while Illegal, the
 * default, does nothing.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// 装備画面の情報ウィンドウのボタン parts.
    /// </summary>
    public class FormationInfoBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// parts の種類.
        /// </summary>
        public enum PartsType : int
        {
            Illegal = 0,
            CameraMode,     // カメラ切り替え
            Decide,         // 決定
        }

        [UnityEngine.SerializeField]
        PartsType m_partsType = PartsType.Illegal;

        [UnityEngine.SerializeField]
        private FormationInfo m_root;

        public PartsType partsType { get { return m_partsType; } }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only this exact transition counts as a press; any other transition runs just the
            // base logic.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                this.CallbackDecide();
            }
        }

        /// <summary>
        /// 押下されたことを通知.
        /// </summary>
        private void CallbackDecide()
        {
            // With no page assigned, presses are ignored.
            if (m_root == null) { return; }

            // Illegal has no case, so it falls through without action.
            switch (m_partsType)
            {
                case PartsType.CameraMode:
                    m_root.OnClick_CameraMode();
                    break;

                case PartsType.Decide:
                    m_root.OnClick_Decide();
                    break;
            }
        }
    }
}
