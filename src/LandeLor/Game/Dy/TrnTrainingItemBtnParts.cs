/*
 * Button part of a training list entry that keeps a selected flag in step with its decide
 * animations and reports decisions to the parent item.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アニメーションボタンベース.
	/// </summary>
	public class TrnTrainingItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// 選択済みフラグ.
		/// </summary>
		public bool isSelected
		{
			get { return m_isSelect; }
		}

		// 親ビュー.
		[UnityEngine.SerializeField] TrnTrainingItem m_root;

		// 選択済みフラグ.
		bool m_isSelect;

		/// <summary>
		/// 選択に切り替えます.
		/// </summary>
		public void Select()
		{
			m_isSelect = true;
			
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_bot_decide");
			}
		}

		/// <summary>
		/// 強制OFFアニメーションIdle状態にします.
		/// </summary>
		public override void ForceOffIdle()
 		{
 			base.ForceOffIdle();
 
 			m_isSelect = false;
 		}

		/// <summary>
		/// OFF開始アニメーションを再生します.
		/// </summary>
		protected override void PlayOffAnim()
		{
			if (absLyt != null) 
			{
				// An unselected button plays the decide animation and stops on the decided pose,
				// while a selected one only plays the go part; the flag then flips, so each off
				// animation toggles selection.
				if (!m_isSelect)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide", "st_bot_decide");
				}
				else 
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide");
				}
			}
			m_isSelect = !m_isSelect;
		}

		/// <summary>
		/// 状態が変更されたときに呼ばれます.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Decisions are reported to the parent only on the Off to OffIdle transition.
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
			
			m_root.OnClick_Training();
		}
	}
}
