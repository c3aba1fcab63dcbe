/*
 * Button part for a list row. The move from Off to OffIdle counts as a press, which forwards to
 * the row's OnClick_Play. Nothing happens when no row is assigned.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class PlybckListItemBtnParts : AnimButtonBaseEx
	{
		// 親
		[UnityEngine.SerializeField] private PlybckListItem m_root = null;
		
		//--------------------
		#region Callback
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the Off to OffIdle change counts as a decision. Every other change is left to
			// the base class.
			switch (preState)
			{
				case State.Off:
					{
						if (nextState == State.OffIdle)
						{
							// off->OffIdle で決定
							CallbackDecide();
						}
						break;
					}
			}
		}

		private void CallbackDecide()
		{
			if(m_root == null)
			{
				return;
			}
			m_root.OnClick_Play();
		}
		#endregion
	}
}
