/*
 * A button on a gacha list row that, once a press completes, calls either the finisher-detail or
 * the crystal-skill-detail handler on the linked row component, chosen by the serialized parts
 * type.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// ガチャ一覧装備数値パラメーターのボタン制御.
	/// </summary>
	public class GchTpGachaListItemParamBtnParts : AnimButtonBaseEx {

		/// <summary>
		/// ボタンのタイプ.
		/// </summary>
		public enum PartsType {
			/// <summary>
			/// Illegal is the default value; CallbackDecide ignores it, so an unconfigured button
			/// does nothing.
			/// </summary>
			Illegal = 0,
			FinisherDetail,

			CrystalSkillDetail,
		}


		[SerializeField]
		PartsType m_partsType;

		[SerializeField]
		GchTpGachaListItemParam m_root;

		/// <summary>
		/// ボタンタイプの取得.
		/// </summary>
		public PartsType partsType {
			get { return m_partsType; }
		}
		
		/// <summary>
		/// UIオブジェクト初期化.
		/// </summary>
		/// <param name="layout">レイアウト</param>
		/// <param name="uvMan">UV指定リスト管理クラス</param>
		/// <returns>初期化結果</returns>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan ) {
			base.InitializeFromLayout( layout, uvMan );
			return true;
		}

		/// <summary>
		/// 状態変更.
		/// </summary>
		/// <param name="preState">前の状態</param>
		/// <param name="nextState">変更後の状態</param>
		protected override void CallbackChangeState( State preState, State nextState ) {
			base.CallbackChangeState( preState, nextState );
			// タッチ終了～終了状態に遷移した時に
			if( preState == State.Off && nextState == State.OffIdle ) {
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定コールバック.
		/// </summary>
		private void CallbackDecide() {
			// With no row linked, a press is ignored.
			if( m_root == null ) {
				return;
			}
			switch( m_partsType ) {
			case PartsType.FinisherDetail:
				m_root.OnClick_FinisherDetail();
				break;
			case PartsType.CrystalSkillDetail:
				m_root.OnClick_CrystalSkillDetail();
				break;
			}
		}
	}
}
