/*
 * A button for the select view. When its animation state moves from Off to OffIdle, it calls the
 * linked view's Play or Description handler with its serialized category, or the Detail handler
 * with no category. Illegal, or no linked view, leaves the press unhandled.
 */
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011 {
	/// <summary>
	/// AnimButtonBaseExを継承したサンプル
	/// </summary>
	public class SelectViewBtnParts : AnimButtonBaseEx {
		public enum CategoryType {
			Walk,
			Shooting,
			GoTearoom,
			Shop,
		};
		public enum PartsType {
			Illegal = 0,

			// プレイボタン.
			Play,
			// 説明ボタン.
			Description,
			Detail,
		};

		// ボタンの種類
		[UnityEngine.SerializeField]
		private PartsType m_partsType;
		[UnityEngine.SerializeField]
		private CategoryType m_catType;


		[UnityEngine.SerializeField]
		private SelectView m_root;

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

			switch(m_partsType) {
				// プレイ
				case PartsType.Play:
					// The category is set per button in the inspector, so one play handler on the
					// view serves all four categories.
					m_root.OnClick_Play(m_catType);
					break;
				// 説明
				case PartsType.Description:
					m_root.OnClick_Desc(m_catType);
					break;

				// 詳細
				case PartsType.Detail:
					m_root.OnClick_Detail();
					break;
			}
		}
	}
}
