/*
 * A button that acts when its state moves from Off to OffIdle, dispatching on its serialized
 * PartsType. Only OK is handled, and it forwards to the result view's OnClick_OK.
 */
namespace LandeLor.Game.Dy
{
	public class AlbmRsltViewBtnParts : LandeLor.Game.Dy.AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			OK,
		}

		[UnityEngine.SerializeField]
		private PartsType m_partsType = PartsType.Illegal;

		[UnityEngine.SerializeField]
		private AlbmRsltView m_root = null;

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// Returns without acting when no root is set; Illegal and any other unhandled type fall
		/// through the switch.
		/// </summary>
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			PartsType type = m_partsType;
			switch (type)
			{
				case PartsType.OK:
					m_root.OnClick_OK();
					break;
			}
		}
	}
}
