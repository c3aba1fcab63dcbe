/*
 * A button part inside a score ranking row. When its animation state moves from Off to OffIdle and
 * its type is Team, it calls OnClick_Team on the EventScoreRankingListItem in m_root. The Illegal
 * type or an unset root does nothing.
 */
namespace LandeLor.Game.Dy
{
	public class EventScoreRankingListItemBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Team = 1
		}

		[UnityEngine.SerializeField]
		private EventScoreRankingListItemBtnParts.PartsType m_partsType;

		[UnityEngine.SerializeField]
		private EventScoreRankingListItem m_root;

		public EventScoreRankingListItemBtnParts.PartsType partsType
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
			// No other state transition triggers the action.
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
			case EventScoreRankingListItemBtnParts.PartsType.Team:
				this.m_root.OnClick_Team();
				break;
			}
		}
	}
}
