/*
 * Animated button that, once a release completes (Off to OffIdle), calls the common menu's
 * systematic-button handler with m_number.
 */
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// システマチックボタンクラスです。
	public class CommonMenuSystematicButton : AnimButtonBaseEx
	{
		#region Field

		[UnityEngine.SerializeField]
		private CommonMenu m_commonMenu;

		/// <summary>
		/// Stays -1 unless set in the inspector.
		/// </summary>
		[UnityEngine.SerializeField]
		private int m_number = -1;

		#endregion Field

		#region Method

		override protected void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off && nextState == State.OffIdle)
			{
				m_commonMenu.OnClick_SystematicButton(m_number);
			}
		}

		#endregion Method
	}
}
