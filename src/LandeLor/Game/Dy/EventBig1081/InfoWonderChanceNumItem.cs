/*
 * Shows a single number through a serialized digit control, and is shown or hidden by toggling
 * both its layout root and its GameObject. InitializeFromLayout caches the root and the animated
 * layout that Co_Restart starts. Co_Clear only balances the refresh count.
 */
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using UnityEngine;
using LandeLor.Core;

namespace LandeLor.Game.Dy.EventBig1081
{
	using EventBaseAppName = LandeLor.Game.Dy.EventCommon.EventUtility.EventBaseAppName;

	public class InfoWonderChanceNumItem : LandeLor.Game.Dy.EventCommon.BaseTeamEffectUIObject
	{
			[SerializeField]
			private ManualNumberDigit m_numRareBoxNum = null;

			private AbsoluteLayout m_absLytRoot = null;

			public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
			{
				base.InitializeFromLayout(layout, uvMan);

				// The cached root backs EnableUI, DisableUI and IsEnableUI, so
				// InitializeFromLayout must run before any of them.
				m_absLytRoot = layout.Root;

				// Co_Restart dereferences this lookup, so the layout must contain this id as an
				// AbsoluteLayout.
				m_animInOutAbs = layout.FindViewByExId("root_member_list_icon_up_ic") as AbsoluteLayout;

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

			public override void SetValue(int _value)
			{
				if (null != m_numRareBoxNum)
				{
					// With no digit control assigned, the value is dropped without error.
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
				m_absLytRoot.enabled = false;
				gameObject.SetActive(false);
			}

			public override bool IsEnableUI()
			{
				// Reports only the root's enabled flag, not whether the GameObject is active.
				return m_absLytRoot.enabled;
			}
	}
}
