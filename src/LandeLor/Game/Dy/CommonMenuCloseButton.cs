/*
 * Calls the slide manager's OnDecide_Close whenever the button enters the Off state, from any
 * previous state, and skips the base class handling.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 閉じるボタン.
    /// </summary>
    public class CommonMenuCloseButton : AnimButtonBaseEx
    {
        [SerializeField]
        CommonMenuSlideManager m_manager;

        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            if ( nextState == State.Off ) {
                m_manager.OnDecide_Close();
            }
        }
    }
}
