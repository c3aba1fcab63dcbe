/*
 * Base class for the event's menus. It sends menu changes through the scene, with a guard so that
 * a menu issues at most one transition per start. It also wraps the shared system popup for plain
 * messages and yes/no questions. The id-based popup helpers look the text up in the event's
 * message bank and pass it to the direct variants, which configure and open the popup. Its click
 * handlers are empty hooks for subclasses, except Back.
 */
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class BaseMenu : QuestMenuBase
	{
		protected bool IsCallNextTransition{ get; set; }

		protected override IEnumerator ExecuteStart()
		{
			IsCallNextTransition = false;

			yield return StartCoroutine( base.ExecuteStart() );
		}

		/// <summary>
		/// 指定したメニューへ遷移します
		/// </summary>
		/// <param name="_dest">遷移先メニューのenum</param>
		/// <param name="_isDestroy">現メニューを破棄するか否か</param>
		/// <param name="_args">遷移先メニューへ渡す引数</param>
		protected virtual void MenuTransition( UIAssetManager.Type _dest, bool _isDestroy, object[] _args = null )
		{
			// The flag is cleared only in ExecuteStart, so repeated taps cannot start a second
			// transition until the menu starts again.
			if( IsCallNextTransition ) {
				return;
			}

			DyScene.Instance.MenuTransition( _dest, _isDestroy, _args );
			IsCallNextTransition = true;
		}

		public virtual void OnClick_Transition( BaseMenuBtnParts.CategoryType _cate )
		{
		}

		public virtual void OnClick_Description( BaseMenuBtnParts.CategoryType _cate )
		{
		}

		public virtual void OnClick_AreaSelect( int _areaIdx )
		{
		}

		public virtual void OnClick_Reward( int _areaIdx )
		{
		}

		public virtual void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
		}

		public virtual void OnClick_Back()
		{
			// Returns to the previous menu without destroying this one.
			MenuTransition( LandeLor.Game.Common.UIAssetManager.Type.PREV, false );
		}

		protected void open_evnet_system_popup( string _text_id, System.Action _callback = null )
		{
			string msg = null;

			MessageBank mb = MessageManager.Instance.GetBank( Const.MSG_BANK_NAME );
			if( mb != null && _text_id != null ) {
				msg = mb.GetMessageByLabel( _text_id );
			}

			// If the bank is missing, the id is null or the label is not found, no popup opens and
			// the callback never runs.
			if( msg == null ) {
				return;
			}

			open_evnet_system_popup_direct( msg, _callback );
		}

		protected void open_evnet_system_popup_direct( string _text, System.Action _callback = null )
		{
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.Close );
			sysPop.SetupText( string.Empty, _text );
			sysPop.onClosed = () => 
			{
				// The popup is shared through GameManager, so the handler removes itself before
				// running the callback; otherwise a later, unrelated close would fire it again.
				sysPop.onClosed = null;

				if( _callback != null ) {
					_callback();
				}
			};
			sysPop.Open();
		}

		protected void open_event_confirm_popup( string _text_id, System.Action<bool> _callback )
		{
			string msg = null;

			MessageBank mb = MessageManager.Instance.GetBank( Const.MSG_BANK_NAME );
			if( mb != null && _text_id != null ) {
				msg = mb.GetMessageByLabel( _text_id );
			}

			if( msg == null ) {
				return;
			}

			open_event_confirm_popup_direct( msg, _callback );
		}

		protected void open_event_confirm_popup_direct( string _text, System.Action<bool> _callback )
		{
			// Stays false when the popup closes without a button click, so the callback then
			// receives false.
			bool isYes = false;

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle( PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double );
			sysPop.SetupButtonText( PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes );
			sysPop.SetupText( string.Empty, _text );
			sysPop.onClick = ( int _idx ) =>
			{
				sysPop.onClick = null;

				// Button 1 counts as Yes, which matches the second label given to SetupButtonText.
				isYes = ( _idx == 1 );
			};
			sysPop.onClosed = () => 
			{
				sysPop.onClosed = null;

				if( _callback != null ) {
					_callback( isYes );
				}
			};
			sysPop.Open();
		}
	}
}
