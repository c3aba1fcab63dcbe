/*
 * A button part for the single-draw gacha result screen that shows a currency icon and a cost, and
 * acts on its root item when pressed. The press is acted on only when the button's animation state
 * returns from Off to OffIdle. At that point the configured parts type picks which root handler to
 * call. The Gacha type passes along the draw count that was last given to SetNumberOfTimes.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アニメーションボタンのガシャ結果単発パーツ.
	/// </summary>
	public class GchRsltSnglResultItemBtnParts : AnimButtonBaseEx
	{
		//============================================================
		// データ定義.
		//============================================================

		/// <summary>
		/// アニメパーツの種別 同じ種類が複数あった場合は、適当に分離してよい.
		/// </summary>
		public enum PartsType
		{
			Illegal,    // 不正（初期状態）.
			Back,       // 戻る.
			Gacha,      // ガチャを引く.
			Skip,       // スキップする.
		}

		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private GchRsltSnglResultItem m_root;
		[SerializeField]
		private UnityEngine.UI.Text m_uiCost;
		[SerializeField]
		private UnityEngine.UI.Text m_uiCostShadow;
		[SerializeField]
		private LoadImageIcon m_uiCurrencyIcon;

		/// <summary>
		/// Starts at 1, so a Gacha button asks for one draw unless SetNumberOfTimes is called
		/// first.
		/// </summary>
		private int m_numberOfTimes = 1;
		//============================================================

		//============================================================
		// プロパティ.
		//============================================================

		public PartsType partsType
		{
			get
			{
				return this.m_partsType;
			}
		}

		//============================================================

		//============================================================
		// メソッド.
		//============================================================

		/// <summary>
		/// レイアウトから初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		/// <summary>
		/// 通貨アイテムのIDを設定.
		/// </summary>
		public void SetCurrecyItemID(int _id)
		{
			if (this.m_uiCurrencyIcon != null)
			{
				this.m_uiCurrencyIcon.SetItemImage(_id, 1);
			}
		}

		/// <summary>
		/// コストを設定.
		/// </summary>
		public void SetCost(bool _isPay, int _cost)
		{
			// Both text fields must be assigned; if either is missing, neither text is changed.
			if (this.m_uiCost != null && this.m_uiCostShadow != null)
			{
				// A cost of 300 gives "ｘ 300". The same string goes to the text and to its shadow,
				// so the two always match.
				string setCost = string.Format("ｘ {0}", _cost);
				m_uiCost.text = setCost;
				m_uiCostShadow.text = setCost;
			}
		}

		/// <summary>
		/// ガチャ回数を設定
		/// </summary>
		/// <param name="_numberOfTimes"></param>
		public void SetNumberOfTimes(int _numberOfTimes)
		{
			m_numberOfTimes = _numberOfTimes; ;
		}

		/// <summary>
		/// ステート変化直後に呼ばれるコールバック関数.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 何等かのステートから待機に戻ったとき（戻る、GOボタンから待機に戻ったとき）.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定処理(PartsTypeで分岐)
		/// </summary>
		private void CallbackDecide()
		{
			// With no root assigned, the press is silently ignored.
			if (this.m_root == null)
			{
				return;
			}

			// 内容はパーツに持たせているのでここで分岐して処理する.
			switch (this.m_partsType)
			{
				// 戻る.
				case PartsType.Back:
					{
						this.m_root.OnClick_Back();
						break;
					}

				// ガチャを引く.
				case PartsType.Gacha:
					{
						this.m_root.OnClick_Gacha(this.m_numberOfTimes);
						break;
					}

				// スキップ.
				case PartsType.Skip:
					{
						this.m_root.OnClick_Skip();
						break;
					}
			}
		}
		//============================================================
	}
}
