/*
 * Shows the player's PvP class image, remaining wins to promotion, rating and a progress bar, all
 * read from the database's PvP user status on each UpdateDisplay call. InitializeFromLayout finds
 * the bar in the parent layout and the message node in this layout.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
	public class PlayerPvpStatus : LayoutUGUIScriptBase
	{
		[SerializeField]
		LoadImageIcon m_uiClassImage =null;
		[SerializeField]
		ManualNumberDigit m_uiRestWinCount = null;
		[SerializeField]
		ManualNumberDigit m_uiRate = null;

		AbsoluteLayout m_absRestWinBar = null;
		ViewBase m_absRestWinMsg = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			LayoutUGUIRuntime runtime = LayoutUGUIUtility.GetParentRuntime(this.transform);
			if( runtime != null ){
				AbsoluteLayout parentAbs = runtime.FindViewBase( transform as RectTransform ) as AbsoluteLayout;
				if( parentAbs != null ){
					m_absRestWinBar = parentAbs.FindViewById( "lv_bar0" ) as AbsoluteLayout;
					m_absRestWinMsg = layout.FindViewById( "lv_next" );
				}
			}
			return true;
		}

		public LandeLor.Game.Common.PvpUserDetailedStatus pvpUserStatus
		{
			get{ return SingletonBehaviour<Database>.Instance.pvp.userStatus; }
		}

		public void UpdateDisplay()
		{
			bool restWinEnable = 0 < pvpUserStatus.restWinCount;
			if( m_uiClassImage != null ){
				m_uiClassImage.SetPvpClassImage( pvpUserStatus.pvpClass, TextureLoader.PachType.L );
			}
			if( m_uiRestWinCount != null ){
				m_uiRestWinCount.SetEnable( restWinEnable );
				if( restWinEnable ){
					m_uiRestWinCount.SetNumber( pvpUserStatus.restWinCount );
				}
			}
			if( m_uiRate != null ){
				m_uiRate.SetNumber( pvpUserStatus.rate );
			}

			if( m_absRestWinBar != null ){
				// The bar is full unless promotion is possible with wins still needed. In that
				// case it shows the share already won: needing 5 wins with 2 left gives 3 * 100 /
				// 5 = 60, clamped to 0 to 100.
				int restBarRate = 100;
				if( pvpUserStatus.canPromotedClass && restWinEnable ){
					int nowWinCount = pvpUserStatus.needWinCount - pvpUserStatus.restWinCount;
					restBarRate = Mathf.Clamp(( nowWinCount * 100 ) / pvpUserStatus.needWinCount, 0, 100);
				}
				m_absRestWinBar.StartSiblingAnimGoStop( restBarRate, restBarRate );
			}

			if( m_absRestWinMsg != null ){
				// The next-level message is hidden when no wins remain.
				m_absRestWinMsg.enabled = restWinEnable;
			}
		}


	}
}
