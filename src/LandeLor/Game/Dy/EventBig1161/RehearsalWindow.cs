/*
 * Result window for the tap mini game. Its setters pass the tap score range, drop money, count,
 * random scale, item id, success flag and callbacks straight to the view. Opening restarts the
 * view and plays its appear. A watcher then waits until every drop is out and the tap animations
 * stop, plays the end sound, runs one final tap animation and closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	//==============================================
	/** @brief ダンス結果画面 */
	//==============================================
	public class RehearsalWindow : BaseWindow
	{
		[SerializeField] private RehearsalWindowView	m_myView	= null;

		/// @brief  商品取得：連打
		public void SetTapAddVal( int _min, int _max )
		{
			m_myView.TapAddValMin = _min;
			m_myView.TapAddValMax = _max;
		}

		/// <summary>
		/// _rand_scl defaults to 0.2, the same value as PatrolSetting.RepeatTapDropRandScale.
		/// </summary>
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

		public void SetDropItemID( int id )
		{
			m_myView.DropItemID = id;
		}

		/// <summary>
		/// Write-only; the flag itself is stored on the view.
		/// </summary>
		public bool IsSuccess { set { m_myView.IsSuccess = value; } }

		//=========================================================
		/** オープン */
		//=========================================================
		protected override IEnumerator Co_Open()
		{
			if( !m_myView.isReady )
			{
				m_myView.Setup( null );
				while( !m_myView.isReady ) yield return null;
			}

			// Unlike the corsage window, no Rebuild step runs before the appear.
			m_myView.Restart();
			while( m_myView.doRefreshing ) yield return null;
			
			// After the main appear, the watcher is started without waiting, so Co_Open ends while
			// the mini game runs.
			m_myView.AppearMain();
			while( m_myView.isPlayTransition ) yield return null;

			// タップアニメ監視
			StartCoroutine( Co_WatchFinish() );
		}

		//=========================================================
		/** クローズ */
		//=========================================================
		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveMain();
			while( m_myView.isPlayTransition ) yield return null;

			m_myView.Clear();
			while( m_myView.doRefreshing ) yield return null;
		}

		//=========================================================
		/** オープン完了してからタップアニメが全部終わるまで監視 */
		//=========================================================
		private IEnumerator Co_WatchFinish()
		{
			while( !m_myView.isAllDrop ) yield return null;
			while( m_myView.isPlayingTapAnims ) yield return null;

			if( m_myView.soundSetting != null )
			{
				OpenEventSoundSetting.Data settingData = m_myView.soundSetting.GetSoundSetting( "Se_MoneyBoxEnd" );
				if( settingData != null )
				{
					OpenEventSoundSetting.PlaySimple( m_myView.soundSetting, settingData );
				}
			}

			// The final tap animation runs after the end sound and is awaited too, so the window
			// closes only after it ends.
			m_myView.PlayFinalTapAnim();
			while( m_myView.isPlayingTapAnims ) yield return null;

			CloseOwn();
		}


		//=========================================================
		/** ウインドウボタン押下: @note Showした親タッチで押下する */
		//=========================================================
		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			switch( _cate )
			{
			// Every category falls to default, so any window button press counts as a tap.
			default :
				// 連打
				m_myView.OnClick_Item();
				break;
			}
		}

		//=========================================================
		/** ミニゲーム内でのコールバック通知 */
		//=========================================================
		public void SetCallback( System.Action onStart, System.Action onTap, System.Action onFinish )
		{
			// The callbacks are stored on the view, which decides when start, tap and finish fire.
			m_myView.onStart = onStart;
			m_myView.onTap = onTap;
			m_myView.onFinish = onFinish;
		}
	}
}
