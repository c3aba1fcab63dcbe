/*
 * Defines an arrow button part of the support selection view. TrnSprtPopView.UpdateArrowButton
 * reads partsType to tell the left arrow from the right arrow and sets its visibility. When the
 * base button moves from Off to OffIdle, CallbackDecide runs; it returns early when m_root is
 * unset and otherwise branches on the part type.
 */
namespace LandeLor.Game.Dy
{
	using LanbeTix.Gfx;
	using UnityEngine;
	using LandeLor.Game.Menu;
	using UnityEngine.UI;
	using LandeLor.Game.Common;

	/// <summary>
	/// アニメーションボタン基底クラスを継承した矢印ボタン.
	/// </summary>
	public class TrnSprtPopViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// ボタン種別.
		/// </summary>
		public enum PartsType
		{
			/// <summary>不正.</summary>
			Illegal = 0,
			/// <summary>左矢印ボタン.</summary>
			LeftArrow,
			/// <summary>右矢印ボタン.</summary>
			RightArrow,
		}

		/// <summary>ボタン種別.</summary>
		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		/// <summary>親.</summary>
		[SerializeField]
		private TrnSprtPopView m_root = null;

		/// <summary>ボタン種別の取得.</summary>
		public PartsType partsType
		{
			get
			{
				return this.m_partsType;
			}
		}


		#region Initialize

		/// <summary>
		/// レイアウトからビュー作成.
		/// </summary>
		/// <param name="layout">レイアウト.</param>
		/// <param name="uvMan">UVマネージャー.</param>
		/// <returns>成否.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The base result is ignored, so this always reports success.
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		#endregion Initialize

		#region Update

		/// <summary>
		/// 状態が変化した際の処理.
		/// </summary>
		/// <param name="preState">前状態.</param>
		/// <param name="nextState">次状態.</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// Only the Off to OffIdle transition counts as a press; the base handler runs first
			// for every transition.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		#endregion Update

		/// <summary>
		/// 決定ボタン押下時のイベント.
		/// </summary>
		private void CallbackDecide()
		{
			if (null == m_root)
			{
				return;
			}

			switch (this.m_partsType)
			{
				case PartsType.LeftArrow:
					break;
				case PartsType.RightArrow:
					break;
				default:
					break;
			}
		}
	}
}
