/*
 * Displays the event result for the big result window: an item icon, the absolute event point
 * value and a looping logo. Restart and Clear empty the icon, and Clear also resets the three
 * inputs. Rebuild writes the icon and number into whichever serialized widgets are set. Unlike the
 * item and point views, it has no skip handling and leaves the out transition to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EvntBgRsltWndwView : IEvCmnResultWindowView
	{
		//--------------------------------------------------------------
		[SerializeField] private LoadImageIcon		m_uiItemIcon;
		[SerializeField] private ManualNumberDigit	m_uiPointNum;

		//--------------------------------------------------------------
		// vars
		public int		acquiredEventPoint;
		public int		acquiredItemID = -1;
		public bool		isVisibleEventPoint = true;

		//--------------------------------------------------------------
		public override bool InitializeFromLayout( Layout _layout, TexUVListManager uv_man )
		{
			base.InitializeFromLayout( _layout, uv_man );
			
			m_animInOutAbs = _layout.FindViewByExId("root_1_result_txt_02") as AbsoluteLayout;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			m_uiItemIcon.RemoveImage();
			
			SubRefreshCount();
			yield break;
		}
		public override IEnumerator	Co_Clear()
		{
			AddRefreshCount();

			m_uiItemIcon.RemoveImage();
			
			acquiredItemID = -1;
			acquiredEventPoint = 0;
			isVisibleEventPoint = true;

			SubRefreshCount();
			yield break;
		}

		//--------------------------------------------------------------
		// methods
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild() );
		}
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			if( m_uiItemIcon!= null ){ m_uiItemIcon.SetItemImage( acquiredItemID, 1 ); }
			// Negative point values are shown without their sign.
			if( m_uiPointNum!= null ){ m_uiPointNum.SetNumber( Mathf.Abs(acquiredEventPoint) ); }

			isRefreshing_ = false;
			yield break;
		}
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			
			// Waits for the base appear transition to finish before starting the logo loop, so the
			// loop follows the intro.
			yield return StartCoroutine( base.Co_AppearMain() );
			m_animInOutAbs.StartSiblingAnimLoop("logo_");
			
			SubTransitionCount();
		}
	}
}
