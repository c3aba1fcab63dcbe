/*
 * A button part of an exchange list item: when its state changes from Off to OffIdle, it forwards
 * the press to its parent ShopPtExchangeListItem as either an exchange or a release-terms request,
 * chosen by m_partsType.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class ShopPtExchangeListItemBtnParts : AnimButtonBaseEx
    {
        public enum PartsType
        {
            Illegal = 0,
            Select,
            ReleseTerms,
        }

        /// <summary>
        /// Set in the inspector; it decides which root method a press calls.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType;
        [SerializeField]
        private ShopPtExchangeListItem m_root;

        public PartsType partsType
        {
            get { return m_partsType; }
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            if (preState == State.Off && nextState == State.OffIdle)
            {
                // 入力受付後にコールバック
                CallbackDecide();
            }
        }

        /// <summary>
        /// Does nothing when no root is assigned or the type is Illegal.
        /// </summary>
        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            switch (m_partsType)
            {
                case PartsType.Select:
                    {
                        m_root.OnClick_Exchange();
                        break;
                    }
                case PartsType.ReleseTerms:
                    {
                        m_root.OnClick_ReleaseTerms();
                        break;
                    }
                    
            }
        }
    }
}
