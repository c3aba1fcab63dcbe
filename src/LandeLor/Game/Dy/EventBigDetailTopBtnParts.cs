/*
 * A button part on the event detail top screen. When its animation state moves from Off to
 * OffIdle, it calls OnClick_Back or OnClick_GoEvent on the EventBigDetailTop in m_root, chosen by
 * the serialized m_partsType. The Illegal type or an unset root does nothing.
 */
namespace LandeLor.Game.Dy
{
	public class EventBigDetailTopBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Back,
			GoEvent
		}

		[UnityEngine.SerializeField]
		private EventBigDetailTopBtnParts.PartsType m_partsType;

		[UnityEngine.SerializeField]
		private EventBigDetailTop m_root;

		public EventBigDetailTopBtnParts.PartsType partsType
		{
			get
			{
				return this.m_partsType;
			}
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// Only this transition triggers the action; every other state change runs just the
			// base handling.
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				this.CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (null == this.m_root)
			{
				return;
			}
			switch (this.m_partsType)
			{
			case EventBigDetailTopBtnParts.PartsType.Back:
				this.m_root.OnClick_Back();
				break;
			case EventBigDetailTopBtnParts.PartsType.GoEvent:
				this.m_root.OnClick_GoEvent();
				break;
			}
		}
	}
}
