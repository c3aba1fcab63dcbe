/*
 * Button part for the present box's all-receive and history buttons. When its animation goes from
 * Off to OffIdle, it calls the PrsntView handler selected by m_partsType.
 */
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class PrsntViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			/// <summary>
			/// Illegal is the default value and matches no case, so a part left unset does nothing
			/// when pressed.
			/// </summary>
			Illegal = 0,

			AllRecieve,
			History,
		}
		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private PrsntView m_root;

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

			switch( this.m_partsType ) {
				case PartsType.AllRecieve:
					this.m_root.OnClick_AllRecieve();
					break;

				case PartsType.History:
					this.m_root.OnClick_History();
					break;
			}
		}
	}
}
