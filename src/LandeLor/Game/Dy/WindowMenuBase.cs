/*
 * Drives a menu view through the MenuBase phases by calling one view operation per phase and
 * polling a view flag until it clears. Before transitions it calls Setup and waits for isReady; at
 * start it calls Restart and waits on doRefreshing. Entry plays main then sub appearance and exit
 * plays sub then main leave, each waited on through isPlayTransition, and the end phase calls
 * Clear and waits on doRefreshing. With a null m_menuView every view step is skipped, but the
 * appeared and left callbacks still fire.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// ダイナミックメニューでウィンドウ設定のメニューシーケンス.
    /// </summary>
    public class WindowMenuBase : MenuBase
    {
		public System.Action onCallbackAppeared { get;set; }
		public System.Action onCallbackLeaved { get;set; }

        /// <summary>
        /// メニュー開始処理.
        /// </summary>
        protected override IEnumerator ExecuteStart()
        {
			if ( m_menuView != null )
			{
				m_menuView.Restart();
				
				while( m_menuView.doRefreshing == true )
				{
					yield return null;
				}
			}
        }

        /// <summary>
        /// メニュー終了処理.
        /// </summary>
        protected override IEnumerator ExecuteEnd()
        {
			if ( m_menuView != null )
			{
				m_menuView.Clear();

				while( m_menuView.doRefreshing == true )
				{
					yield return null;
				}
			}
        }

        /// <summary>
        /// 遷移準備の処理.
        /// </summary>
        protected override IEnumerator ExecutePreTransition()
        {			
			if ( m_menuView != null )
			{
				m_menuView.Setup(null);

				while( m_menuView.isReady == false )
				{
					yield return null;
				}
			}
        }

        /// <summary>
        /// 入場遷移を実行
        /// </summary>
        protected override IEnumerator ExecuteEntryTransition()
        {
			if ( m_menuView != null )
			{
				m_menuView.AppearMain();

				// The sub appearance starts only after the view reports no transition in progress
				// from the main one.
				while( m_menuView.isPlayTransition == true )
				{
					yield return null;
				}

				m_menuView.AppearSub();

				while( m_menuView.isPlayTransition == true )
				{
					yield return null;
				}
			}

			// Invoked after both appearances finish, or immediately when there is no view; a null
			// property means no listener.
			if ( onCallbackAppeared != null )
			{
				onCallbackAppeared();
			}
        }

        /// <summary>
        /// 退場遷移を実行.
        /// </summary>
        protected override IEnumerator ExecuteExitTransition()
        {
			if ( m_menuView != null )
			{
				// Exit runs in the reverse order of entry: sub leaves before main.
				m_menuView.LeaveSub();

				while( m_menuView.isPlayTransition == true )
				{
					yield return null;
				}

				m_menuView.LeaveMain();

				while( m_menuView.isPlayTransition == true )
				{
					yield return null;
				}
			}
			
			if ( onCallbackLeaved != null )
			{
				onCallbackLeaved();
			}
		}
    }
}
