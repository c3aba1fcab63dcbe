/*
 * Button part for the playback overlay. The change from Off to OffIdle is treated as a press and
 * calls the overlay's OnClick_Finish. A missing overlay reference makes the press do nothing.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class PlybckPlayUIBtnParts : AnimButtonBaseEx
	{
		// 親
		[UnityEngine.SerializeField] private PlybckPlayUI m_root = null;

		#region Callback
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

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
			if (m_root == null)
			{
				return;
			}
			m_root.OnClick_Finish();
		}
		#endregion
	}
}
