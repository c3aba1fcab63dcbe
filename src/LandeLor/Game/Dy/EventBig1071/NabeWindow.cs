/*
 * Window for the nabe selection. It shows treasure data from a stored NetEventGetTreasure response
 * and hands box and shop clicks back to its owner through callback properties. Callers store the
 * response with SetNetData. Opening shows it with no box open and complete type None, and
 * RefleshView later applies the box ID and complete type from the same response. It has no watcher
 * coroutine; the NabeGuSelectClose button closes it.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class NabeWindow : BaseWindow
	{
		[SerializeField]
		private NabeWindowView	m_myView;

		/// <summary>
		/// Set to null on close, so the data must be set again before each opening.
		/// </summary>
		private NetEventGetTreasure	m_latestNet;

		private NetConst.ReturnCode m_latestReturnCode;
		
		public NabeWindowView view
		{
			get
			{
				return m_myView;
			}
		}

		public System.Action<NabeWindowView> onClickShopMC{ get; set; }

		public System.Action<int> onClickBox{ get; set; }



		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			// Turns off the mask after the base layout setup.
			isUseMask = false;

			return true;
		}

		public NetConst.ReturnCode latestReturnCode
		{ 
			get
			{
				return m_latestReturnCode;
			}
		}

		public void SetHaveNabeGu( int _num )
		{
			m_myView.SetHaveNabegu( _num );
		}

		public void SetNetData( NetEventGetTreasure _net )
		{
			m_latestNet = _net;
		}

		public void SetSoundSetting( OpenEventSoundSetting _soundSetting )
		{
			m_myView.SetSoundSetting( _soundSetting );
		}

		protected override IEnumerator Co_Open()
		{
			if( !m_myView.isReady ) {
				m_myView.Setup( null );
				while( !m_myView.isReady ) {
					yield return null;
				}
			}
			m_myView.Restart();
			while( m_myView.doRefreshing ) {
				yield return null;
			}
			// Opening starts with box 0 and, when data exists, complete type None, so a fresh
			// opening shows no box result.
			m_myView.SetOpenBoxID( 0 );

			if (m_latestNet != null) {
				m_myView.SetCostMC( m_latestNet.retCostMC, m_latestNet.retCompleteCostMC );
				m_myView.SetTreasureData( m_latestNet.retTreasureItemList, m_latestNet.retGetItemList, NetGetTreasure.eCompleteType.None );
			}

			m_myView.Refresh();
			while( m_myView.isRefreshing_ ) {
				yield return null;
			}

			m_myView.AppearMain();
			while( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.AppearSub();
			while( m_myView.isPlayTransition ) {
				yield return null;
			}
		}

		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveSub();
			while( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.LeaveMain();
			while( m_myView.isPlayTransition ) {
				yield return null;
			}
			m_myView.Clear();
			while( m_myView.doRefreshing ) {
				yield return null;
			}

			m_latestNet = null;
		}

		public void RefleshView( Action _end_callback )
		{
			StartCoroutine( co_reflesh_view( _end_callback ) );
		}

		/// <summary>
		/// Reads m_latestNet directly, so SetNetData must have been called after the last close,
		/// because closing sets it to null.
		/// </summary>
		private IEnumerator co_reflesh_view( System.Action _end_callback )
		{
			m_myView.SetCostMC( m_latestNet.retCostMC, m_latestNet.retCompleteCostMC );
			m_myView.SetOpenBoxID( m_latestNet.reqBoxID );
			m_myView.SetTreasureData( m_latestNet.retTreasureItemList, m_latestNet.retGetItemList, m_latestNet.retCompleteType );

			m_myView.Refresh();
			while( m_myView.isRefreshing_ ) {
				yield return null;
			}

			// The callback runs only after the view finishes refreshing.
			if( _end_callback != null ) {
				_end_callback();
			}
		}

		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
            switch ( _cate ) {
            case BaseMenuBtnParts.CategoryType.NabeGuSelect:
				{
					if ( onClickBox != null ) {
						// Button indexes start at 0 and box numbers at 1, so index 0 sends 1 and
						// index 4 sends 5.
						onClickBox( _index + 1 );
					}
				}
				break;

			case BaseMenuBtnParts.CategoryType.NabeGuSelectRemAll:
				{
					if ( onClickBox != null ) {
						// The remove-all button sends the fixed request number
						// Const.NabeguRemSelectReqNo (6) instead of a box number.
						onClickBox( Const.NabeguRemSelectReqNo );
					}
				}
				break;

            case BaseMenuBtnParts.CategoryType.NabeGuSelectClose:
				CloseOwn();
				break;

            case BaseMenuBtnParts.CategoryType.OpenMcShop:
				{
					if ( onClickShopMC != null ) {
						onClickShopMC( m_myView );
					}
				}
				break;
			}
		}
	}
}
