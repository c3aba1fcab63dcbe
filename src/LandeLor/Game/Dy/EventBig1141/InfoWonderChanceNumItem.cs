/*
 * Shows a numeric counter inside a member effect icon. SetValue writes the number to a digit
 * display when one is assigned. The visibility methods toggle both the layout root and the
 * GameObject, and IsEnableUI reports the root's enabled flag. Restart only resets the icon's
 * sibling animation to its default.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.EventBig1141
{
	public class InfoWonderChanceNumItem : BaseTeamEffectUIObject
	{
		[SerializeField] private ManualNumberDigit m_numRareBoxNum; //(数字)

		LanbeTix.Gfx.AbsoluteLayout m_absLytRoot;

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_absLytRoot                = layout.Root;
			m_animInOutAbs				= layout.FindViewByExId("root_member_list_icon_up_ic")				as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			m_animInOutAbs.StartSiblingAnimDefault();
			SubRefreshCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			SubRefreshCount();
			yield break;
		}

		public override void SetValue( int _value )
		{
			if (null != m_numRareBoxNum)
			{
				// Does nothing if no digit display is assigned in the Inspector.
				m_numRareBoxNum.SetNumber(_value, false);
			}
		}

		public override void EnableUI()
		{
			m_absLytRoot.enabled = true;
			gameObject.SetActive(true);
		}

		public override void DisableUI()
		{
			// Disables the root as well as the GameObject, because IsEnableUI reads the root's
			// flag.
			m_absLytRoot.enabled = false;
			gameObject.SetActive(false);
		}

		public override bool IsEnableUI()
		{
			return m_absLytRoot.enabled;
		}
	}

}
