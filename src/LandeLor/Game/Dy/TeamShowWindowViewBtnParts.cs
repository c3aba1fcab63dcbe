/*
 * Forwards a decided button press to TeamShowWindowView as Comment or Close, chosen by the
 * serialized m_partsType.
 */
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class TeamShowWindowViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Comment,
			Close,
		}

		[SerializeField]
		private PartsType		m_partsType;

		[SerializeField]
		private TeamShowWindowView				m_root;

		public PartsType partsType
		{
			get { return m_partsType; }
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// An Off to OffIdle transition counts as a decide. When the type is Illegal or the
			// root is null, nothing happens.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (null == m_root)
			{
				return;
			}

			switch (m_partsType)
			{
				case PartsType.Comment:
					m_root.OnClick_Comment();
					break;

				case PartsType.Close:
					m_root.OnClick_Close();
					break;
			}
		}
	}
}
