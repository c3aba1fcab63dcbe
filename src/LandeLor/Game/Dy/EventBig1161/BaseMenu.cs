/*
 * Shared base for the event's menus. It limits each menu to one outgoing transition per start and
 * provides empty button handlers for subclasses. It also opens the system popup either as a
 * one-button notice or as a yes/no confirmation, with text looked up in the event's message bank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1161
{
	//==============================================================
	/** @brief ベースメニュー */
	//==============================================================
	public class BaseMenu : QuestMenuBase
	{
		//=========================================================
		/** 初期化処理 */
		//=========================================================
		protected override IEnumerator ExecuteStart()
		{
			// Cleared before the base start, so a restarted menu may transition again.
			IsCallNextTransition = false;
			yield return StartCoroutine( base.ExecuteStart() );
		}

		//=========================================================
		/** メニュー遷移処理 */
		//=========================================================
		protected bool IsCallNextTransition { get; set; }
		protected virtual void MenuTransition( UIAssetManager.Type _dest, bool _isDestroy, object[] _args = null )
		{
			// Calls after the first transition are ignored, so repeated taps cannot queue a second
			// menu change.
			if( IsCallNextTransition ) return;
			DyScene.Instance.MenuTransition( _dest, _isDestroy, _args );
			IsCallNextTransition = true; // 遷移は1回だけ
		}

		//=========================================================
		/** ボタンイベント */
		//=========================================================
		public virtual void OnClick_Transition( BaseMenuBtnParts.CategoryType _cate ) { }
		public virtual void OnClick_Description( BaseMenuBtnParts.CategoryType _cate ) { }
		public virtual void OnClick_AreaSelect( int _areaIdx ) { }
		public virtual void OnClick_Reward( int _areaIdx ) { }
		
		/// @brief  イベント内容
		public virtual void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ) { }

		/// @brief  ルートに戻る
		public override void OnClick_Back()
		{
			// Back goes to PREV without destroying this menu, and still only once per start.
			MenuTransition( UIAssetManager.Type.PREV, false );
		}


		//=========================================================
		// ユーティリティ
		//=========================================================
		protected void open_evnet_system_popup( string _text_id, System.Action _callback = null )
		{
			// No popup opens, and the callback is not called, when the bank is missing, the id is
			// null or empty, or the message lookup returns null.
			string text = null;
			if( MessageManager.Instance.IsExistBank( Const.MSG_BANK_NAME )
			&& ( !string.IsNullOrEmpty( _text_id ) ) )
			{
				text = MessageManager.Instance.GetMessage( Const.MSG_BANK_NAME, _text_id );
			}
			if( null == text ) return;
			open_evnet_system_popup_direct( text, _callback );   
		}

		protected void open_evnet_system_popup_direct( string _text, System.Action _callback = null )
		{
			var sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.Close );
			sysPop.SetupText( string.Empty, _text );
			// The close handler clears itself before calling back, so the shared popup does not
			// run this callback again on a later open.
			sysPop.onClosed = () => {
				sysPop.onClosed = null;
				if( _callback != null ) _callback();
			};
			sysPop.Open();
		}

		protected void open_event_confirm_popup( string _text_id, System.Action<bool> _callback )
		{
			string text = null;
			if( MessageManager.Instance.IsExistBank( Const.MSG_BANK_NAME )
			&& ( !string.IsNullOrEmpty( _text_id ) ) )
			{
				text = MessageManager.Instance.GetMessage( Const.MSG_BANK_NAME, _text_id );
			}
			if( null == text ) return;
			open_event_confirm_popup_direct( text, _callback );  
		}

		protected void open_event_confirm_popup_direct( string _text, System.Action<bool> _callback )
		{
			bool isYes = false;
			var sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
			sysPop.SetupText( string.Empty, _text );
			// Buttons are set up as No then Yes, so index 1 means Yes. Closing without any click
			// leaves isYes false.
			sysPop.onClick = ( int _idx ) => {
				sysPop.onClick = null;
				isYes = ( _idx == 1 );
			};
			// The answer is delivered from onClosed rather than onClick, so the callback runs only
			// after the popup has closed.
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				if( _callback != null ) _callback( isYes );
			};
			sysPop.Open();
		}
	}
}
