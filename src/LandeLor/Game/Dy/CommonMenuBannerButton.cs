/*
 * Forwards a completed press, the change from Off to OffIdle, to the banner manager. It passes the
 * serialized m_isEnable flag as the banner display setting to request, and it does not call the
 * base state handler.
 */
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// メニューボタンの作成
    /// PrefabConvert.
    /// </summary>
    public class CommonMenuBannerButton : AnimButtonBaseEx
    {
        [SerializeField]
        CommonMenuBannerManager m_manager;

        [SerializeField]
        bool m_isEnable = false;

        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            if (preState == State.Off && nextState == State.OffIdle) {
                m_manager.OnClick(m_isEnable);
            }
        }
    }
}
