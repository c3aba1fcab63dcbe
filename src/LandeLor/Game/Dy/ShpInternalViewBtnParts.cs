/*
 * Button part for the shop's inner view. When its state goes from Off to OffIdle, its part type
 * decides which ShpInternalView handler it calls. Tab parts also show how much of their tab's
 * currency the user owns. Initialization prepares one icon UV per tab, and RefreshCurrency picks
 * the icon and the count for the part's tab.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップ 内部View ボタンパーツ View:ShpInternalView / Btn:ShpInternalViewBtnParts 
	/// </summary>
	public class ShpInternalViewBtnParts : AnimButtonBaseEx
	{
		[System.Serializable]
		public enum PartsType
		{
			Illegal = 0,    // 不正値
			Tab,            // タブボタン
			BuyMC,			// MC購入ボタン
			Exchange,       // 交換ボタン
		}

		[SerializeField]
		private PartsType m_partsType;

		[SerializeField]
		private ShpInternalView.TabType m_tabType;

		[SerializeField]
		private ShpInternalView m_root;

		[SerializeField]
		private RawImageEx m_currencyIcon;
		/// <summary>
		/// UVs indexed by the tab type's value: MC (0) uses mc_base and Jewel (1) uses jewel_base.
		/// </summary>
		private UnityEngine.Rect[] mCurrencyIconUVs;

		[SerializeField]
		private ManualNumberDigit m_haveCurrency;

		/// <summary>
		/// パーツタイプ
		/// </summary>
		public PartsType partsType
		{
			get { return m_partsType; }
		}

		/// <summary>
		/// タブタイプ
		/// </summary>
		public ShpInternalView.TabType tabType
		{
			get { return m_tabType; }
		}
		
		/// <summary>
		/// 初期化処理：レイアウト情報から初期化(必要に応じてoverrideすること)
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// MCアイコンのテクスチャを準備
			string[] currencyIconTexts = { "mc_base", "jewel_base" };
			int size = currencyIconTexts.Length;
			mCurrencyIconUVs = new Rect[size];
			// The array order must match TabType, because RefreshCurrency indexes it with the tab
			// value.
			for (int i = 0; i < mCurrencyIconUVs.Length; i++)
			{
				TexUVData uv = uvMan.GetUVData(currencyIconTexts[i].ToString());
				mCurrencyIconUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			}

			return true;
		}

		/// <summary>
		/// 決定演出のアイドルアニメへ
		/// </summary>
		public void ForceDecideIdle()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_bot_decide", "st_bot_decide");
			}
		}

		/// <summary>
		/// 通貨の更新
		/// </summary>
		public void RefreshCurrency()
		{
			// タブのみ更新
			if( partsType != PartsType.Tab )
				return;

			// テクスチャを更新
			if (m_currencyIcon != null)
			{
				// For a Jewel tab the index is 1, which selects the jewel icon UV.
				m_currencyIcon.uvRect = mCurrencyIconUVs[(int)tabType];
			}

			// 通貨の現在持ってる数を更新
			if (m_haveCurrency != null)
			{
				// Any tab that is not Jewel shows the MC total.
				if (tabType == ShpInternalView.TabType.Jewel)
				{
					// ジュエル
					m_haveCurrency.SetNumber((int)Database.Instance.user.jewel, false);
				}
				else
				{
					// MC
					m_haveCurrency.SetNumber((int)Database.Instance.user.totalMC, false);
				}
			}
		}
		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// 状態変更時にコールされるコールバック関数
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// Only the change from Off to OffIdle counts as a decision; every other state change
			// runs only the base handling.
			if (preState == State.Off && nextState == State.OffIdle )
			{
				CallbackDecide();
			}
		}
		private void CallbackDecide()
		{
			// Without a root the press is ignored. Illegal parts match no case and also do
			// nothing.
			if (m_root == null)
			{
				return;
			}

			switch (m_partsType)
			{
				case PartsType.Tab:
					m_root.OnClick_Tab(m_tabType);
					break;

				case PartsType.BuyMC:
					m_root.OnClick_BuyMC();
					break;

				case PartsType.Exchange:
					m_root.OnClick_Exchange();
					break;
			}
		}
	}
}
