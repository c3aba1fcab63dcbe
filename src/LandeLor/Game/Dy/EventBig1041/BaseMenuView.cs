/*
 * An abstract view base that relays clicks from button parts to handlers the owning menu assigns.
 * Each OnClick_ method calls its matching delegate, and a click with no handler set does nothing.
 */
namespace LandeLor.Game.Dy.EventBig1041 {
	/// <summary>
	/// ベースメニュービュー
	/// </summary>
	public abstract class BaseMenuView : UIObject {

		// イベントハンドラ
		public System.Action<BaseMenuBtnParts.CategoryType> onClickTransition { get; set; }
		public System.Action<BaseMenuBtnParts.CategoryType> onClickDescription { get; set; }
		public System.Action<int> onClickAreaSelect { get; set; }
		public System.Action<int> onClickReward { get; set; }
		

		protected BaseMenuView() {
		}

		#region Button CallBack

		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) {
			if (onClickTransition != null) {
				onClickTransition(_cate);
			}
		}

		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) {
			if (onClickDescription != null) {
				onClickDescription(_cate);
			}
		}
		public void OnClick_AreaSelect(int _areaIdx) {
			if (onClickAreaSelect != null) {
				onClickAreaSelect(_areaIdx);
			}
		}

		public void OnClick_Reward(int _areaIdx) {
			if (onClickReward != null) {
				onClickReward(_areaIdx);
			}
		}
		#endregion
	}
}
