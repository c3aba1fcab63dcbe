/*
 * Gives event screens string-to-enum helpers and two kinds of system popup. Every converter goes
 * through NameToEnum, which falls back to a given default when the name is not a defined member.
 * The popup helpers look up text by label in a named message bank and stop without showing
 * anything when the bank, the label or the text is missing. Otherwise they configure the shared
 * systemPopup and report closing through the callback. The confirm form also passes on whether the
 * Yes button was pressed.
 */
namespace LandeLor.Game.Dy.EventCommon {
	using System;
	using UnityEngine;
	using LandeLor.Game.Common;

	/// <summary>
	/// 便利関数.
	/// </summary>
	public static class EvCmnUtil {
		/// <summary>
		/// UIAssetManager->Typeへ変換.
		/// </summary>
		/// <param name="_name">名前.</param>
		/// <returns>結果.</returns>
		public static UIAssetManager.Type ToUIAssetType(this string _name) {
			return NameToEnum(_name, UIAssetManager.Type.UNDEFINED);
		}

		/// <summary>
		/// MessageLoader->eSheetへ変換.
		/// </summary>
		/// <param name="_name">名前.</param>
		/// <returns>結果.</returns>
		public static MessageLoader.eSheet ToMsgSheet(this string _name) {
			return NameToEnum(_name, MessageLoader.eSheet.common);
		}

		/// <summary>
		/// DyTalkManager->eShortEventへ変換.
		/// </summary>
		/// <param name="_name">名前.</param>
		/// <returns>結果.</returns>
		public static DyTalkManager.eShortEvent ToShortEvent(this string _name) {
			return NameToEnum(_name, DyTalkManager.eShortEvent.NONE);
		}

		/// <summary>
		/// 名前をenumに変換.
		/// </summary>
		/// <param name="_name">名前.</param>
		/// <param name="_default">デフォルト.</param>
		/// <returns>変換結果.</returns>
		public static Enm NameToEnum<Enm>(this string _name, Enm _default) 
		where Enm : struct {
			// Enum.IsDefined matches exact, case-sensitive member names: "NONE" parses as
			// DyTalkManager.eShortEvent.NONE, but "none" returns the default. A null _name makes
			// Enum.IsDefined throw instead of returning the default, and Enm must be an enum type.
			Enm result = _default;
			if (Enum.IsDefined(typeof(Enm), _name)) {
				result = (Enm)Enum.Parse(typeof(Enm), _name);
			}
			return result;
		}

		/// <summary>
		/// イベント専用テキスト表示.
		/// </summary>
		/// <param name="_bank">メッセージバンク名.</param>
		/// <param name="_text_id">テキストID.</param>
		/// <param name="_callback">クローズ後のコールバック.</param>
		static public void open_evnet_system_popup(string _bank, string _text_id, Action _callback = null)
		{
			// テキスト変換
			string text = null;
			LanbeTix.MessageBank msg_bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(_bank);
			// Reads the label with index 0. When the bank or label is missing the method returns
			// with no popup, and the callback is never called.
			if (msg_bank != null && _text_id != null) {
				text = msg_bank.GetMessageByLabel(_text_id, 0);
			}
			if (text == null) {
				return;
			}
			
			open_evnet_system_popup_direct(text, _callback);
		}
		/// <summary>
		/// 専用テキスト表示.
		/// </summary>
		/// <param name="_text">テキスト.</param>
		/// <param name="_callback">クローズ後のコールバック.</param>
		static public void open_evnet_system_popup_direct(string _text, Action _callback = null)
		{
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
			sysPop.SetupText(string.Empty, _text);

			// The handler clears itself before running the callback, so a later use of the shared
			// popup does not fire this callback again.
			sysPop.onClosed = () => {
				sysPop.onClosed = null;
				if (_callback != null) {
					_callback();
				}
			};
			sysPop.Open();
		}

		/// <summary>
		/// イベント専用テキスト表示.
		/// </summary>
		/// <param name="_bank">メッセージバンク名.</param>
		/// <param name="_text_id">テキストID.</param>
		/// <param name="_callback">押したボタンの値.</param>
		static public void open_event_confirm_popup(string _bank, string _text_id, Action<bool> _callback)
		{
			// テキスト変換
			string text = null;
			LanbeTix.MessageBank msg_bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank(_bank);
			if (msg_bank != null && _text_id != null) {
				text = msg_bank.GetMessageByLabel(_text_id, 0);
			}
			if (text == null) {
				return;
			}

			open_event_confirm_popup_direct(text, _callback);
		}
		/// <summary>
		/// 専用テキスト.
		/// </summary>
		/// <param name="_text">テキスト.</param>
		/// <param name="_callback">押したボタンの値.</param>
		static public void open_event_confirm_popup_direct(string _text, Action<bool> _callback)
		{
			// true:Yes/false:No
			bool is_yes = false;

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty, _text);

			// is_yes becomes true only for button index 1. Closing without any click leaves it
			// false.
			sysPop.onClick = (_idx) => {
				sysPop.onClick = null;
				is_yes = (_idx == 1);
			};

			// The result is delivered on close, not on click, so the callback runs after the popup
			// has closed.
			sysPop.onClosed = () => {
				sysPop.onClosed = null;
				if (_callback != null) {
					_callback(is_yes);
				}
			};
			sysPop.Open();
		}
	}
}
