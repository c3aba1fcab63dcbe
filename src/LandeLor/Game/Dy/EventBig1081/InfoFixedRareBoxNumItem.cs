/*
 * Team-effect icon that shows a rare-box count through a digit widget and starts its sibling
 * animations on restart. Showing and hiding switch both the layout root and the GameObject, and
 * IsEnableUI reads back only the root's flag.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Game.Dy.EventCommon;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1081
{
	public class InfoFixedRareBoxNumItem : BaseTeamEffectUIObject
	{
		[SerializeField]
		private ManualNumberDigit	m_numRareBoxNum;

		private AbsoluteLayout m_absLytRoot;

		public override bool InitializeFromLayout ( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout ( layout, uvMan );

			m_absLytRoot = layout.Root;
			m_animInOutAbs = layout.FindViewByExId ( "root_member_list_icon_up_ic" ) as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount ();

			m_animInOutAbs.StartSiblingAnimDefault ();

			SubRefreshCount ();

			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount ();

			SubRefreshCount ();

			yield break;
		}

		public override void SetValue( int _value )
		{
			// The digit widget is serialized and may be unassigned, in which case the value is
			// ignored.
			if ( null != m_numRareBoxNum ) {
				m_numRareBoxNum.SetNumber ( _value, false );
			}
		}

		public override void EnableUI()
		{
			m_absLytRoot.enabled = true;
			gameObject.SetActive ( true );
		}

		public override void DisableUI()
		{
			m_absLytRoot.enabled = false;
			gameObject.SetActive ( false );
		}

		public override bool IsEnableUI()
		{
			return m_absLytRoot.enabled;
		}
	}
}
