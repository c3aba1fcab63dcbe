/*
 * Back and go-event button for the ranking screen. When its animation state changes from Off to
 * OffIdle, it calls OnClick_Back or OnClick_GoEvent on its PvpRanking root by partsType. It does
 * nothing for Illegal or when no root is set.
 */
namespace LandeLor.Game.Dy.Pvp
{
	// ボタンパーツ
	public class PvpRankingBtnParts : AnimButtonBaseEx {
		public enum PartsType {
			Illegal = 0,
			Back,
			GoEvent,
		}

		[UnityEngine.SerializeField]
		private PartsType m_partsType;
		[UnityEngine.SerializeField]
		private PvpRanking m_root;

		// プロパティ
		public PartsType partsType {
			get {
				return this.m_partsType;
			}
		}
		
		// UIObject
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState) {
			base.CallbackChangeState(preState, nextState);
			// Only this one state change counts as a press; every other change just runs the base
			// handling.
			if(preState == State.Off && nextState == State.OffIdle) {
				this.CallbackDecide();
			}
		}

		private void CallbackDecide() {
			if(this.m_root == null) {
				return;
			}
			switch(this.m_partsType) {
			case PartsType.Back:
				this.m_root.OnClick_Back();
				break;
			case PartsType.GoEvent:
				this.m_root.OnClick_GoEvent();
				break;
			}
		}
	}
}
