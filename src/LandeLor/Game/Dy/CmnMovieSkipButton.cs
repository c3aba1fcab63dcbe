/*
 * Skip button for movie playback. It forces itself back to off-idle every time it is enabled, so
 * it starts each showing at rest. An Off to OffIdle state change counts as a press and calls the
 * root CmnMovie's OnClick_Skip.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>動画スキップボタン.</summary>
	public class CmnMovieSkipButton : AnimButtonBaseEx
	{
		[SerializeField]
		private CmnMovie m_root = null;

		#region Override

		/// <summary>動作開始時に呼ばれる.</summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			// Resets any pose left from an earlier showing.
			ForceOffIdle();
		}

		/// <summary>ステート変更時に呼ばれるコールバック関数.</summary>
		/// <param name="preState">前回のステート.</param>
		/// <param name="nextState">今回のステート.</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// 決定処理.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}
		#endregion // Override


		#region Other

		/// <summary>決定時のコールバック関数.</summary>
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				// A button with no root assigned ignores the press.
				return;
			}

			m_root.OnClick_Skip();
		}
		#endregion // Other
	}
}
