/*
 * Button part used inside TrnSprtSelView. It is tagged in the inspector with a PartsType, linked
 * to its view, and reacts when its state changes from Off to OffIdle. Only the Decide type calls
 * into the view, asking it to start the training through OnClick_StartTraining.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class TrnSprtSelViewBtnParts : AnimButtonBaseEx
    {
        [SerializeField]
        private PartsType m_partsType;
        [SerializeField]
        private TrnSprtSelView m_root;

        public enum PartsType
        {
            Illegal,
            Decide,
            CharaLeftArrow,
            CharaRightArrow,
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
        
        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Same rule as the popup's button parts: only the change from Off to OffIdle counts as
            // a decision, and any other change just runs the base handler.
            if( preState == State.Off && nextState == State.OffIdle )
            {
                CallbackDecide();
            }
        }

        private void CallbackDecide()
        {
            // A part with no linked view does nothing on decide.
            if( m_root == null )
            {
                return;
            }

            switch( m_partsType )
            {
                case PartsType.Decide:
                    m_root.OnClick_StartTraining();
                    break;

                case PartsType.CharaLeftArrow:
                    break;

                case PartsType.CharaRightArrow:
                    break;
            }
        }
    }
}
