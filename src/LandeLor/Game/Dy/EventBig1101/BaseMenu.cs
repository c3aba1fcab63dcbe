/*
 * Base for this event's menu screens. It guards screen transitions so that each menu asks the
 * scene to move on at most once per start, and it wraps the shared system popup for one-button
 * notices and yes/no confirmations. ExecuteStart clears the guard before the base setup runs,
 * MenuTransition sets it after handing the request to DyScene, and the back button goes through
 * the same guard. The popup helpers look up a message by id in the event's message bank, set up
 * the single shared popup window, and report back through a callback when it closes.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1101
{
	public class BaseMenu : QuestMenuBase
	{
		//----------------------------------------
		protected bool IsCallNextTransition { get; set; }

		//----------------------------------------
		/// <summary>
		/// セットアップ開始処理
		/// </summary>
		protected override IEnumerator ExecuteStart()
		{
			// The flag is reset here so a menu that is started again can transition again. Until
			// the next start, any later MenuTransition call is ignored.
			this.IsCallNextTransition = false;
			yield return base.StartCoroutine( base.ExecuteStart() );
		}

		/// <summary>
		/// メニューへのトランジション
		/// </summary>
		protected virtual void MenuTransition(
			UIAssetManager.Type _dest,
			bool _isDestroy, object[] _args = null )
		{
			if ( this.IsCallNextTransition )
			{
				return;
			}
			// Taps that arrive before the next screen takes over are dropped by the flag check
			// above, so only the first request reaches the scene.
			DyScene.Instance.MenuTransition( _dest, _isDestroy, _args );
			this.IsCallNextTransition = true;
		}

		/// <summary>
		/// 遷移先へ渡す引数を並べて書く形 (MenuTransition( dest, isDestroy, a, b, ... ))
		/// </summary>
		protected void MenuTransition( UIAssetManager.Type _dest, bool _isDestroy, object _arg0, params object[] _args )
		{
			// Example: MenuTransition(dest, false, a, b, c) builds {a, b, c}. _arg0 fills slot 0
			// and the params array is copied in starting at slot 1.
			object[] args = new object[ 1 + _args.Length ];
			args[ 0 ] = _arg0;
			_args.CopyTo( args, 1 );
			MenuTransition( _dest, _isDestroy, args );
		}

		//=============================================
		//  ボタンイベント
		//=============================================
		/// <summary>
		/// 画面遷移ボタン押し
		/// </summary>
		public virtual void OnClick_Transition( BaseMenuBtnParts.CategoryType _cate ){}
		/// <summary>
		/// 装飾ボタン押し
		/// </summary>
		public virtual void OnClick_Description( BaseMenuBtnParts.CategoryType _cate ){}
		/// <summary>
		/// 場所選択押し
		/// </summary>
		public virtual void OnClick_AreaSelect( int _areaIdx ){}
		/// <summary>
		/// 報酬取得ボタン押し
		/// </summary>
		public virtual void OnClick_Reward( int _areaIdx ){}
		/// <summary>
		/// 実行選択ボタン押し
		/// </summary>
		public virtual void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ){}
		/// <summary>
		/// もどるボタン押し
		/// </summary>
		public virtual void OnClick_Back()
		{
			this.MenuTransition( UIAssetManager.Type.PREV, false );
		}

		//========================================
		/// <summary>
		/// システムポップアップを開く
		/// </summary>
		protected void open_evnet_system_popup( string _text_id, System.Action _callback = null )
		{
			string message = null;
			if ( MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) )
			{
				if ( !string.IsNullOrEmpty( _text_id ) )
				{
					message = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
				}
			}
			// No popup opens when the bank is missing, the id is empty or the lookup returns null.
			// In that case the callback is never called.
			if ( message == null ) return;
			this.open_evnet_system_popup_direct( message, _callback );
		}

		protected void open_evnet_system_popup_direct( string _text, System.Action _callback = null )
		{
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.Close );
			sysPop.SetupText( string.Empty, _text );
			sysPop.onClosed = () =>
			{
				// The handler clears itself first, so a later use of the shared popup does not run
				// this callback again.
				sysPop.onClosed = null;
				if ( _callback != null)
				{
					_callback();
				}
			};
			sysPop.Open();
		}

		protected void open_event_confirm_popup( string _text_id, System.Action<bool> _callback )
		{
			string message = null;
			if ( MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) )
			{
				if ( !string.IsNullOrEmpty( _text_id ) )
				{
					message = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME,  _text_id);
				}
			}
			if ( message == null ) return;
			this.open_event_confirm_popup_direct( message , _callback );
		}

		protected void open_event_confirm_popup_direct( string _text, System.Action<bool> _callback )
		{
			// Both lambdas capture isYes: the click handler records the choice and the close
			// handler reads it, so closing without a click reports false.
			bool isYes = false;
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
			sysPop.SetupText( string.Empty, _text );
			sysPop.onClick = (int _idx) =>
			{
				sysPop.onClick = null;
				isYes = ( _idx == 1 );	// 0:NO, 1:YES 
			};
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				if ( _callback != null)
				{
					_callback( isYes );
				}
			};
			sysPop.Open();
		}
	}
}
