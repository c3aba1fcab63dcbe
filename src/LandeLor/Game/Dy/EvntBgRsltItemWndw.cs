/*
 * Pops up a single acquired item over the current windows and closes itself once its animation
 * ends. OpenOnWindowManager asks the WindowManager for the item result asset. In the setup
 * callback it hands the item id, count and close callback to the window, which passes the first
 * two straight to its EvntBgRsltItemWndwView. Co_Open and Co_Close run the view's restart,
 * rebuild, appear and leave steps in order, waiting on the view's flags between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EvntBgRsltItemWndw : WindowBase
	{
		//--------------------------------------------------------------
		// property
		public int	acquiredItemID
		{
			set{
				m_view.acquiredItemID = value;
			}
		}
		public int	acquiredItemNum
		{
			set{
				m_view.acquiredItemNum = value;
			}
		}

		//--------------------------------------------------------------
		// vars
		[SerializeField]
		private EvntBgRsltItemWndwView	m_view;

		//--------------------------------------------------------------
		// methods virtual
		protected override IEnumerator Co_Open()
		{
			m_view.Restart();
			while( m_view.doRefreshing ){ yield return null; }
			
			m_view.onClickClose = OnClick_Close;
			
			m_view.Rebuild();
			while( m_view.isRefreshing_ ){ yield return null; }
			
			m_view.AppearMain();
			while( m_view.isPlayTransition ){ yield return null; }
		}

		protected override IEnumerator Co_Close()
		{
			m_view.LeaveMain();
			while( m_view.isPlayTransition ){ yield return null; }
			
			m_view.Clear();
			while( m_view.doRefreshing ){ yield return null; }
			
			acquiredItemID = -1;
			acquiredItemNum = 0;
		}

		//--------------------------------------------------------------
		// methods event - - - - - - - - - - - - - - - - - - - - - - - -
		public void OnClick_Close()
		{
			CloseOwn();
		}
		/// <summary>
		/// Only sets a flag; the view's appear loop reads it each frame to jump its animation to
		/// the end.
		/// </summary>
		public void NotifySkip()
		{
			m_view.skipped = true;
		}

		//--------------------------------------------------------------
		// static
		public static void OpenOnWindowManager( int _icon_item_id, int _num, Action _on_closed )
		{
			SingletonMonoBehaviour<WindowManager>.Instance.OpenOver
			(
				 UIAssetManager.Type.EventBigComResultItem
				,_window =>
				{
					var window = ( _window as EvntBgRsltItemWndw );
					window.acquiredItemID = _icon_item_id;
					window.acquiredItemNum = _num;
					// Lets the caller run code after this window has closed.
					window.onClosed = _on_closed;
				}
			);
		}
	}
}
