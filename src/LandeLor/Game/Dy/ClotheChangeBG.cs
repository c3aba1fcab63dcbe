/*
 * Declares the closet background menu and its view. The menu holds only a cached cast of its view,
 * and the view marks one layout node as the part that the in and out animation moves.
 */
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Script;
using UnityEngine;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Closet care change background.
	/// </summary>
	public class ClotheChangeBG : MenuBase
	{
		//-----------------------------------------------
		// Private fields
		//-----------------------------------------------
		private ClthChngBG m_myView;
		
		//-----------------------------------------------
		// Use component
		//-----------------------------------------------
		private	ClthChngBG myView
		{
			get
			{
				// Caches the cast of the base view; stays null if the view is not a ClthChngBG.
				if(m_myView == null)	m_myView = m_menuView as ClthChngBG;
				return m_myView;
			}
		}
	}
	
	public class ClthChngBG : UIObject
	{
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			
			// The as cast leaves this null if the node is missing or is not an AbsoluteLayout.
			m_animInOutAbs = layout.FindViewByExId("root_closet_bg_bg") as AbsoluteLayout;	// ※演出かけるところのアブソリュート
			
			return true;
		}
	}
}
