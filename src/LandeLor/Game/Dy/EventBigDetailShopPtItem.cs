/*
 * Shows the points currently held and forwards the shop and exchange buttons to their base
 * actions; the text is set at layout initialisation and refreshed by UpdateDisplay.
 */
using UnityEngine;
using UnityEngine.UI;

using LandeLor.Game.Menu;
using LandeLor.Net;

using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class EventBigDetailShopPtItem : EventBigDetailItemBase
	{
		#region Serialized Field

		[SerializeField]
		Text m_uiEventPoint = null;
		
		#endregion

		#region Public Functions

		/// <summary>
		/// レイアウトから初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			UpdateDisplay();
			return true;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public override void UpdateDisplay()
		{
			// 所持ポイント
			if (m_uiEventPoint != null)
			{
				// Held points (retHavePoint), not the accumulated total; shows "0" while netData
				// is null.
				m_uiEventPoint.text = this.havePointText;
			}
		}

		#region overrideボタン管理

		/// <summary> ショップボタン </summary>
		public override void OnClick_GoShopPt()
		{
			if ( this.onClickGoShopPt != null )
			{
				onClickGoShopPt();
			}
		}

		/// <summary> 交換所ボタン </summary>
		public override void OnClick_Exchange()
		{
			// The exchange button raises the web exchange action, not the shop one.
			if ( this.onClickWebExchange != null )
			{
				onClickWebExchange();
			}
		}

		#endregion

		#endregion
	}
}
