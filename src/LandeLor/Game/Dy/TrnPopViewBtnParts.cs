/*
 * Button part used inside TrnPopView. Each instance is tagged in the inspector with a PartsType
 * and linked to its view. When the button's state changes from Off to OffIdle, it calls the view's
 * OK, Cancel or skill-detail handler for that type.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class TrnPopViewBtnParts : AnimButtonBaseEx
    {
        [SerializeField]
        private PartsType m_partsType;
        [SerializeField]
        private TrnPopView m_root;

        public enum PartsType
        {
            Illegal,
            OK,
            Cancel,
            SkillDetail,
        };

        //---------------------------
        // プロパティ.
        //---------------------------

        public PartsType partsType
        {
            get { return m_partsType; }
        }

        //---------------------------
        // メソッド.
        //---------------------------
        /// <summary>
        /// レイアウトの初期化.
        /// </summary>
        /// <param name="layout">Layout.</param>
        /// <param name="uvMan">Uv man.</param>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            return true;
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only the change from Off to OffIdle counts as a decision; any other change just runs
            // the base handler.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        private void CallbackDecide()
        {
            // Without a linked view the decision is ignored. Illegal matches no case in the
            // switch, so it calls nothing.
            if (m_root == null)
            {
                return;
            }

            switch (m_partsType)
            {
                case PartsType.OK:
                    m_root.OnClick_OK();
                    break;
                case PartsType.Cancel:
                    m_root.OnClick_Cancel();
                    break;
                case PartsType.SkillDetail:
                    m_root.OnClick_SkillDetail();
                    break;
            }
        }
    }
}
