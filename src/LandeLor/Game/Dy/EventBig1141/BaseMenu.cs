/*
 * Shared bases for the 1141 event menus and windows. BaseMenu lets only the first transition
 * request after ExecuteStart reach DyScene, and Back goes to the previous screen through the same
 * guard. It also has helpers that open the game's system popup, as a close-only or a Yes/No
 * dialog, with text taken from the event's message bank or given directly. Views call the OnClick
 * handlers, which are empty here so derived menus and windows can override the ones they need.
 */
using System;
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1141
{
	public class BaseMenu : QuestMenuBase
	{
		/// <summary>遷移呼び出し済みフラグ.
		/// <para>必要だったら派生先で好きに操作する</para>
		/// <para>既存の遷移の際は、どこかに先に飛ぶようにしているので、この値を操作していない</para>
		/// </summary>
		protected bool IsCallNextTransition{ get; set; }

		protected override IEnumerator ExecuteStart()
		{
			// Cleared on each start, so every start allows exactly one transition through
			// MenuTransition.
			IsCallNextTransition = false;
			yield return StartCoroutine(base.ExecuteStart());
		}



		protected virtual void MenuTransition(UIAssetManager.Type _dest, bool _isDestroy, object[] _args = null)
		{
			// Later calls are ignored until the next ExecuteStart. The flag is raised only after
			// DyScene has been asked to transition.
			if(IsCallNextTransition){ return; }
			DyScene.Instance.MenuTransition(_dest, _isDestroy, _args);
			IsCallNextTransition = true;
		}




		//View → メニュー
		public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate){}

		public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate){}

		public virtual void OnClick_AreaSelect(int _areaIdx){}

		public virtual void OnClick_Reward(int _areaIdx){}

		public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index){ }

		//メニュー → メニュー
		public override void OnClick_Back()
		{
			// Goes through the guard, so Back does nothing once another transition has been
			// requested.
			MenuTransition(UIAssetManager.Type.PREV, false);
		}


		#region shortcut
		/// <summary>メッセージバンクから指定されたテキストで普通のPopupを開く</summary>
		protected void open_evnet_system_popup (string _text_id, Action _callback = null)
		{
			string text = null;
			// If the bank is absent or the id is empty, text stays null. No popup opens and
			// _callback is never called.
			if( Singleton<MessageManager>.Instance.IsExistBank(Const.MSG_BANK_NAME)
				&& !string.IsNullOrEmpty(_text_id))
			{
				text = Singleton<MessageManager>.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
			}
			if(text == null){ return; }

			open_evnet_system_popup_direct(text, _callback);
		}


		/// <summary>指定されたテキストで普通のPopupを開く</summary>
		protected void open_evnet_system_popup_direct (string _text, Action _callback = null)
		{
			var sysPop = GameManager.Instance.systemPopup;
			//onClickがあればPopupClosedEventArgsで処理できるが、まだ形が不透明なのでここで対応
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
			sysPop.SetupText(string.Empty, _text);
			
			// The handler clears itself before calling _callback, so later uses of the shared
			// popup do not run it again.
			sysPop.onClosed = ()=> {
				sysPop.onClosed = null;

				if(_callback != null){ _callback(); }
			};
			sysPop.Open();
		}



		/// <summary>メッセージバンクからYes/No Popupを開く</summary>
		protected void open_event_confirm_popup (string _text_id, Action<bool> _callback)
		{
			string text = null;
			if( Singleton<MessageManager>.Instance.IsExistBank(Const.MSG_BANK_NAME)
				&& !string.IsNullOrEmpty(_text_id))
			{
				text = Singleton<MessageManager>.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
			}
			if(text == null){ return; }

			open_event_confirm_popup_direct(text, _callback);
		}


		/// <summary>Yes/No Popupを開く</summary>
		protected void open_event_confirm_popup_direct (string _text, Action<bool> _callback)
		{
			// isYes is shared by both handlers: onClick records the pressed button, and onClosed
			// reports it. Closing without a click reports false.
			bool isYes = false;
			var sysPop = GameManager.Instance.systemPopup;

			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty, _text);

			sysPop.onClick = (_idx) => 
			{
				sysPop.onClick = null;
				// Only the right button counts as yes; SetupButtonText above places Yes there.
				isYes = (_idx == (int)PopupWindow.ButtonIndex.Single_or_Double_Right);
			};

			sysPop.onClosed = ()=> 
			{
				sysPop.onClosed = null;
				if(_callback != null){ _callback(isYes); }
			};

			sysPop.Open();
		}
		#endregion
	}




	public class BaseWindow : WindowBase
	{
		#region View → Window
		public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate){}

		public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate){}

		public virtual void OnClick_AreaSelect(int _areaIdx){}

		public virtual void OnClick_Reward(int _areaIdx){}

		public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index){ }
		#endregion
	}
}
