/*
 * Calls CommonMenu2.OnClick_BottomButton with its serialized number when a press completes, that
 * is on the change from Off to OffIdle, after the base class has handled the state change.
 */
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// メニューボタンの作成
    /// PrefabConvert.
    /// </summary>
    public class CommonMenuBottomButton : AnimButtonBaseEx
    {
        [SerializeField] CommonMenu2 m_commonMenu;
        /// <summary>
        /// An unset number of -1 matches no BottomButton case, so pressing it does nothing.
        /// </summary>
        [SerializeField] int m_number = -1;

        // 番号
        public int number {
            get { return m_number; }
        }

        protected override void CallbackChangeState(State preState, State nextState)
		{
            base.CallbackChangeState( preState, nextState );
            if( preState == State.Off && nextState == State.OffIdle ) {
                m_commonMenu.OnClick_BottomButton(m_number);
            }
        }
    }
}
