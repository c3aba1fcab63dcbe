/*
 * Base for the screens under Student. It gives lazy access to the Student root transition and
 * offers two coroutine dialogs on the shared system popup, each of which yields until the popup
 * closes.
 */
using System.Collections;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class StudentChild : TransitionRoot
	{
		private Student m_root;
		public Student root
		{
			get
			{
				if (m_root == null)
				{
					// The root is cached only once found; a null result from the lookup is retried
					// on the next access.
					m_root = TransitionManager.Get(UIAssetManager.Type.Student) as Student;
				}
				return m_root;
			}
		}

		/// <summary>
		/// シーンに特化した警告ダイアログ.
		/// </summary>
		protected virtual IEnumerator Co_ConfirmWarning(string message)
		{
			bool isShowing = true;

			var popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Single);
			popup.SetupText("警告", message);
			popup.onClosed = () =>
			{
				// Each handler clears itself, so later users of the shared popup do not fire this
				// coroutine's callbacks.
				popup.onClosed = null;
				isShowing = false;
			};
			popup.Open();

			while (isShowing)
			{
				yield return null;
			}
		}

		/// <summary>
		/// シーンに特化した確認ダイアログ.
		/// </summary>
		protected virtual IEnumerator Co_ConfirmConfirm(string title, string message, System.Action callbackYes, System.Action callbackNo = null)
		{
			bool isShowing = true;

			var popup = GameManager.Instance.systemPopup;
			popup.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Double);
			popup.SetupButtonText(PopupWindow.ButtonTextType.Yes, PopupWindow.ButtonTextType.No);
			popup.SetupText(title, message);
			popup.onClick = (index) =>
			{
				popup.onClick = null;

				// Index 0 is the Yes button and 1 is No, following the SetupButtonText order, and
				// any other index calls nothing. The callback runs on the click, before the close
				// ends the wait.
				switch (index)
				{
					case 0: if (callbackYes != null) callbackYes(); break;
					case 1: if (callbackNo != null) callbackNo(); break;
				}
			};
			popup.onClosed = () =>
			{
				popup.onClosed = null;
				isShowing = false;
			};
			popup.Open();

			while (isShowing)
			{
				yield return null;
			}
		}
	}
}
