/*
 * A window that shows AlbmOpEdView. Co_Open sets the view up if needed, restarts it and plays the
 * main and then the sub appear transitions, waiting for each. It then starts Co_Execute, which
 * shows one system popup per stored item flagged usePopup and closes the window once the last
 * popup is dismissed. Co_Close plays the same steps in reverse: leave sub, leave main, then clear.
 * SetGetItem must run before opening so the items are in place.
 */
namespace LandeLor.Game.Dy
{
	public class AlbumOpEd : LandeLor.Game.Common.WindowBase
	{
		[UnityEngine.SerializeField]
		private AlbmOpEdView m_myView;

		private System.Collections.Generic.List<LandeLor.Net.NetSchoolSetEventResult.ItemData> m_getItemList = new System.Collections.Generic.List<LandeLor.Net.NetSchoolSetEventResult.ItemData>();

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			isUseMask = false;
			return true;
		}

		public void SetGetItem(System.Collections.Generic.List<LandeLor.Net.NetSchoolSetEventResult.ItemData> _dataList)
		{
			// Earlier items never carry over; a null list leaves the window with no popups.
			m_getItemList.Clear();
			if (_dataList != null)
			{
				m_getItemList.AddRange(_dataList);
			}
		}

		protected override System.Collections.IEnumerator Co_Open()
		{
			if (!m_myView.isReady)
			{
				// Setup finishes asynchronously, so the open waits by polling isReady.
				m_myView.Setup(null);
				while (!m_myView.isReady)
				{
					yield return null;
				}
			}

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

			StartCoroutine(Co_Execute());
		}

		protected override System.Collections.IEnumerator Co_Close()
		{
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

		private System.Collections.IEnumerator Co_Execute()
		{
			// Waits one frame after the appear transitions before the first popup opens.
			yield return null;

			for (int i = 0; i < m_getItemList.Count; i++)
			{
				LandeLor.Net.NetSchoolSetEventResult.ItemData data = m_getItemList[i];
				if (data.usePopup == false)
				{
					continue;
				}
				string msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "common_get_item_message");
				// The message's placeholder is filled with the item's name.
				msg = string.Format(msg, DyUtility.GetItemName(data.itemID));
				LandeLor.Game.Common.PopupWindow sysPop = LandeLor.Game.GameManager.Instance.systemPopup;
				sysPop.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Item, LandeLor.Game.Common.PopupWindow.ButtonType.Single);
				sysPop.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.Yes);
				sysPop.SetupItemQuantity(data.itemID, data.itemNum);
				sysPop.SetupText(string.Empty, msg);
				sysPop.Open();
				// The system popup is shared, so the next item is set up only after this one
				// closes.
				while (sysPop.visible)
				{
					yield return null;
				}
			}
			// With no popup items, the window closes one frame after appearing.
			CloseOwn();
		}
	}
}
