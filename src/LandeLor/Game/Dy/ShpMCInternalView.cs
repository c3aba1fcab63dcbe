/*
 * Scrolling product list. Rebuild copies the product data and sizes the scroll content at two
 * products per row. OnUpdateItem binds each scroll item to a data index and routes its clicks back
 * through onClickItem with the matching product. Appear and leave start item animations one
 * interval apart, then wait for all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ShpMCInternalView : UIObject
	{
		public System.Action<PurchaseProductData> onClickItem
		{
			get;
			set;
		}

		public System.Action onClickShop
		{
			get;
			set;
		}

		public System.Action onClickLaw
		{
			get;
			set;
		}

		/// <summary>
		/// Seconds between starting each item's animation, limited to 0–20 in the inspector.
		/// </summary>
		[SerializeField, Range(0.0f, 20.0f)]
		private float m_transitionItemInterval = 0.05f;

		[SerializeField]
		private UnlimitedScroll m_scroll;	// スクロールリスト

		[SerializeField]
		private ShpMCInternalViewBtnParts m_shopButton;	// ショップボタン

		/// <summary>
		/// Own copy of the products, cleared and refilled on each rebuild, so later changes to the
		/// caller's list don't reach it.
		/// </summary>
		private List<PurchaseProductData> m_productDatas = null;

		/// <summary>
		/// Passed to each item bound in OnUpdateItem, so rows scrolled in after the appear
		/// animation show in the appeared state.
		/// </summary>
		private bool m_isAppeared = false;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_1_shop_mc_btn_decide") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();

			yield return this.StartCoroutine(m_scroll.Co_Initialize());

			this.SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();

			yield return this.StartCoroutine(m_scroll.Co_Clear());

			this.SubRefreshCount();
		}

		public void Rebuild(List<PurchaseProductData> _productDatas)
		{
			StartCoroutine(Co_Rebuild(_productDatas));
		}

		/// <summary>
		/// Finishes within the call; isRefreshing_ is set and cleared around the work.
		/// </summary>
		public IEnumerator Co_Rebuild(List<PurchaseProductData> _productDatas)
		{
			this.isRefreshing_ = true;
			if(m_productDatas == null)
			{
				m_productDatas = new List<PurchaseProductData>();
			}
			m_productDatas.Clear();
			m_productDatas.AddRange(_productDatas);
			Vector2 contentSize = m_scroll.GetItemSize();
			// 1つのアイテムに2つの商品が入るので半分に切り上げる
			contentSize.y = contentSize.y * Mathf.CeilToInt(m_productDatas.Count / 2f);
			m_scroll.UpdateContentSize(contentSize);

			this.isRefreshing_ = false;
			yield break;
		}

		public void SetEnableShopButton(bool _isEnable)
		{
			if(m_shopButton != null)
			{
				m_shopButton.SetVisible(_isEnable);
			}
		}

		protected override IEnumerator Co_AppearSub()
		{
			this.AddTransitionCount();

			// First loop only starts each active item's animation, pausing the interval between
			// starts; the second loop waits for them all.
			for(int i = 0 ; i < m_scroll.GetItemCount() ; ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if(false == go.activeSelf)
				{
					continue;
				}

				UIObject item = go.GetComponent<UIObject>();
				item.AppearMain();
				yield return new WaitForSeconds(m_transitionItemInterval);
			}

			// 全てのアイテムのアニメが終わるまで待つ
			for(int i = 0 ; i < m_scroll.GetItemCount() ; ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if(false == go.activeSelf)
				{
					continue;
				}

				UIObject item = go.GetComponent<UIObject>();
				while(item.isPlayTransition == true)
				{
					yield return null;
				}
			}

			m_isAppeared = true;

			this.SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveSub()
		{
			this.AddTransitionCount();

			for(int i = 0 ; i < m_scroll.GetItemCount() ; ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if(false == go.activeSelf)
				{
					continue;
				}
				UIObject item = go.GetComponent<UIObject>();
				item.LeaveMain();
				yield return new WaitForSeconds(m_transitionItemInterval);
			}

			// 全てのアイテムのアニメが終わるまで待つ
			for(int i = 0 ; i < m_scroll.GetItemCount() ; ++i)
			{
				GameObject go = m_scroll.GetItem(i);
				if(false == go.activeSelf)
				{
					continue;
				}

				UIObject item = go.GetComponent<UIObject>();
				while(item.isPlayTransition == true)
				{
					yield return null;
				}
			}

			m_isAppeared = false;

			this.SubTransitionCount();
		}

		/// <summary>
		/// A missing list or an index outside 0..Count-1 deactivates the item; e.g. with 5
		/// products, index 5 is hidden.
		/// </summary>
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			bool isActive = m_productDatas != null && 0 <= dataIndex && dataIndex < m_productDatas.Count;
			go.SetActive(isActive);
			if(go.activeSelf == false)
			{
				return;
			}

			ShpMCListItem item = go.GetComponent<ShpMCListItem>();
			item.index = dataIndex;
			item.productData = m_productDatas[dataIndex];
			item.UpdateDisp();
			item.SetAppeared(m_isAppeared);

			// Handler is reassigned on every rebind, since scroll items are reused for different
			// indices.
			item.onClickItem = OnClick_Item;
		}

		public void OnClick_Item(int index)
		{
			if(onClickItem != null)
			{
				onClickItem(m_productDatas[index]);
			}
		}

		public void OnClick_Shop()
		{
			if(onClickShop != null)
			{
				onClickShop();
			}
		}

		public void OnClick_Law()
		{
			// Opens the URL held by NetController.specifiedURL.
			GameManager.OpenURL(LandeLor.Net.NetController.specifiedURL);
		}
	}
}
