/*
 * Toggle button of the support view that switches between two display states, k01 and k02.
 * m_isDisplay picks which animation set each transition plays; finishing the off animation flips
 * the flag and settles into the other state's wait animation. The Off to OffIdle transition
 * forwards the decision to the parent's item-costume handler, and ForceOffIdle(bool) lets the
 * parent set the state directly.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アニメーションボタンベース.
	/// </summary>
	public class TrnSupportViewItemSwitchBtnParts : AnimButtonBaseEx
	{
		// 親ビュー.
		[UnityEngine.SerializeField] TrnSupportView m_root;

		/// <summary>
		/// ON開始アニメーションを再生します.	
		/// </summary>
		protected override void PlayOnAnim()
		{
			if (absLyt != null)
			{
				// k01 animations play while m_isDisplay is true and k02 while it is false; the
				// same split repeats in every animation method below.
				if (m_isDisplay) 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
				} 
				else 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "st_bot_on_k02");
				}
			}
		}
		/// <summary>
		/// 終了予告アニメーションを再生します.	
		/// </summary>
		protected override void PlayExitAnim()
		{
			if (absLyt != null)
			{
				if (m_isDisplay) 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
				} 
				else 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_off_k02", "st_bot_off_k02");
				}
			}
		}
		/// <summary>
		/// OFF開始アニメーションを再生します.	
		/// </summary>
		protected override void PlayOffAnim()
		{
			if (absLyt != null) 
			{
				if (m_isDisplay) 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
				} 
				else 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
				}
			}
		}
		/// <summary>
		/// ON開始アニメーションが終了したときに呼ばれます.	
		/// </summary>
		protected override void OnFinishOnAnim()
		{
			base.OnFinishOnAnim();
			if (absLyt != null) 
			{
				if (m_isDisplay) 
				{
					absLyt.StartSiblingAnimGoStop("logo_bot_k01", "loen_bot_k01");
				} 
				else 
				{
					absLyt.StartSiblingAnimGoStop("logo_bot_k02", "loen_bot_k02");
				}
			}
		}
		/// <summary>
		/// OFF開始アニメーションが終了したときに呼ばれます.	
		/// </summary>
		protected override void OnFinishOffAnim()
		{
			base.OnFinishOffAnim();

			// Flipped before the wait animation is chosen, so a decide made in the k01 state idles
			// in the k02 wait animation and the next decide switches back.
			m_isDisplay = !m_isDisplay;
			if (absLyt != null) 
			{
				if (m_isDisplay) 
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k01", "st_wait_k01");

				} 
				else 
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k02", "st_wait_k02");
				}
			}
		}

		/// <summary>
		/// 強制OFFアニメーションIdle状態にします.	
		/// </summary>
		public override void ForceOffIdle()
		{
			base.ForceOffIdle();

			if (absLyt != null) 
			{
				if (m_isDisplay) 
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k01", "st_wait_k01");
				} 
				else 
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k02", "st_wait_k02");
				}
			}
		}
		/// <summary>
		/// 強制OFFアニメーションIdle状態にします(表示状態も指定します).
		/// </summary>
		public void ForceOffIdle(bool isDisplay)
		{
			// Set before the base reset so that the wait animation played in ForceOffIdle matches
			// the new state.
			m_isDisplay = isDisplay;
			ForceOffIdle();
		}

		/// <summary>
		/// 情報欄表示.
		/// </summary>
		bool m_isDisplay;

		/// <summary>
		/// 状態が変更されたときに呼ばれます.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only the Off to OffIdle transition triggers the decide, and a null parent makes it a
			// no-op.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定時のコールバック.
		/// </summary>
		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			m_root.OnClick_SupportItemCostume();
		}
	}
}
