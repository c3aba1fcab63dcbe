/*
 * A list item that loads the shared banner prefab and parents it under an attach point when it
 * restarts, and frees that prefab when it is cleared. Release and bannerItem give the owner access
 * to the loaded banner.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class GchTpBannerListItem : UIObject
	{
		[SerializeField]
		private RectTransform m_attachBanner;
		private CmnBannerItem m_bannerItem;

		public System.Action onClickBanner { get; set; }

		/// <summary>
		/// 再起動.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			this.AddRefreshCount();

			// The refresh count is raised before the load and lowered after it, bracketing the
			// time the banner is being loaded.
			yield return StartCoroutine(Co_SetupBanner());

			this.SubRefreshCount();
		}

		/// <summary>
		/// クリア.
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			if (m_bannerItem != null)
			{
				yield return StartCoroutine(Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.CmnBannerItem, m_bannerItem.gameObject));
				// Clearing the reference after freeing means a second Clear or a later Release
				// skips the banner.
				m_bannerItem = null;
			}
			this.SubRefreshCount();
		}

		public void Release()
		{
			if(m_bannerItem != null)
			{
				m_bannerItem.Release();
			}
		}

		private System.Collections.IEnumerator Co_SetupBanner()
		{
			if (m_attachBanner != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.CmnBannerItem, (loadObj) =>
				{
					// m_bannerItem is set only inside this load callback, and the parenting below
					// reads it once the load has finished.
					m_bannerItem = loadObj.GetComponent<CmnBannerItem>();
				}, true));

				LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachBanner) as LanbeTix.Gfx.AbsoluteLayout;
				
				DyUtility.SetParent(m_attachBanner, attachAbs, m_bannerItem.transform, false);
			}
		}

		public CmnBannerItem bannerItem
		{
			get
			{
				return this.m_bannerItem;
			}
		}
	}
}
