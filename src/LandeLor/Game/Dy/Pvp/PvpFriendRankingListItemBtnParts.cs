/*
 * Button on a friend ranking row. When its animation state goes from Off to OffIdle, it routes the
 * press to its row by partsType: Team opens that row's team view, and Illegal does nothing.
 */
namespace LandeLor.Game.Dy.Pvp
{
	public class PvpFriendRankingListItemBtnParts : AnimButtonBaseEx {
		public enum PartsType {
			Illegal = 0,
			Team,
		}

		[UnityEngine.SerializeField]
		private PartsType m_partsType;
		[UnityEngine.SerializeField]
		private PvpFriendRankingListItem m_root;

		public PartsType partsType {
			get {
				return this.m_partsType;
			}
		}

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState) {
			base.CallbackChangeState(preState, nextState);
			if(preState == State.Off && nextState == State.OffIdle) {
				this.CallbackDecide();
			}
		}

		private void CallbackDecide() {
			// A button with no row assigned ignores the press.
			if(this.m_root == null) {
				return;
			}
			switch(m_partsType) {
			case PartsType.Team:
				this.m_root.OnClick_Team();
				break;
			}
		}


	}
}
