/*
 * Replaces the font of a Text component when the view restarts. It uses either an image font
 * loaded asynchronously through the image font asset manager or a dynamic font found by name in
 * the game's font list. Both coroutines wrap their work in the refresh count add and subtract, so
 * the count stays raised while they run. Clearing removes the font and material only when they
 * came from an image font.
 */
namespace LandeLor.Game.Dy
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
	using LandeLor.Game.Common;
	using LanbeTix;
	using LanbeTix.Gfx;

	// TextFont差し替え

	public class ReplaceTextFont : UIObject
	{
		public Text uiText { get { return m_uiTxt; } }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			if(null == m_uiTxt)
			{
				m_uiTxt = GetComponent<Text>();
			}
			m_imgFontSetting = null;

			if (null != m_uiTxt)
			{
				if (m_imgFontSet != UGuiImgFontAssetManager.eImgFontSet.None &&
					m_imgFontSet != UGuiImgFontAssetManager.eImgFontSet.Num)
				{
					bool bLoadEnd = false;
					// The coroutine yields one frame at a time until the load callback sets the
					// flag.
					SingletonBehaviour<UGuiImgFontAssetManager>.Instance.LoadStart(m_imgFontSet, delegate (UGuiImgFontSetting s)
					{
						m_imgFontSetting = s;
						bLoadEnd = true;
					});
                    while (!bLoadEnd) 
					{
						yield return null;
					}

					// A null setting from the loader leaves the text's current font and material
					// in place.
					if (null != m_imgFontSetting)
					{
						m_uiTxt.font = m_imgFontSetting.GetFont(m_imgFontName);
						m_uiTxt.material = m_imgFontSetting.m_MulMaterial;
					}
				}
				else
				{
					var fm = GameManager.Instance.font;
					if(null != fm)
					{
						for(int i = 0;i < fm.GetFontInfoLength;++i)
						{
							Font font = fm.GetFontInfo(i).font;
							// The first font with a matching name is used; with no match, the
							// existing font is kept.
							if(font.name.Equals(m_dynFontName))
							{
								m_uiTxt.font = font;
								break;
							}
						}
					}
				}
			}

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if(null != m_imgFontSetting)
			{
				m_uiTxt.font = null;
				m_uiTxt.material = null;
			}
			m_imgFontSetting = null;

			yield return null;

			SubRefreshCount();
		}

		[SerializeField]
		protected Text m_uiTxt = null;
		[SerializeField]
        protected UGuiImgFontAssetManager.eImgFontSet m_imgFontSet = UGuiImgFontAssetManager.eImgFontSet.None;
		[SerializeField]
        protected string m_imgFontName = string.Empty;
		[SerializeField]
        protected string m_dynFontName = string.Empty;
		private UGuiImgFontSetting m_imgFontSetting = null;
	}
}
