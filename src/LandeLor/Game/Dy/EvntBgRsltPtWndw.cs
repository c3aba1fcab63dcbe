/*
 * Shows the event points won together with an item icon, as a window opened over the others.
 * OpenOnWindowManager asks the WindowManager for the point result asset and passes the icon id,
 * point value and close callback to the new window. The window forwards the first two to its
 * EvntBgRsltPtWndwView. Co_Open and Co_Close take the view through restart, rebuild and appear,
 * then leave and clear, polling a view flag each frame after each step.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EvntBgRsltPtWndw : WindowBase
	{
		//--------------------------------------------------------------
		// property
		public int acquiredItemID
		{
			set{
				m_view.acquiredItemIconID = value;
			}
		}
		public int acquiredEventPoint
		{
			set{
				m_view.acquiredEventPoint = value;
			}
		}

		//--------------------------------------------------------------
		// vars
		[SerializeField]
		private EvntBgRsltPtWndwView	m_view;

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
			
			// Back to the same defaults the view fields start with: -1 for no icon and 0 points.
			acquiredItemID = -1;
			acquiredEventPoint = 0;
		}

		//--------------------------------------------------------------
		// methods event - - - - - - - - - - - - - - - - - - - - - - - -
		public void OnClick_Close()
		{
			CloseOwn();
		}
		/// <summary>
		/// The view checks this flag while its intro plays; once it is set, the intro ends early
		/// and the window closes without the looping logo.
		/// </summary>
		public void NotifySkip()
		{
			m_view.skipped = true;
		}

		//--------------------------------------------------------------
		// static
		public static void OpenOnWindowManager( int _icon_item_id, int _point, Action _on_closed )
		{
			SingletonMonoBehaviour<WindowManager>.Instance.OpenOver
			(
				 UIAssetManager.Type.EventBigComResultPoint
				,_window =>
				{
					var window = ( _window as EvntBgRsltPtWndw );
					window.acquiredItemID = _icon_item_id;
					window.acquiredEventPoint = _point;
					window.onClosed = _on_closed;
				}
			);
		}
	}
}
