/*
 * Hosts ShopMC as a menu screen. Start and end forward to Restart and Clear and wait before
 * running the base steps. On entry, when opened as ShopMC, it enables the back button and slides
 * the common menu in. It then shows the shop button, rebuilds the list and appears. On exit it
 * slides the common menu out and leaves the shop only while visible, then waits for the slide to
 * finish.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class ShopMCMenu : MenuBase
    {
		[SerializeField]
		private ShopMC m_ctrlObj;
		/// <summary>
		/// Falls back to casting m_menuView when the serialized field is empty.
		/// </summary>
		private ShopMC ctrlObj
		{
			get
			{
				if(m_ctrlObj == null)
				{
					m_ctrlObj = m_menuView as ShopMC;
				}
				return m_ctrlObj;
			}
		}

		protected override IEnumerator ExecuteStart()
		{
			this.m_ctrlObj.Restart();
			while(this.m_ctrlObj.doRefreshing == true) { yield return null; }

			yield return StartCoroutine(base.ExecuteStart());
		}

		protected override IEnumerator ExecuteEnd()
		{
			this.m_ctrlObj.Clear();
			while(this.m_ctrlObj.doRefreshing == true) { yield return null; }

			yield return StartCoroutine(base.ExecuteEnd());
		}

		// エントリートランジション
		protected override IEnumerator ExecuteEntryTransition()
		{
			if(transitionName == UIAssetManager.Type.ShopMC && DyScene.Instance != null)
			{
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;

				comMenu.isEnableBackButton = true;

				comMenu.slideMgr.Appear(null);
			}

			// The menu form shows the shop button; ShopMCWindow hides it.
			m_ctrlObj.SetEnableShopButton(true);

			m_ctrlObj.Rebuild();
			// The rebuild must finish before AppearMain so the product items exist when their
			// staggered animation starts.
			while(m_ctrlObj.isRefreshing_ == true) { yield return null; }

			m_ctrlObj.AppearMain();
			while(m_ctrlObj.isPlayTransition == true) { yield return null; }
		}

		// エグジットトランジション
		protected override IEnumerator ExecuteExitTransition()
		{
			if(transitionName == UIAssetManager.Type.ShopMC && DyScene.Instance != null)
			{
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;

				comMenu.slideMgr.Leave(null);
			}

			// 表示時のみ
			if(IsVisible == true)
			{
				m_ctrlObj.LeaveMain();
				while(m_ctrlObj.isPlayTransition == true) { yield return null; }
			}

			// The slide started above runs alongside LeaveMain; this waits for it to finish
			// hiding.
			if(transitionName == UIAssetManager.Type.ShopMC && DyScene.Instance != null)
			{
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;

				while(comMenu.slideMgr.isShow == true) { yield return null; }
			}
		}

		protected override IEnumerator ExecuteShowTransition()
		{
			m_ctrlObj.Show();
			while(m_ctrlObj.isPlayTransition == true) { yield return null; }
		}

		protected override IEnumerator ExecuteHideTransition()
		{
			m_ctrlObj.Hide();
			while(m_ctrlObj.isPlayTransition == true) { yield return null; }
		}
    }
}
