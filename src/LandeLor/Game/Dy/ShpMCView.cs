/*
 * Outer shop panel. Its restart loads the internal view prefab, attaches it under m_attachInternal
 * and sets the title; clear frees the prefab. Item, shop and law callbacks, Rebuild,
 * SetEnableShopButton and the sub transitions all go to the internal view. These members
 * dereference m_internalView, so they need a completed restart and no clear since.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class ShpMCView : UIObject
    {
        public System.Action onClickClose
        {
            get;
            set;
        }

		public System.Action<PurchaseProductData> onClickItem
		{
			get { return m_internalView.onClickItem; }
			set { m_internalView.onClickItem = value; }
		}

		public System.Action onClickShop
		{
			get { return m_internalView.onClickShop; }
			set { m_internalView.onClickShop = value; }
		}

		public System.Action onClickLaw
		{
			get { return m_internalView.onClickLaw; }
			set { m_internalView.onClickLaw = value; }
		}

		/// <summary>
		/// Attach point for the loaded internal view; when unset, Co_SetupInternal loads nothing.
		/// </summary>
		[SerializeField] private RectTransform m_attachInternal;
		[SerializeField] private Text m_title;

		private ShpMCInternalView m_internalView;

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewById("set_shop_mc") as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();

			yield return StartCoroutine(Co_SetupInternal());

			if(m_title != null)
				m_title.text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "menu_title_shop_mc");

			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			if(m_internalView != null)
			{
				// The reference is nulled after freeing, so a second Clear skips this.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.ShpMCInternalView, m_internalView.gameObject));
				m_internalView = null;
			}

			this.SubRefreshCount();
		}

        private IEnumerator Co_SetupInternal()
        {
			if(m_attachInternal != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.ShpMCInternalView, delegate (GameObject loadObj)
				{
					m_internalView = loadObj.GetComponent<ShpMCInternalView>();
				}, true));

				// アタッチ設定
				LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachInternal) as LanbeTix.Gfx.AbsoluteLayout;
				DyUtility.SetParent(m_attachInternal, attachAbs, m_internalView.transform, false);
			}
		}

		public void Rebuild(List<PurchaseProductData> _productDatas)
		{
			StartCoroutine(Co_Rebuild(_productDatas));
		}

		/// <summary>
		/// isRefreshing_ covers the internal rebuild so ShopMC's poll waits for it.
		/// </summary>
		public IEnumerator Co_Rebuild(List<PurchaseProductData> _productDatas)
		{
			this.isRefreshing_ = true;
			yield return StartCoroutine(m_internalView.Co_Rebuild(_productDatas));
			this.isRefreshing_ = false;
		}

		public void SetEnableShopButton(bool _isEnable)
		{
			m_internalView.SetEnableShopButton(_isEnable);
		}

		protected override IEnumerator Co_AppearSub()
        {
            this.AddTransitionCount();

			m_internalView.AppearSub();
			while(m_internalView.isPlayTransition == true) { yield return null; }

            this.SubTransitionCount();
        }

        protected override IEnumerator Co_LeaveSub()
        {
            this.AddTransitionCount();

			m_internalView.LeaveSub();
			while(m_internalView.isPlayTransition == true) { yield return null; }

            this.SubTransitionCount();
        }

		public void OnClick_Close()
		{
			if(onClickClose != null)
			{
				onClickClose();
			}
		}
	}
}
