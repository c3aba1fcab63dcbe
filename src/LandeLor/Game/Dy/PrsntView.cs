/*
 * Present box list view. Refresh copies the received present list, then updates the empty message,
 * the all-receive button, the count and maximum text, and the alert text. It also sizes the scroll
 * content to one item height per present. The scroll calls OnUpdateItem to bind a recycled row to
 * a data index, and clicks on rows and on button parts are relayed to the onClick callbacks.
 * Appear, leave, show and hide animate each active row in turn and record whether rows are shown,
 * so rows bound later start in the matching state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class PrsntView : UIObject
	{
		/// <summary>
		/// The delay in seconds between starting one row's animation and the next; the inspector
		/// limits it to 0–20.
		/// </summary>
		[SerializeField, Range( 0f, 20f )]
		private float m_transitionItemInterval = 0.05f;
		[SerializeField]
		private Text m_uiEmptyMessage;
		[SerializeField]
		private Text m_uiPresentBoxMax;
		[SerializeField]
		private Text m_uiPresentBoxAlertMessage;
		[SerializeField]
		private UnlimitedScroll m_scroll;

		private List<NetPresentData> m_presentDataList;
		/// <summary>
		/// True only while Co_Refresh is running.
		/// </summary>
		private bool m_isRefreshing;
		private ViewBase m_allReceiveBtnView;
		/// <summary>
		/// The last appear state, handed to rows bound by OnUpdateItem so that newly shown rows
		/// match the rest.
		/// </summary>
		private bool m_isAppeared;

		public bool isRefreshing { get { return this.m_isRefreshing; } }
		public Action<int> onClickPresent { get; set; }
		public Action onClickAllRecieve { get; set; }
		public Action onClickHistory { get; set; }

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			this.m_animInOutAbs = layout.FindViewByExId( "root_1_menu_present_box_back" ) as AbsoluteLayout;
			// The back panel starts its go_in animation as soon as layout init runs.
			this.m_animInOutAbs.StartSiblingAnimGoStop( "go_in", "go_in" );
			this.m_allReceiveBtnView = layout.FindViewByExId( "root_1_menu_present_box_get_all_btn" );
			// The texts stay empty until data arrives.
			this.m_uiEmptyMessage.text = string.Empty;
			this.m_uiPresentBoxMax.text = string.Empty;
			this.m_uiPresentBoxAlertMessage.text = string.Empty;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			// The empty message text is loaded here but kept hidden until Co_Refresh knows whether
			// the list is empty.
			this.m_uiEmptyMessage.text = MessageManager.Instance.GetMessage( "day", "PRESENT_BOX_EMPTY" );
			this.m_uiEmptyMessage.enabled = false;
			this.m_allReceiveBtnView.enabled = false;
			yield return this.StartCoroutine( this.m_scroll.Co_Initialize() );
			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			yield return this.StartCoroutine( this.m_scroll.Co_Clear() );
			this.SubRefreshCount();
		}

		public void Refresh( long _recieveServerTime, float _receiveGameTime, List<NetPresentData> _presentList, int _presentMax )
		{
			this.StartCoroutine( this.Co_Refresh( _recieveServerTime, _receiveGameTime, _presentList, _presentMax ) );
		}

		public IEnumerator Co_Refresh( long _recieveServerTime, float _receiveGameTime, List<NetPresentData> _presentList, int _presentMax )
		{
			this.m_isRefreshing = true;

			// The receive times go into static fields of PrsntBxListItem, so every row shares
			// them.
			PrsntBxListItem.receiveSeverTime = _recieveServerTime;
			PrsntBxListItem.receiveGameTime = _receiveGameTime;

			// The list is created once and reused; each later refresh clears it and refills it
			// from the received list.
			if( this.m_presentDataList == null ) {
				this.m_presentDataList = new List<NetPresentData>( _presentList.Count );
			}
			this.m_presentDataList.Clear();
			this.m_presentDataList.AddRange( _presentList );

			// Exactly one of the empty message and the all-receive button is shown, depending on
			// whether any presents exist.
			this.m_uiEmptyMessage.enabled = ( this.m_presentDataList.Count <= 0 );
			this.m_allReceiveBtnView.enabled = ( 0 < this.m_presentDataList.Count );

			if( this.m_uiPresentBoxMax != null ) {
				// For example, 3 presents with a maximum of 100 gives "3 / 100".
				this.m_uiPresentBoxMax.text
					= string.Format( "{0} / {1}", this.m_presentDataList.Count, _presentMax );
			}

			if( this.m_uiPresentBoxAlertMessage != null ) {
				string message = MessageManager.Instance.GetMessage( "day", "present_box_alert_message" );
				this.m_uiPresentBoxAlertMessage.text = string.Format( message, _presentMax );
			}

			// The content height is the item height times the present count, so a height of 120
			// with 5 presents gives 600; the width stays the item width.
			Vector2 contenSize = this.m_scroll.GetItemSize();
			contenSize.y *= this.m_presentDataList.Count;
			this.m_scroll.UpdateContentSize( contenSize );

			// Waits one frame before clearing the refreshing flag.
			yield return null;
			this.m_isRefreshing = false;
		}

		protected override IEnumerator Co_AppearSub()
		{
			this.AddTransitionCount();
			yield return this.StartCoroutine( this.Co_TransitionSub( true ) );
			this.m_isAppeared = true;
			this.SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveSub()
		{
			this.AddTransitionCount();
			yield return this.StartCoroutine( this.Co_TransitionSub( false ) );
			this.m_isAppeared = false;
			this.SubTransitionCount();
		}

		protected override IEnumerator Co_Show()
		{
			this.AddTransitionCount();

			// Show plays the back panel first and then the rows; Hide reverses this order.
			this.m_animInOutAbs.StartSiblingAnimGoStop( ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL );
			while( this.m_animInOutAbs.IsPlaying() ) { yield return null; }

			yield return this.StartCoroutine( this.Co_TransitionSub( true ) );

			this.SubTransitionCount();
		}

		protected override IEnumerator Co_Hide()
		{
			this.AddTransitionCount();

			yield return this.StartCoroutine( this.Co_TransitionSub( false ) );

			this.m_animInOutAbs.StartSiblingAnimGoStop( ANIM_GO_HIDE_LABEL, "st_stop_01" );
			while( this.m_animInOutAbs.IsPlaying() ) { yield return null; }

			this.SubTransitionCount();
		}

		private IEnumerator Co_TransitionSub( bool _isAppear )
		{
			// The first pass starts each active row's animation and waits m_transitionItemInterval
			// after each one, so the rows start one after another; inactive rows are skipped with
			// no delay.
			for( int i = 0; i < this.m_scroll.GetItemCount(); i++ ) {
				GameObject go = this.m_scroll.GetItem( i );
				if( go.activeSelf ) {
					PrsntBxListItem item = go.GetComponent<PrsntBxListItem>();
					if( _isAppear ) {
						item.AppearMain();
					}
					else {
						item.LeaveMain();
					}
					yield return new WaitForSeconds( this.m_transitionItemInterval );
				}
			}

			// The second pass waits for every active row to finish, so the coroutine ends only
			// after the last row's animation has stopped.
			for( int i = 0; i < this.m_scroll.GetItemCount(); i++ ) {
				GameObject go = this.m_scroll.GetItem( i );
				if( go.activeSelf ) {
					PrsntBxListItem item = go.GetComponent<PrsntBxListItem>();
					while( item.isPlayTransition ) { yield return null; }
				}
			}
		}

		public void OnUpdateItem( int id, int dataIndex, GameObject go )
		{
			// Indices outside the data, or a missing list, deactivate the row instead of binding
			// it.
			bool b = this.m_presentDataList != null && ( 0 <= dataIndex && dataIndex < this.m_presentDataList.Count );
			go.SetActive( b );

			if( go.activeSelf ) {
				NetPresentData data = this.m_presentDataList[dataIndex];
				PrsntBxListItem item = go.GetComponent<PrsntBxListItem>();
				item.presentData = data;
				item.UpdateDisp();
				item.SetAppeared( this.m_isAppeared );
				// The row's data, display, appear state and click handler are all set again on
				// every rebind.
				item.onClickPresent = this.OnClick_Present;
			}
		}

		public void OnClick_Present( int presentID )
		{
			if( this.onClickPresent != null ) {
				this.onClickPresent( presentID );
			}
		}

		public void OnClick_AllRecieve()
		{
			if( this.onClickAllRecieve != null ) {
				this.onClickAllRecieve();
			}
		}

		public void OnClick_History()
		{
			if( this.onClickHistory != null ) {
				this.onClickHistory();
			}
		}
	}
}
