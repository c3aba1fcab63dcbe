/*
 * Base for this event's menus. It lets only one screen transition through per start, declares
 * empty button hooks for subclasses, and opens the shared system popup as an info or yes/no
 * dialog. The popup helpers come in pairs: the id-based version looks the text up in the event's
 * message bank and hands it to the direct version. The direct version configures GameManager's
 * popup, installs handlers that clear themselves and opens it. Callers learn the outcome only
 * through the callback they pass, which runs after the popup closes.
 */
using UnityEngine;
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1081
{
    public class BaseMenu : QuestMenuBase
	{
        /// <summary>
        /// Set once a transition has been requested; ExecuteStart clears it, so it stays set until
        /// the menu starts again.
        /// </summary>
        protected bool IsCallNextTransition { get; set; }

        //----------------------------------------------------------------
        /// <summary>開始処理.</summary>
        protected override IEnumerator ExecuteStart()
        {
            this.IsCallNextTransition = false;
            // The flag is reset before the base start runs, so a menu started again after a
            // transition can transition once more.
            yield return this.StartCoroutine(base.ExecuteStart());
        }

        protected virtual void MenuTransition(UIAssetManager.Type _dest, bool _isDestroy = false, object[] _args = null)
        {
            // Any request after the first is dropped until ExecuteStart runs again.
            if (this.IsCallNextTransition)
            {
                return;
            }

            DyScene.Instance.MenuTransition(_dest, _isDestroy, _args);

            this.IsCallNextTransition = true;
        }

        /// <summary>
        /// 遷移先へ渡す引数を並べて書く形 (MenuTransition( dest, isDestroy, a, b, ... ))
        /// </summary>
        protected void MenuTransition( UIAssetManager.Type _dest, bool _isDestroy, object _arg0, params object[] _args )
        {
            // Puts _arg0 first and the rest after it: MenuTransition(dest, false, 3, "x") passes
            // {3, "x"} to the array overload.
            object[] args = new object[ 1 + _args.Length ];
            args[ 0 ] = _arg0;
            _args.CopyTo( args, 1 );
            MenuTransition( _dest, _isDestroy, args );
        }

        /// <summary>
        /// Empty hooks; subclass menus override the ones they handle, and a click on any other does
        /// nothing.
        /// </summary>
        public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) { }
        public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) { }
        public virtual void OnClick_AreaSelect(int _areaIdx) { }
        public virtual void OnClick_Reward(int _areaIdx) { }
        public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) { }

        /// <summary>
        /// イベント用情報ポップアップを開く
        /// </summary>
        /// <param name="_text_id">テキストのメッセージID</param>
        /// <param name="_callback">閉じた時に呼びたいコールバック</param>
        protected void open_evnet_system_popup(string _text_id, System.Action _callback = null)
        {
            string text = null;
            var bank = MessageManager.Instance.GetBank(Const.MSG_BANK_NAME);
            // The popup opens only when the bank exists, the id is non-empty and a message comes
            // back; otherwise the method returns and _callback is never called.
            if (MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) &&
                !string.IsNullOrEmpty(_text_id))
            {
                text = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
            }
            if (text == null)
            {
                return;
            }

            this.open_evnet_system_popup_direct(text, _callback);
        }

        /// <summary>
        /// 引数で指定したテキストでイベント用情報ポップアップを開く
        /// </summary>
        /// <param name="_text"></param>
        /// <param name="_callback"></param>
        protected void open_evnet_system_popup_direct(string _text, System.Action _callback = null)
        {
            // The popup comes from one GameManager property, so the handlers assigned here replace
            // whatever the previous user set.
            var sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
            sysPop.SetupText(string.Empty, _text);
            sysPop.onClosed = () => {
                // The handler removes itself first so a later use of the same popup does not fire
                // this callback again.
                sysPop.onClosed = null;
                if (_callback != null)
                {
                    _callback();
                }
            };

            sysPop.Open();
        }

        /// <summary>
        /// イベント用確認ポップアップを開く
        /// </summary>
        /// <param name="_text_id">テキストのメッセージID</param>
        /// <param name="_callback">答えが決まった時に呼びたいコールバック</param>
        protected void open_event_confirm_popup(string _text_id, System.Action<bool> _callback)
        {
            string text = null;

            var bank = MessageManager.Instance.GetBank(Const.MSG_BANK_NAME);
            if (MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) &&
                !string.IsNullOrEmpty(_text_id))
            {
                text = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
            }
            if (text == null)
            {
                return;
            }

            this.open_event_confirm_popup_direct(text, _callback);
        }

        /// <summary>
        /// 引数で指定したテキストを使ってイベント用確認ポップアップを開く
        /// </summary>
        /// <param name="_text"></param>
        /// <param name="_callback"></param>
        protected void open_event_confirm_popup_direct(string _text, System.Action<bool> _callback)
        {
            // Starts false, so closing the popup without a button click reports No.
            bool isYes = false;
            var sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, _text);
            // Index 1 is the second button, set to Yes above; any other index leaves the answer
            // false.
            sysPop.onClick = (int _idx) =>
            {
                sysPop.onClick = null;
                // 0 -> NO, 1 -> YES
                isYes = (_idx == 1);
            };
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                if (_callback != null)
                {
                    // The answer is delivered only on close, after onClick has had its chance to
                    // set isYes.
                    _callback(isYes);
                }
            };

            sysPop.Open();
        }

        /// <summary>
        /// イベント用確認ポップアップを開く
        /// </summary>
        /// <param name="_text_id">テキストのメッセージID</param>
        /// <param name="_itemID">アイテムのID</param>
        /// <param name="_itemQuantity">アイテムの所持数</param>
        /// <param name="_callback">答えが決まった時に呼びたいコールバック</param>
        protected void open_event_confirm_popup(string _text_id, int _itemID, int _itemQuantity, System.Action<bool> _callback)
        {
            string text = null;

            var bank = MessageManager.Instance.GetBank(Const.MSG_BANK_NAME);
            // Same lookup as the text-only overload; a failed lookup skips both the popup and the
            // callback.
            if (MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) &&
                !string.IsNullOrEmpty(_text_id))
            {
                text = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
            }
            if (text == null)
            {
                return;
            }

            this.open_event_confirm_popup_direct(text, _itemID, _itemQuantity, _callback);
        }

        /// <summary>
        /// 引数で指定したテキストを使ってイベント用確認ポップアップを開く
        /// </summary>
        /// <param name="_text"></param>
        /// <param name="_callback"></param>
        protected void open_event_confirm_popup_direct(string _text, int _itemID, int _itemQuantity, System.Action<bool> _callback)
        {
            bool isYes = false;
            var sysPop = GameManager.Instance.systemPopup;
            // The TitleBodyHave style with SetupHaveNumber shows the given item and its held
            // quantity alongside the text.
            sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, _text);
            sysPop.SetupHaveNumber(_itemID, _itemQuantity, false);

            sysPop.onClick = (int _idx) =>
            {
                sysPop.onClick = null;
                // 0 -> NO, 1 -> YES
                isYes = (_idx == 1);
            };
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                if (_callback != null)
                {
                    _callback(isYes);
                }
            };

            sysPop.Open();
        }
    }
}
