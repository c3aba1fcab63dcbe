/*
 * Button part for a skill row. When its animation state goes from Off to OffIdle, it asks the
 * linked PrflCharacterSkillItem to raise its detail callback; if no item is linked, the press does
 * nothing.
 */
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class PrflCharacterSkillItemBtnParts : AnimButtonBaseEx
	{
		[SerializeField]
		private PrflCharacterSkillItem m_root;

		protected override void CallbackChangeState( AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			if( preState == AnimButtonBaseEx.State.Off
			&& nextState == AnimButtonBaseEx.State.OffIdle
			) {
				this.CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if( this.m_root == null ) {
				return;
			}
			this.m_root.OnClick_Detail();
		}
	}
}
