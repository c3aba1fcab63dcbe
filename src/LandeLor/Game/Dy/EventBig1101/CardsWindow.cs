/*
 * Runs the tap-for-money window. The owner passes tap ranges, drop settings and sounds to the
 * view. Opening sets the view up, restarts it and plays its entrance, then starts a watcher. The
 * watcher waits until every drop has fallen and the tap animations finish, plays the end sound,
 * plays a final tap animation and closes the window itself. Taps arrive through OnClick_Execute,
 * which forwards them to the view whatever the category or index.
 */
using System.Collections;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1101
{
	public class CardsWindow : BaseWindow
	{
		[SerializeField]
		CardsWindowView m_myView = null;

		public void SetTapAddVal(int _min, int _max)
		{
			m_myView.TapAddValMin = _min;
			m_myView.TapAddValMax = _max;
		}

		public void SetDropInfo( int _money, int _num, float _rand_scl = 0.2f )
		{
			m_myView.SetGetMoney( _money );
			m_myView.DropNum = _num;
			m_myView.DropRandScale = _rand_scl;
		}

		public void SetSoundSetting( OpenEventSoundSetting _soundSetting )
		{
			m_myView.SetSoundSetting( _soundSetting );
		}

		//=================================
		//
		//=================================
		protected override IEnumerator Co_Open()
		{
			// Setup runs only the first time the window opens; later opens go straight to Restart.
			if ( ! m_myView.isReady )
			{
				m_myView.Setup( null );
				while (! m_myView.isReady ){ yield return null; }
			}
			m_myView.Restart();
			while( m_myView.doRefreshing ){ yield return null; }

			m_myView.AppearMain();
			while ( m_myView.isPlayTransition ){ yield return null; }

			this.StartCoroutine( Co_WatchFinish() );
		}

		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveMain();
			while ( m_myView.isPlayTransition ){ yield return null; }
			m_myView.Clear();
			while( m_myView.doRefreshing ){ yield return null; }
		}

		IEnumerator Co_WatchFinish()
		{
			while ( !m_myView.isAllDrop ){ yield return null; }
			while ( m_myView.isPlayingTapAnims ){ yield return null; }
			// The end sound is optional: when the sound setting or its entry is missing, the sound
			// is skipped and the window still closes.
			if ( m_myView.soundSetting != null )
			{
				OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting("Se_MoneyBoxEnd");
				if ( settingData != null )
				{
					OpenEventSoundSetting.PlaySimple( m_myView.soundSetting, settingData );
				}
			}
			m_myView.PlayFinalTapAnim();
			while ( m_myView.isPlayingTapAnims ){ yield return null; }
			this.CloseOwn();
		}

		public override void OnClick_Execute(
			BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			m_myView.OnClick_Item();
		}
	}
}
