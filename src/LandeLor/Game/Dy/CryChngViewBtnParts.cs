/*
 * Turns a press on this button into a call on a serialized CryChngView root. The serialized parts
 * type picks the click handler, and the call happens only when the button's state moves from Off
 * to OffIdle.
 */
using UnityEngine;

namespace LandeLor.Game.Dy {
	public class CryChngViewBtnParts : AnimButtonBaseEx {
		public enum PartsType {
			/// <summary>
			/// Illegal has no case in CallbackDecide, so a part left at this value does nothing
			/// when pressed.
			/// </summary>
			Illegal,
			Reset,
			SkillChange,
			Auto,
			ArrowLeft,
			ArrowRight,
			SkillDetail,
			CharaChange,
			CharaChangeArrowLeft,
			CharaChangeArrowRight
		}

		[SerializeField]
		private PartsType	m_partsType;
		[SerializeField]
		private CryChngView	m_root;

		public PartsType partsType {
			get { return m_partsType; }
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState (preState, nextState);
			// The base handler always runs first, and only the Off to OffIdle transition counts as
			// a decision.
			if ((preState == State.Off) && (nextState == State.OffIdle)) {
				CallbackDecide ();
			}
		}

		private void CallbackDecide()
		{
			// With no root assigned, the press is silently ignored.
			if (m_root == null) return;

			switch (m_partsType) {
			case PartsType.Reset:				m_root.OnClick_Reset ();					break;
			case PartsType.SkillChange:			m_root.OnClick_SkillChange ();				break;
			case PartsType.Auto:				m_root.OnClick_Auto ();						break;
			case PartsType.ArrowLeft:			m_root.OnClick_ArrowLeft ();				break;
			case PartsType.ArrowRight:			m_root.OnClick_ArrowRight ();				break;
			case PartsType.SkillDetail:			m_root.OnClick_SkillDetail ();				break;
			case PartsType.CharaChange:			m_root.OnClick_ChangeChara ();				break;
			case PartsType.CharaChangeArrowLeft:m_root.OnClick_ChangeCharaArrowLeft ();		break;
			case PartsType.CharaChangeArrowRight:m_root.OnClick_ChangeCharaArrowRight ();	break;
			}
		}
	}
}
