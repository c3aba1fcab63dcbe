/*
 * Button that toggles its layout between sibling index 0 and index 1 each time a release
 * completes, with no on, exit, down or release animations of its own.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// タイム・バッテリーボタンクラスです。
	public class CommonMenuTimeBatteryButton : AnimButtonBaseEx
	{
		#region Field

		/// <summary>
		/// True shows sibling 0; it starts true, so the first tap shows sibling 1 and the next
		/// shows 0 again.
		/// </summary>
		private bool m_isBattery = true;

		#endregion Field

		#region Method

		// 初期化＆レイアウト、ウィジェットを関連付け
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Applies the starting display once the base has set up absLyt.
			SwitchTimeBattery();

			return true;
		}

		// Onアニメは再生しない
		override protected void PlayOnAnim()
		{
		}

		// Exitアニメは再生しない
		override protected void PlayExitAnim()
		{
		}

		// タップ開始時に呼ばれます
		override protected void PlayDownAnim()
		{
			// タップ開始時のアニメは再生しない
		}

		// リリースした際に呼ばれます
		override protected void PlayOffAnim()
		{
			// リリース時のアニメは再生しない
		}

		// Onアニメ終了時にステートを変更する
		override protected void OnFinishOnAnim()
		{
			// With no on animation, this only moves the state to OnIdle.
			SetState(State.OnIdle);
		}
		// 遷移時にコールバックされる
		override protected void CallbackChangeState(State preState, State nextState)
		{
			// The base handler runs before the toggle.
			base.CallbackChangeState(preState, nextState);

			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		// タップされました
		private void CallbackDecide()
		{
			m_isBattery = !m_isBattery;
			SwitchTimeBattery();

		}

		private void SwitchTimeBattery()
		{
			if (m_isBattery)
			{
				absLyt.StartSiblingAnimGoStop(0, 0);

			}
			else
			{
				absLyt.StartSiblingAnimGoStop(1, 1);
			}
		}
		#endregion Method
	}
}
