/*
 * Shows the big event result: a WindowBase that forwards item id, event point and point visibility
 * to a serialized EvntBgRsltWndwView and drives it through a fixed sequence. Opening restarts the
 * view, wires its close callback, rebuilds its content and plays its appear transition, polling a
 * view flag each frame after each of those view steps. Closing plays the leave transition, clears
 * the view and resets the inputs to their defaults.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EventBigResultWindow : WindowBase
	{
		//--------------------------------------------------------------
		// property
		public int acquiredItemID
		{
			set{
				m_view.acquiredItemID = value;
			}
		}
		public int acquiredEventPoint
		{
			set{
				m_view.acquiredEventPoint = value;
			}
		}
		public bool isVisibleEventPoint
		{
			set{
				m_view.isVisibleEventPoint = value;
			}
		}

		//--------------------------------------------------------------
		// vars
		[SerializeField]
		private EvntBgRsltWndwView	m_view;

		//--------------------------------------------------------------
		// methods virtual
		protected override IEnumerator Co_Open()
		{
			m_view.Restart();
			while( m_view.doRefreshing ){ yield return null; }
			
			// The view's close button ends up in CloseOwn on this window through this callback.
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
			acquiredEventPoint = 0;
			isVisibleEventPoint = true;
		}

		//--------------------------------------------------------------
		// methods event - - - - - - - - - - - - - - - - - - - - - - - -
		public void OnClick_Close()
		{
			CloseOwn();
		}
	}
}
