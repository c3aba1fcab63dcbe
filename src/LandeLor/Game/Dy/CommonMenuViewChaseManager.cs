/*
 * Shows a chase indicator for a character. Layout setup disables the indicator layout and fills
 * the help text from the day message bank. For a non-negative character id, Setting loads that
 * character's mini icon and enables the indicator; a negative id disables it again.
 */
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class CommonMenuViewChaseManager : LayoutUGUIScriptBase
	{
		[SerializeField] private LoadImageIcon m_charaImage;
		[SerializeField] private Text m_text;

		private AbsoluteLayout m_abs;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("sw_btn_view_anim_tuiseki_ic") as AbsoluteLayout;
			m_abs.enabled = false;

			MessageBank bank = MessageManager.Instance.GetBank("day");
			m_text.text = bank.GetMessageByLabel("home_chara_chase_help");
			return true;
		}

		public void Setting( int chara)
		{
			if ( chara >= 0)
			{
				m_charaImage.SetCharacterImage( TextureLoader.CharaPackType.IconMini, chara);
				m_abs.enabled = true;
			}
			else
			{
				m_abs.enabled = false;
			}
		}
	}
}
