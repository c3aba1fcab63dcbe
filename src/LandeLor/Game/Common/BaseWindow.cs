/*
 * Base window for the large-event screens, with empty virtual handlers that button parts call;
 * subclasses override only the clicks they care about.
 */
using LandeLor.Game.Dy.EventBig1141;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 大型イベント(1141)のウィンドウの基底. ボタン部品(BaseMenuBtnParts)からの通知を受ける.
	/// </summary>
	public class BaseWindow : WindowBase
	{
		public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) { }
		public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) { }

		public virtual void OnClick_AreaSelect(int _areaIdx) { }
		public virtual void OnClick_Reward(int _areaIdx) { }
		public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) { }
	}
}
