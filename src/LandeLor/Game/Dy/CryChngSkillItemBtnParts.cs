/*
 * Drives one button inside a skill row, either a Select toggle or a Detail button. Detail parts
 * use the base animations. A Select part instead picks "k01" labels while unselected and "k02"
 * labels while selected, and flips that flag each time its off animation starts. When the button
 * state moves from Off to OffIdle, the part tells its row, passing the new flag for a Select part.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class CryChngSkillItemBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Select,
			Detail,
		}

		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private CryChngSkillItem m_root;

		/// <summary>
		/// Toggle flag. Select() sets it, ForceOffIdle clears it, and PlayOffAnim flips it.
		/// </summary>
		private bool m_isSelect;

		public PartsType partsType
		{
			get
			{
				return m_partsType;
			}
		}

		/// <summary>
		/// Marks the part selected and shows the selected pose without going through a press.
		/// </summary>
		public void Select()
		{
			m_isSelect = true;

			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "go_bot_on_k02");
			}
		}

		public void Lock()
		{
			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("st_bot_imp_k03");
			}
		}

		public override void ForceOffIdle()
		{
			base.ForceOffIdle();

			// Cleared after the base reset so that later animations use the unselected "k01"
			// labels.
			m_isSelect = false;

			if (absLyt != null)
			{
				absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "go_bot_on_k01");
			}
		}

		protected override void PlayOnAnim()
		{
			if (m_partsType != PartsType.Select)
			{
				base.PlayOnAnim();
				return;
			}

			if (absLyt != null)
			{
				if (false == m_isSelect)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "st_bot_on_k02");
				}
			}
		}

		protected override void PlayExitAnim()
		{
			if (m_partsType != PartsType.Select)
			{
				base.PlayExitAnim();
				return;
			}

			if (absLyt != null)
			{
				if (false == m_isSelect)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_off_k02", "st_bot_off_k02");
				}
			}
		}

		protected override void PlayOffAnim()
		{
			if (m_partsType != PartsType.Select)
			{
				base.PlayOffAnim();
				return;
			}

			if (absLyt != null)
			{
				if (false == m_isSelect)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
				}
			}
			// The flip happens after the decide animation is chosen, so that animation matches the
			// old state. For example, an unselected part plays "decide_k01", becomes selected, and
			// CallbackDecide then reports true.
			m_isSelect = !m_isSelect;
		}

		protected override void OnFinishOnAnim()
		{
			if (m_partsType != PartsType.Select)
			{
				base.OnFinishOnAnim();
				return;
			}

			// The part enters OnIdle before its idle loop for the current flag starts.
			SetState(State.OnIdle);

			if (absLyt != null)
			{
				if (false == m_isSelect)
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
		/// Only the Off to OffIdle change reports a decision, and the base callback is not called.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			// An Illegal part type reports nothing.
			switch (m_partsType)
			{
				case PartsType.Select:
					m_root.OnClick_Select(m_isSelect);
					break;

				case PartsType.Detail:
					m_root.OnClick_Detail();
					break;
			}
		}
	}
}
