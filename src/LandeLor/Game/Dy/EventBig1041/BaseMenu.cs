/*
 * Gives event menus two helpers that open the shared system popup with text looked up by label in
 * the "big_event_1041" message bank. One is a notice with a single Close button and the other a
 * No/Yes confirmation, and each reports back through a callback when the popup closes.
 */
namespace LandeLor.Game.Dy.EventBig1041
{
  using System;
  using UnityEngine;
  using LandeLor.Game.Common;
  using LandeLor.Game.Menu;
  using LandeLor.Net;
  using LanbeTix;
  using LanbeTix.Gfx;

  /// <summary>
  /// 季節イベントベースメニュー制御
  /// </summary>
  public class BaseMenu : QuestMenuBase
  {
    //----------------------------------------.
    // システムポップアップを開きます
    // _callback はイベントポップアップ閉じ時に呼ばれます
    //----------------------------------------.
    protected void open_evnet_system_popup( string _text_id, Action _callback = null )
    {
      // If the bank is not loaded or the label has no text, the method returns without opening
      // anything and the callback is never called.
      string text = null;
      MessageBank bank = MessageManager.Instance.GetBank("big_event_1041");
      if (null != bank &&  _text_id != null)
      {
        text = bank.GetMessageByLabel(_text_id, 0);
      }

      if (null == text)
      {
        return;
      }

      PopupWindow systemPop = GameManager.Instance.systemPopup;
      systemPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
      systemPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
      systemPop.SetupText(string.Empty, text);
      // The handler clears itself before calling back, so a later use of the shared popup does not
      // fire this callback again.
      systemPop.onClosed = () =>
      {
        systemPop.onClosed = null;
        if (null != _callback )
        {
          _callback();
        }
      };
      systemPop.Open();
    }

    //----------------------------------------.
    // システムポップアップを開きます
    // _callback はイベントポップアップの [true:はい / false:いいえ]
    //----------------------------------------.
    protected void open_event_confirm_popup( string _text_id, Action<bool> _callback )
    {
      string text = null;
      MessageBank bank = MessageManager.Instance.GetBank("big_event_1041");
      if (null != bank && _text_id != null)
      {
        text = bank.GetMessageByLabel(_text_id, 0);
      }

      if (null == text)
      {
        return;
      }

      // Stays false unless button index 1 is clicked, which is Yes given the No/Yes order. Closing
      // without a click reports false.
      bool isYes = false;
      PopupWindow systemPop = GameManager.Instance.systemPopup;
      systemPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
      systemPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
      systemPop.SetupText(string.Empty, text);
      systemPop.onClick = ( _idx ) =>
      {
        systemPop.onClick = null;
        isYes = ( _idx == 1 );
      };
      systemPop.onClosed = () =>
      {
        systemPop.onClosed = null;
        if (null != _callback)
        {
          _callback( isYes );
        }
      };
      systemPop.Open();
    }

  }//class

}//namespace LandeLor.Game.Dy.EventBig1041
