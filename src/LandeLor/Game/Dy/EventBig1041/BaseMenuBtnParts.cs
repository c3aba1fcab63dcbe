/*
 * A button part that reports its click only when its animation state changes from Off to OffIdle.
 * At that point it looks up a parent BaseMenuView through LayoutUGUIUtility and forwards the click
 * to it. Transition and Description parts pass their serialized category, while AreaSelect and
 * Reward parts pass AreaIndex.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1041 {
	/// <summary>
	/// ボタンパーツ
	/// </summary>
	public class BaseMenuBtnParts : AnimButtonBaseEx {
		/// <summary>
		/// カテゴリタイプ
		/// </summary>
		public enum CategoryType {
			Illegal = 0,
			StageNml,	// 普通のステージ
			StageRare,	// レアステージ
			Boss,		//	ボス
			Onsen,		//	Onsen
			Detail,		//	詳細
		}
		/// <summary>
		/// パーツタイプ
		/// </summary>
		public enum PartsType {
			Illegal = 0,
			Transition,
			Description,
			AreaSelect,
			Reward,
		}

		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private CategoryType m_CategoryType;

		public BaseMenuBtnParts() {
		}

		public int AreaIndex { get; set; }

		protected override void CallbackChangeState(State preState, State nextState) {
			// 再生終了点
			base.CallbackChangeState(preState, nextState);
			// Other state changes get only the base handling, so the click is decided once the
			// animation reaches this point.
			if ((preState == State.Off) && (nextState == State.OffIdle)) {
				CallbackDecide();
			}
		}
		private void CallbackDecide() {
			// 親ビュー取得
			BaseMenuView parent = LayoutUGUIUtility.GetParentComponent<BaseMenuView>(transform);
			// Without a parent view the press is dropped, and an Illegal parts type also does
			// nothing.
			if (parent == null) {
				return;
			}

			switch (m_partsType) {
				case PartsType.Transition:
					parent.OnClick_Transition(m_CategoryType);
					break;

				case PartsType.Description:
					parent.OnClick_Description(m_CategoryType);
					break;

				case PartsType.AreaSelect:
					parent.OnClick_AreaSelect(AreaIndex);
					break;

				case PartsType.Reward:
					parent.OnClick_Reward(AreaIndex);
					break;

				default:
					break;
			}
		}
	}
}
