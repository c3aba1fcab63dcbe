/*
 * Shows a row of page indicator lights with one lit for the current page. Initialization builds
 * two UV rects by formatting the light texture name with "on" and "off" and finds the owning
 * absolute layout. It then shows a single page with the first light on. SetPageMax plays the
 * animation named by formatting the page count, and SetPage sets a texture on every image,
 * lighting only the one at the given index.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using LanbeTix;
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using LanbeTix.Gfx;
	using System.Text;


	public class PageLight : LayoutUGUIScriptBase
	{
		//アニメーション名のフォーマット
		[SerializeField]
		private string m_animationNameFormat = string.Empty;
		//ライトテクスチャ（点灯、消灯）名のフォーマット
		[SerializeField]
		private string m_lightTextureNameFormat = string.Empty;
		//光点イメージ
		[SerializeField]
		private RawImageEx[] m_lightImages;

		private AbsoluteLayout m_absLyt;

		//光点のテクスチャUV
		private Rect[] m_lightTextureRect;

		// 光点テクスチャ名
		public static readonly ReadOnlyCollection<string> LIGHT_TYPE_NAMES = System.Array.AsReadOnly(new[] { "on", "off" });

		/// <summary>
		/// The values index both LIGHT_TYPE_NAMES and the UV rect array, and Num gives that array's
		/// size.
		/// </summary>
		private enum LightType
		{
			On = 0,
			Off,
			Num,
		};

		private StringBuilder m_animLabel = new StringBuilder(10);

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			StringBuilder lightTextureNameBuilder = new StringBuilder(m_lightTextureNameFormat.Length + 8);
			m_lightTextureRect = new Rect[(int)LightType.Num];
			for (int texIndex = 0; texIndex < m_lightTextureRect.Length; ++texIndex)
			{
				lightTextureNameBuilder.Clear();
				lightTextureNameBuilder.AppendFormat(m_lightTextureNameFormat, LIGHT_TYPE_NAMES[texIndex]);
				var texUVData = uvMan.GetUVData(lightTextureNameBuilder.ToString());
				m_lightTextureRect[texIndex] = LayoutUGUIUtility.MakeUnityUVRect(texUVData);
			}

			RectTransform rectTransform = transform as RectTransform;
			var runtime = LayoutUGUIUtility.GetParentRuntime(rectTransform);
			m_absLyt = runtime.FindViewBase(rectTransform) as AbsoluteLayout;

			// Starts with one page and the first light on until callers set real values.
			SetPageMax(1);
			SetPage(0);

			return true;
		}

		public void SetPageMax(int max)
		{
			if (m_absLyt == null)
			{
				return;
			}

			// The count is kept between 1 and the number of images: 0 becomes 1, and 8 becomes 5
			// when there are 5 images.
			if (max <= 0)
			{
				max = 1;
			}

			if (m_lightImages.Length < max)
			{
				max = m_lightImages.Length;
			}

			m_animLabel.Clear();
			m_animLabel.AppendFormat(m_animationNameFormat, max);
			m_absLyt.StartSiblingAnimGoStop(m_animLabel.ToString());
		}

		public void SetPage(int pageIndex)
		{
			if(m_lightTextureRect == null)
			{
				return;
			}
			
			for (int light = 0; light < m_lightImages.Length; ++light)
			{
				int type = (int)LightType.Off;
				// An index outside the image range leaves every light off.
				if (light == pageIndex)
				{
					type = (int)LightType.On;
				}

				m_lightImages[light].uvRect = m_lightTextureRect[type];
			}
		}

	}

}
