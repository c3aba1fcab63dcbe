/*
 * Opens ShopMC as a system-type window. Opening restarts it, wires close to CloseOwn, hides the
 * shop button, rebuilds and appears; closing leaves, then clears.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class ShopMCWindow : WindowBase
    {
        [SerializeField]
        private ShopMC m_ctrlObj;

		public override WindowType windowType { get { return WindowType.System; } }

        protected override IEnumerator Co_Open()
        {
			m_ctrlObj.Restart();
			while(m_ctrlObj.doRefreshing == true) { yield return null; }

			// Wired after Restart completes and before any click can reach it.
			m_ctrlObj.onClickClose = OnClick_Close;
			m_ctrlObj.SetEnableShopButton(false);

			m_ctrlObj.Rebuild();
			while(m_ctrlObj.isRefreshing_ == true) { yield return null; }

			m_ctrlObj.AppearMain();
			while(m_ctrlObj.isPlayTransition == true) { yield return null; }
		}

        protected override IEnumerator Co_Close()
        {
			m_ctrlObj.LeaveMain();
			while(m_ctrlObj.isPlayTransition == true) { yield return null; }

			m_ctrlObj.Clear();
			while(m_ctrlObj.doRefreshing == true) { yield return null; }
		}

		private void OnClick_Close()
		{
			this.CloseOwn();
		}
	}
}
