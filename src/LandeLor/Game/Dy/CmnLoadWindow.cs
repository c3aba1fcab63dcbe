/*
 * CmnLoadWindow opens by setting up its view if needed, restarting it, then playing the main and
 * sub appear transitions in turn, and closes in the reverse order before clearing. DisplayLoading
 * runs a file install with FileUpdateManager. It pauses the manager and queues the files, then
 * waits for the total count. If there is work and no indicator is showing, it opens the window
 * over others. It then unpauses, feeds progress each frame and closes the window. On failure it
 * shows a retry popup and repeats until the install succeeds or the user declines. The callback
 * then receives the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CmnLoadWindow : WindowBase
	{
		#region Define field.
		/// <summary>表示物.</summary>
		[SerializeField]
		CmnLdWndwView m_myView;

		#endregion // Define field.

		#region Protected method.
		/// <summary>ウィンドウが開かれる直前に呼ばれます.</summary>
		protected override IEnumerator Co_Open()
		{
			if (m_myView.isReady == false)
			{
				// Setup(null) is asynchronous, so the open waits frame by frame for isReady.
				m_myView.Setup(null);
				while (m_myView.isReady == false)
				{
					yield return null;
				}
			}

			// The restart must finish before the appear transitions so they show refreshed
			// content.
			m_myView.Restart();
			while (m_myView.doRefreshing)
			{
				yield return null;
			}

			m_myView.AppearMain();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			m_myView.AppearSub();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}
		}

		/// <summary>ウィンドウが閉じられる直後に呼ばれます.</summary>
		protected override IEnumerator Co_Close()
		{
			// Closing mirrors the open order: sub leaves first, then main, then the view is
			// cleared.
			m_myView.LeaveSub();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			m_myView.LeaveMain();
			while (m_myView.isPlayTransition)
			{
				yield return null;
			}

			m_myView.Clear();
			while (m_myView.doRefreshing)
			{
				yield return null;
			}
		}
		#endregion // Protected method

		#region Public method.
		/// <summary>進行度を設定する.</summary>
		public void SetProgress(int _progressNum, int _totalNum)
		{
			m_myView.SetProgress(_progressNum, _totalNum);
		}

		public void SetProgress(float _progressPer, int _totalNum)
		{
			m_myView.SetProgress(_progressPer, _totalNum);
		}
		#endregion // Public method.

	}

	public class DisplayLoading
	{
		public static IEnumerator Coroutine(FileUpdateManager.InstallType[] type, System.Action<bool> callback = null)
		{
			return CoroutineInner(type, null, callback);
		}

		public static IEnumerator Coroutine(FileUpdateManager.InstallType type, System.Action<bool> callback = null)
		{
			// Wraps a single install type in a one-element array.
			return CoroutineInner(new FileUpdateManager.InstallType[] { type }, null, callback);
		}

		public static IEnumerator Coroutine(List<string> fileList, System.Action<bool> callback)
		{
			// A non-null file list takes priority over install types inside CoroutineInner.
			return CoroutineInner(null, fileList, callback);
		}

		private static IEnumerator CoroutineInner(FileUpdateManager.InstallType[] type, List<string> fileList, System.Action<bool> callback)
		{
			bool isRetry = false;
			bool isSuccess = true;
			do
			{
				FileUpdateManager fileUpdateMgr = GameManager.Instance.fileUpdateManager;
				// Kept paused so nothing downloads until the window, if any, is open and progress
				// reading begins.
				fileUpdateMgr.IsPause = true;
				if (fileList != null)
				{
					fileUpdateMgr.Install(fileList);
				}
				else
				{
					fileUpdateMgr.Install(type);
				}

				// A negative total means the count is not known yet.
				while (fileUpdateMgr.InstallTotalCount < 0)
				{
					yield return null;
				}

				CmnLoadWindow window = null;
				// With zero files, or while the indicator is shown, no window opens, but the
				// install still runs below.
				if (fileUpdateMgr.InstallTotalCount > 0 && !Singleton<IndicatorController>.Instance.IsShow())
				{
					bool isOpened = false;
					SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.CmnLoadWindow, _window =>
					{
						window = _window as CmnLoadWindow;
						// onOpened clears itself on first call so later opens of this window leave
						// this coroutine's flag alone.
						window.onOpened = () =>
						{
							window.onOpened = null;
							isOpened = true;
						};
					});
					while (!isOpened)
					{
						yield return null;
					}
				}

				fileUpdateMgr.IsPause = false;
				while (fileUpdateMgr.IsExecuting)
				{
					if (window != null)
					{
						// Passes the float overload's ratio and total to the window each frame.
						window.SetProgress(fileUpdateMgr.InstallProgress, fileUpdateMgr.InstallTotalCount);
					}

					yield return null;
				}

				if (window != null)
				{
					window.CloseOwn();
					// Waits until the window is fully hidden so a retry can open it again.
					while (window.isVisible)
					{
						yield return null;
					}
				}

				// リトライダイアログ
				if (fileUpdateMgr.IsFailedInstall)
				{
					string sysMsg = Singleton<MessageManager>.Instance.GetMessage("day","ERROR_FAILED_INSTALL");
					PopupWindow sysPop = GameManager.Instance.systemPopup;

					// With a callback, the user chooses between No (index 0) and Retry (index 1).
					// Only index 1 sets isRetry.
					if (callback != null)
					{
						// リトライ出来る場合
						sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
						sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Retry);
						sysPop.onClick = (_idx) =>
						{
							sysPop.onClick = null;
							isRetry = (_idx == 1);
						};
					}
					else
					{
						// リトライ出来ない場合
						sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
						sysPop.SetupButtonText(PopupWindow.ButtonTextType.Retry);
						// Without a callback the only button is Retry, so a failed install repeats
						// until it succeeds.
						isRetry = true;
					}
					sysPop.SetupText(string.Empty, sysMsg);
					sysPop.Open();
					while (sysPop.visible)
					{
						yield return null;
					}

					// Declining ends the loop and reports failure.
					if (isRetry == false)
					{
						isSuccess = false;
					}
				}
				else
				{
					// Success clears any earlier retry so the loop exits.
					isRetry = false;
				}
			}
			while (isRetry);

			if (callback != null)
			{
				// Receives false only when the user declined a retry.
				callback(isSuccess);
			}
		}
	}
}
