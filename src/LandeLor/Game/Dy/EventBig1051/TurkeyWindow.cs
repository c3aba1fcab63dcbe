/*
 * Runs a tap event window, waiting on the view's busy flags each frame between steps. Opening
 * prepares, rebuilds and shows the view, then starts a watcher that waits until everything has
 * dropped, plays an end sound and final tap animation, and closes the window. The setters and
 * click handler pass settings and taps to the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class TurkeyWindow : BaseWindow
	{
		[SerializeField]
		private TurkeyWindowView m_myView;

		protected override IEnumerator Co_Open()
		{
			if( false == m_myView.isReady )
			{
				m_myView.Setup();

				// Setup can finish over later frames, so Restart only runs once the view reports
				// ready.
				while( false == m_myView.isReady ){ yield return null; }
			}

			m_myView.Restart();

			while( m_myView.doRefreshing ){ yield return null; }

			m_myView.Rebuild();

			while( m_myView.isRefreshing_ ){ yield return null; }

			m_myView.AppearMain();

			while( m_myView.isPlayTransition ){ yield return null; }

			// Started on its own so the open phase ends while the watcher keeps polling isAllDrop.
			StartCoroutine( Co_WatchFinish() );
		}

		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveMain();

			while( m_myView.isPlayTransition ){ yield return null; }

			m_myView.Clear();

			while( m_myView.doRefreshing ){ yield return null; }
		}

		private IEnumerator Co_WatchFinish()
		{
			while( false == m_myView.isAllDrop )
			{
				yield return null;
			}

			// SE end
			if( null != m_myView.soundSetting )
			{
				OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting( "Se_TurkeyEnd" );
				
				// A missing sound entry only skips the sound; the final animation and close still
				// run.
				if( null != settingData )
				{
					OpenEventSoundSetting.PlaySimple( m_myView.soundSetting, settingData );
				}
			}

			m_myView.PlayFinalTapAnim();
			while( m_myView.isPlayingTapAnims ){ yield return null; }

			CloseOwn();
		}

		public void SetTapAddVal( int _min, int _max )
		{
			m_myView.TapAddValMin = _min;
			m_myView.TapAddValMax = _max;
		}

		public void SetGetItemList( List<NetGetItemData> _dataList )
		{
			m_myView.SetGetItemList( _dataList );
		}

		public void SetSoundSetting( OpenEventSoundSetting _soundSetting )
		{
			m_myView.SetSoundSetting( _soundSetting );
		}

		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			switch( _cate )
			{
			// Clicks from other categories are ignored.
			case BaseMenuBtnParts.CategoryType.TurkeyTap:
				{
					m_myView.OnClick_Item();
					break;
				}
			}
		}
	}
}
