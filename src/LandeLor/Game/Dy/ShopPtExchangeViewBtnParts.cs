/*
 * Button on the exchange screen that, once its press animation returns from Off to OffIdle, calls
 * back into the root view. Only the Shop type acts; it calls ShopPtExchangeView.OnClick_Shop, and
 * Illegal or a missing root does nothing.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ポイント交換画面のボタンクラス.
	/// </summary>
	public class ShopPtExchangeViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// ボタンタイプ.
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// Default value. CallbackDecide takes no action for it.
			/// </summary>
			Illegal,
			Shop,
		}

		////////////////////////////////////////////////////////////
		#pragma warning disable 0169
		#pragma warning disable 0067
		#pragma warning disable 0414
		////////////////////////////////////////////////////////////

		//=========================================================================
		// フィールド
		//=========================================================================
		/// <summary> ボタンタイプ. </summary>
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		public PartsType partsType { get { return m_partsType; } }

		/// <summary> ルート </summary>
		[SerializeField] private ShopPtExchangeView m_root;

		//=========================================================================

		//=========================================================================
		//  LanbeTix.Gfx.UIObject
		//=========================================================================
		//	レイアウトを使って初期化.
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			return true;
		}

		//=========================================================================
		//	ステート制御
		//=========================================================================
		// エフェクトを開始するステートに遷移する時にコールバック.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// Base state handling runs first. The decide callback fires only on the Off-to-OffIdle
			// change.
			base.CallbackChangeState(preState, nextState);
			// OFF状態から戻ってきたら
			if (preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}

		//	コールバック(マスターへ行くよ).
		void CallbackDecide()
		{
			// A button without an assigned root view does nothing.
			if (m_root == null) {
				return;
			}

			switch (m_partsType) {
			case PartsType.Shop: {
					m_root.OnClick_Shop();
				}
				break;
			}
		}
	}
}
