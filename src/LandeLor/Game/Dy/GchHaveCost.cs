/*
 * Shows one holding of a cost item: its icon, an amount and an optional paid mark. Each part is
 * toggled through the layout views found in InitializeFromLayout. GachaConfirmWindowView drives
 * it, using m_group to decide visibility and m_index to pick which amount it shows.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class GchHaveCost : UIObject
	{
		[SerializeField]
		LoadImageIcon m_uiHaveCurrencyIcon;
		[SerializeField]
		ManualNumberDigit m_numDgtHaveQuantity;

		/// <summary>
		/// Compared with the group chosen by GachaConfirmWindowView; only entries that match are
		/// made visible.
		/// </summary>
		public int m_group = 0;
		/// <summary>
		/// Index 0 receives the paid amount and can show the paid mark; all other indices receive
		/// the free amount.
		/// </summary>
		public int m_index = 0;

		AbsoluteLayout m_view = null;
		ViewBase m_payMarkView = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_view = layoutRuntime.FindViewBase(rectTransform) as AbsoluteLayout;
			m_payMarkView = m_view.FindViewByExId("sw_have_yuusho");

			return true;
		}

		/// <summary>
		/// Reads false when the view was not found, and setting it then has no effect.
		/// </summary>
		public bool isVisible
		{
			get
			{
				return m_view != null ? m_view.enabled : false;
			}

			set
			{
				if (m_view != null)
				{
					m_view.enabled = value;
				}
			}
		}

		public bool isPay
		{
			get
			{
				return m_payMarkView != null ? m_payMarkView.enabled : false;
			}

			set 
			{
				if (m_payMarkView != null)
				{
					m_payMarkView.enabled = value;
				}
			}
		}

		public void SetCostItem(int _itemID)
		{
			if (null != m_uiHaveCurrencyIcon)
			{
				m_uiHaveCurrencyIcon.SetItemImage(_itemID, 1);
			}
		}

		public void SetHaveQuantity(int _quantity)
		{
			if (null != m_numDgtHaveQuantity)
			{
				m_numDgtHaveQuantity.SetNumber(_quantity, false);
			}
		}

		public void Reset()
		{
			if (m_uiHaveCurrencyIcon != null)
			{
				m_uiHaveCurrencyIcon.RemoveImage();
			}
		}
	}
}
