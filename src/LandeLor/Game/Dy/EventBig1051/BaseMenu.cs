/*
 * Shared base for this event's menus. It lets only one menu transition through per start, and it
 * declares empty click handlers for derived menus to override. It also opens messages from the
 * big_event_1051 bank in the system popup. The popup helpers come in pairs: one looks up the text
 * by label and forwards it to a direct variant, which configures the popup, installs callbacks
 * that clear themselves, and opens it.
 */
using Database = LandeLor.Game.Common.Database;
using UIAssetManager = LandeLor.Game.Common.UIAssetManager;
using OpenEventSettingAssetManager = LandeLor.Game.Common.OpenEventSettingAssetManager;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class BaseMenu : QuestMenuBase
	{
		/// <summary>
		/// トランジション済みフラグ
		/// </summary>
		protected bool IsCallNextTransition { get;set; }

		protected override IEnumerator ExecuteStart()
		{
			// 初期化
			IsCallNextTransition = false;

			// リクエストの処理
			yield return (StartCoroutine(base.ExecuteStart()));
		}

		/// <summary>
		/// 他メニューに移行です。
		/// </summary>
		protected virtual void MenuTransition(UIAssetManager.Type _dest, bool _isDestroy, object[] _args = null)
		{
			// Any call after the first transition since ExecuteStart is ignored, so repeated
			// clicks cannot issue a second DyScene transition.
			if (IsCallNextTransition)
			{
				return;
			}

			DyScene.Instance.MenuTransition(_dest, _isDestroy, _args);
			IsCallNextTransition = true;
        }

		/// <summary>
		/// 開催状態に遷移します
		/// </summary>
		public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate)
		{
		}

		/// <summary>
		/// 説明ポップアップ表示
		/// </summary>
		public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
		}

		/// <summary>
		/// エリア選択
		/// </summary>
		public virtual void OnClick_AreaSelect(int _areaIdx)
		{
		}

		/// <summary>
		/// 報酬受取
		/// </summary>
		public virtual void OnClick_Reward(int _areaIdx)
		{
		}

		/// <summary>
		/// 実行ボタン
		/// </summary>
		public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
		}

		#region メッセージポップアップ表示処理

		/// <summary>
		/// イベント用システムポップアップ表示します
		/// </summary>
		/// <param name="_text_id">表示するテキスト</param>
		protected void open_evnet_system_popup(string _text_id, System.Action _callback = null)
		{
			string msg = null;
			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1051");
			if (msgBank != null && _text_id != null)
			{
				msg = msgBank.GetMessageByLabel(_text_id, 0);
			}

			// If the bank is not loaded, _text_id is null, or the label lookup gives null, no
			// popup opens and _callback is never called.
			if (msg == null)
			{
				return;
			}
			open_evnet_system_popup_direct(msg, _callback);
		}

		/// <summary>
		/// イベント用システムポップアップ表示します
		/// </summary>
		/// <param name="_text">表示するテキスト</param>
		protected void open_evnet_system_popup_direct(string _text, System.Action _callback = null)
		{
			PopupWindow sysPopup = GameManager.Instance.systemPopup;
			sysPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			sysPopup.SetupButtonText(PopupWindow.ButtonTextType.Close);
			sysPopup.SetupText(string.Empty, _text);

			sysPopup.onClosed = () =>
			{
				// The handler removes itself before invoking the callback, so it does not fire
				// again on the popup's next use.
				sysPopup.onClosed = null;

				if (_callback != null)
				{
					_callback();
				}
			};

			sysPopup.Open();
		}

		/// <summary>
		/// イベント用システムポップアップ表示します
		/// </summary>
		/// <param name="_text_id">表示するテキスト</param>
		protected void open_event_confirm_popup(string _text_id, System.Action<bool> _callback)
		{
			string msg = null;
			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1051");
			if (msgBank != null && _text_id != null)
			{
				msg = msgBank.GetMessageByLabel(_text_id, 0);
			}

			if (msg == null)
			{
				return;
			}
			open_event_confirm_popup_direct(msg, _callback);
		}

		/// <summary>
		/// イベント用システムポップアップ表示します
		/// </summary>
		/// <param name="_text">表示するテキスト</param>
		protected void open_event_confirm_popup_direct(string _text, System.Action<bool> _callback)
		{
			// Stays false unless the Yes button is clicked, so closing the popup any other way
			// reports No.
			bool isYes = false;

			PopupWindow sysPopup = GameManager.Instance.systemPopup;
			sysPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			// No is set first and Yes second, which matches the index 1 treated as Yes below.
			sysPopup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPopup.SetupText(string.Empty, _text);

			// onClick only records the choice; the result reaches _callback from onClosed.
			sysPopup.onClick	= (int _idx) =>
                {
                    sysPopup.onClick	= null;

					isYes				= (_idx == 1) ? true : false;
                };

			sysPopup.onClosed	= () =>
                {
                    sysPopup.onClosed = null;

					if (_callback != null)
					{
						_callback(isYes);
					}
                };

			sysPopup.Open();
		}
		#endregion
	}
}
