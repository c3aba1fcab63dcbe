/*
 * Runs the open and close sequence of a cake-selection window. Each step is handed to the view,
 * and the coroutine polls a busy flag once per frame before the next step. After opening, a
 * separate watcher waits until the view reports every selection made and all animations done. It
 * then plays an end sound if one is configured and closes the window. The item list and sound
 * setting pass straight through to the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LandeLor.Game.Dy.EventBig1051 {
	public class CakeWindow : BaseWindow {
		[SerializeField]
		private CakeWindowView m_myView;

		public CakeWindow() {
		}

		public void SetGetItemList( List< LandeLor.Net.NetGetItemData > _dataList ) {
			m_myView.SetGetItemList( _dataList );
		}

		public void SetSoundSetting( OpenEventSoundSetting _soundSetting ) {
			m_myView.SetSoundSetting( _soundSetting );
		}

		protected override IEnumerator Co_Open() {
			// Setup runs only while the view is not ready, so later opens skip straight to
			// Restart.
			if ( !m_myView.isReady ) {
				m_myView.Setup();
				while ( !m_myView.isReady ) {
					yield return null;
				}
			}
			m_myView.Restart();
			while ( m_myView.doRefreshing ) {
				yield return null;
			}
			m_myView.Rebuild();
			// Rebuild is awaited on isRefreshing_, a different flag from the doRefreshing used
			// after Restart and Clear.
			while ( m_myView.isRefreshing_ ) {
				yield return null;
			}
			m_myView.AppearMain();
			while ( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.AppearSub();
			while ( m_myView.isPlayTransition ) {
				yield return null;
			}
			// This is started rather than yielded, so Co_Open ends here while the watcher keeps
			// running in the background.
			StartCoroutine( Co_WatchFinish() );
		}

		protected override IEnumerator Co_Close() {
			// Closing reverses the opening order: sub part first, then main, then clearing the
			// view.
			m_myView.LeaveSub();
			while ( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.LeaveMain();
			while ( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.Clear();
			while ( m_myView.doRefreshing ) {
				yield return null;
			}
		}

		private IEnumerator Co_WatchFinish() {
			while ( ! m_myView.isAllSelect ) {
				yield return null;
			}
			while ( m_myView.isAnyPlayAnim ) {
				yield return null;
			}
			// If there is no sound setting or no "Se_CakeEnd" entry, the window still closes, just
			// without the sound.
			if ( null != m_myView.soundSetting ) {
				OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting( "Se_CakeEnd" );
				if ( null != settingData ) {
					OpenEventSoundSetting.PlaySimple( m_myView.soundSetting, settingData );
				}
			}
			CloseOwn();
		}

		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ) {
			// Only CakeSelect clicks are handled, forwarding the index to the view; other
			// categories are ignored.
			switch ( _cate ) {
			case BaseMenuBtnParts.CategoryType.CakeSelect:
				m_myView.OnClick_Item( _index );
				break;
			}
		}
	}
}
