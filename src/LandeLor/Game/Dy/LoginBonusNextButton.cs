/*
 * Fires onClick when the button state goes from Off to OffIdle, which counts as a decided press;
 * every other transition does nothing.
 */
using System;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    public class LoginBonusNextButton : AnimButtonBaseEx
    {
        public System.Action onClick;

        protected override void CallbackChangeState(State preState, State nextState)
        {
            if( (preState == State.Off) && (nextState == State.OffIdle) )
            {
                if(onClick != null)
                {
                    onClick();
                }
            }
        }
    }
}
