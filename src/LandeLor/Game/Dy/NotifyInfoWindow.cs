/*
 * Shows each pending info notice from the school database's notifyInfoList in the shared system
 * popup and waits until each popup is dismissed. Warning notices use the enemy style. Other
 * notices show one item popup per attached item, or a plain body popup if none are attached.
 * TryNotify opens the window only when notices exist and otherwise runs the callback at once.
 * Co_Open loads the item bank if needed before starting Co_Execute. Co_Execute clears the list
 * after the last popup and then closes the window.
 */
using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy {
  /// <summary>
  /// 情報通知のウィンドウクラス
  /// </summary>
  public class NotifyInfoWindow : WindowBase {
    //! メッセージの読み込みフラグ
    private bool m_doneLoadMessage = false;

    /// <summary>
    /// 開く
    /// </summary>
    protected override IEnumerator Co_Open() {
      // Reset on every open and set only when this window requests the bank, so Co_Close releases
      // only a bank it loaded itself.
      m_doneLoadMessage = false;

      // BANKが読み込まれていなければ読む
      if (Singleton<MessageManager>.Instance.IsExistBank("item") == false) {
        m_doneLoadMessage = true;
        SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.item);
        while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
          yield return null;
        }
      }

      // 各種情報を表示する
      StartCoroutine(this.Co_Execute());

      // Co_Execute is started separately, so this coroutine finishes before the notices are shown.
      yield break;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    protected override IEnumerator Co_Close() {
      // メッセージの解放
      if (m_doneLoadMessage) {
        m_doneLoadMessage = false;
        SingletonBehaviour<MessageLoader>.Instance.Release(MessageLoader.eSheet.item);
      }

      yield break;
    }

    /// <summary>
    /// 各種情報を表示する
    /// </summary>
    /// <returns></returns>
    private IEnumerator Co_Execute() {
      SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
      for (int i = 0; i < sdb.notifyInfoList.Count; ++i) {
        NetEventNotifyData data = sdb.notifyInfoList[i];
        var sysPop = GameManager.Instance.systemPopup;
        // Each case only sets up the popup; the Open after the switch shows what the case left
        // configured.
        switch (data.messageType) {
          case NetEventNotifyData.MessageType.Warning:
            sysPop.SetupWindowStyle(PopupWindow.WindowType.Enemy, PopupWindow.ButtonType.Single);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, data.message);
            break;
          default:
            // Every item popup repeats the notice's message. Only the item and its quantity change
            // from one popup to the next.
            if (0 < data.itemList.Count) {
              for (int j = 0; j < data.itemList.Count; ++j) {
                NetGetItemData itemData = data.itemList[j];
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                sysPop.SetupItemQuantity(itemData.itemID, itemData.quantity);
                sysPop.SetupText(string.Empty, data.message);
                // Each item except the last is opened and waited on here. The last one stays
                // configured for the shared Open below. Example: with 3 items, items 0 and 1 open
                // inside the loop and item 2 opens afterward, so each item appears exactly once.
                if (j < data.itemList.Count - 1) {
                  sysPop.Open();
                  while (sysPop.visible) {
                    yield return null;
                  }
                }
              }
            } else {
              // With no attached items, the notice is shown as plain message text.
              sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
              sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
              sysPop.SetupText(string.Empty, data.message);
            }
            break;
        }
        // Waiting for the popup to hide keeps the next notice from reconfiguring it while it is
        // visible.
        sysPop.Open();
        while (sysPop.visible) {
          yield return null;
        }
      }
      // The whole list is cleared only after every notice has been dismissed.
      sdb.notifyInfoList.Clear();

      CloseOwn();
    }

    /// <summary>
    /// 通知に行く処理
    /// </summary>
    /// <param name="_callbackClosed"></param>
    public static void TryNotify(System.Action _callbackClosed)
    {
      var sdb = SingletonBehaviour<Database>.Instance.school;
      // With no notices, no window opens and the callback is called directly. If the callback is
      // null, nothing happens.
      if (0 < sdb.notifyInfoList.Count) {
        // 通知があれば表示する
        SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.NotifyInfoWindow,
          (_window) => {
            var window = _window as NotifyInfoWindow;
            window.onClosed = _callbackClosed;
          });
      } else {
        // 通知がなければ通知処理を抜ける
        if (_callbackClosed != null) {
          _callbackClosed();
        }
      }
    }
  }
}
