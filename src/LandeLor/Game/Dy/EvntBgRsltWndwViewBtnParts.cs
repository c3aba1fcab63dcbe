/*
 * A result-window button that forwards a completed press to its view's OnClick_Close and can be
 * switched to a locked look.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public class EvntBgRsltWndwViewBtnParts : AnimButtonBaseEx
	{
		//--------------------------------------------------------------
		[SerializeField]
		private IEvCmnResultWindowView m_root;
		
		//--------------------------------------------------------------
		// methods
		public void Lock()
		{
			if( absLyt != null )
			{
				absLyt.StartSiblingAnimGoStop( "st_bot_imp", "st_bot_imp" );
			}
		}

		//--------------------------------------------------------------
		protected override void CallbackChangeState ( AnimButtonBaseEx.State preState , AnimButtonBaseEx.State nextState )
		{
			// Only the change from Off to OffIdle triggers the decide step; every other state
			// change is ignored.
			if( preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle )
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if( m_root == null )
			{
				return;
			}
			
			// This call is virtual, so the point view runs its closing animation first.
			m_root.OnClick_Close();
		}
	}
}
