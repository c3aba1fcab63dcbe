/*
 * Abstract view base that holds four optional click callbacks and forwards each OnClick_ call to
 * the matching one. A call whose callback is unset does nothing, so clicks that arrive before the
 * callbacks are wired are dropped.
 */
using System;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1051
{
	public abstract class BaseMenuView : UIObject
	{
		protected BaseMenuView()
		{
		}

		public Action<BaseMenuBtnParts.CategoryType> onClickTransition { get; set; }
		public Action<BaseMenuBtnParts.CategoryType> onClickDescription { get; set; }
		public Action<int> onClickAreaSelect { get; set; }
		public Action<int> onClickReward { get; set; }

		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate)
		{
			if (onClickTransition != null)
			{
				onClickTransition(_cate);
			}
		}

		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
			if (onClickDescription != null)
			{
				onClickDescription(_cate);
			}
		}

		public void OnClick_AreaSelect(int _areaIdx)
		{
			if (onClickAreaSelect != null)
			{
				onClickAreaSelect(_areaIdx);
			}
		}

		/// <summary>
		/// Despite the parameter name, the value goes to the reward callback unchanged.
		/// </summary>
		public void OnClick_Reward(int _areaIdx)
		{
			if (onClickReward != null)
			{
				onClickReward(_areaIdx);
			}
		}
	}
}
