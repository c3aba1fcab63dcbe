/*
 * Shows the shared system popup with text looked up by label in the "big_event_1041" message bank.
 * It can be a single Close notice or a No/Yes question whose answer reaches the callback once the
 * popup closes.
 */
using System;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	public class BaseMenu : QuestMenuBase
	{
		protected void open_evnet_system_popup( string _text_id, Action _callback = null )
		{
			string msg = null;
			LanbeTix.MessageBank msg_bank = LanbeTix.MessageManager.Instance.GetBank( "big_event_1041" );
			if( msg_bank != null && _text_id != null ){
				msg = msg_bank.GetMessageByLabel( _text_id );
			}
			// A missing bank, a null label or an unknown label ends here without a popup, so the
			// callback never runs.
			if( msg == null ){
				return;
			}
			PopupWindow pop = GameManager.Instance.systemPopup;
			pop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			pop.SetupButtonText( PopupWindow.ButtonTextType.Close );
			pop.SetupText( string.Empty, msg );
			// Each handler clears itself first because the system popup is shared and would
			// otherwise run it again on a later use.
			pop.onClosed = () => {
				pop.onClosed = null;
				if( _callback != null ){
					_callback();
				}
			};
			pop.Open();
		}

		protected void open_event_confirm_popup( string _text_id, Action<bool> _callback )
		{
			string msg = null;
			LanbeTix.MessageBank msg_bank = LanbeTix.MessageManager.Instance.GetBank( "big_event_1041" );
			if( msg_bank != null && _text_id != null ){
				msg = msg_bank.GetMessageByLabel( _text_id );
			}
			open_event_confirm_popup_with_text( msg, _callback );
		}

		protected void open_event_confirm_popup_with_text( string _text, Action<bool> _callback )
		{
			if( _text == null ){
				return;
			}
			bool is_yes = false;
			PopupWindow pop = GameManager.Instance.systemPopup;
			pop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
			pop.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
			pop.SetupText( string.Empty, _text );
			pop.onClick = ( int _idx ) => {
				pop.onClick = null;
				// The buttons are set up as No then Yes, so index 1 is Yes; closing without a
				// click reports false.
				is_yes = ( _idx == 1 );
			};
			pop.onClosed = () => {
				pop.onClosed = null;
				if( _callback != null ){
					_callback( is_yes );
				}
			};
			pop.Open();
		}

	}
}
