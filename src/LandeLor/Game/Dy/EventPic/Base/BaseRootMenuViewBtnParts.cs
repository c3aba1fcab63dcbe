/*
 * Turns an animated button's press into a menu action: when its state machine goes from Off to
 * OffIdle, the button calls the BaseRootMenu handler chosen by its serialized MenuPartsType.
 */
using UnityEngine;

using LanbeTix;

namespace LandeLor.Game.Dy.EventPic.Base
{
    public class BaseRootMenuViewBtnParts : AnimButtonBaseEx
    {

        [SerializeField] private EventPicCommon.MenuPartsType m_partsType;
        public EventPicCommon.MenuPartsType partsType
        {
            get
            {
                return m_partsType;
            }
        }

        [SerializeField] protected BaseRootMenu m_root_menu;


        /// <summary>
        /// The base handler runs first, so the button's normal state handling happens before the
        /// decide step.
        /// </summary>
        protected override void CallbackChangeState (State preState,State nextState)
        {
            base.CallbackChangeState (preState, nextState);

            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }
        
        protected virtual void CallbackDecide()
        {
            // If no root menu is assigned, the press does nothing.
            if (null == m_root_menu)
            {
                return;
            }

            // HowToPlay, UseEventItem and Exchange each map to one OnClick handler; Illegal or any
            // other value falls through with no action.
            switch(m_partsType)
            {
                case EventPicCommon.MenuPartsType.HowToPlay:
                    m_root_menu.OnClick_HowToPlay();
                    break;
                
                case EventPicCommon.MenuPartsType.UseEventItem:
                    m_root_menu.OnClick_UseEventItem();
                    break;
                
                case EventPicCommon.MenuPartsType.Exchange:
                    m_root_menu.OnClick_Exchange();
                    break;
            }
        }
    }
}
