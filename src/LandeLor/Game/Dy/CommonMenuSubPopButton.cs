/*
 * Animated button with two poses, normal and slided. Its highlight, exit and decide animations
 * each play a k01 or k02 variant chosen by m_isSlided. When a release completes, it passes the
 * flag to the slide manager, which opens or closes the sub menu. The flag flips when the decide
 * animation finishes, and the manager can force it with ForceSlided or ForceOffIdle.
 */
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// サブのポップアニメがあるボタンクラスです。
	public class CommonMenuSubPopButton : AnimButtonBaseEx
	{
		#region Field

		[UnityEngine.SerializeField]
		private CommonMenuSlideManager m_manager;

		// スライドしているかどうか
		private bool m_isSlided = false;

		#endregion Field

		#region Method

		// スライドしているかどうか
		public bool isSlided
		{
			get { return m_isSlided; }
		}

		// 強制的にスライドした状態にする
		public void ForceSlided()
		{
			// The base reset comes first, then the last pose of the unslided decide animation is
			// applied, matching where a tapped unslided button ends up.
			base.ForceOffIdle();
			if (this.absLyt != null)
			{
				base.absLyt.StartSiblingAnimGoStop("st_bot_decide_k01", "st_bot_decide_k01");
			}
			m_isSlided = true;
		}

		// 待機状態にする
		override public void ForceOffIdle()
		{
			base.ForceOffIdle();
			if (this.absLyt != null)
			{
				base.absLyt.StartSiblingAnimGoStop("st_wait_k01");
			}
			m_isSlided = false;
		}

		// High表示にするアニメを再生
		override protected void PlayOnAnim()
		{
			if (this.absLyt == null)
			{
				return;
			}

			// スライドしていない
			if (m_isSlided == false)
			{
				// Unslided uses the k01 variant, slided uses k02; the exit and decide animations
				// below follow the same rule.
				base.absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
			}
			else
			{
				base.absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "st_bot_on_k02");
			}
		}

		// High非表示にするアニメを再生
		override protected void PlayExitAnim()
		{
			if (this.absLyt == null)
			{
				return;
			}

			// スライドしていない
			if (m_isSlided == false)
			{
				base.absLyt.StartSiblingAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
			}
			else
			{
				base.absLyt.StartSiblingAnimGoStop("go_bot_off_k02", "st_bot_off_k02");
			}
		}

		// 決定するアニメを再生
		override protected void PlayOffAnim()
		{
			if (this.absLyt == null)
			{
				return;
			}

			// スライドしていない
			if (m_isSlided == false)
			{
				base.absLyt.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
			}
			else
			{
				// スライドしている
				base.absLyt.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
			}
		}

		// Onアニメ終了時に呼ばれます
		override protected void OnFinishOnAnim()
		{
			// The state moves to OnIdle before the matching variant starts.
			base.SetState(State.OnIdle);

			// スライドしていない
			if (this.absLyt != null)
			{
				if (m_isSlided == false)
				{
					base.absLyt.StartSiblingAnimGoStop("logo_bot_k01", "loen_bot_k01");
				}
				else
				{
					base.absLyt.StartSiblingAnimGoStop("logo_bot_k02", "loen_bot_k02");
				}
			}
		}

		// Offアニメ終了時に呼ばれます
		override protected void OnFinishOffAnim()
		{
			base.SetState(State.OffIdle);
			// スライド状態を反転する
			m_isSlided = !m_isSlided;
		}

		// 遷移時にコールバックされる
		override protected void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off && nextState == State.OffIdle)
			{
				// OnDecide_SubPop opens the sub menu when this is false and closes it when true.
				m_manager.OnDecide_SubPop(m_isSlided);
			}
		}

		#endregion Method
	}
}
