/*
 * Shows the pending active-event-item notices one at a time in the shared system popup, each as an
 * item popup, and waits for each to close before the next. TryNotify opens the window only when
 * the school database's notifyActiveEventList has entries; otherwise it runs the callback at once.
 * Co_Open loads the item message bank if needed, then starts Co_Execute. Co_Execute walks the
 * list, removes the entries it showed and closes the window. m_doneLoadMessage ties open to close,
 * so the bank is released only when this window loaded it.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy {
  /// <summary>
  /// イベントアイテム所持通知のウィンドウクラス
  /// </summary>
  public class NotifyActiveEventItemWindow : WindowBase {
    //! メッセージの読み込みフラグ
    private bool m_doneLoadMessage = false;

    /// <summary>
    /// 開く
    /// </summary>
    protected override IEnumerator Co_Open() {
      m_doneLoadMessage = false;

      // BANKが読み込まれていなければ読む
      if (Singleton<MessageManager>.Instance.IsExistBank("item") == false) {
        // Set only when this window issues the request, so Co_Close releases the bank only in that
        // case and leaves alone a bank that was already loaded.
        m_doneLoadMessage = true;
        SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.item);
        while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
          yield return null;
        }
      }

      // 各種情報を表示する
      StartCoroutine(this.Co_Execute());

      // Co_Execute runs as its own coroutine, so opening ends here while the popups are still
      // being shown.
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
      // Shown entries are gathered here and removed after the loop, so the list is not changed
      // while it is being indexed.
      List<NetEventData> removeList = new List<NetEventData>();
      for (int i = 0; i < sdb.notifyActiveEventList.Count; ++i) {
        NetEventData data = sdb.notifyActiveEventList[i];
        string msg = Singleton<MessageManager>.Instance.GetMessage("common", "event_notify_active_event_item");
        msg = string.Format(msg, DyUtility.GetItemName(data.activeEventItemID));
        var sysPop = GameManager.Instance.systemPopup;
        sysPop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
        sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
        sysPop.SetupItemQuantity(data.activeEventItemID, data.activeEventItemQuantity);
        sysPop.SetupText(string.Empty, msg);
        sysPop.Open();
        // One shared popup is reused for every entry, so waiting until it is hidden keeps the next
        // entry's setup from replacing the one on screen.
        while (sysPop.visible) {
          yield return null;
        }

        removeList.Add(data);
      }
      for (int i = 0; i < removeList.Count; ++i) {
        sdb.notifyActiveEventList.Remove(removeList[i]);
      }

      CloseOwn();
    }

    /// <summary>
    /// 通知に行く処理
    /// </summary>
    /// <param name="_callbackClosed"></param>
    public static void TryNotify(System.Action _callbackClosed)
    {
      var sdb = SingletonBehaviour<Database>.Instance.school;
      // When the list is empty, no window opens and the callback runs right away, so the caller
      // gets the same completion signal either way.
      if (0 < sdb.notifyActiveEventList.Count) {
        // 開催中のイベントアイテム所持の告知があれば表示する
        SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.NotifyActiveEventItemWindow,
          (_window) => {
            var window = _window as NotifyActiveEventItemWindow;
            window.onClosed = _callbackClosed;
          });
      } else {
        // 開催中のイベントアイテム所持の告知がなければ通知処理を抜ける
        if (_callbackClosed != null) {
          _callbackClosed();
        }
      }
    }
  }
}
