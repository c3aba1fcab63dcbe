/*
 * A menu button for a special sale. Setup shows the sale's texture and the period text built from
 * its end date, or marks the button invalid when given null. SetVisible then ANDs any requested
 * visibility with that validity, so an invalid button stays hidden.
 */
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class CommonMenuSaleButton : CommonMenuButton
	{
		[SerializeField]
		LoadImageIcon m_image;
		[SerializeField]
		Text m_text;

		bool m_isValid;
		
		public CommonMenuSaleButton() { }

    public void Setup(UserData.SpecialSaleInfo info)
		{
			if (info == null)
			{
				m_isValid = false;
			}
			else
			{
				m_isValid = true;

				// テクスチャ情報を更新
				int textureID = PurchaseController.GetTextureIDFromProductID(info.productID);
				m_image.SetImage(TextureLoader.TextureType.ShopMCButton, textureID);

				// 期限テキスト更新
				m_text.text = PurchaseController.GetPeriodText(info.endSaleDate);
			}

			SetVisible(true);
		}

		public override void SetVisible(bool _visible)
		{
			base.SetVisible(_visible & m_isValid);
		}

	}
}
