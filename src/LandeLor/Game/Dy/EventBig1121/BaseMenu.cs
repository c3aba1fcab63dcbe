/*
 * Common base for this event's menus. It guards menu transitions so that only the first request
 * after start reaches the scene, and it gives derived menus empty click handlers to override. It
 * also opens the shared system popup, either as a one-button notice or as a two-button
 * confirmation. Popup text can be passed directly or looked up by id in the event's message bank.
 */
using System;
using System.Collections;
using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121
{
    public class BaseMenu : QuestMenuBase
    {
        /// <summary>
        /// Set once a transition has been requested. ExecuteStart clears it, so a restarted menu
        /// can transition again.
        /// </summary>
        protected bool IsCallNextTransition { get; set; }
        protected override IEnumerator ExecuteStart()
        {
            IsCallNextTransition = false;
            yield return StartCoroutine(base.ExecuteStart());
        }

        protected virtual void MenuTransition(
            UIAssetManager.Type _dest, bool _isDestroy = false,
            object[] _args = null)
        {
            // Later calls are dropped, so repeated taps cannot stack transitions.
            if(IsCallNextTransition) return;
            DyScene.Instance.MenuTransition(_dest, _isDestroy, _args);
            IsCallNextTransition = true;
        }

        public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) { }
        public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) { }

        public virtual void OnClick_AreaSelect(int _areaIdx) { }
        public virtual void OnClick_Reward(int _areaIdx) { }
        public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) { }
        public virtual void OnClick_Back()
        {
            // Back is a transition to PREV with no destroy and no arguments, under the same
            // single-transition guard.
            MenuTransition(UIAssetManager.Type.PREV, false, null);
        }

        protected void open_evnet_system_popup(string _text_id, Action _callback = null)
        {
            string text = null;
            if(MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) &&
                !string.IsNullOrEmpty(_text_id))
            {
                text = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
            }

            // A missing bank, an empty id or a null message all leave text null. In that case no
            // popup opens and the callback is not called.
            if (null == text) return;
            open_evnet_system_popup_direct(text, _callback);
        }

        protected void open_evnet_system_popup_direct(string _text, Action _callback = null)
        {
            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
            sysPop.SetupText(string.Empty, _text);
            // The handler clears itself before running the callback, so the shared popup does not
            // carry it into its next use.
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                if (null != _callback) _callback();
            };
            sysPop.Open();
        }

        protected void open_event_confirm_popup(
            string _text_id, Action<bool> _callback)
        {
            string text = null;
            if(MessageManager.Instance.IsExistBank(Const.MSG_BANK_NAME) &&
                !string.IsNullOrEmpty(_text_id))
            {
                text = MessageManager.Instance.GetMessage(Const.MSG_BANK_NAME, _text_id);
            }

            if (null == text) return;
            open_event_confirm_popup_direct(text, _callback);
        }
        
        protected void open_event_confirm_popup_direct(
            string _text, Action<bool> _callback)
        {
            // Starts false, so a close that comes without a button click reports No.
            bool isYes = false;
            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, _text);
            sysPop.onClick = (int _idx) =>
            {
                sysPop.onClick = null;
                // Index 1 is Yes, matching the No, Yes order of the button texts set above.
                isYes = 1 == _idx;
            };
            // The answer is delivered on close rather than on click, so the callback runs after
            // the popup has gone.
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                if (null != _callback) _callback(isYes);
            };
            sysPop.Open();
        }
    }
}
