/*
 * A button for the member select view. When its animation state moves from Off to OffIdle, it
 * calls the handler on the linked view chosen by its serialized type. Back, GoSearch, CureMulti
 * and CancelCureMulti each map to one handler, while Illegal, or no linked view, does nothing.
 */
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011 {
	/// <summary>
	/// AnimButtonBaseExを継承したサンプル
	/// </summary>
	public class MemberSelectViewBtnParts : AnimButtonBaseEx {
		public enum PartsType {
			Illegal = 0,

			Back,
			GoSearch,
			CureMulti,
			CancelCureMulti,
		};

		// ボタンの種類
		public PartsType partsType {
			get { return m_partsType; }
		}

		// ボタンの種類
		[UnityEngine.SerializeField]
		private PartsType m_partsType;

		[UnityEngine.SerializeField]
		private MemberSelectView m_root;

		/// <summary>
		/// ステート切り替え時のコールバック
		/// ボタンとして機能するかどうかの判定処理 on_idle -> to_offで判定
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState) {
			base.CallbackChangeState(preState, nextState);

			// Only this transition counts as a press. Other state changes go through the base
			// class with no further effect.
			if(preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}

		/// <summary>
		/// ボタン決定
		/// </summary>
		private void CallbackDecide() {
			if(m_root == null) {
				return;
			}

			switch(m_partsType) {
				case PartsType.Back: m_root.OnClick_Back(); break;
				case PartsType.GoSearch: m_root.OnClick_GoSearch(); break;
				case PartsType.CureMulti: m_root.OnClick_CureMulti(); break;
				case PartsType.CancelCureMulti: m_root.OnClick_CancelCureMulti(); break;
			}
		}
	}
}
