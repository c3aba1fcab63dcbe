/*
 * The button part of one item. When its animation state moves from Off to OffIdle, it calls the
 * linked item's OnClick_Select, which reports that item's index. With no linked item, nothing
 * happens.
 */
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011 {
	/// <summary>
	/// AnimButtonBaseExを継承したサンプル
	/// </summary>
	public class TakoyakiItemBtnParts : AnimButtonBaseEx {
		[UnityEngine.SerializeField]
		private TakoyakiItem m_root;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			// This adds nothing to the base initialization and always reports success.
			base.InitializeFromLayout(layout, uvMan);

			return true;
		}


		/// <summary>
		/// ステート切り替え時のコールバック
		/// ボタンとして機能するかどうかの判定処理 on_idle -> to_offで判定
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState) {
			base.CallbackChangeState(preState, nextState);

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
			m_root.OnClick_Select();
		}
	}
}
